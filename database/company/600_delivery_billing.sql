-- Delivery and billing of the company database, written from their callers in the Library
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
ALTER TABLE Invoice ADD COLUMN IF NOT EXISTS InvoiceNumberPrefix NVARCHAR(30) NULL,
    ADD COLUMN IF NOT EXISTS InvoiceNumberSuffix NVARCHAR(30) NULL,
    ADD COLUMN IF NOT EXISTS InvoiceSuccessor BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DateInsert DATETIME NULL, ADD COLUMN IF NOT EXISTS UpdateTime DATETIME NULL,
    ADD COLUMN IF NOT EXISTS BuyingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SellingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SellingPriceWithTax DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS PaymentTotal DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS BereitsBezahlt DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS AdvanceInvoiceUsedSellingPriceTotal DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS AdvanceInvoiceUsedSellingPriceWithTaxTotal DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IsClosed BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IsStorno BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS stornoInvoiceId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS stornoInvoiceNumberString NVARCHAR(80) NULL,
    ADD COLUMN IF NOT EXISTS hasBeenPrinted BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS LieferscheinIds TEXT NULL,
    ADD COLUMN IF NOT EXISTS HeaderText TEXT NULL, ADD COLUMN IF NOT EXISTS FooterText TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerText TEXT NULL, ADD COLUMN IF NOT EXISTS OwnText TEXT NULL,
    ADD COLUMN IF NOT EXISTS Notice TEXT NULL, ADD COLUMN IF NOT EXISTS Warning TEXT NULL,
    ADD COLUMN IF NOT EXISTS WishDeliveryDate DATETIME NULL, ADD COLUMN IF NOT EXISTS PaymentDueDate DATETIME NULL,
    ADD COLUMN IF NOT EXISTS StorageLocationId INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS StorageLocationNameBackup NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS CustomerId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DebitorNumber BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CustomerName NVARCHAR(255) NULL, ADD COLUMN IF NOT EXISTS CustomerNameAffex NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS CustomerWarning TEXT NULL, ADD COLUMN IF NOT EXISTS CustomerNotice TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerCreditTotal DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CustomerCurrencyId BIGINT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS CustomerCurrencyFactor DECIMAL(19,6) NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS CustomerTaxId NVARCHAR(30) NULL,
    ADD COLUMN IF NOT EXISTS CustomerLanguage VARCHAR(15) NULL, ADD COLUMN IF NOT EXISTS AgentLanguage VARCHAR(15) NULL,
    ADD COLUMN IF NOT EXISTS CreatorId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CreatorFirstName NVARCHAR(80) NULL, ADD COLUMN IF NOT EXISTS CreatorLastName NVARCHAR(80) NULL,
    ADD COLUMN IF NOT EXISTS AgentId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS AgentFirstName NVARCHAR(80) NULL, ADD COLUMN IF NOT EXISTS AgentLastName NVARCHAR(80) NULL,
    ADD COLUMN IF NOT EXISTS DeliveryTermId BIGINT NULL, ADD COLUMN IF NOT EXISTS [Show] NVARCHAR(10) NULL,
    ADD COLUMN IF NOT EXISTS [Description] NVARCHAR(200) NULL,
    ADD COLUMN IF NOT EXISTS DispatchTypeId BIGINT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS DispatchTypeShow NVARCHAR(10) NULL,
    ADD COLUMN IF NOT EXISTS PhoneContactDetailId BIGINT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS PhoneValue NVARCHAR(75) NULL,
    ADD COLUMN IF NOT EXISTS FaxContactDetailId BIGINT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS FaxValue NVARCHAR(75) NULL,
    ADD COLUMN IF NOT EXISTS MobilContactDetailId BIGINT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS MobilValue NVARCHAR(75) NULL,
    ADD COLUMN IF NOT EXISTS SkypeContactDetailId BIGINT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS SkypeValue NVARCHAR(75) NULL,
    ADD COLUMN IF NOT EXISTS EMailContactDetailId BIGINT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS EMailValue NVARCHAR(75) NULL,
    ADD COLUMN IF NOT EXISTS HomePageContactDetailId BIGINT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS HomePageValue NVARCHAR(75) NULL,
    ADD COLUMN IF NOT EXISTS AlternatePaymentDebitorNumber BIGINT NULL,
    ADD COLUMN IF NOT EXISTS AlternatePaymentDebitorSalesTax NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS DispatchSalesTax NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS PaymentModeString TEXT NULL,
    ADD COLUMN IF NOT EXISTS ExportDate DATETIME NULL, ADD COLUMN IF NOT EXISTS ExportNumber NVARCHAR(50) NULL,
    ADD COLUMN IF NOT EXISTS IsQueued BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS NumberRangeId CHAR(36) NULL,
    ADD COLUMN IF NOT EXISTS BankAccountOwner NVARCHAR(255) NULL, ADD COLUMN IF NOT EXISTS BankAccountIBAN NVARCHAR(34) NULL,
    ADD COLUMN IF NOT EXISTS BankAccountBIC NVARCHAR(11) NULL,
    ADD COLUMN IF NOT EXISTS LastPaymentDate DATETIME NULL,
    ADD COLUMN IF NOT EXISTS [TIMESTAMP] BINARY(8) NULL;
CREATE OR REPLACE TRIGGER Invoice_Insert BEFORE INSERT ON Invoice FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Invoice_Update BEFORE UPDATE ON Invoice FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

-- The invoice, advance invoice or credit note address as written (InvoiceAddress).
CREATE TABLE IF NOT EXISTS InvoiceAddress (
    InvoiceAddressId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    InvoiceId BIGINT NULL, AdvancedInvoiceId BIGINT NULL, CreditNoteId BIGINT NULL,
    PostAddressAddressId BIGINT NULL,
    PostAddressCompanyName NVARCHAR(75) NULL, PostAddressCompanyNameAffex NVARCHAR(75) NULL,
    PostAddressLine1 NVARCHAR(255) NULL, PostAddressLine2 NVARCHAR(255) NULL, PostAddressLine3 NVARCHAR(255) NULL,
    PostAddressPostCode NVARCHAR(15) NULL, PostAddressCity NVARCHAR(75) NULL, PostAddressCountryId INT NOT NULL DEFAULT 0,
    PostAddressGender BOOLEAN NOT NULL DEFAULT 0, PostAddressSalutation NVARCHAR(20) NULL,
    PostAddressAlternativSalutation TEXT NULL, PostAddressFirstName NVARCHAR(75) NULL, PostAddressLastName NVARCHAR(75) NULL,
    PostAddressInitials NVARCHAR(20) NULL, PostAddressLanguage VARCHAR(15) NULL, PostAddressPhoneNumberValue NVARCHAR(75) NULL,
    PostAddressFaxNumberValue NVARCHAR(75) NULL, PostAddressEMailValue NVARCHAR(75) NULL, PostAddressUstId NVARCHAR(30) NULL,
    KEY IX_InvoiceAddress_InvoiceId (InvoiceId), KEY IX_InvoiceAddress_CreditNoteId (CreditNoteId),
    KEY IX_InvoiceAddress_AdvancedInvoiceId (AdvancedInvoiceId)
);

CREATE TABLE IF NOT EXISTS InvoicePosition (
    InvoicePositionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    InvoiceId BIGINT NOT NULL,
    IndentPositionId BIGINT NOT NULL DEFAULT 0,
    LieferscheinPositionId BIGINT NOT NULL DEFAULT 0,
    KEY IX_InvoicePosition_InvoiceId (InvoiceId)
);
-- Invoice positions (sub-articles have a ParentArticle); columns as CSLA_InvoicePosition_Insert writes them.
ALTER TABLE InvoicePosition ADD COLUMN IF NOT EXISTS [Absolute] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [AgentColorName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [AgentSizeName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [ArticleId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [ArticleNumber] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPriceList] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPricePosition] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [ColorId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [ContactPersonColorName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [ContactPersonSizeName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerColorName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerSizeName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [DirectDispatch] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [DiscountArticle] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [DiscountType] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [DiscountValue] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [EarlyDeliveryDate] DATETIME NULL,
    ADD COLUMN IF NOT EXISTS [HandleLacs] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [HaveBetterment] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [HaveSubArticle] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [LatestDeliveryDate] DATETIME NULL,
    ADD COLUMN IF NOT EXISTS [LinkArticleColorSizeId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [MarginValue] INT NULL,
    ADD COLUMN IF NOT EXISTS [MyArticleNumber] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [ArticleWarning] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [ArticleNotice] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [ParentArticle] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [PremiumAllowed] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [PrintPosition] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [PrintPositionOnlyPrice] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [Relay] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [RelayComplete] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SalePercent] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [SaleTaxId] INT NULL,
    ADD COLUMN IF NOT EXISTS [SaleTaxIsActive] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SelfDefined1] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SelfDefined2] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SelfDefined3] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SelfDefined4] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SelfDefined5] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceList] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPricePosition] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [ShowBetterment] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SizeId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [SortNumber] INT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SupplierNameAffex] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [WeightUnitFactor] FLOAT NULL,
    ADD COLUMN IF NOT EXISTS [WeightUnitId] INT NULL,
    ADD COLUMN IF NOT EXISTS [WeightUnitShow] NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [WeightValue] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [IsExpense] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [IsProductionArticle] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [BelongsToPosition] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerToAppoint] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [ToHoldOutForCustomer] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [IsTemp] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [RelayEK] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [PrintBettermentPriceSummary] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SaleTaxFree] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [StockType] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [StockPrice] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [ArticleCountryOfOriginId] INT NULL,
    ADD COLUMN IF NOT EXISTS [JobReference] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [DeliveryNotice] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [ContactNotice] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPriceBaseQuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPriceBaseQuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [PurchaseOrderBaseQuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [PurchaseOrderBaseQuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceBaseQuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceBaseQuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [PackageExpenseUnitAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [PackageExpenseUnitUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [QuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [QuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [QuantityOnCreditNotesAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [QuantityOnCreditNotesUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [BelongsToQuantityNumeratorAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [BelongsToQuantityNumeratorUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [BelongsToQuantityDenominatorAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [BelongsToQuantityDenominatorUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [MinimumPurchaseOrderQuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [MinimumPurchaseOrderQuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [BelongsToResultRoundDigits] INT NULL,
    ADD COLUMN IF NOT EXISTS [BelongsToQuantityTypeName] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [SupplierCurrencyId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierCurrencyFactor] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [AutoAddWithUseProductSupplier] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [IndentAdministrativeUserId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextArticleName] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextArticleDescription] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextInternText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextTenderPositionText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextPackingListInvoiceText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextIndentConfirmationText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextLanguage] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierTextArticleName] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierTextArticleDescription] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierTextInternText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierTextPurchaseOrderText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierTextLanguage] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextArticleName] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextArticleDescription] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextPurchaseOrderText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextInternText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextTenderPositionText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextPackingListInvoiceText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextIndentConfirmationText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextLanguage] TEXT NULL,
    ADD COLUMN IF NOT EXISTS AmountOnCreditNotes DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DateInsert DATETIME NULL, ADD COLUMN IF NOT EXISTS UpdateTime DATETIME NULL,
    ADD COLUMN IF NOT EXISTS [TIMESTAMP] BINARY(8) NULL;
CREATE OR REPLACE TRIGGER InvoicePosition_Insert BEFORE INSERT ON InvoicePosition FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER InvoicePosition_Update BEFORE UPDATE ON InvoicePosition FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_InvoicePosition_Insert(
    IN [Absolute] BOOLEAN,
    IN [AgentColorName] NVARCHAR(255),
    IN [AgentSizeName] NVARCHAR(255),
    IN [ArticleId] BIGINT,
    IN [ArticleNumber] NVARCHAR(255),
    IN [BuyingPriceList] DECIMAL(19,4),
    IN [BuyingPricePosition] DECIMAL(19,4),
    IN [ColorId] BIGINT,
    IN [ContactPersonColorName] NVARCHAR(255),
    IN [ContactPersonSizeName] NVARCHAR(255),
    IN [CustomerColorName] NVARCHAR(255),
    IN [CustomerSizeName] NVARCHAR(255),
    IN [DirectDispatch] BOOLEAN,
    IN [DiscountArticle] BOOLEAN,
    IN [DiscountType] BOOLEAN,
    IN [DiscountValue] DECIMAL(19,4),
    IN [EarlyDeliveryDate] DATETIME,
    IN [HandleLacs] BIGINT,
    IN [HaveBetterment] BOOLEAN,
    IN [HaveSubArticle] BOOLEAN,
    IN [IndentPositionId] BIGINT,
    IN [InvoiceId] BIGINT,
    IN [LatestDeliveryDate] DATETIME,
    IN [LieferscheinPositionId] BIGINT,
    IN [LinkArticleColorSizeId] BIGINT,
    IN [MarginValue] INT,
    IN [MyArticleNumber] NVARCHAR(255),
    IN [ArticleWarning] TEXT,
    IN [ArticleNotice] TEXT,
    IN [ParentArticle] BIGINT,
    IN [PremiumAllowed] BOOLEAN,
    IN [PrintPosition] BOOLEAN,
    IN [PrintPositionOnlyPrice] BOOLEAN,
    IN [Relay] NVARCHAR(255),
    IN [RelayComplete] BOOLEAN,
    IN [SalePercent] DECIMAL(19,4),
    IN [SaleTaxId] INT,
    IN [SaleTaxIsActive] BOOLEAN,
    IN [SelfDefined1] NVARCHAR(255),
    IN [SelfDefined2] NVARCHAR(255),
    IN [SelfDefined3] NVARCHAR(255),
    IN [SelfDefined4] NVARCHAR(255),
    IN [SelfDefined5] NVARCHAR(255),
    IN [SellingPriceList] DECIMAL(19,4),
    IN [SellingPricePosition] DECIMAL(19,4),
    IN [ShowBetterment] BOOLEAN,
    IN [SizeId] BIGINT,
    IN [SortNumber] INT,
    IN [SupplierId] BIGINT,
    IN [SupplierName] NVARCHAR(255),
    IN [SupplierNameAffex] NVARCHAR(255),
    IN [WeightUnitFactor] FLOAT,
    IN [WeightUnitId] INT,
    IN [WeightUnitShow] NVARCHAR(20),
    IN [WeightValue] DECIMAL(19,4),
    IN [IsExpense] BOOLEAN,
    IN [IsProductionArticle] BOOLEAN,
    IN [BelongsToPosition] BIGINT,
    IN [CustomerToAppoint] BOOLEAN,
    IN [ToHoldOutForCustomer] BOOLEAN,
    IN [IsTemp] BOOLEAN,
    IN [RelayEK] NVARCHAR(255),
    IN [PrintBettermentPriceSummary] BOOLEAN,
    IN [SaleTaxFree] BOOLEAN,
    IN [StockType] BOOLEAN,
    IN [StockPrice] DECIMAL(19,4),
    OUT [NewInvoicePositionId] BIGINT,
    OUT [NewTIMESTAMP] BINARY(8),
    IN [ArticleCountryOfOriginId] INT,
    IN [JobReference] NVARCHAR(255),
    IN [DeliveryNotice] NVARCHAR(255),
    IN [ContactNotice] NVARCHAR(255),
    IN [BuyingPriceBaseQuantityAmount] DECIMAL(19,6),
    IN [BuyingPriceBaseQuantityUnit] VARCHAR(20),
    IN [PurchaseOrderBaseQuantityAmount] DECIMAL(19,6),
    IN [PurchaseOrderBaseQuantityUnit] VARCHAR(20),
    IN [SellingPriceBaseQuantityAmount] DECIMAL(19,6),
    IN [SellingPriceBaseQuantityUnit] VARCHAR(20),
    IN [PackageExpenseUnitAmount] DECIMAL(19,6),
    IN [PackageExpenseUnitUnit] VARCHAR(20),
    IN [QuantityAmount] DECIMAL(19,6),
    IN [QuantityUnit] VARCHAR(20),
    IN [QuantityOnCreditNotesAmount] DECIMAL(19,6),
    IN [QuantityOnCreditNotesUnit] VARCHAR(20),
    IN [BelongsToQuantityNumeratorAmount] DECIMAL(19,6),
    IN [BelongsToQuantityNumeratorUnit] VARCHAR(20),
    IN [BelongsToQuantityDenominatorAmount] DECIMAL(19,6),
    IN [BelongsToQuantityDenominatorUnit] VARCHAR(20),
    IN [MinimumPurchaseOrderQuantityAmount] DECIMAL(19,6),
    IN [MinimumPurchaseOrderQuantityUnit] VARCHAR(20),
    IN [BelongsToResultRoundDigits] INT,
    IN [BelongsToQuantityTypeName] VARCHAR(20),
    IN [SupplierCurrencyId] BIGINT,
    IN [SupplierCurrencyFactor] DECIMAL(19,6),
    IN [AutoAddWithUseProductSupplier] BOOLEAN,
    IN [IndentAdministrativeUserId] BIGINT,
    IN [CustomerTextArticleName] TEXT,
    IN [CustomerTextArticleDescription] TEXT,
    IN [CustomerTextInternText] TEXT,
    IN [CustomerTextTenderPositionText] TEXT,
    IN [CustomerTextPackingListInvoiceText] TEXT,
    IN [CustomerTextIndentConfirmationText] TEXT,
    IN [CustomerTextLanguage] TEXT,
    IN [SupplierTextArticleName] TEXT,
    IN [SupplierTextArticleDescription] TEXT,
    IN [SupplierTextInternText] TEXT,
    IN [SupplierTextPurchaseOrderText] TEXT,
    IN [SupplierTextLanguage] TEXT,
    IN [OwnTextArticleName] TEXT,
    IN [OwnTextArticleDescription] TEXT,
    IN [OwnTextPurchaseOrderText] TEXT,
    IN [OwnTextInternText] TEXT,
    IN [OwnTextTenderPositionText] TEXT,
    IN [OwnTextPackingListInvoiceText] TEXT,
    IN [OwnTextIndentConfirmationText] TEXT,
    IN [OwnTextLanguage] TEXT)
BEGIN
    INSERT INTO InvoicePosition (DateInsert, UpdateTime, [Absolute], [AgentColorName], [AgentSizeName], [ArticleId], [ArticleNumber], [BuyingPriceList], [BuyingPricePosition], [ColorId], [ContactPersonColorName], [ContactPersonSizeName], [CustomerColorName], [CustomerSizeName], [DirectDispatch], [DiscountArticle], [DiscountType], [DiscountValue], [EarlyDeliveryDate], [HandleLacs], [HaveBetterment], [HaveSubArticle], [IndentPositionId], [InvoiceId], [LatestDeliveryDate], [LieferscheinPositionId], [LinkArticleColorSizeId], [MarginValue], [MyArticleNumber], [ArticleWarning], [ArticleNotice], [ParentArticle], [PremiumAllowed], [PrintPosition], [PrintPositionOnlyPrice], [Relay], [RelayComplete], [SalePercent], [SaleTaxId], [SaleTaxIsActive], [SelfDefined1], [SelfDefined2], [SelfDefined3], [SelfDefined4], [SelfDefined5], [SellingPriceList], [SellingPricePosition], [ShowBetterment], [SizeId], [SortNumber], [SupplierId], [SupplierName], [SupplierNameAffex], [WeightUnitFactor], [WeightUnitId], [WeightUnitShow], [WeightValue], [IsExpense], [IsProductionArticle], [BelongsToPosition], [CustomerToAppoint], [ToHoldOutForCustomer], [IsTemp], [RelayEK], [PrintBettermentPriceSummary], [SaleTaxFree], [StockType], [StockPrice], [ArticleCountryOfOriginId], [JobReference], [DeliveryNotice], [ContactNotice], [BuyingPriceBaseQuantityAmount], [BuyingPriceBaseQuantityUnit], [PurchaseOrderBaseQuantityAmount], [PurchaseOrderBaseQuantityUnit], [SellingPriceBaseQuantityAmount], [SellingPriceBaseQuantityUnit], [PackageExpenseUnitAmount], [PackageExpenseUnitUnit], [QuantityAmount], [QuantityUnit], [QuantityOnCreditNotesAmount], [QuantityOnCreditNotesUnit], [BelongsToQuantityNumeratorAmount], [BelongsToQuantityNumeratorUnit], [BelongsToQuantityDenominatorAmount], [BelongsToQuantityDenominatorUnit], [MinimumPurchaseOrderQuantityAmount], [MinimumPurchaseOrderQuantityUnit], [BelongsToResultRoundDigits], [BelongsToQuantityTypeName], [SupplierCurrencyId], [SupplierCurrencyFactor], [AutoAddWithUseProductSupplier], [IndentAdministrativeUserId], [CustomerTextArticleName], [CustomerTextArticleDescription], [CustomerTextInternText], [CustomerTextTenderPositionText], [CustomerTextPackingListInvoiceText], [CustomerTextIndentConfirmationText], [CustomerTextLanguage], [SupplierTextArticleName], [SupplierTextArticleDescription], [SupplierTextInternText], [SupplierTextPurchaseOrderText], [SupplierTextLanguage], [OwnTextArticleName], [OwnTextArticleDescription], [OwnTextPurchaseOrderText], [OwnTextInternText], [OwnTextTenderPositionText], [OwnTextPackingListInvoiceText], [OwnTextIndentConfirmationText], [OwnTextLanguage])
    VALUES (NOW(), NOW(), [Absolute], [AgentColorName], [AgentSizeName], [ArticleId], [ArticleNumber], [BuyingPriceList], [BuyingPricePosition], [ColorId], [ContactPersonColorName], [ContactPersonSizeName], [CustomerColorName], [CustomerSizeName], [DirectDispatch], [DiscountArticle], [DiscountType], [DiscountValue], [EarlyDeliveryDate], [HandleLacs], [HaveBetterment], [HaveSubArticle], [IndentPositionId], [InvoiceId], [LatestDeliveryDate], [LieferscheinPositionId], [LinkArticleColorSizeId], [MarginValue], [MyArticleNumber], [ArticleWarning], [ArticleNotice], [ParentArticle], [PremiumAllowed], [PrintPosition], [PrintPositionOnlyPrice], [Relay], [RelayComplete], [SalePercent], [SaleTaxId], [SaleTaxIsActive], [SelfDefined1], [SelfDefined2], [SelfDefined3], [SelfDefined4], [SelfDefined5], [SellingPriceList], [SellingPricePosition], [ShowBetterment], [SizeId], [SortNumber], [SupplierId], [SupplierName], [SupplierNameAffex], [WeightUnitFactor], [WeightUnitId], [WeightUnitShow], [WeightValue], [IsExpense], [IsProductionArticle], [BelongsToPosition], [CustomerToAppoint], [ToHoldOutForCustomer], [IsTemp], [RelayEK], [PrintBettermentPriceSummary], [SaleTaxFree], [StockType], [StockPrice], [ArticleCountryOfOriginId], [JobReference], [DeliveryNotice], [ContactNotice], [BuyingPriceBaseQuantityAmount], [BuyingPriceBaseQuantityUnit], [PurchaseOrderBaseQuantityAmount], [PurchaseOrderBaseQuantityUnit], [SellingPriceBaseQuantityAmount], [SellingPriceBaseQuantityUnit], [PackageExpenseUnitAmount], [PackageExpenseUnitUnit], [QuantityAmount], [QuantityUnit], [QuantityOnCreditNotesAmount], [QuantityOnCreditNotesUnit], [BelongsToQuantityNumeratorAmount], [BelongsToQuantityNumeratorUnit], [BelongsToQuantityDenominatorAmount], [BelongsToQuantityDenominatorUnit], [MinimumPurchaseOrderQuantityAmount], [MinimumPurchaseOrderQuantityUnit], [BelongsToResultRoundDigits], [BelongsToQuantityTypeName], [SupplierCurrencyId], [SupplierCurrencyFactor], [AutoAddWithUseProductSupplier], [IndentAdministrativeUserId], [CustomerTextArticleName], [CustomerTextArticleDescription], [CustomerTextInternText], [CustomerTextTenderPositionText], [CustomerTextPackingListInvoiceText], [CustomerTextIndentConfirmationText], [CustomerTextLanguage], [SupplierTextArticleName], [SupplierTextArticleDescription], [SupplierTextInternText], [SupplierTextPurchaseOrderText], [SupplierTextLanguage], [OwnTextArticleName], [OwnTextArticleDescription], [OwnTextPurchaseOrderText], [OwnTextInternText], [OwnTextTenderPositionText], [OwnTextPackingListInvoiceText], [OwnTextIndentConfirmationText], [OwnTextLanguage]);
    SET NewInvoicePositionId = LAST_INSERT_ID();
    SELECT p.[TIMESTAMP] INTO NewTIMESTAMP FROM InvoicePosition p WHERE p.InvoicePositionId = NewInvoicePositionId;
END//
DELIMITER ;

CREATE TABLE IF NOT EXISTS InvoiceBetterment (
    InvoiceBettermentId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    InvoicePositionId BIGINT NOT NULL,
    KEY IX_InvoiceBetterment_InvoicePositionId (InvoicePositionId)
);

CREATE TABLE IF NOT EXISTS InvoicePaymentMode (
    InvoicePaymentModeId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    InvoiceId BIGINT NOT NULL,
    PaymentModeId BIGINT NULL,
    KEY IX_InvoicePaymentMode_InvoiceId (InvoiceId)
);
CREATE TABLE IF NOT EXISTS LinkInvoiceAdvancedInvoice (
    LinkInvoiceAdvancedInvoiceId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    InvoiceId BIGINT NOT NULL,
    AdvancedInvoiceId BIGINT NOT NULL
);
CREATE TABLE IF NOT EXISTS LinkIndentInvoice (
    LinkIndentInvoiceId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    IndentId BIGINT NOT NULL,
    InvoiceId BIGINT NOT NULL,
    KEY IX_LinkIndentInvoice_InvoiceId (InvoiceId)
);

-- Credit notes (Gutschrift) on an invoice (PrimaryReferenceTypeId 11, TargetId the invoice).
CREATE TABLE IF NOT EXISTS Gutschrift (
    GutschriftId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    GutschriftNumber BIGINT NOT NULL DEFAULT 0,
    CustomerId BIGINT NOT NULL DEFAULT 0,
    PrimaryReferenceTypeId INT NOT NULL DEFAULT 0,
    TargetId BIGINT NOT NULL DEFAULT 0,
    BetragNetto DECIMAL(19,4) NOT NULL DEFAULT 0,
    BetragBrutto DECIMAL(19,4) NOT NULL DEFAULT 0,
    UnclearedAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
    IsClosed BOOLEAN NOT NULL DEFAULT 0,
    IsCanceled BOOLEAN NOT NULL DEFAULT 0,
    Notice TEXT NULL, Warning TEXT NULL
);
ALTER TABLE Gutschrift ADD COLUMN IF NOT EXISTS IsStorno BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS StornoGutschriftId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS StornoGutschriftNumberFull NVARCHAR(80) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS LastPaymentDate DATETIME NULL;

-- Credit note positions, their betterments and storage corrections, with the columns the credit note reads;
-- their ids are the Guids the code makes and inserts (CHAR(36)).
CREATE TABLE IF NOT EXISTS CreditNotePosition (
    CreditNotePositionId CHAR(36) NOT NULL PRIMARY KEY,
    [CreditNoteId] BIGINT NULL,
    [ArticleId] BIGINT NULL,
    [LinkArticleColorSizeId] BIGINT NULL,
    [SortNumber] INT NULL,
    [ArticleNumber] NVARCHAR(255) NULL,
    [MyArticleNumber] NVARCHAR(255) NULL,
    [HaveBetterment] BOOLEAN NULL,
    [HaveSubArticle] BOOLEAN NULL,
    [ShowBetterment] BOOLEAN NULL,
    [DateInsert] DATETIME NULL,
    [ParentArticle] BIGINT NULL,
    [WeightValue] DECIMAL(19,4) NULL,
    [WeightUnitId] INT NULL,
    [WeightUnitShow] NVARCHAR(20) NULL,
    [WeightUnitFactor] FLOAT NULL,
    [QuantityAmount] DECIMAL(19,6) NULL,
    [QuantityUnit] VARCHAR(20) NULL,
    [PackageExpenseUnitAmount] DECIMAL(19,6) NULL,
    [PackageExpenseUnitUnit] VARCHAR(20) NULL,
    [SelfDefined1] NVARCHAR(255) NULL,
    [SelfDefined2] NVARCHAR(255) NULL,
    [SelfDefined3] NVARCHAR(255) NULL,
    [SelfDefined4] NVARCHAR(255) NULL,
    [SelfDefined5] NVARCHAR(255) NULL,
    [ArticleWarning] TEXT NULL,
    [PremiumAllowed] BOOLEAN NULL,
    [DiscountArticle] BOOLEAN NULL,
    [UpdateTime] DATETIME NULL,
    [ColorId] BIGINT NULL,
    [CustomerColorName] NVARCHAR(255) NULL,
    [AgentColorName] NVARCHAR(255) NULL,
    [ContactPersonColorName] NVARCHAR(255) NULL,
    [SizeId] BIGINT NULL,
    [CustomerSizeName] NVARCHAR(255) NULL,
    [AgentSizeName] NVARCHAR(255) NULL,
    [ContactPersonSizeName] NVARCHAR(255) NULL,
    [ArticleNotice] TEXT NULL,
    [Absolute] BOOLEAN NULL,
    [BuyingPriceList] DECIMAL(19,4) NULL,
    [BuyingPricePosition] DECIMAL(19,4) NULL,
    [SellingPriceList] DECIMAL(19,4) NULL,
    [SellingPricePosition] DECIMAL(19,4) NULL,
    [DiscountValue] DECIMAL(19,4) NULL,
    [DiscountType] BOOLEAN NULL,
    [SupplierId] BIGINT NULL,
    [SupplierName] NVARCHAR(255) NULL,
    [SupplierNameAffex] NVARCHAR(255) NULL,
    [SupplierCurrencyId] BIGINT NULL,
    [MarginValue] INT NULL,
    [TIMESTAMP] BINARY(8) NULL,
    [SaleTaxId] INT NULL,
    [SalePercent] DECIMAL(19,4) NULL,
    [SaleTaxIsActive] BOOLEAN NULL,
    [Relay] NVARCHAR(255) NULL,
    [RelayComplete] BOOLEAN NULL,
    [EarlyDeliveryDate] DATETIME NULL,
    [LatestDeliveryDate] DATETIME NULL,
    [PrintPosition] BOOLEAN NULL,
    [PrintPositionOnlyPrice] BOOLEAN NULL,
    [HandleLacs] BIGINT NULL,
    [DirectDispatch] BOOLEAN NULL,
    [IndentPositionId] BIGINT NULL,
    [LieferscheinPositionId] BIGINT NULL,
    [IsExpense] BOOLEAN NULL,
    [CustomerToAppoint] BOOLEAN NULL,
    [ToHoldOutForCustomer] BOOLEAN NULL,
    [IsTemp] BOOLEAN NULL,
    [RelayEK] NVARCHAR(255) NULL,
    [PrintBettermentPriceSummary] BOOLEAN NULL,
    [SaleTaxFree] BOOLEAN NULL,
    [IsProductionArticle] BOOLEAN NULL,
    [BelongsToQuantityNumeratorAmount] DECIMAL(19,6) NULL,
    [BelongsToQuantityNumeratorUnit] VARCHAR(20) NULL,
    [BelongsToPosition] BIGINT NULL,
    [StockPrice] DECIMAL(19,4) NULL,
    [StockType] BOOLEAN NULL,
    [InvoicePositionId] BIGINT NULL,
    [ArticleCountryOfOriginId] INT NULL,
    [DeliveryCountryId] INT NULL,
    [JobReference] NVARCHAR(255) NULL,
    [DeliveryNotice] NVARCHAR(255) NULL,
    [ContactNotice] NVARCHAR(255) NULL,
    [BuyingPriceBaseQuantityAmount] DECIMAL(19,6) NULL,
    [BuyingPriceBaseQuantityUnit] VARCHAR(20) NULL,
    [SellingPriceBaseQuantityAmount] DECIMAL(19,6) NULL,
    [SellingPriceBaseQuantityUnit] VARCHAR(20) NULL,
    [PurchaseOrderBaseQuantityAmount] DECIMAL(19,6) NULL,
    [PurchaseOrderBaseQuantityUnit] VARCHAR(20) NULL,
    [BelongsToQuantityDenominatorAmount] DECIMAL(19,6) NULL,
    [BelongsToQuantityDenominatorUnit] VARCHAR(20) NULL,
    [BelongsToQuantityTypeName] VARCHAR(20) NULL,
    [BelongsToResultRoundDigits] INT NULL,
    [SupplierCurrencyFactor] DECIMAL(19,6) NULL,
    [IndentAdministrativeUserId] BIGINT NULL,
    [CustomerTextArticleName] TEXT NULL,
    [CustomerTextArticleDescription] TEXT NULL,
    [CustomerTextInternText] TEXT NULL,
    [CustomerTextTenderPositionText] TEXT NULL,
    [CustomerTextPackingListInvoiceText] TEXT NULL,
    [CustomerTextIndentConfirmationText] TEXT NULL,
    [CustomerTextLanguage] TEXT NULL,
    [SupplierTextArticleName] TEXT NULL,
    [SupplierTextArticleDescription] TEXT NULL,
    [SupplierTextInternText] TEXT NULL,
    [SupplierTextPurchaseOrderText] TEXT NULL,
    [SupplierTextLanguage] TEXT NULL,
    [OwnTextArticleName] TEXT NULL,
    [OwnTextArticleDescription] TEXT NULL,
    [OwnTextPurchaseOrderText] TEXT NULL,
    [OwnTextInternText] TEXT NULL,
    [OwnTextTenderPositionText] TEXT NULL,
    [OwnTextPackingListInvoiceText] TEXT NULL,
    [OwnTextIndentConfirmationText] TEXT NULL,
    [OwnTextLanguage] TEXT NULL,
    KEY IX_CreditNotePosition_CreditNoteId (CreditNoteId)
);
CREATE TABLE IF NOT EXISTS CreditNoteBetterment (
    CreditNoteBettermentId CHAR(36) NOT NULL PRIMARY KEY,
    [CreditNotePositionId] CHAR(36) NULL,
    [InvoiceBettermentId] BIGINT NULL,
    [ArticleId] BIGINT NULL,
    [LinkArticleColorSizeId] BIGINT NULL,
    [SortNumber] INT NULL,
    [ArticleNumber] NVARCHAR(255) NULL,
    [MyArticleNumber] NVARCHAR(255) NULL,
    [ShowBetterment] BOOLEAN NULL,
    [DateInsert] DATETIME NULL,
    [QuantityAmount] DECIMAL(19,6) NULL,
    [QuantityUnit] VARCHAR(20) NULL,
    [SellingPriceList] DECIMAL(19,4) NULL,
    [SelfDefined1] NVARCHAR(255) NULL,
    [SelfDefined2] NVARCHAR(255) NULL,
    [SelfDefined3] NVARCHAR(255) NULL,
    [SelfDefined4] NVARCHAR(255) NULL,
    [SelfDefined5] NVARCHAR(255) NULL,
    [ArticleNotice] TEXT NULL,
    [ArticleWarning] TEXT NULL,
    [PremiumAllowed] BOOLEAN NULL,
    [DiscountArticle] BOOLEAN NULL,
    [UpdateTime] DATETIME NULL,
    [ColorId] BIGINT NULL,
    [CustomerColorName] NVARCHAR(255) NULL,
    [AgentColorName] NVARCHAR(255) NULL,
    [ContactPersonColorName] NVARCHAR(255) NULL,
    [SizeId] BIGINT NULL,
    [CustomerSizeName] NVARCHAR(255) NULL,
    [AgentSizeName] NVARCHAR(255) NULL,
    [ContactPersonSizeName] NVARCHAR(255) NULL,
    [BuyingPriceList] DECIMAL(19,4) NULL,
    [BuyingPricePosition] DECIMAL(19,4) NULL,
    [BuyingPriceBaseQuantityAmount] DECIMAL(19,6) NULL,
    [BuyingPriceBaseQuantityUnit] VARCHAR(20) NULL,
    [SellingPricePosition] DECIMAL(19,4) NULL,
    [DiscountValue] DECIMAL(19,4) NULL,
    [DiscountType] BOOLEAN NULL,
    [SupplierId] BIGINT NULL,
    [SupplierName] NVARCHAR(255) NULL,
    [SupplierNameAffex] NVARCHAR(255) NULL,
    [SupplierCurrencyId] BIGINT NULL,
    [BettermentTime] INT NULL,
    [MarginValue] INT NULL,
    [TIMESTAMP] BINARY(8) NULL,
    [SaleTaxId] INT NULL,
    [SalePercent] DECIMAL(19,4) NULL,
    [SaleTaxIsActive] BOOLEAN NULL,
    [Relay] NVARCHAR(255) NULL,
    [RelayComplete] BOOLEAN NULL,
    [PrintPosition] BOOLEAN NULL,
    [PrintPositionOnlyPrice] BOOLEAN NULL,
    [SetupCostDescription] NVARCHAR(255) NULL,
    [SetupCostEK] DECIMAL(19,4) NULL,
    [SetupCostVK] DECIMAL(19,4) NULL,
    [BettermentPositionId] BIGINT NULL,
    [BettermentDetailsId] BIGINT NULL,
    [RelayEK] NVARCHAR(255) NULL,
    [DoNotPrintIfPriceSummaryOnPosition] BOOLEAN NULL,
    [RatioToPositionNumeratorAmount] DECIMAL(19,6) NULL,
    [RatioToPositionNumeratorUnit] VARCHAR(20) NULL,
    [RatioToPositionDenominatorAmount] DECIMAL(19,6) NULL,
    [RatioToPositionDenominatorUnit] VARCHAR(20) NULL,
    [PurchaseOrderBaseQuantityAmount] DECIMAL(19,6) NULL,
    [PurchaseOrderBaseQuantityUnit] VARCHAR(20) NULL,
    [SellingPriceBaseQuantityAmount] DECIMAL(19,6) NULL,
    [SellingPriceBaseQuantityUnit] VARCHAR(20) NULL,
    [SupplierCurrencyFactor] DECIMAL(19,6) NULL,
    [BelongsToQuantityTypeName] VARCHAR(20) NULL,
    [BelongsToResultRoundDigits] INT NULL,
    [CustomerTextArticleName] TEXT NULL,
    [CustomerTextArticleDescription] TEXT NULL,
    [CustomerTextInternText] TEXT NULL,
    [CustomerTextTenderPositionText] TEXT NULL,
    [CustomerTextPackingListInvoiceText] TEXT NULL,
    [CustomerTextIndentConfirmationText] TEXT NULL,
    [CustomerTextLanguage] TEXT NULL,
    [SupplierTextArticleName] TEXT NULL,
    [SupplierTextArticleDescription] TEXT NULL,
    [SupplierTextInternText] TEXT NULL,
    [SupplierTextPurchaseOrderText] TEXT NULL,
    [SupplierTextLanguage] TEXT NULL,
    [OwnTextArticleName] TEXT NULL,
    [OwnTextArticleDescription] TEXT NULL,
    [OwnTextPurchaseOrderText] TEXT NULL,
    [OwnTextInternText] TEXT NULL,
    [OwnTextTenderPositionText] TEXT NULL,
    [OwnTextPackingListInvoiceText] TEXT NULL,
    [OwnTextIndentConfirmationText] TEXT NULL,
    [OwnTextLanguage] TEXT NULL,
    KEY IX_CreditNoteBetterment_CreditNotePositionId (CreditNotePositionId)
);
CREATE TABLE IF NOT EXISTS CreditNoteStorageCorrection (
    CreditNoteStorageCorrectionId CHAR(36) NOT NULL PRIMARY KEY,
    [CreditNotePositionId] CHAR(36) NULL,
    [LinkArticleColorSizeId] BIGINT NULL,
    [HandleLacs] BIGINT NULL,
    [StorageLocationId] INT NULL,
    [StorageAreaId] INT NULL,
    [QuantityAmount] DECIMAL(19,6) NULL,
    [QuantityUnit] VARCHAR(20) NULL,
    [UpdateTime] DATETIME NULL,
    KEY IX_CreditNoteStorageCorrection_CreditNotePositionId (CreditNotePositionId)
);
CREATE OR REPLACE TRIGGER CreditNotePosition_Insert BEFORE INSERT ON CreditNotePosition FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER CreditNotePosition_Update BEFORE UPDATE ON CreditNotePosition FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER CreditNoteBetterment_Insert BEFORE INSERT ON CreditNoteBetterment FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER CreditNoteBetterment_Update BEFORE UPDATE ON CreditNoteBetterment FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS CreditNotePaymentMode (
    CreditNotePaymentModeId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CreditNoteId BIGINT NOT NULL,
    PaymentModeId BIGINT NULL,
    KEY IX_CreditNotePaymentMode_CreditNoteId (CreditNoteId)
);
ALTER TABLE Gutschrift ADD COLUMN IF NOT EXISTS [UserId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [TIMESTAMP] BINARY(8) NULL,
    ADD COLUMN IF NOT EXISTS [AlternatePaymentDebitorNumber] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [AlternatePaymentDebitorSalesTax] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTaxId] NVARCHAR(30) NULL,
    ADD COLUMN IF NOT EXISTS [DebitorNumber] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerNameAffex] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [StorageLocationId] INT NULL,
    ADD COLUMN IF NOT EXISTS [StorageLocationNameBackup] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [AgentId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [SaleTaxNumber] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [CurrencyId] INT NULL,
    ADD COLUMN IF NOT EXISTS [SellingCurrencyShow] NVARCHAR(10) NULL,
    ADD COLUMN IF NOT EXISTS [SellingCurrencyFactor] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [InvoiceNumbers] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [BankAccountOwner] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [BankAccountIBAN] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [BankAccountBIC] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [HasBeenPrinted] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [DateInsert] DATETIME NULL,
    ADD COLUMN IF NOT EXISTS [CreatorId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [NumberRangeId] CHAR(36) NULL,
    ADD COLUMN IF NOT EXISTS [ExportDate] DATETIME NULL,
    ADD COLUMN IF NOT EXISTS [ExportNumber] NVARCHAR(255) NULL;
CREATE OR REPLACE TRIGGER Gutschrift_Insert BEFORE INSERT ON Gutschrift FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Gutschrift_Update BEFORE UPDATE ON Gutschrift FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
DELIMITER //
-- Writes a new credit note; the number continues the credit note numbers.
CREATE OR REPLACE PROCEDURE CSLA_Gutschrift_Insert(
    IN [BetragBrutto] DECIMAL(19,4),
    IN [BetragNetto] DECIMAL(19,4),
    IN [CustomerId] BIGINT,
    IN [Notice] TEXT,
    IN [Warning] TEXT,
    IN [PrimaryReferenceTypeId] INT,
    IN [TargetId] BIGINT,
    IN [UserId] BIGINT,
    IN [IsStorno] BOOLEAN,
    IN [StornoGutschriftId] BIGINT,
    IN [StornoGutschriftNumberFull] TEXT,
    IN [AlternatePaymentDebitorSalesTax] NVARCHAR(20),
    IN [AlternatePaymentDebitorNumber] BIGINT,
    IN [DebitorNumber] BIGINT,
    IN [CustomerName] TEXT,
    IN [CustomerNameAffex] TEXT,
    IN [StorageLocationId] INT,
    IN [StorageLocationNameBackup] TEXT,
    IN [SaleTaxNumber] TEXT,
    IN [CreatorId] BIGINT,
    IN [AgentId] BIGINT,
    IN [SellingCurrencyId] INT,
    IN [SellingCurrencyShow] TEXT,
    IN [SellingCurrencyFactor] DECIMAL(19,4),
    IN [DateInsert] DATETIME,
    IN [CustomerTaxId] TEXT,
    IN [InvoiceNumbers] TEXT,
    IN [UnclearedAmount] DECIMAL(19,4),
    IN [IsClosed] BOOLEAN,
    IN [NumberRangeId] CHAR(36),
    IN [BankAccountOwner] TEXT,
    IN [BankAccountIBAN] TEXT,
    IN [BankAccountBIC] TEXT,
    OUT [NewGutschriftId] BIGINT,
    OUT [NewTIMESTAMP] BINARY(8),
    OUT [NewCreditNoteNumber] BIGINT)
BEGIN
    SELECT IFNULL(MAX(g.GutschriftNumber), 0) + 1 INTO NewCreditNoteNumber FROM Gutschrift g;
    INSERT INTO Gutschrift (GutschriftNumber, [BetragBrutto], [BetragNetto], [CustomerId], [Notice], [Warning], [PrimaryReferenceTypeId], [TargetId], [UserId], [IsStorno], [StornoGutschriftId], [StornoGutschriftNumberFull], [AlternatePaymentDebitorSalesTax], [AlternatePaymentDebitorNumber], [DebitorNumber], [CustomerName], [CustomerNameAffex], [StorageLocationId], [StorageLocationNameBackup], [SaleTaxNumber], [CreatorId], [AgentId], [CurrencyId], [SellingCurrencyShow], [SellingCurrencyFactor], [DateInsert], [CustomerTaxId], [InvoiceNumbers], [UnclearedAmount], [IsClosed], [NumberRangeId], [BankAccountOwner], [BankAccountIBAN], [BankAccountBIC])
    VALUES (NewCreditNoteNumber, [BetragBrutto], [BetragNetto], [CustomerId], [Notice], [Warning], [PrimaryReferenceTypeId], [TargetId], [UserId], [IsStorno], [StornoGutschriftId], [StornoGutschriftNumberFull], [AlternatePaymentDebitorSalesTax], [AlternatePaymentDebitorNumber], [DebitorNumber], [CustomerName], [CustomerNameAffex], [StorageLocationId], [StorageLocationNameBackup], [SaleTaxNumber], [CreatorId], [AgentId], [SellingCurrencyId], [SellingCurrencyShow], [SellingCurrencyFactor], [DateInsert], [CustomerTaxId], [InvoiceNumbers], [UnclearedAmount], [IsClosed], [NumberRangeId], [BankAccountOwner], [BankAccountIBAN], [BankAccountBIC]);
    SET NewGutschriftId = LAST_INSERT_ID();
    SELECT g.[TIMESTAMP] INTO NewTIMESTAMP FROM Gutschrift g WHERE g.GutschriftId = NewGutschriftId;
END//
-- Changes a credit note while its row version is unchanged.
CREATE OR REPLACE PROCEDURE CSLA_Gutschrift_Update(
    IN [GutschriftId] BIGINT,
    IN [TIMESTAMP] BINARY(8),
    IN [IsCanceled] BOOLEAN,
    IN [Notice] TEXT,
    IN [Warning] TEXT,
    IN [HasBeenPrinted] BOOLEAN,
    IN [StornoGutschriftId] BIGINT,
    IN [StornoGutschriftNumberFull] TEXT,
    IN [UnclearedAmount] DECIMAL(19,4),
    IN [IsClosed] BOOLEAN,
    IN [BankAccountOwner] TEXT,
    IN [BankAccountIBAN] TEXT,
    IN [BankAccountBIC] TEXT,
    OUT [NewTimestamp] BINARY(8))
BEGIN
    UPDATE Gutschrift g SET g.[IsCanceled] = [IsCanceled], g.[Notice] = [Notice], g.[Warning] = [Warning], g.[HasBeenPrinted] = [HasBeenPrinted], g.[StornoGutschriftId] = [StornoGutschriftId], g.[StornoGutschriftNumberFull] = [StornoGutschriftNumberFull], g.[UnclearedAmount] = [UnclearedAmount], g.[IsClosed] = [IsClosed], g.[BankAccountOwner] = [BankAccountOwner], g.[BankAccountIBAN] = [BankAccountIBAN], g.[BankAccountBIC] = [BankAccountBIC]
    WHERE g.GutschriftId = GutschriftId AND g.[TIMESTAMP] = [TIMESTAMP];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Credit note was changed or deleted by another user.';
    END IF;
    SELECT g.[TIMESTAMP] INTO NewTimestamp FROM Gutschrift g WHERE g.GutschriftId = GutschriftId;
END//
-- The address written with an invoice (11), advance invoice (41) or credit note (37).
CREATE OR REPLACE PROCEDURE CSLA_InvoiceAddress_GetByOwner(IN OwnerId BIGINT, IN OwnerType BIGINT)
BEGIN
    SELECT a.InvoiceAddressId, a.InvoiceId, a.AdvancedInvoiceId, a.CreditNoteId, IFNULL(a.PostAddressAddressId, 0),
        a.PostAddressCompanyName, a.PostAddressCompanyNameAffex, a.PostAddressLine1, a.PostAddressLine2, a.PostAddressLine3,
        a.PostAddressPostCode, a.PostAddressCity, a.PostAddressCountryId, IF(a.PostAddressGender, 'Female', 'Male'),
        a.PostAddressSalutation, a.PostAddressAlternativSalutation, a.PostAddressFirstName, a.PostAddressLastName,
        a.PostAddressInitials, a.PostAddressLanguage, a.PostAddressPhoneNumberValue, a.PostAddressFaxNumberValue,
        a.PostAddressEMailValue, a.PostAddressUstId
    FROM InvoiceAddress a
    WHERE (OwnerType = 11 AND a.InvoiceId = OwnerId) OR (OwnerType = 41 AND a.AdvancedInvoiceId = OwnerId)
        OR (OwnerType = 37 AND a.CreditNoteId = OwnerId);
END//
DELIMITER ;

-- Advance invoices of an indent.
CREATE TABLE IF NOT EXISTS AdvancedInvoice (
    AdvancedInvoiceId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    InvoiceNumber BIGINT NOT NULL DEFAULT 0,
    IndentId BIGINT NOT NULL DEFAULT 0,
    IndentNumber BIGINT NOT NULL DEFAULT 0,
    CustomerId BIGINT NOT NULL DEFAULT 0,
    InvoiceBereitsBezahlt DECIMAL(19,4) NOT NULL DEFAULT 0,
    IsClosed BOOLEAN NOT NULL DEFAULT 0,
    IsStorno BOOLEAN NOT NULL DEFAULT 0,
    stornoInvoiceId BIGINT NOT NULL DEFAULT 0,
    StornoInvoiceNumberFull NVARCHAR(80) NOT NULL DEFAULT '',
    LastPaymentDate DATETIME NULL,
    Notice TEXT NULL, Warning TEXT NULL
);

DELIMITER //
-- The credit a customer uses: what is open on his invoices (the persons part may define it first).
CREATE PROCEDURE IF NOT EXISTS CSLA_Creditlimit_Check(IN CustomerId BIGINT)
BEGIN
    UPDATE Customer c SET c.CreditUsed = IFNULL((SELECT SUM(i.SellingPriceWithTax - i.BereitsBezahlt) FROM Invoice i
        WHERE i.CustomerId = c.CustomerId AND i.IsClosed = 0 AND i.IsStorno = 0 AND i.stornoInvoiceId = 0), 0)
    WHERE c.CustomerId = CustomerId;
END//

-- Writes a new invoice; the number continues the invoice numbers.
CREATE OR REPLACE PROCEDURE CSLA_Invoice_Insert(IN AgentLanguageId VARCHAR(15), IN BuyingPrice DECIMAL(19,4), IN CreatorFirstName NVARCHAR(80),
    IN CreatorId BIGINT, IN CreatorLastName NVARCHAR(80), IN CustomerCreditTotal DECIMAL(19,4), IN CustomerCurrencyId BIGINT,
    IN CustomerCurrencyFactor DECIMAL(19,6), IN CustomerId BIGINT, IN CustomerLanguageId VARCHAR(15), IN CustomerName NVARCHAR(255),
    IN CustomerNameAffex NVARCHAR(255), IN CustomerWarning TEXT, IN CustomerNotice TEXT, IN CustomerText TEXT, IN DebitorNumber BIGINT,
    IN DeliveryTermId BIGINT, IN [Description] NVARCHAR(200), IN EMailContactDetailId BIGINT, IN EMailValue NVARCHAR(75),
    IN FaxContactDetailId BIGINT, IN FaxValue NVARCHAR(75), IN HeaderText TEXT, IN FooterText TEXT, IN HomePageContactDetailId BIGINT,
    IN HomePageValue NVARCHAR(75), IN InvoiceNumberPrefix NVARCHAR(30), IN InvoiceNumberSuffix NVARCHAR(30), IN InvoiceSuccessor BOOLEAN,
    IN IsStorno BOOLEAN, IN LieferscheinIds TEXT, IN MobilContactDetailId BIGINT, IN MobilValue NVARCHAR(75), IN Notice TEXT, IN Warning TEXT,
    IN OwnText TEXT, IN PaymentTotal DECIMAL(19,4), IN PhoneContactDetailId BIGINT, IN PhoneValue NVARCHAR(75), IN [Show] NVARCHAR(10),
    IN SellingPrice DECIMAL(19,4), IN SellingPriceWithTax DECIMAL(19,4), IN SkypeContactDetailId BIGINT, IN SkypeValue NVARCHAR(75),
    IN StorageLocationId INT, IN StorageLocationNameBackup NVARCHAR(255), IN WishDeliveryDate DATETIME, IN hasBeenPrinted BOOLEAN,
    IN stornoInvoiceId BIGINT, IN stornoInvoiceNumberString NVARCHAR(80), IN AdvanceInvoiceUsedSellingPriceWithTaxTotal DECIMAL(19,4),
    IN AdvanceInvoiceUsedSellingPriceTotal DECIMAL(19,4), IN DateInsert DATETIME, IN PaymentDueDate DATETIME, IN AgentId BIGINT,
    IN AgentFirstName NVARCHAR(80), IN AgentLastName NVARCHAR(80), IN AlternatePaymentDebitorSalesTax NVARCHAR(20),
    IN AlternatePaymentDebitorNumber BIGINT, IN DispatchSalesTax NVARCHAR(20), IN CustomerTaxId NVARCHAR(30), IN PaymentModeString TEXT,
    OUT NewInvoiceId BIGINT, OUT NewTimestamp BINARY(8), IN NumberRangeId CHAR(36), IN BankAccountOwner NVARCHAR(255),
    IN BankAccountIBAN NVARCHAR(34), IN BankAccountBIC NVARCHAR(11))
BEGIN
    DECLARE number BIGINT;
    SELECT IFNULL(MAX(i.InvoiceNumber), 0) + 1 INTO number FROM Invoice i;
    INSERT INTO Invoice (InvoiceNumberPrefix, InvoiceNumber, InvoiceNumberSuffix, InvoiceSuccessor, DateInsert, UpdateTime, BuyingPrice,
        SellingPrice, SellingPriceWithTax, PaymentTotal, AdvanceInvoiceUsedSellingPriceTotal, AdvanceInvoiceUsedSellingPriceWithTaxTotal,
        IsStorno, stornoInvoiceId, stornoInvoiceNumberString, hasBeenPrinted, LieferscheinIds, HeaderText, FooterText, CustomerText, OwnText,
        Notice, Warning, WishDeliveryDate, PaymentDueDate, StorageLocationId, StorageLocationNameBackup, CustomerId, DebitorNumber,
        CustomerName, CustomerNameAffex, CustomerWarning, CustomerNotice, CustomerCreditTotal, CustomerCurrencyId, CustomerCurrencyFactor,
        CustomerTaxId, CustomerLanguage, AgentLanguage, CreatorId, CreatorFirstName, CreatorLastName, AgentId, AgentFirstName, AgentLastName,
        DeliveryTermId, [Show], [Description], PhoneContactDetailId, PhoneValue, FaxContactDetailId, FaxValue, MobilContactDetailId,
        MobilValue, SkypeContactDetailId, SkypeValue, EMailContactDetailId, EMailValue, HomePageContactDetailId, HomePageValue,
        AlternatePaymentDebitorNumber, AlternatePaymentDebitorSalesTax, DispatchSalesTax, PaymentModeString, NumberRangeId,
        BankAccountOwner, BankAccountIBAN, BankAccountBIC)
    VALUES (InvoiceNumberPrefix, number, InvoiceNumberSuffix, InvoiceSuccessor, IFNULL(DateInsert, NOW()), NOW(), BuyingPrice,
        SellingPrice, SellingPriceWithTax, PaymentTotal, AdvanceInvoiceUsedSellingPriceTotal, AdvanceInvoiceUsedSellingPriceWithTaxTotal,
        IsStorno, stornoInvoiceId, stornoInvoiceNumberString, hasBeenPrinted, LieferscheinIds, HeaderText, FooterText, CustomerText, OwnText,
        Notice, Warning, WishDeliveryDate, PaymentDueDate, StorageLocationId, StorageLocationNameBackup, CustomerId, DebitorNumber,
        CustomerName, CustomerNameAffex, CustomerWarning, CustomerNotice, CustomerCreditTotal, CustomerCurrencyId, CustomerCurrencyFactor,
        CustomerTaxId, CustomerLanguageId, AgentLanguageId, CreatorId, CreatorFirstName, CreatorLastName, AgentId, AgentFirstName, AgentLastName,
        DeliveryTermId, [Show], [Description], PhoneContactDetailId, PhoneValue, FaxContactDetailId, FaxValue, MobilContactDetailId,
        MobilValue, SkypeContactDetailId, SkypeValue, EMailContactDetailId, EMailValue, HomePageContactDetailId, HomePageValue,
        AlternatePaymentDebitorNumber, AlternatePaymentDebitorSalesTax, DispatchSalesTax, PaymentModeString, NumberRangeId,
        BankAccountOwner, BankAccountIBAN, BankAccountBIC);
    SET NewInvoiceId = LAST_INSERT_ID();
    SELECT i.[TIMESTAMP] INTO NewTimestamp FROM Invoice i WHERE i.InvoiceId = NewInvoiceId;
END//

-- Changes the printed mark, the cancellation link and the customer data while the row version is unchanged.
CREATE OR REPLACE PROCEDURE CSLA_Invoice_Update(IN InvoiceId BIGINT, IN [Timestamp] BINARY(8), IN hasBeenPrinted BOOLEAN,
    IN stornoInvoiceId BIGINT, IN CustomerName NVARCHAR(255), IN CustomerNameAffex NVARCHAR(255), IN EMailContactDetailId BIGINT,
    IN EMailValue NVARCHAR(75), IN BankAccountOwner NVARCHAR(255), IN BankAccountIBAN NVARCHAR(34), IN BankAccountBIC NVARCHAR(11),
    OUT NewTimestamp BINARY(8))
BEGIN
    UPDATE Invoice i SET i.hasBeenPrinted = hasBeenPrinted, i.stornoInvoiceId = stornoInvoiceId, i.CustomerName = CustomerName,
        i.CustomerNameAffex = CustomerNameAffex, i.EMailContactDetailId = EMailContactDetailId, i.EMailValue = EMailValue,
        i.BankAccountOwner = BankAccountOwner, i.BankAccountIBAN = BankAccountIBAN, i.BankAccountBIC = BankAccountBIC, i.UpdateTime = NOW()
    WHERE i.InvoiceId = InvoiceId AND i.[TIMESTAMP] = [Timestamp];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invoice was changed or deleted by another user.';
    END IF;
    SELECT i.[TIMESTAMP] INTO NewTimestamp FROM Invoice i WHERE i.InvoiceId = InvoiceId;
END//

-- The invoice, its address, positions, payment modes, advance invoice links and indent numbers.
CREATE OR REPLACE PROCEDURE CSLA_Invoice_GetDetailsById(IN InvoiceId BIGINT)
BEGIN
    SELECT i.*, IFNULL((SELECT SUM(g.BetragNetto) FROM Gutschrift g WHERE g.PrimaryReferenceTypeId = 11 AND g.TargetId = i.InvoiceId), 0) AS GutschriftSumme,
        IFNULL((SELECT SUM(g.BetragBrutto) FROM Gutschrift g WHERE g.PrimaryReferenceTypeId = 11 AND g.TargetId = i.InvoiceId), 0) AS GutschriftSummeBrutto
    FROM Invoice i WHERE i.InvoiceId = InvoiceId;
    SELECT a.InvoiceAddressId, a.InvoiceId, a.AdvancedInvoiceId, a.CreditNoteId, IFNULL(a.PostAddressAddressId, 0),
        a.PostAddressCompanyName, a.PostAddressCompanyNameAffex, a.PostAddressLine1, a.PostAddressLine2, a.PostAddressLine3,
        a.PostAddressPostCode, a.PostAddressCity, a.PostAddressCountryId, IF(a.PostAddressGender, 'Female', 'Male'),
        a.PostAddressSalutation, a.PostAddressAlternativSalutation, a.PostAddressFirstName, a.PostAddressLastName,
        a.PostAddressInitials, a.PostAddressLanguage, a.PostAddressPhoneNumberValue, a.PostAddressFaxNumberValue,
        a.PostAddressEMailValue, a.PostAddressUstId
    FROM InvoiceAddress a WHERE a.InvoiceId = InvoiceId;
    SELECT p.*, IFNULL(i.IndentId, 0) AS IndentId, i.IndentNumberPrefix, IFNULL(i.IndentNumber, 0) AS IndentNumber, i.IndentNumberSuffix,
        c.DialogSign AS SupplierCurrencyDialogSign
    FROM InvoicePosition p LEFT JOIN IndentPosition ip ON ip.IndentPositionId = p.IndentPositionId LEFT JOIN Indent i ON i.IndentId = ip.IndentId
        LEFT JOIN Currency c ON c.CurrencyId = p.SupplierCurrencyId
    WHERE p.InvoiceId = InvoiceId AND IFNULL(p.ParentArticle, 0) = 0 ORDER BY p.SortNumber;
    SELECT p.*, IFNULL(i.IndentId, 0) AS IndentId, i.IndentNumberPrefix, IFNULL(i.IndentNumber, 0) AS IndentNumber, i.IndentNumberSuffix,
        c.DialogSign AS SupplierCurrencyDialogSign
    FROM InvoicePosition p LEFT JOIN IndentPosition ip ON ip.IndentPositionId = p.IndentPositionId LEFT JOIN Indent i ON i.IndentId = ip.IndentId
        LEFT JOIN Currency c ON c.CurrencyId = p.SupplierCurrencyId
    WHERE p.InvoiceId = InvoiceId AND IFNULL(p.ParentArticle, 0) <> 0 ORDER BY p.SortNumber;
    SELECT b.* FROM InvoiceBetterment b JOIN InvoicePosition p ON p.InvoicePositionId = b.InvoicePositionId WHERE p.InvoiceId = InvoiceId;
    SELECT m.* FROM InvoicePaymentMode m WHERE m.InvoiceId = InvoiceId;
    SELECT l.* FROM LinkInvoiceAdvancedInvoiceView l WHERE l.InvoiceId = InvoiceId;
    SELECT n.LinkIndentInvoiceId, n.IndentId, i.IndentNumberPrefix, i.IndentNumber, i.IndentNumberSuffix, i.DateInsert, n.IndentCustomerText
    FROM LinkIndentInvoice n LEFT JOIN Indent i ON i.IndentId = n.IndentId WHERE n.InvoiceId = InvoiceId;
END//

-- Books a payment on an invoice while the paid amount is still the one the caller read; a
-- cancelled invoice or more than the open amount (total less credit notes) is refused.
CREATE OR REPLACE PROCEDURE CSLA_InvoiceBezahlen_Update(IN InvoiceId BIGINT, IN OldBereitsBezahlt DECIMAL(19,4),
    IN AmountToBook DECIMAL(19,4), IN CloseInvoiceAfterBooking BOOLEAN, IN PaymentDate DATETIME)
BEGIN
    DECLARE paid DECIMAL(19,4);
    DECLARE total DECIMAL(19,4);
    DECLARE customer BIGINT;
    DECLARE canceled BOOLEAN;
    SELECT i.BereitsBezahlt, i.SellingPriceWithTax - IFNULL((SELECT SUM(g.BetragBrutto) FROM Gutschrift g
            WHERE g.PrimaryReferenceTypeId = 11 AND g.TargetId = i.InvoiceId), 0),
        i.CustomerId, i.IsStorno OR i.stornoInvoiceId <> 0
    INTO paid, total, customer, canceled FROM Invoice i WHERE i.InvoiceId = InvoiceId;
    IF canceled THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '60004 AlreadyCanceled';
    END IF;
    IF paid IS NULL OR paid <> OldBereitsBezahlt THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invoice was changed or deleted by another user.';
    END IF;
    IF paid + AmountToBook > total THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '60011 SellingPriceNotSoHigh';
    END IF;
    UPDATE Invoice i SET i.BereitsBezahlt = paid + AmountToBook, i.LastPaymentDate = PaymentDate,
        i.IsClosed = i.IsClosed OR CloseInvoiceAfterBooking
    WHERE i.InvoiceId = InvoiceId;
    CALL CSLA_Creditlimit_Check(customer);
END//
DELIMITER ;

-- The delivery note search list (columns in the order DeliveryNoteSearchResultItem reads them).
CREATE OR REPLACE VIEW LieferscheinListView AS
SELECT l.LieferscheinId, l.LieferscheinNumberPrefix, l.LieferscheinNumber, l.LieferscheinNumberSuffix, l.DateInsert,
    l.IsClosed, l.WishDeliveryDate, l.StorageLocationId, l.StorageLocationNameBackup, l.hasBeenPrinted, l.IndentId,
    l.InvoiceId, l.PackerName, l.PackingListId, l.IsCanceled, l.DispatchCompanyName, l.DispatchPrimaryReferenceType,
    l.DispatchTargetId, l.ExportDate, l.CustomerName, l.DebitorNumber, l.DispatchCountryId,
    (SELECT i.InvoiceNumber FROM Invoice i WHERE i.InvoiceId = l.InvoiceId) AS InvoiceNumber
FROM Lieferschein l;

-- Delivery notes: the warnings and notices as written, positions and betterments with the columns
-- their inserts write, packages.
ALTER TABLE Lieferschein ADD COLUMN IF NOT EXISTS CustomerWarning TEXT NULL, ADD COLUMN IF NOT EXISTS CustomerNotice TEXT NULL,
    ADD COLUMN IF NOT EXISTS Warning TEXT NULL, ADD COLUMN IF NOT EXISTS Notice TEXT NULL;
ALTER TABLE LieferscheinPosition ADD COLUMN IF NOT EXISTS DateInsert DATETIME NULL, ADD COLUMN IF NOT EXISTS UpdateTime DATETIME NULL,
    ADD COLUMN IF NOT EXISTS [TIMESTAMP] BINARY(8) NULL,
    ADD COLUMN IF NOT EXISTS [Absolute] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [AgentColorName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [AgentSizeName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [ArticleId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [ArticleNumber] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPriceList] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPricePosition] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [ColorId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [ContactPersonColorName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [ContactPersonSizeName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerColorName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerSizeName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [DirectDispatch] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [DiscountArticle] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [EarlyDeliveryDate] DATETIME NULL,
    ADD COLUMN IF NOT EXISTS [HandleLacs] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [HaveBetterment] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [HaveSubArticle] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [LatestDeliveryDate] DATETIME NULL,
    ADD COLUMN IF NOT EXISTS [MarginValue] INT NULL,
    ADD COLUMN IF NOT EXISTS [MyArticleNumber] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [ArticleWarning] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [ArticleNotice] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [ParentArticle] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [PremiumAllowed] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [PrintPosition] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [PrintPositionOnlyPrice] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SalePercent] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [SaleTaxId] INT NULL,
    ADD COLUMN IF NOT EXISTS [SaleTaxIsActive] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SelfDefined1] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SelfDefined2] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SelfDefined3] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceDiscountType] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceDiscountValue] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceList] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPricePosition] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [ShowBetterment] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SizeId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [SortNumber] INT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierCurrencyId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SupplierNameAffex] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [WeightUnitFactor] FLOAT NULL,
    ADD COLUMN IF NOT EXISTS [WeightUnitId] INT NULL,
    ADD COLUMN IF NOT EXISTS [WeightUnitShow] NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [WeightValue] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerToAppoint] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [ToHoldOutForCustomer] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [IsTemp] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [IsProductionArticle] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [IndentPositionBaseId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [IsExpense] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [AddedOnDeliveryNote] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [ArticleCountryOfOriginId] INT NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPriceBaseQuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPriceBaseQuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [PurchaseOrderBaseQuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [PurchaseOrderBaseQuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceBaseQuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceBaseQuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [PackageExpenseUnitAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [PackageExpenseUnitUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [QuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [QuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [MinimumPurchaseOrderQuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [MinimumPurchaseOrderQuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [SupplierCurrencyFactor] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextArticleName] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextArticleDescription] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextInternText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextTenderPositionText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextPackingListInvoiceText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextIndentConfirmationText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextLanguage] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierTextArticleName] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierTextArticleDescription] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierTextInternText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierTextPurchaseOrderText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierTextLanguage] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextArticleName] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextArticleDescription] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextPurchaseOrderText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextInternText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextTenderPositionText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextPackingListInvoiceText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextIndentConfirmationText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextLanguage] TEXT NULL;
CREATE OR REPLACE TRIGGER LieferscheinPosition_Insert BEFORE INSERT ON LieferscheinPosition FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER LieferscheinPosition_Update BEFORE UPDATE ON LieferscheinPosition FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

DELIMITER //
-- Writes a new row with the values as sent; the id and row version come back.
CREATE OR REPLACE PROCEDURE CSLA_LieferscheinPosition_Insert(
    IN [Absolute] BOOLEAN,
    IN [AgentColorName] NVARCHAR(255),
    IN [AgentSizeName] NVARCHAR(255),
    IN [ArticleId] BIGINT,
    IN [ArticleNumber] NVARCHAR(255),
    IN [BuyingPriceList] DECIMAL(19,4),
    IN [BuyingPricePosition] DECIMAL(19,4),
    IN [ColorId] BIGINT,
    IN [ContactPersonColorName] NVARCHAR(255),
    IN [ContactPersonSizeName] NVARCHAR(255),
    IN [CustomerColorName] NVARCHAR(255),
    IN [CustomerSizeName] NVARCHAR(255),
    IN [DirectDispatch] BOOLEAN,
    IN [DiscountArticle] BOOLEAN,
    IN [EarlyDeliveryDate] DATETIME,
    IN [HandleLacs] BIGINT,
    IN [HaveBetterment] BOOLEAN,
    IN [HaveSubArticle] BOOLEAN,
    IN [IndentPositionId] BIGINT,
    IN [LatestDeliveryDate] DATETIME,
    IN [LieferscheinId] BIGINT,
    IN [LinkArticleColorSizeId] BIGINT,
    IN [MarginValue] INT,
    IN [MyArticleNumber] NVARCHAR(255),
    IN [ArticleWarning] TEXT,
    IN [ArticleNotice] TEXT,
    IN [ParentArticle] BIGINT,
    IN [PremiumAllowed] BOOLEAN,
    IN [PrintPosition] BOOLEAN,
    IN [PrintPositionOnlyPrice] BOOLEAN,
    IN [SalePercent] DECIMAL(19,4),
    IN [SaleTaxId] INT,
    IN [SaleTaxIsActive] BOOLEAN,
    IN [SelfDefined1] NVARCHAR(255),
    IN [SelfDefined2] NVARCHAR(255),
    IN [SelfDefined3] NVARCHAR(255),
    IN [SellingPriceDiscountType] BOOLEAN,
    IN [SellingPriceDiscountValue] DECIMAL(19,4),
    IN [SellingPriceList] DECIMAL(19,4),
    IN [SellingPricePosition] DECIMAL(19,4),
    IN [ShowBetterment] BOOLEAN,
    IN [SizeId] BIGINT,
    IN [SortNumber] INT,
    IN [SupplierCurrencyId] BIGINT,
    IN [SupplierId] BIGINT,
    IN [SupplierName] NVARCHAR(255),
    IN [SupplierNameAffex] NVARCHAR(255),
    IN [WeightUnitFactor] FLOAT,
    IN [WeightUnitId] INT,
    IN [WeightUnitShow] NVARCHAR(20),
    IN [WeightValue] DECIMAL(19,4),
    IN [CustomerToAppoint] BOOLEAN,
    IN [ToHoldOutForCustomer] BOOLEAN,
    IN [IsTemp] BOOLEAN,
    IN [IsProductionArticle] BOOLEAN,
    IN [IndentPositionBaseId] BIGINT,
    IN [IsExpense] BOOLEAN,
    IN [AddedOnDeliveryNote] BOOLEAN,
    IN [ArticleCountryOfOriginId] INT,
    IN [BuyingPriceBaseQuantityAmount] DECIMAL(19,6),
    IN [BuyingPriceBaseQuantityUnit] VARCHAR(20),
    IN [PurchaseOrderBaseQuantityAmount] DECIMAL(19,6),
    IN [PurchaseOrderBaseQuantityUnit] VARCHAR(20),
    IN [SellingPriceBaseQuantityAmount] DECIMAL(19,6),
    IN [SellingPriceBaseQuantityUnit] VARCHAR(20),
    IN [PackageExpenseUnitAmount] DECIMAL(19,6),
    IN [PackageExpenseUnitUnit] VARCHAR(20),
    IN [QuantityAmount] DECIMAL(19,6),
    IN [QuantityUnit] VARCHAR(20),
    IN [MinimumPurchaseOrderQuantityAmount] DECIMAL(19,6),
    IN [MinimumPurchaseOrderQuantityUnit] VARCHAR(20),
    IN [SupplierCurrencyFactor] DECIMAL(19,6),
    IN [CustomerTextArticleName] TEXT,
    IN [CustomerTextArticleDescription] TEXT,
    IN [CustomerTextInternText] TEXT,
    IN [CustomerTextTenderPositionText] TEXT,
    IN [CustomerTextPackingListInvoiceText] TEXT,
    IN [CustomerTextIndentConfirmationText] TEXT,
    IN [CustomerTextLanguage] TEXT,
    IN [SupplierTextArticleName] TEXT,
    IN [SupplierTextArticleDescription] TEXT,
    IN [SupplierTextInternText] TEXT,
    IN [SupplierTextPurchaseOrderText] TEXT,
    IN [SupplierTextLanguage] TEXT,
    IN [OwnTextArticleName] TEXT,
    IN [OwnTextArticleDescription] TEXT,
    IN [OwnTextPurchaseOrderText] TEXT,
    IN [OwnTextInternText] TEXT,
    IN [OwnTextTenderPositionText] TEXT,
    IN [OwnTextPackingListInvoiceText] TEXT,
    IN [OwnTextIndentConfirmationText] TEXT,
    IN [OwnTextLanguage] TEXT,
    OUT NewLieferscheinPositionId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    INSERT INTO LieferscheinPosition (DateInsert, UpdateTime, [Absolute], [AgentColorName], [AgentSizeName], [ArticleId], [ArticleNumber], [BuyingPriceList], [BuyingPricePosition], [ColorId], [ContactPersonColorName], [ContactPersonSizeName], [CustomerColorName], [CustomerSizeName], [DirectDispatch], [DiscountArticle], [EarlyDeliveryDate], [HandleLacs], [HaveBetterment], [HaveSubArticle], [IndentPositionId], [LatestDeliveryDate], [LieferscheinId], [LinkArticleColorSizeId], [MarginValue], [MyArticleNumber], [ArticleWarning], [ArticleNotice], [ParentArticle], [PremiumAllowed], [PrintPosition], [PrintPositionOnlyPrice], [SalePercent], [SaleTaxId], [SaleTaxIsActive], [SelfDefined1], [SelfDefined2], [SelfDefined3], [SellingPriceDiscountType], [SellingPriceDiscountValue], [SellingPriceList], [SellingPricePosition], [ShowBetterment], [SizeId], [SortNumber], [SupplierCurrencyId], [SupplierId], [SupplierName], [SupplierNameAffex], [WeightUnitFactor], [WeightUnitId], [WeightUnitShow], [WeightValue], [CustomerToAppoint], [ToHoldOutForCustomer], [IsTemp], [IsProductionArticle], [IndentPositionBaseId], [IsExpense], [AddedOnDeliveryNote], [ArticleCountryOfOriginId], [BuyingPriceBaseQuantityAmount], [BuyingPriceBaseQuantityUnit], [PurchaseOrderBaseQuantityAmount], [PurchaseOrderBaseQuantityUnit], [SellingPriceBaseQuantityAmount], [SellingPriceBaseQuantityUnit], [PackageExpenseUnitAmount], [PackageExpenseUnitUnit], [QuantityAmount], [QuantityUnit], [MinimumPurchaseOrderQuantityAmount], [MinimumPurchaseOrderQuantityUnit], [SupplierCurrencyFactor], [CustomerTextArticleName], [CustomerTextArticleDescription], [CustomerTextInternText], [CustomerTextTenderPositionText], [CustomerTextPackingListInvoiceText], [CustomerTextIndentConfirmationText], [CustomerTextLanguage], [SupplierTextArticleName], [SupplierTextArticleDescription], [SupplierTextInternText], [SupplierTextPurchaseOrderText], [SupplierTextLanguage], [OwnTextArticleName], [OwnTextArticleDescription], [OwnTextPurchaseOrderText], [OwnTextInternText], [OwnTextTenderPositionText], [OwnTextPackingListInvoiceText], [OwnTextIndentConfirmationText], [OwnTextLanguage])
    VALUES (NOW(), NOW(), [Absolute], [AgentColorName], [AgentSizeName], [ArticleId], [ArticleNumber], [BuyingPriceList], [BuyingPricePosition], [ColorId], [ContactPersonColorName], [ContactPersonSizeName], [CustomerColorName], [CustomerSizeName], [DirectDispatch], [DiscountArticle], [EarlyDeliveryDate], [HandleLacs], [HaveBetterment], [HaveSubArticle], [IndentPositionId], [LatestDeliveryDate], [LieferscheinId], [LinkArticleColorSizeId], [MarginValue], [MyArticleNumber], [ArticleWarning], [ArticleNotice], [ParentArticle], [PremiumAllowed], [PrintPosition], [PrintPositionOnlyPrice], [SalePercent], [SaleTaxId], [SaleTaxIsActive], [SelfDefined1], [SelfDefined2], [SelfDefined3], [SellingPriceDiscountType], [SellingPriceDiscountValue], [SellingPriceList], [SellingPricePosition], [ShowBetterment], [SizeId], [SortNumber], [SupplierCurrencyId], [SupplierId], [SupplierName], [SupplierNameAffex], [WeightUnitFactor], [WeightUnitId], [WeightUnitShow], [WeightValue], [CustomerToAppoint], [ToHoldOutForCustomer], [IsTemp], [IsProductionArticle], [IndentPositionBaseId], [IsExpense], [AddedOnDeliveryNote], [ArticleCountryOfOriginId], [BuyingPriceBaseQuantityAmount], [BuyingPriceBaseQuantityUnit], [PurchaseOrderBaseQuantityAmount], [PurchaseOrderBaseQuantityUnit], [SellingPriceBaseQuantityAmount], [SellingPriceBaseQuantityUnit], [PackageExpenseUnitAmount], [PackageExpenseUnitUnit], [QuantityAmount], [QuantityUnit], [MinimumPurchaseOrderQuantityAmount], [MinimumPurchaseOrderQuantityUnit], [SupplierCurrencyFactor], [CustomerTextArticleName], [CustomerTextArticleDescription], [CustomerTextInternText], [CustomerTextTenderPositionText], [CustomerTextPackingListInvoiceText], [CustomerTextIndentConfirmationText], [CustomerTextLanguage], [SupplierTextArticleName], [SupplierTextArticleDescription], [SupplierTextInternText], [SupplierTextPurchaseOrderText], [SupplierTextLanguage], [OwnTextArticleName], [OwnTextArticleDescription], [OwnTextPurchaseOrderText], [OwnTextInternText], [OwnTextTenderPositionText], [OwnTextPackingListInvoiceText], [OwnTextIndentConfirmationText], [OwnTextLanguage]);
    SET NewLieferscheinPositionId = LAST_INSERT_ID();
    SELECT t.[TIMESTAMP] INTO NewTIMESTAMP FROM LieferscheinPosition t WHERE t.LieferscheinPositionId = NewLieferscheinPositionId;
END//
DELIMITER ;
ALTER TABLE LieferscheinBetterment ADD COLUMN IF NOT EXISTS DateInsert DATETIME NULL, ADD COLUMN IF NOT EXISTS UpdateTime DATETIME NULL,
    ADD COLUMN IF NOT EXISTS [TIMESTAMP] BINARY(8) NULL,
    ADD COLUMN IF NOT EXISTS [AgentColorName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [AgentSizeName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [ArticleId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [ArticleNumber] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [BettermenpositionId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [BettermentDetailsLinkLacsPositionId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [BettermentTime] INT NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPriceList] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPricePosition] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [ColorId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [ContactPersonColorName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [ContactPersonSizeName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerColorName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerSizeName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [DetailsId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [DirectDispatch] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [DiscountArticle] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [MarginValue] INT NULL,
    ADD COLUMN IF NOT EXISTS [MyArticleNumber] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [ArticleWarning] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [ArticleNotice] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [PremiumAllowed] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [PrintPosition] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [PrintPositionOnlyPrice] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [Relay] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [RelayComplete] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SalePercent] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [SaleTaxId] INT NULL,
    ADD COLUMN IF NOT EXISTS [SaleTaxIsActive] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SelfDefined1] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SelfDefined2] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SelfDefined3] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceDiscountType] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceDiscountValue] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceList] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPricePosition] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [SetupCostDescription] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SetupCostEK] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [SetupCostVK] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [ShowBetterment] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SizeId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [SortNumber] INT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SupplierNameAffex] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [RelayEK] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPriceBaseQuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPriceBaseQuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [PurchaseOrderBaseQuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [PurchaseOrderBaseQuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceBaseQuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceBaseQuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [QuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [QuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [RatioToPositionNumeratorAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [RatioToPositionNumeratorUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [RatioToPositionDenominatorAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [RatioToPositionDenominatorUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [SupplierCurrencyId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierCurrencyFactor] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [BelongsToResultRoundDigits] INT NULL,
    ADD COLUMN IF NOT EXISTS [BelongsToQuantityTypeName] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextArticleName] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextArticleDescription] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextInternText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextTenderPositionText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextPackingListInvoiceText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextIndentConfirmationText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTextLanguage] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierTextArticleName] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierTextArticleDescription] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierTextInternText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierTextPurchaseOrderText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierTextLanguage] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextArticleName] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextArticleDescription] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextPurchaseOrderText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextInternText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextTenderPositionText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextPackingListInvoiceText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextIndentConfirmationText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextLanguage] TEXT NULL;
CREATE OR REPLACE TRIGGER LieferscheinBetterment_Insert BEFORE INSERT ON LieferscheinBetterment FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER LieferscheinBetterment_Update BEFORE UPDATE ON LieferscheinBetterment FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

DELIMITER //
-- Writes a new row with the values as sent; the id and row version come back.
CREATE OR REPLACE PROCEDURE CSLA_LieferscheinBetterment_Insert(
    IN [AgentColorName] NVARCHAR(255),
    IN [AgentSizeName] NVARCHAR(255),
    IN [ArticleId] BIGINT,
    IN [ArticleNumber] NVARCHAR(255),
    IN [BettermenpositionId] BIGINT,
    IN [BettermentDetailsLinkLacsPositionId] BIGINT,
    IN [BettermentTime] INT,
    IN [BuyingPriceList] DECIMAL(19,4),
    IN [BuyingPricePosition] DECIMAL(19,4),
    IN [ColorId] BIGINT,
    IN [ContactPersonColorName] NVARCHAR(255),
    IN [ContactPersonSizeName] NVARCHAR(255),
    IN [CustomerColorName] NVARCHAR(255),
    IN [CustomerSizeName] NVARCHAR(255),
    IN [DetailsId] BIGINT,
    IN [DirectDispatch] BOOLEAN,
    IN [DiscountArticle] BOOLEAN,
    IN [LieferscheinPositionId] BIGINT,
    IN [LinkArticleColorSizeId] BIGINT,
    IN [MarginValue] INT,
    IN [MyArticleNumber] NVARCHAR(255),
    IN [ArticleWarning] TEXT,
    IN [ArticleNotice] TEXT,
    IN [PremiumAllowed] BOOLEAN,
    IN [PrintPosition] BOOLEAN,
    IN [PrintPositionOnlyPrice] BOOLEAN,
    IN [Relay] NVARCHAR(255),
    IN [RelayComplete] BOOLEAN,
    IN [SalePercent] DECIMAL(19,4),
    IN [SaleTaxId] INT,
    IN [SaleTaxIsActive] BOOLEAN,
    IN [SelfDefined1] NVARCHAR(255),
    IN [SelfDefined2] NVARCHAR(255),
    IN [SelfDefined3] NVARCHAR(255),
    IN [SellingPriceDiscountType] BOOLEAN,
    IN [SellingPriceDiscountValue] DECIMAL(19,4),
    IN [SellingPriceList] DECIMAL(19,4),
    IN [SellingPricePosition] DECIMAL(19,4),
    IN [SetupCostDescription] TEXT,
    IN [SetupCostEK] DECIMAL(19,4),
    IN [SetupCostVK] DECIMAL(19,4),
    IN [ShowBetterment] BOOLEAN,
    IN [SizeId] BIGINT,
    IN [SortNumber] INT,
    IN [SupplierId] BIGINT,
    IN [SupplierName] NVARCHAR(255),
    IN [SupplierNameAffex] NVARCHAR(255),
    IN [RelayEK] NVARCHAR(255),
    IN [BuyingPriceBaseQuantityAmount] DECIMAL(19,6),
    IN [BuyingPriceBaseQuantityUnit] VARCHAR(20),
    IN [PurchaseOrderBaseQuantityAmount] DECIMAL(19,6),
    IN [PurchaseOrderBaseQuantityUnit] VARCHAR(20),
    IN [SellingPriceBaseQuantityAmount] DECIMAL(19,6),
    IN [SellingPriceBaseQuantityUnit] VARCHAR(20),
    IN [QuantityAmount] DECIMAL(19,6),
    IN [QuantityUnit] VARCHAR(20),
    IN [RatioToPositionNumeratorAmount] DECIMAL(19,6),
    IN [RatioToPositionNumeratorUnit] VARCHAR(20),
    IN [RatioToPositionDenominatorAmount] DECIMAL(19,6),
    IN [RatioToPositionDenominatorUnit] VARCHAR(20),
    IN [SupplierCurrencyId] BIGINT,
    IN [SupplierCurrencyFactor] DECIMAL(19,6),
    IN [BelongsToResultRoundDigits] INT,
    IN [BelongsToQuantityTypeName] VARCHAR(20),
    IN [CustomerTextArticleName] TEXT,
    IN [CustomerTextArticleDescription] TEXT,
    IN [CustomerTextInternText] TEXT,
    IN [CustomerTextTenderPositionText] TEXT,
    IN [CustomerTextPackingListInvoiceText] TEXT,
    IN [CustomerTextIndentConfirmationText] TEXT,
    IN [CustomerTextLanguage] TEXT,
    IN [SupplierTextArticleName] TEXT,
    IN [SupplierTextArticleDescription] TEXT,
    IN [SupplierTextInternText] TEXT,
    IN [SupplierTextPurchaseOrderText] TEXT,
    IN [SupplierTextLanguage] TEXT,
    IN [OwnTextArticleName] TEXT,
    IN [OwnTextArticleDescription] TEXT,
    IN [OwnTextPurchaseOrderText] TEXT,
    IN [OwnTextInternText] TEXT,
    IN [OwnTextTenderPositionText] TEXT,
    IN [OwnTextPackingListInvoiceText] TEXT,
    IN [OwnTextIndentConfirmationText] TEXT,
    IN [OwnTextLanguage] TEXT,
    OUT NewLieferscheinBettermentId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    INSERT INTO LieferscheinBetterment (DateInsert, UpdateTime, [AgentColorName], [AgentSizeName], [ArticleId], [ArticleNumber], [BettermenpositionId], [BettermentDetailsLinkLacsPositionId], [BettermentTime], [BuyingPriceList], [BuyingPricePosition], [ColorId], [ContactPersonColorName], [ContactPersonSizeName], [CustomerColorName], [CustomerSizeName], [DetailsId], [DirectDispatch], [DiscountArticle], [LieferscheinPositionId], [LinkArticleColorSizeId], [MarginValue], [MyArticleNumber], [ArticleWarning], [ArticleNotice], [PremiumAllowed], [PrintPosition], [PrintPositionOnlyPrice], [Relay], [RelayComplete], [SalePercent], [SaleTaxId], [SaleTaxIsActive], [SelfDefined1], [SelfDefined2], [SelfDefined3], [SellingPriceDiscountType], [SellingPriceDiscountValue], [SellingPriceList], [SellingPricePosition], [SetupCostDescription], [SetupCostEK], [SetupCostVK], [ShowBetterment], [SizeId], [SortNumber], [SupplierId], [SupplierName], [SupplierNameAffex], [RelayEK], [BuyingPriceBaseQuantityAmount], [BuyingPriceBaseQuantityUnit], [PurchaseOrderBaseQuantityAmount], [PurchaseOrderBaseQuantityUnit], [SellingPriceBaseQuantityAmount], [SellingPriceBaseQuantityUnit], [QuantityAmount], [QuantityUnit], [RatioToPositionNumeratorAmount], [RatioToPositionNumeratorUnit], [RatioToPositionDenominatorAmount], [RatioToPositionDenominatorUnit], [SupplierCurrencyId], [SupplierCurrencyFactor], [BelongsToResultRoundDigits], [BelongsToQuantityTypeName], [CustomerTextArticleName], [CustomerTextArticleDescription], [CustomerTextInternText], [CustomerTextTenderPositionText], [CustomerTextPackingListInvoiceText], [CustomerTextIndentConfirmationText], [CustomerTextLanguage], [SupplierTextArticleName], [SupplierTextArticleDescription], [SupplierTextInternText], [SupplierTextPurchaseOrderText], [SupplierTextLanguage], [OwnTextArticleName], [OwnTextArticleDescription], [OwnTextPurchaseOrderText], [OwnTextInternText], [OwnTextTenderPositionText], [OwnTextPackingListInvoiceText], [OwnTextIndentConfirmationText], [OwnTextLanguage])
    VALUES (NOW(), NOW(), [AgentColorName], [AgentSizeName], [ArticleId], [ArticleNumber], [BettermenpositionId], [BettermentDetailsLinkLacsPositionId], [BettermentTime], [BuyingPriceList], [BuyingPricePosition], [ColorId], [ContactPersonColorName], [ContactPersonSizeName], [CustomerColorName], [CustomerSizeName], [DetailsId], [DirectDispatch], [DiscountArticle], [LieferscheinPositionId], [LinkArticleColorSizeId], [MarginValue], [MyArticleNumber], [ArticleWarning], [ArticleNotice], [PremiumAllowed], [PrintPosition], [PrintPositionOnlyPrice], [Relay], [RelayComplete], [SalePercent], [SaleTaxId], [SaleTaxIsActive], [SelfDefined1], [SelfDefined2], [SelfDefined3], [SellingPriceDiscountType], [SellingPriceDiscountValue], [SellingPriceList], [SellingPricePosition], [SetupCostDescription], [SetupCostEK], [SetupCostVK], [ShowBetterment], [SizeId], [SortNumber], [SupplierId], [SupplierName], [SupplierNameAffex], [RelayEK], [BuyingPriceBaseQuantityAmount], [BuyingPriceBaseQuantityUnit], [PurchaseOrderBaseQuantityAmount], [PurchaseOrderBaseQuantityUnit], [SellingPriceBaseQuantityAmount], [SellingPriceBaseQuantityUnit], [QuantityAmount], [QuantityUnit], [RatioToPositionNumeratorAmount], [RatioToPositionNumeratorUnit], [RatioToPositionDenominatorAmount], [RatioToPositionDenominatorUnit], [SupplierCurrencyId], [SupplierCurrencyFactor], [BelongsToResultRoundDigits], [BelongsToQuantityTypeName], [CustomerTextArticleName], [CustomerTextArticleDescription], [CustomerTextInternText], [CustomerTextTenderPositionText], [CustomerTextPackingListInvoiceText], [CustomerTextIndentConfirmationText], [CustomerTextLanguage], [SupplierTextArticleName], [SupplierTextArticleDescription], [SupplierTextInternText], [SupplierTextPurchaseOrderText], [SupplierTextLanguage], [OwnTextArticleName], [OwnTextArticleDescription], [OwnTextPurchaseOrderText], [OwnTextInternText], [OwnTextTenderPositionText], [OwnTextPackingListInvoiceText], [OwnTextIndentConfirmationText], [OwnTextLanguage]);
    SET NewLieferscheinBettermentId = LAST_INSERT_ID();
    SELECT t.[TIMESTAMP] INTO NewTIMESTAMP FROM LieferscheinBetterment t WHERE t.LieferscheinBettermentId = NewLieferscheinBettermentId;
END//
DELIMITER ;
CREATE TABLE IF NOT EXISTS DeliveryPackage (
    DeliveryPackageId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    LieferscheinId BIGINT NOT NULL,
    Height INT NOT NULL DEFAULT 0, Wide INT NOT NULL DEFAULT 0, [Length] INT NOT NULL DEFAULT 0, Weight INT NOT NULL DEFAULT 0,
    ContentDescription NVARCHAR(255) NULL, Purpose NVARCHAR(255) NULL,
    CashOnDeliveryAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
    TrackingId NVARCHAR(255) NULL, TrackingAddition NVARCHAR(255) NULL, TrackingUrl NVARCHAR(500) NULL,
    KEY IX_DeliveryPackage_LieferscheinId (LieferscheinId)
);
CREATE TABLE IF NOT EXISTS DeliveryPackageArticle (
    DeliveryPackageArticleId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    DeliveryPackageId BIGINT NOT NULL,
    LieferscheinPositionId BIGINT NOT NULL,
    QuantityAmount DECIMAL(19,6) NULL, QuantityUnit VARCHAR(20) NULL,
    KEY IX_DeliveryPackageArticle_DeliveryPackageId (DeliveryPackageId)
);

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Lieferschein_Insert(
    IN [AgentFirstName] NVARCHAR(80),
    IN [AgentId] BIGINT,
    IN [AgentLanguageId] NVARCHAR(15),
    IN [AgentLastName] NVARCHAR(80),
    IN [BuyingPrice] DECIMAL(19,4),
    IN [CreatorFirstName] NVARCHAR(80),
    IN [CreatorId] BIGINT,
    IN [CreatorLastName] NVARCHAR(80),
    IN [CustomerCreditTotal] DECIMAL(19,4),
    IN [CustomerDBCurrencyCopyId] BIGINT,
    IN [CustomerId] BIGINT,
    IN [CustomerLanguageId] NVARCHAR(15),
    IN [CustomerName] NVARCHAR(255),
    IN [CustomerNameAffex] NVARCHAR(255),
    IN [CustomerWarning] TEXT,
    IN [CustomerNotice] TEXT,
    IN [CustomerText] TEXT,
    IN [DebitorNumber] BIGINT,
    IN [DeliveryTermId] BIGINT,
    IN [Description] NVARCHAR(200),
    IN [DiscountType] BOOLEAN,
    IN [DiscountValue] DECIMAL(19,4),
    IN [DispatchPrimaryReferenceType] INT,
    IN [DispatchTargetId] BIGINT,
    IN [DispatchTypeDescription] NVARCHAR(200),
    IN [DispatchTypeId] BIGINT,
    IN [DispatchTypeShow] NVARCHAR(10),
    IN [DispatchTypeUpdateTime] DATETIME,
    IN [FaxContactDetailId] BIGINT,
    IN [FaxValue] NVARCHAR(75),
    IN [FooterText] TEXT,
    IN [HeaderText] TEXT,
    IN [HomePageContactDetailId] BIGINT,
    IN [HomePageValue] NVARCHAR(75),
    IN [IndentId] BIGINT,
    IN [LieferscheinNumberPrefix] NVARCHAR(30),
    IN [LieferscheinNumberSuffix] NVARCHAR(30),
    IN [LieferscheinSuccessor] BOOLEAN,
    IN [MobilContactDetailId] BIGINT,
    IN [MobilValue] NVARCHAR(75),
    IN [Warning] TEXT,
    IN [Notice] TEXT,
    IN [OwnText] TEXT,
    IN [PackingListId] BIGINT,
    IN [PhoneContactDetailId] BIGINT,
    IN [PhoneValue] NVARCHAR(75),
    IN [PostPrimaryReferenceType] INT,
    IN [PostTargetId] BIGINT,
    IN [SellingPrice] DECIMAL(19,4),
    IN [Show] NVARCHAR(10),
    IN [SkypeContactDetailId] BIGINT,
    IN [SkypeValue] NVARCHAR(75),
    IN [StorageLocationId] INT,
    IN [WishDeliveryDate] DATETIME,
    IN [Colli] NVARCHAR(255),
    IN [TotalWeight] NVARCHAR(255),
    IN [TrackingNumber] NVARCHAR(255),
    IN [SaleTaxFree] BOOLEAN,
    IN [CustomerTaxId] NVARCHAR(30),
    IN [JobReference] NVARCHAR(255),
    IN [DeliveryNotice] NVARCHAR(255),
    IN [ContactNotice] NVARCHAR(255),
    IN [NumberRangeId] CHAR(36),
    OUT NewLieferscheinId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    DECLARE number BIGINT;
    SELECT IFNULL(MAX(l.LieferscheinNumber), 0) + 1 INTO number FROM Lieferschein l;
    INSERT INTO Lieferschein (LieferscheinNumber, DateInsert, UpdateTime, [AgentFirstName], [AgentId], [AgentLanguageId], [AgentLastName], [BuyingPrice], [CreatorFirstName], [CreatorId], [CreatorLastName], [CustomerCreditTotal], [CustomerDBCurrencyCopyId], [CustomerId], [CustomerLanguageId], [CustomerName], [CustomerNameAffex], [CustomerWarning], [CustomerNotice], [CustomerText], [DebitorNumber], [DeliveryTermId], [Description], [DiscountType], [DiscountValue], [DispatchPrimaryReferenceType], [DispatchTargetId], [DispatchTypeDescription], [DispatchTypeId], [DispatchTypeShow], [DispatchTypeUpdateTime], [FaxContactDetailId], [FaxValue], [FooterText], [HeaderText], [HomePageContactDetailId], [HomePageValue], [IndentId], [LieferscheinNumberPrefix], [LieferscheinNumberSuffix], [LieferscheinSuccessor], [MobilContactDetailId], [MobilValue], [Warning], [Notice], [OwnText], [PackingListId], [PhoneContactDetailId], [PhoneValue], [PostPrimaryReferenceType], [PostTargetId], [SellingPrice], [Show], [SkypeContactDetailId], [SkypeValue], [StorageLocationId], [WishDeliveryDate], [Colli], [TotalWeight], [TrackingNumber], [SaleTaxFree], [CustomerTaxId], [JobReference], [DeliveryNotice], [ContactNotice], [NumberRangeId])
    VALUES (number, NOW(), NOW(), [AgentFirstName], [AgentId], [AgentLanguageId], [AgentLastName], [BuyingPrice], [CreatorFirstName], [CreatorId], [CreatorLastName], [CustomerCreditTotal], [CustomerDBCurrencyCopyId], [CustomerId], [CustomerLanguageId], [CustomerName], [CustomerNameAffex], [CustomerWarning], [CustomerNotice], [CustomerText], [DebitorNumber], [DeliveryTermId], [Description], [DiscountType], [DiscountValue], [DispatchPrimaryReferenceType], [DispatchTargetId], [DispatchTypeDescription], [DispatchTypeId], [DispatchTypeShow], [DispatchTypeUpdateTime], [FaxContactDetailId], [FaxValue], [FooterText], [HeaderText], [HomePageContactDetailId], [HomePageValue], [IndentId], [LieferscheinNumberPrefix], [LieferscheinNumberSuffix], [LieferscheinSuccessor], [MobilContactDetailId], [MobilValue], [Warning], [Notice], [OwnText], [PackingListId], [PhoneContactDetailId], [PhoneValue], [PostPrimaryReferenceType], [PostTargetId], [SellingPrice], [Show], [SkypeContactDetailId], [SkypeValue], [StorageLocationId], [WishDeliveryDate], [Colli], [TotalWeight], [TrackingNumber], [SaleTaxFree], [CustomerTaxId], [JobReference], [DeliveryNotice], [ContactNotice], [NumberRangeId]);
    SET NewLieferscheinId = LAST_INSERT_ID();
    SELECT l.[TIMESTAMP] INTO NewTIMESTAMP FROM Lieferschein l WHERE l.LieferscheinId = NewLieferscheinId;
END//

-- The delivery note (columns in the order FetchObject reads them), its positions, an unread set,
-- the betterments, the address and the packages with their articles.
CREATE OR REPLACE PROCEDURE CSLA_Lieferschein_GetDetailsById(IN LieferscheinId BIGINT)
BEGIN
    SELECT l.LieferscheinId, l.DispatchTargetId, l.DispatchPrimaryReferenceType, l.PostTargetId, l.PostPrimaryReferenceType,
        l.AgentFirstName, l.AgentId, l.AgentLanguageId, l.AgentLastName, l.BuyingPrice, l.CreatorFirstName, l.CreatorId,
        l.CreatorLastName, l.CustomerCreditTotal, l.CustomerDBCurrencyCopyId, l.CustomerId, l.CustomerLanguageId, l.CustomerName,
        l.CustomerNameAffex, l.CustomerWarning, l.CustomerNotice, l.CustomerText, l.DateInsert, l.DebitorNumber, l.[Description],
        l.DeliveryTermId, l.[Show], l.DiscountType, l.DiscountValue, l.DispatchTypeDescription, l.DispatchTypeId, l.DispatchTypeShow,
        l.DispatchTypeUpdateTime, l.FaxContactDetailId, l.FaxValue, l.FooterText, l.hasBeenPrinted, l.HeaderText,
        l.HomePageContactDetailId, l.HomePageValue, l.IndentId, l.InvoiceId, l.IsCanceled, l.IsClosed, l.LieferscheinNumber,
        l.LieferscheinNumberPrefix, l.LieferscheinNumberSuffix, l.LieferscheinSuccessor, l.MobilContactDetailId, l.MobilValue,
        l.Warning, l.Notice, l.OwnText, l.PackingListId, l.PhoneContactDetailId, l.PhoneValue, l.SellingPrice, l.SkypeContactDetailId,
        l.SkypeValue, l.StorageLocationId, l.[TIMESTAMP], l.WishDeliveryDate, l.Colli, l.TotalWeight, l.TrackingNumber, l.SaleTaxFree,
        l.ExportDate, l.CustomerTaxId, l.JobReference, l.DeliveryNotice, l.ContactNotice, l.NumberRangeId
    FROM Lieferschein l WHERE l.LieferscheinId = LieferscheinId;
    SELECT p.*, c.DialogSign AS SupplierCurrencyDialogSign FROM LieferscheinPosition p LEFT JOIN Currency c ON c.CurrencyId = p.SupplierCurrencyId
    WHERE p.LieferscheinId = LieferscheinId ORDER BY p.SortNumber;
    SELECT NULL FROM DUAL WHERE FALSE;
    SELECT b.*, c.DialogSign AS SupplierCurrencyDialogSign FROM LieferscheinBetterment b
        JOIN LieferscheinPosition p ON p.LieferscheinPositionId = b.LieferscheinPositionId LEFT JOIN Currency c ON c.CurrencyId = b.SupplierCurrencyId
    WHERE p.LieferscheinId = LieferscheinId ORDER BY b.SortNumber;
    SELECT a.* FROM OrderDeliveryNoteAddress a WHERE a.OwnerId = LieferscheinId AND a.OwnerType = 35;
    SELECT d.* FROM DeliveryPackage d WHERE d.LieferscheinId = LieferscheinId;
    SELECT a.* FROM DeliveryPackageArticle a JOIN DeliveryPackage d ON d.DeliveryPackageId = a.DeliveryPackageId
    WHERE d.LieferscheinId = LieferscheinId ORDER BY a.DeliveryPackageArticleId;
END//
DELIMITER ;

-- Advance invoices: the columns the insert writes and the fetch reads, their payment modes and
-- the view of their links to final invoices.
ALTER TABLE AdvancedInvoice ADD COLUMN IF NOT EXISTS [AdvancedInvoiceType] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [AdvancedInvoiceValue] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [CreatorFirstName] NVARCHAR(80) NULL,
    ADD COLUMN IF NOT EXISTS [CreatorId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [CreatorLastName] NVARCHAR(80) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerDebitorNumber] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerLanguageId] NVARCHAR(15) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerName] NVARCHAR(80) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerNameAffex] NVARCHAR(80) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerPhoneContactDetailId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerPhoneContactDetailValue] NVARCHAR(75) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerSalesTax] NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [FooterText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [HeaderText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [IndentNumberPrefix] NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [IndentNumberSuffix] NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [IndentSellingPrice] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [InvoiceNumberPrefix] NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [InvoiceNumberSuffix] NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [InvoiceSaleTaxPercent] DECIMAL(5,2) NULL,
    ADD COLUMN IF NOT EXISTS [InvoiceSellingPrice] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [InvoiceSellingPriceWithTax] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [CustomerWarning] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerNotice] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [DateInsert] DATETIME NULL,
    ADD COLUMN IF NOT EXISTS [PaymentDueDate] DATETIME NULL,
    ADD COLUMN IF NOT EXISTS [AlternatePaymentDebitorSalesTax] NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [AlternatePaymentDebitorNumber] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerTaxId] NVARCHAR(30) NULL,
    ADD COLUMN IF NOT EXISTS [AgentId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [AgentFirstName] NVARCHAR(80) NULL,
    ADD COLUMN IF NOT EXISTS [AgentLastName] NVARCHAR(80) NULL,
    ADD COLUMN IF NOT EXISTS [DeliveryCountryId] INT NULL,
    ADD COLUMN IF NOT EXISTS [StorageLocationId] INT NULL,
    ADD COLUMN IF NOT EXISTS [JobReference] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [DeliveryNotice] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [ContactNotice] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [PaymentModeString] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerCurrencyId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [CustomerCurrencyFactor] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [NumberRangeId] CHAR(36) NULL,
    ADD COLUMN IF NOT EXISTS [IndentAdministrativeUserId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [BankAccountOwner] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [BankAccountIBAN] NVARCHAR(34) NULL,
    ADD COLUMN IF NOT EXISTS [BankAccountBIC] NVARCHAR(11) NULL;
ALTER TABLE AdvancedInvoice ADD COLUMN IF NOT EXISTS UpdateTime DATETIME NULL, ADD COLUMN IF NOT EXISTS ExportDate DATETIME NULL,
    ADD COLUMN IF NOT EXISTS ExportNumber NVARCHAR(50) NULL, ADD COLUMN IF NOT EXISTS hasBeenPrinted BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SellingPrice DECIMAL(19,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS SellingPriceWithTax DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS [TIMESTAMP] BINARY(8) NULL;
CREATE OR REPLACE TRIGGER AdvancedInvoice_Insert BEFORE INSERT ON AdvancedInvoice FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER AdvancedInvoice_Update BEFORE UPDATE ON AdvancedInvoice FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS AdvancedInvoicePaymentMode (
    AdvancedInvoicePaymentModeId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    AdvancedInvoiceId BIGINT NOT NULL,
    PaymentModeId BIGINT NULL,
    PaymentTarget TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Skonto TINYINT UNSIGNED NOT NULL DEFAULT 0,
    [Show] NVARCHAR(20) NULL,
    Description NVARCHAR(255) NULL,
    UseOwnShowValue BOOLEAN NOT NULL DEFAULT 0,
    Deposit DECIMAL(19,4) NOT NULL DEFAULT 0,
    [TIMESTAMP] BINARY(8) NULL,
    KEY IX_AdvancedInvoicePaymentMode_AdvancedInvoiceId (AdvancedInvoiceId)
);
CREATE OR REPLACE TRIGGER AdvancedInvoicePaymentMode_Insert BEFORE INSERT ON AdvancedInvoicePaymentMode FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER AdvancedInvoicePaymentMode_Update BEFORE UPDATE ON AdvancedInvoicePaymentMode FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
ALTER TABLE LinkInvoiceAdvancedInvoice ADD COLUMN IF NOT EXISTS AdvancedInvoiceSellingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS AdvancedInvoiceSaleTaxPercent DECIMAL(5,2) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS UsedSellingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS AdvancedInvoiceIsStorno BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS InvoiceIsStorno BOOLEAN NOT NULL DEFAULT 0;
CREATE OR REPLACE VIEW LinkInvoiceAdvancedInvoiceView AS
SELECT l.InvoiceId, l.AdvancedInvoiceId, l.AdvancedInvoiceSellingPrice, l.AdvancedInvoiceSaleTaxPercent, l.UsedSellingPrice,
    l.AdvancedInvoiceIsStorno, l.InvoiceIsStorno, a.InvoiceNumberSuffix AS AdvancedInvoiceNumberSuffix, a.InvoiceNumber AS AdvancedInvoiceNumber,
    a.InvoiceNumberPrefix AS AdvancedInvoiceNumberPrefix, i.InvoiceNumberSuffix, i.InvoiceNumber, i.InvoiceNumberPrefix, a.IndentId,
    a.InvoiceSellingPrice, a.InvoiceSellingPriceWithTax
FROM LinkInvoiceAdvancedInvoice l JOIN AdvancedInvoice a ON a.AdvancedInvoiceId = l.AdvancedInvoiceId
    LEFT JOIN Invoice i ON i.InvoiceId = l.InvoiceId;

DELIMITER //
-- Writes a new advance invoice (or its reversal); the number continues the advance invoice numbers.
CREATE OR REPLACE PROCEDURE CSLA_AdvancedInvoice_Insert(IN [AdvancedInvoiceType] BOOLEAN,
    IN [AdvancedInvoiceValue] DECIMAL(19,4),
    IN [CreatorFirstName] NVARCHAR(80),
    IN [CreatorId] BIGINT,
    IN [CreatorLastName] NVARCHAR(80),
    IN [CustomerDebitorNumber] BIGINT,
    IN [CustomerId] BIGINT,
    IN [CustomerLanguageId] NVARCHAR(15),
    IN [CustomerName] NVARCHAR(80),
    IN [CustomerNameAffex] NVARCHAR(80),
    IN [CustomerPhoneContactDetailId] BIGINT,
    IN [CustomerPhoneContactDetailValue] NVARCHAR(75),
    IN [CustomerSalesTax] NVARCHAR(20),
    IN [CustomerText] TEXT,
    IN [FooterText] TEXT,
    IN [HeaderText] TEXT,
    IN [IndentId] BIGINT,
    IN [IndentNumberPrefix] NVARCHAR(20),
    IN [IndentNumberSuffix] NVARCHAR(20),
    IN [IndentSellingPrice] DECIMAL(19,4),
    IN [IndentNumber] BIGINT,
    IN [InvoiceNumberPrefix] NVARCHAR(20),
    IN [InvoiceNumberSuffix] NVARCHAR(20),
    IN [InvoiceSaleTaxPercent] DECIMAL(5,2),
    IN [InvoiceSellingPrice] DECIMAL(19,4),
    IN [InvoiceSellingPriceWithTax] DECIMAL(19,4),
    IN [Warning] TEXT,
    IN [Notice] TEXT,
    IN [CustomerWarning] TEXT,
    IN [CustomerNotice] TEXT,
    IN [OwnText] TEXT,
    IN [StornoInvoiceId] BIGINT,
    IN [StornoInvoiceNumberFull] TEXT,
    IN [IsStorno] BOOLEAN,
    IN [IsClosed] BOOLEAN,
    IN [DateInsert] DATETIME,
    IN [PaymentDueDate] DATETIME,
    IN [AlternatePaymentDebitorSalesTax] NVARCHAR(20),
    IN [AlternatePaymentDebitorNumber] BIGINT,
    IN [CustomerTaxId] NVARCHAR(30),
    IN [AgentId] BIGINT,
    IN [AgentFirstName] NVARCHAR(80),
    IN [AgentLastName] NVARCHAR(80),
    IN [DeliveryCountryId] INT,
    IN [StorageLocationId] INT,
    IN [JobReference] NVARCHAR(255),
    IN [DeliveryNotice] NVARCHAR(255),
    IN [ContactNotice] NVARCHAR(255),
    IN [PaymentModeString] TEXT,
    IN [CustomerCurrencyId] BIGINT,
    IN [CustomerCurrencyFactor] DECIMAL(19,6),
    IN [NumberRangeId] CHAR(36),
    IN [IndentAdministrativeUserId] BIGINT,
    IN [BankAccountOwner] NVARCHAR(255),
    IN [BankAccountIBAN] NVARCHAR(34),
    IN [BankAccountBIC] NVARCHAR(11),
    OUT NewAdvancedInvoiceId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    DECLARE number BIGINT;
    SELECT IFNULL(MAX(a.InvoiceNumber), 0) + 1 INTO number FROM AdvancedInvoice a;
    INSERT INTO AdvancedInvoice (InvoiceNumber, UpdateTime, SellingPrice, SellingPriceWithTax, [AdvancedInvoiceType], [AdvancedInvoiceValue], [CreatorFirstName], [CreatorId], [CreatorLastName], [CustomerDebitorNumber], [CustomerId], [CustomerLanguageId], [CustomerName], [CustomerNameAffex], [CustomerPhoneContactDetailId], [CustomerPhoneContactDetailValue], [CustomerSalesTax], [CustomerText], [FooterText], [HeaderText], [IndentId], [IndentNumberPrefix], [IndentNumberSuffix], [IndentSellingPrice], [IndentNumber], [InvoiceNumberPrefix], [InvoiceNumberSuffix], [InvoiceSaleTaxPercent], [InvoiceSellingPrice], [InvoiceSellingPriceWithTax], [Warning], [Notice], [CustomerWarning], [CustomerNotice], [OwnText], [StornoInvoiceId], [StornoInvoiceNumberFull], [IsStorno], [IsClosed], [DateInsert], [PaymentDueDate], [AlternatePaymentDebitorSalesTax], [AlternatePaymentDebitorNumber], [CustomerTaxId], [AgentId], [AgentFirstName], [AgentLastName], [DeliveryCountryId], [StorageLocationId], [JobReference], [DeliveryNotice], [ContactNotice], [PaymentModeString], [CustomerCurrencyId], [CustomerCurrencyFactor], [NumberRangeId], [IndentAdministrativeUserId], [BankAccountOwner], [BankAccountIBAN], [BankAccountBIC])
    VALUES (number, NOW(), InvoiceSellingPrice, InvoiceSellingPriceWithTax, [AdvancedInvoiceType], [AdvancedInvoiceValue], [CreatorFirstName], [CreatorId], [CreatorLastName], [CustomerDebitorNumber], [CustomerId], [CustomerLanguageId], [CustomerName], [CustomerNameAffex], [CustomerPhoneContactDetailId], [CustomerPhoneContactDetailValue], [CustomerSalesTax], [CustomerText], [FooterText], [HeaderText], [IndentId], [IndentNumberPrefix], [IndentNumberSuffix], [IndentSellingPrice], [IndentNumber], [InvoiceNumberPrefix], [InvoiceNumberSuffix], [InvoiceSaleTaxPercent], [InvoiceSellingPrice], [InvoiceSellingPriceWithTax], [Warning], [Notice], [CustomerWarning], [CustomerNotice], [OwnText], [StornoInvoiceId], [StornoInvoiceNumberFull], [IsStorno], [IsClosed], [DateInsert], [PaymentDueDate], [AlternatePaymentDebitorSalesTax], [AlternatePaymentDebitorNumber], [CustomerTaxId], [AgentId], [AgentFirstName], [AgentLastName], [DeliveryCountryId], [StorageLocationId], [JobReference], [DeliveryNotice], [ContactNotice], [PaymentModeString], [CustomerCurrencyId], [CustomerCurrencyFactor], [NumberRangeId], [IndentAdministrativeUserId], [BankAccountOwner], [BankAccountIBAN], [BankAccountBIC]);
    SET NewAdvancedInvoiceId = LAST_INSERT_ID();
    SELECT a.[TIMESTAMP] INTO NewTIMESTAMP FROM AdvancedInvoice a WHERE a.AdvancedInvoiceId = NewAdvancedInvoiceId;
END//

-- Changes the closed mark, the reversal link and the notes of an advance invoice.
CREATE OR REPLACE PROCEDURE CSLA_AdvancedInvoice_Update(IN AdvancedIndentId BIGINT, IN StornoInvoiceId BIGINT, IN IsClosed BOOLEAN,
    IN Warning TEXT, IN Notice TEXT, IN CustomerWarning TEXT, IN CustomerNotice TEXT, IN BankAccountOwner NVARCHAR(255),
    IN BankAccountIBAN NVARCHAR(34), IN BankAccountBIC NVARCHAR(11), OUT NewTIMESTAMP BINARY(8))
BEGIN
    UPDATE AdvancedInvoice a SET a.stornoInvoiceId = StornoInvoiceId, a.IsClosed = IsClosed, a.Warning = Warning, a.Notice = Notice,
        a.CustomerWarning = CustomerWarning, a.CustomerNotice = CustomerNotice, a.BankAccountOwner = BankAccountOwner,
        a.BankAccountIBAN = BankAccountIBAN, a.BankAccountBIC = BankAccountBIC, a.UpdateTime = NOW()
    WHERE a.AdvancedInvoiceId = AdvancedIndentId;
    SELECT a.[TIMESTAMP] INTO NewTIMESTAMP FROM AdvancedInvoice a WHERE a.AdvancedInvoiceId = AdvancedIndentId;
END//
DELIMITER ;

-- Final invoices of indents (offsetting): the link of an invoice to each indent it bills.
ALTER TABLE LinkIndentInvoice ADD COLUMN IF NOT EXISTS IndentCustomerText TEXT NULL;
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_LinkIndentInvoice_Insert(IN InvoiceId BIGINT, IN IndentId BIGINT, OUT NewLinkIndentInvoiceId BIGINT,
    IN IndentCustomerText TEXT)
BEGIN
    INSERT INTO LinkIndentInvoice (InvoiceId, IndentId, IndentCustomerText) VALUES (InvoiceId, IndentId, IndentCustomerText);
    SET NewLinkIndentInvoiceId = LAST_INSERT_ID();
END//
DELIMITER ;

-- Reminders (dunning, ReminderList/ReminderItem): the reminders of one owner, an invoice (11), advance
-- invoice (41) or credit note (37) by PrimaryReferenceTypeId and TargetId.
CREATE TABLE IF NOT EXISTS Reminder (
    ReminderId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    TargetId BIGINT NOT NULL,
    PrimaryReferenceTypeId INT NOT NULL,
    ReminderTime DATETIME NULL,
    InsertTime DATETIME NULL,
    UpdateTime DATETIME NULL,
    [TIMESTAMP] BINARY(8) NULL,
    KEY IX_Reminder_Target (TargetId, PrimaryReferenceTypeId)
);
CREATE OR REPLACE TRIGGER Reminder_Insert BEFORE INSERT ON Reminder FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Reminder_Update BEFORE UPDATE ON Reminder FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Reminder_GetByOwner(IN TargetId BIGINT, IN TargetType INT)
BEGIN
    SELECT r.ReminderId, r.InsertTime, r.UpdateTime, r.ReminderTime, r.[TIMESTAMP]
    FROM Reminder r WHERE r.TargetId = TargetId AND r.PrimaryReferenceTypeId = TargetType ORDER BY r.ReminderTime, r.ReminderId;
END//
CREATE OR REPLACE PROCEDURE CSLA_Reminder_Insert(IN TargetId BIGINT, IN PrimaryReferenceTypeId INT, IN ReminderTime DATETIME,
    OUT ReminderId BIGINT, OUT [Timestamp] BINARY(8))
BEGIN
    INSERT INTO Reminder (TargetId, PrimaryReferenceTypeId, ReminderTime, InsertTime, UpdateTime)
    VALUES (TargetId, PrimaryReferenceTypeId, ReminderTime, NOW(), NOW());
    SET ReminderId = LAST_INSERT_ID();
    SELECT r.[TIMESTAMP] INTO [Timestamp] FROM Reminder r WHERE r.ReminderId = ReminderId;
END//
-- Changes a reminder while its row version is unchanged.
CREATE OR REPLACE PROCEDURE CSLA_Reminder_Update(IN ReminderId BIGINT, IN TargetId BIGINT, IN PrimaryReferenceTypeId INT, IN ReminderTime DATETIME,
    IN [Timestamp] BINARY(8), OUT NewTimestamp BINARY(8))
BEGIN
    UPDATE Reminder r SET r.TargetId = TargetId, r.PrimaryReferenceTypeId = PrimaryReferenceTypeId, r.ReminderTime = ReminderTime, r.UpdateTime = NOW()
    WHERE r.ReminderId = ReminderId AND r.[TIMESTAMP] = [Timestamp];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Reminder was changed or deleted by another user.';
    END IF;
    SELECT r.[TIMESTAMP] INTO NewTimestamp FROM Reminder r WHERE r.ReminderId = ReminderId;
END//
CREATE OR REPLACE PROCEDURE CSLA_Reminder_Delete(IN ReminderId BIGINT, IN [Timestamp] BINARY(8))
BEGIN
    DELETE r FROM Reminder r WHERE r.ReminderId = ReminderId AND r.[TIMESTAMP] = [Timestamp];
END//
DELIMITER ;
