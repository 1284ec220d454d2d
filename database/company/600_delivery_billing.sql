-- Delivery and billing of the company database (jobs F1-F8), written from their callers in 004
-- (Models/StockManagement, InvoiceManagement, AdvancedInvoice, GutschriftManagement, Canceling,
-- DeliveryCorrection, Factories, Commands). Re-runnable.
SET sql_mode = CONCAT(@@sql_mode, ',MSSQL');

-- Delivery notes (Lieferschein) with the customer, addresses and contact data as written.
CREATE TABLE IF NOT EXISTS Lieferschein (
    LieferscheinId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    LieferscheinNumberPrefix NVARCHAR(30) NULL,
    LieferscheinNumber BIGINT NOT NULL DEFAULT 0,
    LieferscheinNumberSuffix NVARCHAR(30) NULL,
    LieferscheinSuccessor BOOLEAN NOT NULL DEFAULT 0,
    DateInsert DATETIME NULL,
    UpdateTime DATETIME NULL,
    BuyingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    SellingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    DiscountValue DECIMAL(19,4) NOT NULL DEFAULT 0,
    DiscountType BOOLEAN NOT NULL DEFAULT 0,
    HeaderText TEXT NULL, FooterText TEXT NULL, CustomerText TEXT NULL, OwnText TEXT NULL,
    WishDeliveryDate DATETIME NULL,
    StorageLocationId INT NOT NULL DEFAULT 0,
    StorageLocationNameBackup NVARCHAR(255) NULL,
    CustomerId BIGINT NOT NULL DEFAULT 0,
    DebitorNumber BIGINT NOT NULL DEFAULT 0,
    CustomerName NVARCHAR(255) NULL,
    CustomerNameAffex NVARCHAR(255) NULL,
    CustomerCreditTotal DECIMAL(19,4) NOT NULL DEFAULT 0,
    CustomerDBCurrencyCopyId BIGINT NOT NULL DEFAULT 0,
    CustomerTaxId NVARCHAR(30) NULL,
    ContactPersonId BIGINT NOT NULL DEFAULT 0,
    CreatorId BIGINT NOT NULL DEFAULT 0, CreatorFirstName NVARCHAR(80) NULL, CreatorLastName NVARCHAR(80) NULL,
    AgentId BIGINT NOT NULL DEFAULT 0, AgentFirstName NVARCHAR(80) NULL, AgentLastName NVARCHAR(80) NULL,
    DeliveryTermId BIGINT NULL, [Show] NVARCHAR(10) NULL, [Description] NVARCHAR(200) NULL,
    PhoneContactDetailId BIGINT NOT NULL DEFAULT 0, PhoneValue NVARCHAR(75) NULL,
    FaxContactDetailId BIGINT NOT NULL DEFAULT 0, FaxValue NVARCHAR(75) NULL,
    MobilContactDetailId BIGINT NOT NULL DEFAULT 0, MobilValue NVARCHAR(75) NULL,
    SkypeContactDetailId BIGINT NOT NULL DEFAULT 0, SkypeValue NVARCHAR(75) NULL,
    EMailContactDetailId BIGINT NOT NULL DEFAULT 0, EMailValue NVARCHAR(75) NULL,
    HomePageContactDetailId BIGINT NOT NULL DEFAULT 0, HomePageValue NVARCHAR(75) NULL,
    CustomerLanguageId VARCHAR(15) NULL, AgentLanguageId VARCHAR(15) NULL, ContactPersonLanguageId VARCHAR(15) NULL,
    DispatchTypeId BIGINT NULL, DispatchTypeShow NVARCHAR(10) NULL, DispatchTypeDescription NVARCHAR(200) NULL,
    DispatchTypeUpdateTime DATETIME NULL,
    IndentId BIGINT NOT NULL DEFAULT 0,
    PackingListId BIGINT NOT NULL DEFAULT 0,
    PackerName NVARCHAR(255) NULL,
    InvoiceId BIGINT NOT NULL DEFAULT 0,
    DispatchTargetId BIGINT NOT NULL DEFAULT 0, DispatchPrimaryReferenceType INT NOT NULL DEFAULT 0,
    PostTargetId BIGINT NOT NULL DEFAULT 0, PostPrimaryReferenceType INT NOT NULL DEFAULT 0,
    DispatchCompanyName NVARCHAR(255) NULL, DispatchCompanyNameAffex NVARCHAR(255) NULL,
    PostCompanyName NVARCHAR(255) NULL, PostCompanyNameAffex NVARCHAR(255) NULL,
    DispatchCountryId INT NOT NULL DEFAULT 0,
    Colli NVARCHAR(255) NULL, TotalWeight NVARCHAR(255) NULL, TrackingNumber NVARCHAR(255) NULL,
    SaleTaxFree BOOLEAN NOT NULL DEFAULT 0,
    hasBeenPrinted BOOLEAN NOT NULL DEFAULT 0,
    IsCanceled BOOLEAN NOT NULL DEFAULT 0,
    IsClosed BOOLEAN NOT NULL DEFAULT 0,
    ExportDate DATETIME NULL,
    JobReference NVARCHAR(255) NULL, DeliveryNotice NVARCHAR(255) NULL, ContactNotice NVARCHAR(255) NULL,
    NumberRangeId CHAR(36) NULL,
    [TIMESTAMP] BINARY(8) NULL,
    KEY IX_Lieferschein_InvoiceId (InvoiceId)
);
CREATE OR REPLACE TRIGGER Lieferschein_Insert BEFORE INSERT ON Lieferschein FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Lieferschein_Update BEFORE UPDATE ON Lieferschein FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

CREATE TABLE IF NOT EXISTS LieferscheinPosition (
    LieferscheinPositionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    LieferscheinId BIGINT NOT NULL,
    IndentPositionId BIGINT NOT NULL DEFAULT 0,
    LinkArticleColorSizeId BIGINT NOT NULL DEFAULT 0,
    KEY IX_LieferscheinPosition_LieferscheinId (LieferscheinId)
);
CREATE TABLE IF NOT EXISTS LieferscheinBetterment (
    LieferscheinBettermentId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    LieferscheinPositionId BIGINT NOT NULL,
    LinkArticleColorSizeId BIGINT NOT NULL DEFAULT 0
);

-- Invoices (Rechnung) with the customer and contact data as written.
CREATE TABLE IF NOT EXISTS Invoice (
    InvoiceId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    InvoiceNumber BIGINT NOT NULL DEFAULT 0
);

-- The delivery note search list (columns in the order DeliveryNoteSearchResultItem reads them).
CREATE OR REPLACE VIEW LieferscheinListView AS
SELECT l.LieferscheinId, l.LieferscheinNumberPrefix, l.LieferscheinNumber, l.LieferscheinNumberSuffix, l.DateInsert,
    l.IsClosed, l.WishDeliveryDate, l.StorageLocationId, l.StorageLocationNameBackup, l.hasBeenPrinted, l.IndentId,
    l.InvoiceId, l.PackerName, l.PackingListId, l.IsCanceled, l.DispatchCompanyName, l.DispatchPrimaryReferenceType,
    l.DispatchTargetId, l.ExportDate, l.CustomerName, l.DebitorNumber, l.DispatchCountryId,
    (SELECT i.InvoiceNumber FROM Invoice i WHERE i.InvoiceId = l.InvoiceId) AS InvoiceNumber
FROM Lieferschein l;
