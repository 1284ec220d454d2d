-- Customers, suppliers and their master data: tables, views and the procedures the
-- code calls (Models/PersonManagement, Commands/PersonManagement), written from the callers:
-- parameters as the code names them, result columns in the order (or under the names) the readers
-- read them. Row versions are BINARY(8), set by the triggers with NEWROWVERSION(). Re-runnable. Loaded with sql_mode MSSQL ([name] identifiers), as the Devart replacement
-- runs the code's SQL.
SET sql_mode = CONCAT(@@sql_mode, ',MSSQL');


-- ---------------------------------------------------------------------------------------------
-- Customers
-- ---------------------------------------------------------------------------------------------
-- The customer's agent is AgentUserId, as the code's own SQL names it; AgentId reads it too.
CREATE TABLE IF NOT EXISTS Customer (
    CustomerId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    DebitorNumber BIGINT NOT NULL DEFAULT 0,
    Name NVARCHAR(80) NULL,
    NameAffex NVARCHAR(80) NULL,
    SupplierNumber NVARCHAR(20) NULL,
    CreditTotal INT NOT NULL DEFAULT 0,
    CreditUsed DECIMAL(19,4) NOT NULL DEFAULT 0,
    Notice TEXT NULL,
    Warning TEXT NULL,
    UpdateTime DATETIME NULL,
    DateInsert DATETIME NULL,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    SelfDefined1 NVARCHAR(100) NULL,
    SelfDefined2 NVARCHAR(100) NULL,
    SelfDefined3 NVARCHAR(100) NULL,
    InvoiceCopyCount TINYINT UNSIGNED NOT NULL DEFAULT 0,
    CurrencyId INT NOT NULL DEFAULT 1,
    MainPictureId BIGINT NULL,
    LanguageId VARCHAR(15) NOT NULL DEFAULT 'de',
    IsTemp BOOLEAN NOT NULL DEFAULT 0,
    IsBase BOOLEAN NOT NULL DEFAULT 1,
    BaseId BIGINT NULL,
    UstIdCheckDateTime DATETIME NULL,
    IsStatemailSendingAllowed BOOLEAN NOT NULL DEFAULT 0,
    IsNewsletterSendingAllowed BOOLEAN NOT NULL DEFAULT 0,
    SaleTaxFree BOOLEAN NOT NULL DEFAULT 0,
    AdministrativUserId BIGINT NULL,
    [Timestamp] BINARY(8) NULL,
    TreeNodeId CHAR(36) NULL,
    TaxId NVARCHAR(30) NULL,
    CollectiveInvoiceId INT NULL,
    AlternatePaymentDebitorNumber BIGINT NULL,
    DispatchTypeId BIGINT NULL,
    DeliveryTermId BIGINT NULL,
    ExternId NVARCHAR(75) NULL,
    ImportSourceId INT NULL,
    AgentUserId BIGINT NOT NULL DEFAULT 0,
    AgentId BIGINT AS (AgentUserId) VIRTUAL,
    CustomerIdentifier CHAR(36) NOT NULL DEFAULT (UUID()),
    NumberRangeId CHAR(36) NULL,
    AccountingNumber NVARCHAR(255) NULL,
    BankAccountOwner NVARCHAR(255) NULL,
    BankAccountIBAN NVARCHAR(34) NULL,
    BankAccountBIC NVARCHAR(11) NULL,
    KEY IX_Customer_DebitorNumber (DebitorNumber),
    UNIQUE KEY UX_Customer_CustomerIdentifier (CustomerIdentifier)
);
CREATE OR REPLACE TRIGGER Customer_Insert BEFORE INSERT ON Customer FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Customer_Update BEFORE UPDATE ON Customer FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();

-- Addresses of customers and suppliers (RootAddress.bl.cs; AddressType holds the enum member name).
CREATE TABLE IF NOT EXISTS RootAddress (
    RootAddressId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CustomerId BIGINT NULL,
    SupplierId BIGINT NULL,
    Description NVARCHAR(50) NULL,
    CompanyName NVARCHAR(80) NULL,
    CompanyNameAffex NVARCHAR(80) NULL,
    Line1 NVARCHAR(255) NULL,
    Line2 NVARCHAR(255) NULL,
    Line3 NVARCHAR(255) NULL,
    PostCode NVARCHAR(15) NULL,
    City NVARCHAR(75) NULL,
    DispatchTip NVARCHAR(200) NULL,
    SalesTax NVARCHAR(20) NULL,
    IsMain BOOLEAN NOT NULL DEFAULT 0,
    AddressType VARCHAR(50) NOT NULL,
    CountryId INT NOT NULL DEFAULT 0,
    AlternatePaymentDebitorSalesTax NVARCHAR(20) NULL,
    ContactPersonId BIGINT NULL,
    UpdateTime DATETIME NULL,
    [TIMESTAMP] BINARY(8) NULL,
    KEY IX_RootAddress_CustomerId (CustomerId),
    KEY IX_RootAddress_SupplierId (SupplierId)
);
CREATE OR REPLACE TRIGGER RootAddress_Insert BEFORE INSERT ON RootAddress FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER RootAddress_Update BEFORE UPDATE ON RootAddress FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

-- Phone, fax, e-mail, ... of customers, suppliers and contact persons (owner id + reference type).
CREATE TABLE IF NOT EXISTS ContactDetail (
    ContactDetailId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Value NVARCHAR(255) NULL,
    IsMain BOOLEAN NOT NULL DEFAULT 0,
    ContactDetailTypeId INT NOT NULL,
    OwnerId BIGINT NOT NULL,
    IsTemp BOOLEAN NOT NULL DEFAULT 0,
    UpdateTime DATETIME NULL,
    DateInsert DATETIME NULL,
    PrimaryReferenceTypeId INT NOT NULL,
    [Timestamp] BINARY(8) NULL,
    KEY IX_ContactDetail_Owner (OwnerId, PrimaryReferenceTypeId)
);
CREATE OR REPLACE TRIGGER ContactDetail_Insert BEFORE INSERT ON ContactDetail FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER ContactDetail_Update BEFORE UPDATE ON ContactDetail FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();

-- Contact persons, linked to their owner through LinkContactPerson (SourceId = ContactPersonId,
-- TargetId = owner, PrimaryReferenceTypeId 2 customer / 3 supplier); IsBase 0 marks a removed one.
CREATE TABLE IF NOT EXISTS ContactPerson (
    ContactPersonId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Salutation NVARCHAR(20) NULL,
    Initial NVARCHAR(20) NULL,
    FirstName NVARCHAR(75) NULL,
    LastName NVARCHAR(75) NULL,
    NameAffex NVARCHAR(75) NULL,
    Birthday DATETIME NULL,
    Notice TEXT NULL,
    IsMailRecipient BOOLEAN NOT NULL DEFAULT 0,
    IsMain BOOLEAN NOT NULL DEFAULT 0,
    UpdateTime DATETIME NULL,
    IsTemp BOOLEAN NOT NULL DEFAULT 0,
    IsBase BOOLEAN NOT NULL DEFAULT 1,
    BaseId BIGINT NULL,
    [Language] VARCHAR(15) NULL,
    AlternativeSalutation TEXT NULL,
    Gender BOOLEAN NOT NULL DEFAULT 0,
    [Timestamp] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER ContactPerson_Insert BEFORE INSERT ON ContactPerson FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER ContactPerson_Update BEFORE UPDATE ON ContactPerson FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();

CREATE TABLE IF NOT EXISTS LinkContactPerson (
    LinkContactPersonId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    SourceId BIGINT NOT NULL,
    TargetId BIGINT NOT NULL,
    PrimaryReferenceTypeId INT NOT NULL,
    KEY IX_LinkContactPerson_Target (TargetId, PrimaryReferenceTypeId)
);

-- Signs (ShowDescriptionItem/ShowDescriptionList) and their assignment to customers, suppliers and
-- contact persons (ShowDescriptionAssignedItem).
CREATE TABLE IF NOT EXISTS CustomerSign (CustomerSignId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, [Show] NVARCHAR(50) NULL, Description NVARCHAR(255) NULL, [TIMESTAMP] BINARY(8) NULL);
CREATE OR REPLACE TRIGGER CustomerSign_Insert BEFORE INSERT ON CustomerSign FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER CustomerSign_Update BEFORE UPDATE ON CustomerSign FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS SecondaryCustomerSign (SecondaryCustomerSignId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, [Show] NVARCHAR(50) NULL, Description NVARCHAR(255) NULL, [TIMESTAMP] BINARY(8) NULL);
CREATE OR REPLACE TRIGGER SecondaryCustomerSign_Insert BEFORE INSERT ON SecondaryCustomerSign FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER SecondaryCustomerSign_Update BEFORE UPDATE ON SecondaryCustomerSign FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS CustomerSelectableInfo (CustomerSelectableInfoId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, [Show] NVARCHAR(50) NULL, Description NVARCHAR(255) NULL, [TIMESTAMP] BINARY(8) NULL);
CREATE OR REPLACE TRIGGER CustomerSelectableInfo_Insert BEFORE INSERT ON CustomerSelectableInfo FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER CustomerSelectableInfo_Update BEFORE UPDATE ON CustomerSelectableInfo FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS PriceGroupSign (PriceGroupSignId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, [Show] NVARCHAR(50) NULL, Description NVARCHAR(255) NULL, [TIMESTAMP] BINARY(8) NULL);
CREATE OR REPLACE TRIGGER PriceGroupSign_Insert BEFORE INSERT ON PriceGroupSign FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER PriceGroupSign_Update BEFORE UPDATE ON PriceGroupSign FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS Branch (BranchId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, [Show] NVARCHAR(50) NULL, Description NVARCHAR(255) NULL, [TIMESTAMP] BINARY(8) NULL);
CREATE OR REPLACE TRIGGER Branch_Insert BEFORE INSERT ON Branch FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Branch_Update BEFORE UPDATE ON Branch FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS SupplierSign (SupplierSignId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, [Show] NVARCHAR(50) NULL, Description NVARCHAR(255) NULL, [TIMESTAMP] BINARY(8) NULL);
CREATE OR REPLACE TRIGGER SupplierSign_Insert BEFORE INSERT ON SupplierSign FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER SupplierSign_Update BEFORE UPDATE ON SupplierSign FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS SecondaryMailingSign (SecondaryMailingSignId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, [Show] NVARCHAR(50) NULL, Description NVARCHAR(255) NULL, [TIMESTAMP] BINARY(8) NULL);
CREATE OR REPLACE TRIGGER SecondaryMailingSign_Insert BEFORE INSERT ON SecondaryMailingSign FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER SecondaryMailingSign_Update BEFORE UPDATE ON SecondaryMailingSign FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS AdditionalMailingSign (AdditionalMailingSignId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, [Show] NVARCHAR(50) NULL, Description NVARCHAR(255) NULL, [TIMESTAMP] BINARY(8) NULL);
CREATE OR REPLACE TRIGGER AdditionalMailingSign_Insert BEFORE INSERT ON AdditionalMailingSign FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER AdditionalMailingSign_Update BEFORE UPDATE ON AdditionalMailingSign FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS RejectionReason (RejectionReasonId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, [Show] NVARCHAR(50) NULL, Description NVARCHAR(255) NULL, [TIMESTAMP] BINARY(8) NULL);
CREATE OR REPLACE TRIGGER RejectionReason_Insert BEFORE INSERT ON RejectionReason FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER RejectionReason_Update BEFORE UPDATE ON RejectionReason FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS LinkCustomerCustomerSign (CustomerId BIGINT NOT NULL, CustomerSignId BIGINT NOT NULL, PRIMARY KEY (CustomerId, CustomerSignId));
CREATE TABLE IF NOT EXISTS LinkSecondaryCustomerSign (CustomerId BIGINT NOT NULL, SecondaryCustomerSignId BIGINT NOT NULL, PRIMARY KEY (CustomerId, SecondaryCustomerSignId));
CREATE TABLE IF NOT EXISTS LinkCustomerSelectableInfo (CustomerId BIGINT NOT NULL, CustomerSelectableInfoId BIGINT NOT NULL, PRIMARY KEY (CustomerId, CustomerSelectableInfoId));
CREATE TABLE IF NOT EXISTS Customer_PriceGroupSign (CustomerId BIGINT NOT NULL, PriceGroupSignId BIGINT NOT NULL, PRIMARY KEY (CustomerId, PriceGroupSignId));
CREATE TABLE IF NOT EXISTS LinkCustomerBranch (CustomerId BIGINT NOT NULL, BranchId BIGINT NOT NULL, PRIMARY KEY (CustomerId, BranchId));
CREATE TABLE IF NOT EXISTS LinkSupplierSupplierSign (SupplierId BIGINT NOT NULL, SupplierSignId BIGINT NOT NULL, PRIMARY KEY (SupplierId, SupplierSignId));
CREATE TABLE IF NOT EXISTS LinkContactPersonToSecondaryMailingSign (ContactPersonId BIGINT NOT NULL, SecondaryMailingSignId BIGINT NOT NULL, PRIMARY KEY (ContactPersonId, SecondaryMailingSignId));
CREATE TABLE IF NOT EXISTS LinkContactPersonToAdditionalMailingSign (ContactPersonId BIGINT NOT NULL, AdditionalMailingSignId BIGINT NOT NULL, PRIMARY KEY (ContactPersonId, AdditionalMailingSignId));

-- Mailing signs of contact persons (MailingSign, linked by LinkMailingSign).
CREATE TABLE IF NOT EXISTS MailingSign (
    MailingSignId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    [Show] NVARCHAR(50) NULL,
    Description NVARCHAR(255) NULL,
    PrimaryReferenceTypeId INT NOT NULL DEFAULT 4,
    UpdateTime DATETIME NULL,
    [TIMESTAMP] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER MailingSign_Insert BEFORE INSERT ON MailingSign FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER MailingSign_Update BEFORE UPDATE ON MailingSign FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS LinkMailingSign (SourceId BIGINT NOT NULL, TargetId BIGINT NOT NULL, PrimaryReferenceTypeId INT NOT NULL, PRIMARY KEY (SourceId, TargetId, PrimaryReferenceTypeId));

-- Discounts of customers (Discount.cs), linked through LinkDiscount.
CREATE TABLE IF NOT EXISTS Discount (
    DiscountId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    [Show] NVARCHAR(50) NULL,
    Description NVARCHAR(255) NULL,
    OrderQuantityMin INT NOT NULL DEFAULT 0,
    OrderQuantityMax INT NOT NULL DEFAULT 0,
    OrderValueMin INT NOT NULL DEFAULT 0,
    OrderValueMax INT NOT NULL DEFAULT 0,
    Value TINYINT UNSIGNED NOT NULL DEFAULT 0,
    DiscountType BOOLEAN NOT NULL DEFAULT 1,
    PrimaryReferenceTypeId INT NOT NULL,
    [TIMESTAMP] BINARY(8) NULL,
    ProductGroupId BIGINT NULL,
    CustomerSignId BIGINT NULL,
    ValidFrom DATETIME NULL,
    ValidTill DATETIME NULL,
    UpdateTime DATETIME NULL,
    IsBase BOOLEAN NOT NULL DEFAULT 1,
    BaseId BIGINT NULL
);
CREATE OR REPLACE TRIGGER Discount_Insert BEFORE INSERT ON Discount FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Discount_Update BEFORE UPDATE ON Discount FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS LinkDiscount (SourceId BIGINT NOT NULL, TargetId BIGINT NOT NULL, PrimaryReferenceTypeId INT NOT NULL, PRIMARY KEY (SourceId, TargetId, PrimaryReferenceTypeId));

-- Catalogs and their links to customers and suppliers (LinkCatalogColumns).
CREATE TABLE IF NOT EXISTS Catalog (
    CatalogId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    [Show] NVARCHAR(50) NULL,
    UpdateTime DATETIME NULL,
    PrimaryReferenceTypeId INT NOT NULL DEFAULT 0,
    [TIMESTAMP] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER Catalog_Insert BEFORE INSERT ON Catalog FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Catalog_Update BEFORE UPDATE ON Catalog FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS LinkCatalog (
    LinkCatalogId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    SourceId BIGINT NOT NULL,
    TargetId BIGINT NOT NULL,
    PrimaryReferenceTypeId INT NOT NULL,
    UpdateTime DATETIME NULL,
    Notice TEXT NULL,
    [TIMESTAMP] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER LinkCatalog_Insert BEFORE INSERT ON LinkCatalog FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER LinkCatalog_Update BEFORE UPDATE ON LinkCatalog FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

-- Payment modes assigned to customers and suppliers (PaymentModeRelation).
CREATE TABLE IF NOT EXISTS LinkPaymentMode (
    LinkPaymentModeId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PaymentModeId BIGINT NOT NULL,
    CustomerId BIGINT NULL,
    SupplierId BIGINT NULL
);

-- Automatic delivery conditions assigned to customers.
CREATE TABLE IF NOT EXISTS LinkCustomerAutomaticDeliveryCondition (
    CustomerId BIGINT NOT NULL,
    AutomaticDeliveryConditionId CHAR(36) NOT NULL,
    PRIMARY KEY (CustomerId, AutomaticDeliveryConditionId)
);

-- ---------------------------------------------------------------------------------------------
-- Suppliers
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS Supplier (
    SupplierId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CreditorNumber BIGINT NOT NULL DEFAULT 0,
    Name NVARCHAR(80) NULL,
    NameAffex NVARCHAR(80) NULL,
    ArticleInfo TEXT NULL,
    CustomerNumber NVARCHAR(50) NULL,
    IsPrintPrice BOOLEAN NOT NULL DEFAULT 0,
    DateInsert DATETIME NULL,
    ShowWarning BOOLEAN NOT NULL DEFAULT 0,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    SelfDefined1 NVARCHAR(100) NULL,
    SelfDefined2 NVARCHAR(100) NULL,
    SelfDefined3 NVARCHAR(100) NULL,
    UpdateTime DATETIME NULL,
    [Language] VARCHAR(15) NOT NULL DEFAULT 'de',
    IsBase BOOLEAN NOT NULL DEFAULT 1,
    BaseId BIGINT NULL,
    [TIMESTAMP] BINARY(8) NULL,
    MarginValue INT NOT NULL DEFAULT 0,
    PromotionalContentANumber VARCHAR(5) NULL,
    WebCompanyLogin NVARCHAR(255) NULL,
    WebUserName NVARCHAR(255) NULL,
    WebKeyword NVARCHAR(255) NULL,
    WebBrowserId BIGINT NULL,
    TreeNodeId CHAR(36) NULL,
    IsProductionSupplier BOOLEAN NOT NULL DEFAULT 0,
    DeliveryCorrectionDaysForOrder INT NOT NULL DEFAULT 0,
    UseOwnDeliveryCorrectionDaysForOrder BOOLEAN NOT NULL DEFAULT 0,
    Notice TEXT NULL,
    Warning TEXT NULL,
    CurrencyId INT NOT NULL DEFAULT 1,
    DispatchTypeId BIGINT NULL,
    ExternId NVARCHAR(75) NULL,
    ImportSourceId INT NULL,
    SupplierIdentifier CHAR(36) NOT NULL DEFAULT (UUID()),
    KEY IX_Supplier_CreditorNumber (CreditorNumber),
    UNIQUE KEY UX_Supplier_SupplierIdentifier (SupplierIdentifier)
);
CREATE OR REPLACE TRIGGER Supplier_Insert BEFORE INSERT ON Supplier FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Supplier_Update BEFORE UPDATE ON Supplier FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

-- CustomerListView and SupplierListView, which the lookups by debitor and creditor number read, are
-- made with the searches' columns in 700_misc.sql.

DELIMITER //

-- ---------------------------------------------------------------------------------------------
-- Contact details (ContactDetail.cs, ContactDetailList.cs); result columns as ContactDetail.FetchObject
-- reads them.
-- ---------------------------------------------------------------------------------------------
CREATE OR REPLACE PROCEDURE _ContactDetail_GetByOwner(IN OwnerId BIGINT, IN PrimaryReferenceTypeId INT)
BEGIN
    SELECT d.ContactDetailId, d.Value, d.IsMain, d.ContactDetailTypeId, d.OwnerId, d.IsTemp, d.UpdateTime, d.DateInsert, d.PrimaryReferenceTypeId, d.[Timestamp]
    FROM ContactDetail d WHERE d.OwnerId = OwnerId AND d.PrimaryReferenceTypeId = PrimaryReferenceTypeId
    ORDER BY d.ContactDetailId;
END//

CREATE OR REPLACE PROCEDURE CSLA_ContactDetail_Insert(IN OwnerId BIGINT, IN OwnerReferenceTypeId INT, IN Value NVARCHAR(255), IN IsMain BOOLEAN,
    IN ContactDetailTypeId INT, IN IsTemp BOOLEAN, OUT [Timestamp] BINARY(8), OUT ContactDetailId BIGINT)
BEGIN
    INSERT INTO ContactDetail (Value, IsMain, ContactDetailTypeId, OwnerId, IsTemp, UpdateTime, DateInsert, PrimaryReferenceTypeId)
    VALUES (Value, IsMain, ContactDetailTypeId, OwnerId, IsTemp, NOW(), NOW(), OwnerReferenceTypeId);
    SET ContactDetailId = LAST_INSERT_ID();
    SELECT d.[Timestamp] INTO [Timestamp] FROM ContactDetail d WHERE d.ContactDetailId = ContactDetailId;
END//

CREATE OR REPLACE PROCEDURE CSLA_ContactDetail_SimpleSave(IN ContactDetailId BIGINT, IN [Timestamp] BINARY(8), IN Value NVARCHAR(255),
    OUT NewTimestamp BINARY(8), OUT NewContactDetailId BIGINT)
BEGIN
    UPDATE ContactDetail d SET d.Value = Value, d.UpdateTime = NOW() WHERE d.ContactDetailId = ContactDetailId AND d.[Timestamp] = [Timestamp];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'ContactDetail was changed or deleted by another user', MYSQL_ERRNO = 50000;
    END IF;
    SET NewContactDetailId = ContactDetailId;
    SELECT d.[Timestamp] INTO NewTimestamp FROM ContactDetail d WHERE d.ContactDetailId = ContactDetailId;
END//

-- ---------------------------------------------------------------------------------------------
-- Contact persons (ContactPerson.cs, ContactPersonList.cs). Each person comes as five result sets:
-- the person row (columns as ContactPerson.FetchObject reads them), its contact details, mailing
-- signs, secondary and additional mailing signs; ContactPerson.FetchChildren then moves on to the
-- next person's row set. No person: one empty person row set.
-- ---------------------------------------------------------------------------------------------
CREATE OR REPLACE PROCEDURE CSLA_ContactPerson_GetById(IN ContactPersonId BIGINT)
BEGIN
    SELECT p.ContactPersonId, p.Salutation, p.Initial, p.FirstName, p.LastName, p.NameAffex, p.Birthday, p.Notice, p.IsMailRecipient, p.IsMain,
           p.UpdateTime, p.IsTemp, p.IsBase, p.BaseId, p.[Language], p.AlternativeSalutation, p.Gender, p.[Timestamp]
    FROM ContactPerson p WHERE p.ContactPersonId = ContactPersonId;
    CALL _ContactDetail_GetByOwner(ContactPersonId, 4);
    SELECT m.MailingSignId, m.[Show], m.Description, m.PrimaryReferenceTypeId, m.UpdateTime, m.[TIMESTAMP]
    FROM MailingSign m JOIN LinkMailingSign l ON l.SourceId = m.MailingSignId AND l.PrimaryReferenceTypeId = 4
    WHERE l.TargetId = ContactPersonId;
    SELECT l.ContactPersonId, l.SecondaryMailingSignId FROM LinkContactPersonToSecondaryMailingSign l WHERE l.ContactPersonId = ContactPersonId;
    SELECT l.ContactPersonId, l.AdditionalMailingSignId FROM LinkContactPersonToAdditionalMailingSign l WHERE l.ContactPersonId = ContactPersonId;
END//

CREATE OR REPLACE PROCEDURE _ContactPerson_GetByOwner(IN OwnerId BIGINT, IN PrimaryReferenceTypeId INT)
BEGIN
    DECLARE done BOOLEAN DEFAULT FALSE;
    DECLARE personId BIGINT;
    DECLARE persons CURSOR FOR
        SELECT p.ContactPersonId FROM ContactPerson p JOIN LinkContactPerson l ON l.SourceId = p.ContactPersonId
        WHERE l.TargetId = OwnerId AND l.PrimaryReferenceTypeId = PrimaryReferenceTypeId AND p.IsBase = 1
        ORDER BY p.IsMain DESC, p.ContactPersonId;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET done = TRUE;
    IF NOT EXISTS (SELECT * FROM ContactPerson p JOIN LinkContactPerson l ON l.SourceId = p.ContactPersonId
                   WHERE l.TargetId = OwnerId AND l.PrimaryReferenceTypeId = PrimaryReferenceTypeId AND p.IsBase = 1) THEN
        CALL CSLA_ContactPerson_GetById(NULL);
    ELSE
        OPEN persons;
        read_loop: LOOP
            FETCH persons INTO personId;
            IF done THEN LEAVE read_loop; END IF;
            CALL CSLA_ContactPerson_GetById(personId);
        END LOOP;
        CLOSE persons;
    END IF;
END//

CREATE OR REPLACE PROCEDURE CSLA_ContactPerson_Insert(IN OwnerId BIGINT, IN OwnerReferenceTypeId INT, IN Salutation NVARCHAR(20), IN Initial NVARCHAR(20),
    IN NameAffex NVARCHAR(75), IN FirstName NVARCHAR(75), IN LastName NVARCHAR(75), IN Birthday DATETIME, IN Notice TEXT, IN IsMain BOOLEAN,
    IN IsMailRecipient BOOLEAN, IN LanguageId VARCHAR(15), IN AlternativeSalutation TEXT, IN Gender BOOLEAN,
    OUT [Timestamp] BINARY(8), OUT ContactPersonId BIGINT)
BEGIN
    INSERT INTO ContactPerson (Salutation, Initial, FirstName, LastName, NameAffex, Birthday, Notice, IsMailRecipient, IsMain, UpdateTime, [Language], AlternativeSalutation, Gender)
    VALUES (Salutation, Initial, FirstName, LastName, NameAffex, Birthday, Notice, IsMailRecipient, IsMain, NOW(), LanguageId, AlternativeSalutation, Gender);
    SET ContactPersonId = LAST_INSERT_ID();
    INSERT INTO LinkContactPerson (SourceId, TargetId, PrimaryReferenceTypeId) VALUES (ContactPersonId, OwnerId, OwnerReferenceTypeId);
    SELECT p.[Timestamp] INTO [Timestamp] FROM ContactPerson p WHERE p.ContactPersonId = ContactPersonId;
END//

CREATE OR REPLACE PROCEDURE CSLA_ContactPerson_Update(IN ContactPersonId BIGINT, IN [Timestamp] BINARY(8), IN Salutation NVARCHAR(20), IN Initial NVARCHAR(20),
    IN NameAffex NVARCHAR(75), IN FirstName NVARCHAR(75), IN LastName NVARCHAR(75), IN Birthday DATETIME, IN Notice TEXT, IN IsMain BOOLEAN,
    IN IsMailRecipient BOOLEAN, IN LanguageId VARCHAR(15), IN AlternativeSalutation TEXT, IN Gender BOOLEAN,
    OUT NewTimestamp BINARY(8), OUT NewContactPersonId BIGINT)
BEGIN
    UPDATE ContactPerson p SET p.Salutation = Salutation, p.Initial = Initial, p.FirstName = FirstName, p.LastName = LastName, p.NameAffex = NameAffex,
        p.Birthday = Birthday, p.Notice = Notice, p.IsMain = IsMain, p.IsMailRecipient = IsMailRecipient, p.[Language] = LanguageId,
        p.AlternativeSalutation = AlternativeSalutation, p.Gender = Gender, p.UpdateTime = NOW()
    WHERE p.ContactPersonId = ContactPersonId AND p.[Timestamp] = [Timestamp];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'ContactPerson was changed or deleted by another user', MYSQL_ERRNO = 50000;
    END IF;
    SET NewContactPersonId = ContactPersonId;
    SELECT p.[Timestamp] INTO NewTimestamp FROM ContactPerson p WHERE p.ContactPersonId = ContactPersonId;
END//

-- ---------------------------------------------------------------------------------------------
-- Customers (Customer.cs)
-- ---------------------------------------------------------------------------------------------
CREATE OR REPLACE PROCEDURE CSLA_Customer_Insert(IN Name NVARCHAR(80), IN LanguageId VARCHAR(15), IN IsTemp BOOLEAN, IN CurrencyId BIGINT,
    IN NameAffex NVARCHAR(80), IN SupplierNumber NVARCHAR(20), IN Notice TEXT, IN Warning TEXT, IN SelfDefined1 NVARCHAR(100),
    IN SelfDefined2 NVARCHAR(100), IN SelfDefined3 NVARCHAR(100), IN CreditTotal INT, IN InvoiceCopyCount INT, IN IsActive BOOLEAN,
    IN IsStatemailSendingAllowed BOOLEAN, IN IsNewsletterSendingAllowed BOOLEAN, IN SaleTaxFree BOOLEAN, IN AdministrativUserId BIGINT,
    IN AgentId BIGINT, IN DeliveryTermId BIGINT, IN DispatchTypeId BIGINT, IN UstIdCheckDateTime DATETIME, IN TaxId NVARCHAR(30),
    IN CollectiveInvoiceId INT, IN AlternatePaymentDebitorNumber BIGINT, IN CreateDebitorNumber BOOLEAN, IN ExternId NVARCHAR(75),
    IN ImportSourceId INT, IN NumberRangeId CHAR(36), IN AccountingNumber NVARCHAR(255), IN BankAccountOwner NVARCHAR(255),
    IN BankAccountIBAN NVARCHAR(34), IN BankAccountBIC NVARCHAR(11), OUT [Timestamp] BINARY(8), OUT CustomerId BIGINT)
BEGIN
    DECLARE debitor BIGINT DEFAULT 0;
    IF CreateDebitorNumber THEN
        SELECT COALESCE(MAX(c.DebitorNumber), 0) + 1 INTO debitor FROM Customer c;
    END IF;
    INSERT INTO Customer (DebitorNumber, Name, NameAffex, SupplierNumber, CreditTotal, Notice, Warning, UpdateTime, DateInsert, IsActive,
        SelfDefined1, SelfDefined2, SelfDefined3, InvoiceCopyCount, CurrencyId, LanguageId, IsTemp, UstIdCheckDateTime,
        IsStatemailSendingAllowed, IsNewsletterSendingAllowed, SaleTaxFree, AdministrativUserId, TaxId, CollectiveInvoiceId,
        AlternatePaymentDebitorNumber, DispatchTypeId, DeliveryTermId, ExternId, ImportSourceId, AgentUserId, NumberRangeId,
        AccountingNumber, BankAccountOwner, BankAccountIBAN, BankAccountBIC)
    VALUES (debitor, Name, NameAffex, SupplierNumber, CreditTotal, Notice, Warning, NOW(), NOW(), IsActive,
        SelfDefined1, SelfDefined2, SelfDefined3, InvoiceCopyCount, CurrencyId, LanguageId, IsTemp, UstIdCheckDateTime,
        IsStatemailSendingAllowed, IsNewsletterSendingAllowed, SaleTaxFree, AdministrativUserId, TaxId, CollectiveInvoiceId,
        AlternatePaymentDebitorNumber, DispatchTypeId, DeliveryTermId, ExternId, ImportSourceId, AgentId, NumberRangeId,
        AccountingNumber, BankAccountOwner, BankAccountIBAN, BankAccountBIC);
    SET CustomerId = LAST_INSERT_ID();
    SELECT c.[Timestamp] INTO [Timestamp] FROM Customer c WHERE c.CustomerId = CustomerId;
END//

CREATE OR REPLACE PROCEDURE CSLA_Customer_Update(IN CustomerId BIGINT, IN [timestamp] BINARY(8), IN Name NVARCHAR(80), IN LanguageId VARCHAR(15),
    IN IsTemp BOOLEAN, IN CurrencyId INT, IN NameAffex NVARCHAR(80), IN SupplierNumber NVARCHAR(20), IN Notice TEXT, IN Warning TEXT,
    IN SelfDefined1 NVARCHAR(100), IN SelfDefined2 NVARCHAR(100), IN SelfDefined3 NVARCHAR(100), IN CreditTotal INT, IN InvoiceCopyCount INT,
    IN IsActive BOOLEAN, IN IsStatemailSendingAllowed BOOLEAN, IN IsNewsletterSendingAllowed BOOLEAN, IN SaleTaxFree BOOLEAN,
    IN AdministrativUserId BIGINT, IN UstIdCheckDateTime DATETIME, IN DispatchTypeId BIGINT, IN DeliveryTermId BIGINT, IN TaxId NVARCHAR(30),
    IN CollectiveInvoiceId INT, IN AlternatePaymentDebitorNumber BIGINT, IN AgentId BIGINT, IN NumberRangeId CHAR(36),
    IN AccountingNumber NVARCHAR(255), IN BankAccountOwner NVARCHAR(255), IN BankAccountIBAN NVARCHAR(34), IN BankAccountBIC NVARCHAR(11),
    OUT NewTimestamp BINARY(8), OUT NewCustomerId BIGINT)
BEGIN
    UPDATE Customer c SET c.Name = Name, c.LanguageId = LanguageId, c.IsTemp = IsTemp, c.CurrencyId = CurrencyId, c.NameAffex = NameAffex,
        c.SupplierNumber = SupplierNumber, c.Notice = Notice, c.Warning = Warning, c.SelfDefined1 = SelfDefined1, c.SelfDefined2 = SelfDefined2,
        c.SelfDefined3 = SelfDefined3, c.CreditTotal = CreditTotal, c.InvoiceCopyCount = InvoiceCopyCount, c.IsActive = IsActive,
        c.IsStatemailSendingAllowed = IsStatemailSendingAllowed, c.IsNewsletterSendingAllowed = IsNewsletterSendingAllowed,
        c.SaleTaxFree = SaleTaxFree, c.AdministrativUserId = AdministrativUserId, c.UstIdCheckDateTime = UstIdCheckDateTime,
        c.DispatchTypeId = DispatchTypeId, c.DeliveryTermId = DeliveryTermId, c.TaxId = TaxId, c.CollectiveInvoiceId = CollectiveInvoiceId,
        c.AlternatePaymentDebitorNumber = AlternatePaymentDebitorNumber, c.AgentUserId = AgentId, c.NumberRangeId = NumberRangeId,
        c.AccountingNumber = AccountingNumber, c.BankAccountOwner = BankAccountOwner, c.BankAccountIBAN = BankAccountIBAN,
        c.BankAccountBIC = BankAccountBIC, c.UpdateTime = NOW()
    WHERE c.CustomerId = CustomerId AND c.[Timestamp] = [timestamp];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Customer was changed or deleted by another user', MYSQL_ERRNO = 50000;
    END IF;
    SET NewCustomerId = CustomerId;
    SELECT c.[Timestamp] INTO NewTimestamp FROM Customer c WHERE c.CustomerId = CustomerId;
END//

-- A debitor number another customer has is refused with error 60001.
CREATE OR REPLACE PROCEDURE CSLA_Customer_SetDebitNumber(IN CustomerId BIGINT, IN DebitorNumber BIGINT)
BEGIN
    IF DebitorNumber <> 0 AND EXISTS (SELECT * FROM Customer c WHERE c.DebitorNumber = DebitorNumber AND c.CustomerId <> CustomerId) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '60001: DebitorNumber already exists', MYSQL_ERRNO = 60001;
    END IF;
    UPDATE Customer c SET c.DebitorNumber = DebitorNumber WHERE c.CustomerId = CustomerId;
END//

CREATE OR REPLACE PROCEDURE CSLA_Customer_SetDispatchType(IN CustomerId BIGINT, IN DispatchTypeId BIGINT)
BEGIN
    UPDATE Customer c SET c.DispatchTypeId = DispatchTypeId WHERE c.CustomerId = CustomerId;
END//

CREATE OR REPLACE PROCEDURE CSLA_Customer_Delete(IN CustomerId BIGINT)
BEGIN
    DELETE d FROM ContactDetail d JOIN LinkContactPerson l ON l.SourceId = d.OwnerId AND d.PrimaryReferenceTypeId = 4
        WHERE l.TargetId = CustomerId AND l.PrimaryReferenceTypeId = 2;
    DELETE p FROM ContactPerson p JOIN LinkContactPerson l ON l.SourceId = p.ContactPersonId WHERE l.TargetId = CustomerId AND l.PrimaryReferenceTypeId = 2;
    DELETE l FROM LinkContactPerson l WHERE l.TargetId = CustomerId AND l.PrimaryReferenceTypeId = 2;
    DELETE d FROM ContactDetail d WHERE d.OwnerId = CustomerId AND d.PrimaryReferenceTypeId = 2;
    DELETE a FROM RootAddress a WHERE a.CustomerId = CustomerId;
    DELETE l FROM LinkCustomerCustomerSign l WHERE l.CustomerId = CustomerId;
    DELETE l FROM LinkSecondaryCustomerSign l WHERE l.CustomerId = CustomerId;
    DELETE l FROM LinkCustomerSelectableInfo l WHERE l.CustomerId = CustomerId;
    DELETE l FROM Customer_PriceGroupSign l WHERE l.CustomerId = CustomerId;
    DELETE l FROM LinkCustomerBranch l WHERE l.CustomerId = CustomerId;
    DELETE l FROM LinkDiscount l WHERE l.TargetId = CustomerId AND l.PrimaryReferenceTypeId = 2;
    DELETE l FROM LinkCatalog l WHERE l.TargetId = CustomerId AND l.PrimaryReferenceTypeId = 2;
    DELETE l FROM LinkPaymentMode l WHERE l.CustomerId = CustomerId;
    DELETE l FROM LinkCustomerAutomaticDeliveryCondition l WHERE l.CustomerId = CustomerId;
    DELETE c FROM Customer c WHERE c.CustomerId = CustomerId;
END//

-- Addresses of one owner (customer or supplier), main ones or the others, as RootAddress reads them.
CREATE OR REPLACE PROCEDURE _RootAddress_Select(IN CustomerId BIGINT, IN SupplierId BIGINT, IN IsMain BOOLEAN)
BEGIN
    SELECT a.RootAddressId, a.CustomerId, a.SupplierId, a.Description, a.CompanyName, a.CompanyNameAffex, a.Line1, a.Line2, a.Line3, a.PostCode,
           a.City, a.DispatchTip, a.SalesTax, a.IsMain, a.AddressType, a.CountryId, a.AlternatePaymentDebitorSalesTax, a.ContactPersonId,
           a.UpdateTime, a.[TIMESTAMP]
    FROM RootAddress a
    WHERE (a.CustomerId = CustomerId OR a.SupplierId = SupplierId) AND a.IsMain = IsMain
    ORDER BY a.RootAddressId;
END//

CREATE OR REPLACE PROCEDURE _LinkCatalog_GetByOwner(IN OwnerId BIGINT, IN PrimaryReferenceTypeId INT)
BEGIN
    SELECT l.LinkCatalogId, l.SourceId, l.TargetId, l.PrimaryReferenceTypeId, l.UpdateTime, l.Notice, l.[TIMESTAMP], c.[Show] AS CatalogShow
    FROM LinkCatalog l JOIN Catalog c ON c.CatalogId = l.SourceId
    WHERE l.TargetId = OwnerId AND l.PrimaryReferenceTypeId = PrimaryReferenceTypeId;
END//

-- The customer row (columns as Customer.FetchObject reads them by ordinal), then main addresses,
-- other addresses, contact details, customer signs, branches, discounts, catalogs, payment modes,
-- secondary signs, selectable infos, automatic delivery conditions, price group signs, contact persons.
CREATE OR REPLACE PROCEDURE CSLA_Customer_GetDetailsById(IN CustomerId BIGINT)
BEGIN
    SELECT c.CustomerId, c.DebitorNumber, c.Name, c.NameAffex, c.SupplierNumber, c.CreditTotal, c.CreditUsed, c.Notice, c.Warning,
           c.UpdateTime, c.DateInsert, c.IsActive, c.SelfDefined1, c.SelfDefined2, c.SelfDefined3, c.InvoiceCopyCount, c.CurrencyId,
           c.MainPictureId, c.LanguageId, c.IsTemp, c.IsBase, c.BaseId, c.UstIdCheckDateTime, c.IsStatemailSendingAllowed,
           c.IsNewsletterSendingAllowed, c.SaleTaxFree, c.AdministrativUserId, c.[Timestamp], c.TreeNodeId, c.TaxId, c.CollectiveInvoiceId,
           c.AlternatePaymentDebitorNumber, c.DispatchTypeId, c.DeliveryTermId, c.ExternId, c.ImportSourceId, c.AgentId,
           c.CustomerIdentifier, c.NumberRangeId, c.AccountingNumber, c.BankAccountOwner, c.BankAccountIBAN, c.BankAccountBIC
    FROM Customer c WHERE c.CustomerId = CustomerId;
    CALL _RootAddress_Select(CustomerId, NULL, 1);
    CALL _RootAddress_Select(CustomerId, NULL, 0);
    CALL _ContactDetail_GetByOwner(CustomerId, 2);
    SELECT l.CustomerId, l.CustomerSignId FROM LinkCustomerCustomerSign l WHERE l.CustomerId = CustomerId;
    SELECT l.CustomerId, l.BranchId FROM LinkCustomerBranch l WHERE l.CustomerId = CustomerId;
    SELECT d.DiscountId, d.[Show], d.Description, d.OrderQuantityMin, d.OrderQuantityMax, d.OrderValueMin, d.OrderValueMax, d.Value,
           d.DiscountType, d.PrimaryReferenceTypeId, d.[TIMESTAMP], d.ProductGroupId, d.CustomerSignId, d.ValidFrom, d.ValidTill
    FROM Discount d JOIN LinkDiscount l ON l.SourceId = d.DiscountId WHERE l.TargetId = CustomerId AND l.PrimaryReferenceTypeId = 2;
    CALL _LinkCatalog_GetByOwner(CustomerId, 2);
    SELECT l.LinkPaymentModeId, l.PaymentModeId FROM LinkPaymentMode l WHERE l.CustomerId = CustomerId;
    SELECT l.CustomerId, l.SecondaryCustomerSignId FROM LinkSecondaryCustomerSign l WHERE l.CustomerId = CustomerId;
    SELECT l.CustomerId, l.CustomerSelectableInfoId FROM LinkCustomerSelectableInfo l WHERE l.CustomerId = CustomerId;
    SELECT l.CustomerId, l.AutomaticDeliveryConditionId FROM LinkCustomerAutomaticDeliveryCondition l WHERE l.CustomerId = CustomerId;
    SELECT l.CustomerId, l.PriceGroupSignId FROM Customer_PriceGroupSign l WHERE l.CustomerId = CustomerId;
    CALL _ContactPerson_GetByOwner(CustomerId, 2);
END//

DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Suppliers (Supplier.cs): the row is read by column name.
-- ---------------------------------------------------------------------------------------------
DELIMITER //

CREATE OR REPLACE PROCEDURE CSLA_Supplier_Insert(IN Name NVARCHAR(80), IN LanguageId VARCHAR(15), IN CurrencyId BIGINT, IN NameAffex NVARCHAR(80),
    IN CustomerNumber NVARCHAR(50), IN Notice TEXT, IN Warning TEXT, IN SelfDefined1 NVARCHAR(100), IN SelfDefined2 NVARCHAR(100),
    IN SelfDefined3 NVARCHAR(100), IN IsActive BOOLEAN, IN ArticleInfo TEXT, IN IsPrintPrice BOOLEAN, IN ShowWarning BOOLEAN,
    IN DispatchTypeId BIGINT, IN promotionalContentANumber VARCHAR(5), IN MarginValue INT, IN WebCompanyLogin NVARCHAR(255),
    IN WebUserName NVARCHAR(255), IN WebKeyword NVARCHAR(255), IN WebBrowserId BIGINT, IN ExternId NVARCHAR(75), IN ImportSourceId INT,
    IN IsProductionSupplier BOOLEAN, IN UseOwnDeliveryCorrectionDaysForOrder BOOLEAN, IN DeliveryCorrectionDaysForOrder INT,
    OUT SupplierId BIGINT, OUT [TIMESTAMP] BINARY(8))
BEGIN
    INSERT INTO Supplier (Name, [Language], CurrencyId, NameAffex, CustomerNumber, Notice, Warning, SelfDefined1, SelfDefined2, SelfDefined3,
        IsActive, ArticleInfo, IsPrintPrice, ShowWarning, DispatchTypeId, PromotionalContentANumber, MarginValue, WebCompanyLogin, WebUserName,
        WebKeyword, WebBrowserId, ExternId, ImportSourceId, IsProductionSupplier, UseOwnDeliveryCorrectionDaysForOrder,
        DeliveryCorrectionDaysForOrder, DateInsert, UpdateTime)
    VALUES (Name, LanguageId, CurrencyId, NameAffex, CustomerNumber, Notice, Warning, SelfDefined1, SelfDefined2, SelfDefined3,
        IsActive, ArticleInfo, IsPrintPrice, ShowWarning, DispatchTypeId, promotionalContentANumber, MarginValue, WebCompanyLogin, WebUserName,
        WebKeyword, WebBrowserId, ExternId, ImportSourceId, IsProductionSupplier, UseOwnDeliveryCorrectionDaysForOrder,
        DeliveryCorrectionDaysForOrder, NOW(), NOW());
    SET SupplierId = LAST_INSERT_ID();
    SELECT s.[TIMESTAMP] INTO [TIMESTAMP] FROM Supplier s WHERE s.SupplierId = SupplierId;
END//

CREATE OR REPLACE PROCEDURE CSLA_Supplier_Update(IN SupplierId BIGINT, IN Name NVARCHAR(80), IN LanguageId VARCHAR(15), IN CurrencyId BIGINT,
    IN NameAffex NVARCHAR(80), IN CustomerNumber NVARCHAR(50), IN Notice TEXT, IN Warning TEXT, IN SelfDefined1 NVARCHAR(100),
    IN SelfDefined2 NVARCHAR(100), IN SelfDefined3 NVARCHAR(100), IN IsActive BOOLEAN, IN ArticleInfo TEXT, IN IsPrintPrice BOOLEAN,
    IN ShowWarning BOOLEAN, IN [TIMESTAMP] BINARY(8), IN promotionalContentANumber VARCHAR(5), IN MarginValue INT,
    IN WebCompanyLogin NVARCHAR(255), IN WebUserName NVARCHAR(255), IN WebKeyword NVARCHAR(255), IN WebBrowserId BIGINT,
    IN ExternId NVARCHAR(75), IN ImportSourceId INT, IN IsProductionSupplier BOOLEAN, IN UseOwnDeliveryCorrectionDaysForOrder BOOLEAN,
    IN DeliveryCorrectionDaysForOrder INT, IN DispatchTypeId BIGINT, OUT NewSupplierId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    UPDATE Supplier s SET s.Name = Name, s.[Language] = LanguageId, s.CurrencyId = CurrencyId, s.NameAffex = NameAffex,
        s.CustomerNumber = CustomerNumber, s.Notice = Notice, s.Warning = Warning, s.SelfDefined1 = SelfDefined1,
        s.SelfDefined2 = SelfDefined2, s.SelfDefined3 = SelfDefined3, s.IsActive = IsActive, s.ArticleInfo = ArticleInfo,
        s.IsPrintPrice = IsPrintPrice, s.ShowWarning = ShowWarning, s.PromotionalContentANumber = promotionalContentANumber,
        s.MarginValue = MarginValue, s.WebCompanyLogin = WebCompanyLogin, s.WebUserName = WebUserName, s.WebKeyword = WebKeyword,
        s.WebBrowserId = WebBrowserId, s.ExternId = ExternId, s.ImportSourceId = ImportSourceId, s.IsProductionSupplier = IsProductionSupplier,
        s.UseOwnDeliveryCorrectionDaysForOrder = UseOwnDeliveryCorrectionDaysForOrder,
        s.DeliveryCorrectionDaysForOrder = DeliveryCorrectionDaysForOrder, s.DispatchTypeId = DispatchTypeId, s.UpdateTime = NOW()
    WHERE s.SupplierId = SupplierId AND s.[TIMESTAMP] = [TIMESTAMP];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Supplier was changed or deleted by another user', MYSQL_ERRNO = 50000;
    END IF;
    SET NewSupplierId = SupplierId;
    SELECT s.[TIMESTAMP] INTO NewTIMESTAMP FROM Supplier s WHERE s.SupplierId = SupplierId;
END//

-- A creditor number another supplier has is refused.
CREATE OR REPLACE PROCEDURE CSLA_Supplier_SetCreditNumber(IN SupplierId BIGINT, IN CreditorNumber BIGINT)
BEGIN
    IF CreditorNumber <> 0 AND EXISTS (SELECT * FROM Supplier s WHERE s.CreditorNumber = CreditorNumber AND s.SupplierId <> SupplierId) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'CreditorNumber already exists', MYSQL_ERRNO = 50000;
    END IF;
    UPDATE Supplier s SET s.CreditorNumber = CreditorNumber WHERE s.SupplierId = SupplierId;
END//

CREATE OR REPLACE PROCEDURE CSLA_Supplier_SetDispatchType(IN SupplierId BIGINT, IN DispatchTypeId BIGINT)
BEGIN
    UPDATE Supplier s SET s.DispatchTypeId = DispatchTypeId WHERE s.SupplierId = SupplierId;
END//

-- The supplier row, then main addresses, other addresses, contact details, supplier signs, catalogs,
-- payment modes, contact persons.
CREATE OR REPLACE PROCEDURE CSLA_Supplier_GetDetailsById(IN SupplierId BIGINT)
BEGIN
    SELECT s.* FROM Supplier s WHERE s.SupplierId = SupplierId;
    CALL _RootAddress_Select(NULL, SupplierId, 1);
    CALL _RootAddress_Select(NULL, SupplierId, 0);
    CALL _ContactDetail_GetByOwner(SupplierId, 3);
    SELECT l.SupplierId, l.SupplierSignId FROM LinkSupplierSupplierSign l WHERE l.SupplierId = SupplierId;
    CALL _LinkCatalog_GetByOwner(SupplierId, 3);
    SELECT l.LinkPaymentModeId, l.PaymentModeId FROM LinkPaymentMode l WHERE l.SupplierId = SupplierId;
    CALL _ContactPerson_GetByOwner(SupplierId, 3);
END//

DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Addresses of documents (Address.cs, AddressList), linked to their owner by LinkAddress.
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS Address (
    AddressId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Description NVARCHAR(50) NULL,
    CompanyName NVARCHAR(80) NULL,
    CompanyNameAffex NVARCHAR(80) NULL,
    Salutation NVARCHAR(20) NULL,
    Initial NVARCHAR(20) NULL,
    Gender VARCHAR(10) NULL,
    FirstName NVARCHAR(75) NULL,
    LastName NVARCHAR(75) NULL,
    Line1 NVARCHAR(255) NULL,
    Line2 NVARCHAR(255) NULL,
    Line3 NVARCHAR(255) NULL,
    PostCode NVARCHAR(15) NULL,
    City NVARCHAR(75) NULL,
    DispatchTip NVARCHAR(200) NULL,
    SalesTax NVARCHAR(20) NULL,
    Mail NVARCHAR(75) NULL,
    Phone NVARCHAR(75) NULL,
    Fax NVARCHAR(75) NULL,
    [Language] VARCHAR(15) NULL,
    AlternativeSalutation TEXT NULL,
    IsMain BOOLEAN NOT NULL DEFAULT 0,
    UpdateTime DATETIME NULL,
    AddressTypeId INT NOT NULL DEFAULT 0,
    CountryId INT NOT NULL DEFAULT 0,
    PrimaryReferenceTypeId INT NOT NULL DEFAULT 0,
    [TIMESTAMP] BINARY(8) NULL,
    AlternatePaymentDebitorSalesTax NVARCHAR(20) NULL
);
CREATE OR REPLACE TRIGGER Address_Insert BEFORE INSERT ON Address FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Address_Update BEFORE UPDATE ON Address FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS LinkAddress (
    SourceId BIGINT NOT NULL,
    TargetId BIGINT NOT NULL,
    PrimaryReferenceTypeId INT NOT NULL,
    KEY IX_LinkAddress_Target (TargetId, PrimaryReferenceTypeId)
);

DELIMITER //

-- The addresses of one owner, columns as Address reads them (Filter is not used here).
CREATE OR REPLACE PROCEDURE _Address_GetByOwner(IN OwnerId BIGINT, IN PrimaryReferenceTypeId INT, IN Filter INT)
BEGIN
    SELECT a.AddressId, a.Description, a.CompanyName, a.CompanyNameAffex, a.Salutation, a.Initial, a.Gender, a.FirstName, a.LastName, a.Line1,
           a.Line2, a.Line3, a.PostCode, a.City, a.DispatchTip, a.SalesTax, a.Mail, a.Phone, a.Fax, a.[Language], a.AlternativeSalutation,
           a.IsMain, a.UpdateTime, a.AddressTypeId, a.CountryId, a.PrimaryReferenceTypeId, a.[TIMESTAMP], a.AlternatePaymentDebitorSalesTax
    FROM Address a JOIN LinkAddress l ON l.SourceId = a.AddressId
    WHERE l.TargetId = OwnerId AND l.PrimaryReferenceTypeId = PrimaryReferenceTypeId
    ORDER BY a.AddressId;
END//

-- One contact detail, seven columns as ContactDetail's fetch by id reads them.
CREATE OR REPLACE PROCEDURE ContactDetail_GetById(IN ContactDetailId BIGINT)
BEGIN
    SELECT d.ContactDetailId, d.Value, d.IsMain, d.ContactDetailTypeId, d.IsTemp, d.PrimaryReferenceTypeId, d.[Timestamp]
    FROM ContactDetail d WHERE d.ContactDetailId = ContactDetailId;
END//

-- Every contact person still in use, each as its five result sets.
CREATE OR REPLACE PROCEDURE CSLA_ContactPerson_GetAll()
BEGIN
    DECLARE done BOOLEAN DEFAULT FALSE;
    DECLARE personId BIGINT;
    DECLARE persons CURSOR FOR SELECT p.ContactPersonId FROM ContactPerson p WHERE p.IsBase = 1 ORDER BY p.ContactPersonId;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET done = TRUE;
    IF NOT EXISTS (SELECT * FROM ContactPerson p WHERE p.IsBase = 1) THEN
        CALL CSLA_ContactPerson_GetById(NULL);
    ELSE
        OPEN persons;
        read_loop: LOOP
            FETCH persons INTO personId;
            IF done THEN LEAVE read_loop; END IF;
            CALL CSLA_ContactPerson_GetById(personId);
        END LOOP;
        CLOSE persons;
    END IF;
END//

DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Payment modes, delivery terms, dispatch types, currencies with their translations; the code
-- reads and writes them with its own SQL text.
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS PaymentMode (
    PaymentModeId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PaymentTarget TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Skonto TINYINT UNSIGNED NOT NULL DEFAULT 0,
    [Show] NVARCHAR(20) NULL,
    Description NVARCHAR(255) NULL,
    UpdateTime DATETIME NULL,
    IsBase BOOLEAN NOT NULL DEFAULT 1,
    BaseId BIGINT NULL,
    PrimaryReferenceTypeId INT NOT NULL DEFAULT 0,
    [TIMESTAMP] BINARY(8) NULL,
    UseOwnShowValue BOOLEAN NOT NULL DEFAULT 0,
    Deposit DECIMAL(19,4) NOT NULL DEFAULT 0
);
CREATE OR REPLACE TRIGGER PaymentMode_Insert BEFORE INSERT ON PaymentMode FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER PaymentMode_Update BEFORE UPDATE ON PaymentMode FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS PaymentModeTranslation (
    PaymentModeTranslationId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PaymentModeId BIGINT NOT NULL,
    [Language] VARCHAR(15) NOT NULL,
    [Show] NVARCHAR(20) NULL,
    Description NVARCHAR(255) NULL,
    FOREIGN KEY (PaymentModeId) REFERENCES PaymentMode (PaymentModeId) ON DELETE CASCADE
);

-- IsBase takes the text 'true' DeliveryTermEdit inserts (a bit literal to SQL Server).
CREATE TABLE IF NOT EXISTS DeliveryTerm (
    DeliveryTermId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    [Show] NVARCHAR(20) NULL,
    Description NVARCHAR(255) NULL,
    UpdateTime DATETIME NULL,
    IsBase VARCHAR(5) NOT NULL DEFAULT 'true',
    BaseId BIGINT NULL,
    [Timestamp] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER DeliveryTerm_Insert BEFORE INSERT ON DeliveryTerm FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER DeliveryTerm_Update BEFORE UPDATE ON DeliveryTerm FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS DeliveryTermTranslation (
    DeliveryTermTranslationId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    DeliveryTermId BIGINT NOT NULL,
    [Language] VARCHAR(15) NOT NULL,
    [Show] NVARCHAR(20) NULL,
    Description NVARCHAR(255) NULL,
    FOREIGN KEY (DeliveryTermId) REFERENCES DeliveryTerm (DeliveryTermId) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS DispatchType (
    DispatchTypeId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    [Show] NVARCHAR(20) NULL,
    Description NVARCHAR(255) NULL,
    UpdateTime DATETIME NULL,
    [TIMESTAMP] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER DispatchType_Insert BEFORE INSERT ON DispatchType FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER DispatchType_Update BEFORE UPDATE ON DispatchType FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS DispatchTypeTranslation (
    DispatchTypeTranslationId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    DispatchTypeId BIGINT NOT NULL,
    [Language] VARCHAR(15) NOT NULL,
    [Show] NVARCHAR(20) NULL,
    Description NVARCHAR(255) NULL
);

CREATE TABLE IF NOT EXISTS Currency (
    CurrencyId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Name NVARCHAR(50) NULL,
    DialogSign NVARCHAR(10) NULL,
    PrintingSign NVARCHAR(10) NULL,
    ExportSign NVARCHAR(10) NULL,
    LastChangedDate DATETIME NULL,
    LastChangedUserId BIGINT NULL,
    BuyingFactor DECIMAL(19,6) NOT NULL DEFAULT 1,
    SellingFactor DECIMAL(19,6) NOT NULL DEFAULT 1,
    [TIMESTAMP] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER Currency_Insert BEFORE INSERT ON Currency FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Currency_Update BEFORE UPDATE ON Currency FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
INSERT INTO Currency (CurrencyId, Name, DialogSign, PrintingSign, ExportSign) SELECT 1, 'Euro', 'EUR', 'EUR', 'EUR' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM Currency);

-- ---------------------------------------------------------------------------------------------
-- Mailing signs, catalogs, discounts, collective invoices.
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS CollectiveInvoice (
    CollectiveInvoiceId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    [Show] NVARCHAR(20) NULL,
    Description NVARCHAR(255) NULL,
    UpdateTime DATETIME NULL,
    IsBase BOOLEAN NOT NULL DEFAULT 1,
    BaseId INT NULL,
    [TIMESTAMP] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER CollectiveInvoice_Insert BEFORE INSERT ON CollectiveInvoice FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER CollectiveInvoice_Update BEFORE UPDATE ON CollectiveInvoice FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

DELIMITER //

CREATE OR REPLACE PROCEDURE CSLA_MailingSign_CreateNew(IN [Show] NVARCHAR(50), IN Description NVARCHAR(255), IN PrimaryReferenceTypeId INT,
    OUT [Timestamp] BINARY(8), OUT MailingSignId BIGINT)
BEGIN
    INSERT INTO MailingSign ([Show], Description, PrimaryReferenceTypeId, UpdateTime) VALUES ([Show], Description, PrimaryReferenceTypeId, NOW());
    SET MailingSignId = LAST_INSERT_ID();
    SELECT m.[TIMESTAMP] INTO [Timestamp] FROM MailingSign m WHERE m.MailingSignId = MailingSignId;
END//

CREATE OR REPLACE PROCEDURE CSLA_MailingSign_Update(IN MailingSignId BIGINT, IN [Timestamp] BINARY(8), IN [Show] NVARCHAR(50), IN Description NVARCHAR(255),
    OUT NewTimestamp BINARY(8), OUT NewMailingSignId BIGINT)
BEGIN
    UPDATE MailingSign m SET m.[Show] = [Show], m.Description = Description, m.UpdateTime = NOW()
    WHERE m.MailingSignId = MailingSignId AND m.[TIMESTAMP] = [Timestamp];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'MailingSign was changed or deleted by another user', MYSQL_ERRNO = 50000;
    END IF;
    SET NewMailingSignId = MailingSignId;
    SELECT m.[TIMESTAMP] INTO NewTimestamp FROM MailingSign m WHERE m.MailingSignId = MailingSignId;
END//

-- Links of mailing signs and discounts to their owner (PromoDBLinkHelper).
CREATE OR REPLACE PROCEDURE CSLA_MailingSign_Link(IN SourceId BIGINT, IN OwnerId BIGINT, IN PrimaryReferenceTypeId INT)
BEGIN
    INSERT IGNORE INTO LinkMailingSign (SourceId, TargetId, PrimaryReferenceTypeId) VALUES (SourceId, OwnerId, PrimaryReferenceTypeId);
END//

CREATE OR REPLACE PROCEDURE CSLA_MailingSign_UnLink(IN SourceId BIGINT, IN OwnerId BIGINT, IN PrimaryReferenceTypeId INT)
BEGIN
    DELETE l FROM LinkMailingSign l WHERE l.SourceId = SourceId AND l.TargetId = OwnerId AND l.PrimaryReferenceTypeId = PrimaryReferenceTypeId;
END//

CREATE OR REPLACE PROCEDURE CSLA_Discount_Link(IN SourceId BIGINT, IN OwnerId BIGINT, IN PrimaryReferenceTypeId INT)
BEGIN
    INSERT IGNORE INTO LinkDiscount (SourceId, TargetId, PrimaryReferenceTypeId) VALUES (SourceId, OwnerId, PrimaryReferenceTypeId);
END//

CREATE OR REPLACE PROCEDURE CSLA_Discount_UnLink(IN SourceId BIGINT, IN OwnerId BIGINT, IN PrimaryReferenceTypeId INT)
BEGIN
    DELETE l FROM LinkDiscount l WHERE l.SourceId = SourceId AND l.TargetId = OwnerId AND l.PrimaryReferenceTypeId = PrimaryReferenceTypeId;
END//

CREATE OR REPLACE PROCEDURE CSLA_Catalog_CreateNew(IN [Show] NVARCHAR(50), IN PrimaryReferenceTypeId INT, OUT [Timestamp] BINARY(8), OUT CatalogId BIGINT)
BEGIN
    INSERT INTO Catalog ([Show], PrimaryReferenceTypeId, UpdateTime) VALUES ([Show], PrimaryReferenceTypeId, NOW());
    SET CatalogId = LAST_INSERT_ID();
    SELECT c.[TIMESTAMP] INTO [Timestamp] FROM Catalog c WHERE c.CatalogId = CatalogId;
END//

CREATE OR REPLACE PROCEDURE CSLA_Catalog_Update(IN CatalogId BIGINT, IN [Timestamp] BINARY(8), IN [Show] NVARCHAR(50), OUT NewTimestamp BINARY(8), OUT NewCatalogId BIGINT)
BEGIN
    UPDATE Catalog c SET c.[Show] = [Show], c.UpdateTime = NOW() WHERE c.CatalogId = CatalogId AND c.[TIMESTAMP] = [Timestamp];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Catalog was changed or deleted by another user', MYSQL_ERRNO = 50000;
    END IF;
    SET NewCatalogId = CatalogId;
    SELECT c.[TIMESTAMP] INTO NewTimestamp FROM Catalog c WHERE c.CatalogId = CatalogId;
END//

CREATE OR REPLACE PROCEDURE CSLA_LinkCatalog_Insert(IN OwnerId BIGINT, IN OwnerReferenceTypeId INT, IN CatalogId BIGINT, IN Notice TEXT,
    OUT NewTimestamp BINARY(8), OUT NewLinkCatalogId BIGINT)
BEGIN
    INSERT INTO LinkCatalog (SourceId, TargetId, PrimaryReferenceTypeId, UpdateTime, Notice) VALUES (CatalogId, OwnerId, OwnerReferenceTypeId, NOW(), Notice);
    SET NewLinkCatalogId = LAST_INSERT_ID();
    SELECT l.[TIMESTAMP] INTO NewTimestamp FROM LinkCatalog l WHERE l.LinkCatalogId = NewLinkCatalogId;
END//

CREATE OR REPLACE PROCEDURE CSLA_LinkCatalog_Update(IN LinkCatalogId BIGINT, IN [Timestamp] BINARY(8), IN CatalogId BIGINT, IN Notice TEXT,
    OUT NewTimestamp BINARY(8), OUT NewLinkCatalogId BIGINT)
BEGIN
    UPDATE LinkCatalog l SET l.SourceId = CatalogId, l.Notice = Notice, l.UpdateTime = NOW() WHERE l.LinkCatalogId = LinkCatalogId AND l.[TIMESTAMP] = [Timestamp];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'LinkCatalog was changed or deleted by another user', MYSQL_ERRNO = 50000;
    END IF;
    SET NewLinkCatalogId = LinkCatalogId;
    SELECT l.[TIMESTAMP] INTO NewTimestamp FROM LinkCatalog l WHERE l.LinkCatalogId = LinkCatalogId;
END//

CREATE OR REPLACE PROCEDURE CSLA_LinkCatalog_Delete(IN LinkCatalogId BIGINT, IN [TimeStamp] BINARY(8))
BEGIN
    DELETE l FROM LinkCatalog l WHERE l.LinkCatalogId = LinkCatalogId AND l.[TIMESTAMP] = [TimeStamp];
END//

CREATE OR REPLACE PROCEDURE CSLA_CollectiveInvoice_Insert(IN [Show] NVARCHAR(20), IN Description NVARCHAR(255), OUT NewCollectiveInvoiceId INT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    INSERT INTO CollectiveInvoice ([Show], Description, UpdateTime) VALUES ([Show], Description, NOW());
    SET NewCollectiveInvoiceId = LAST_INSERT_ID();
    SELECT c.[TIMESTAMP] INTO NewTIMESTAMP FROM CollectiveInvoice c WHERE c.CollectiveInvoiceId = NewCollectiveInvoiceId;
END//

CREATE OR REPLACE PROCEDURE CSLA_CollectiveInvoice_Update(IN CollectiveInvoiceId INT, IN [TIMESTAMP] BINARY(8), IN [Show] NVARCHAR(20), IN Description NVARCHAR(255),
    OUT NewCollectiveInvoiceId INT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    UPDATE CollectiveInvoice c SET c.[Show] = [Show], c.Description = Description, c.UpdateTime = NOW()
    WHERE c.CollectiveInvoiceId = CollectiveInvoiceId AND c.[TIMESTAMP] = [TIMESTAMP];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'CollectiveInvoice was changed or deleted by another user', MYSQL_ERRNO = 50000;
    END IF;
    SET NewCollectiveInvoiceId = CollectiveInvoiceId;
    SELECT c.[TIMESTAMP] INTO NewTIMESTAMP FROM CollectiveInvoice c WHERE c.CollectiveInvoiceId = CollectiveInvoiceId;
END//

DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Customer events and calendar groups.
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS CustomerUserEvent (
    CustomerUserEventId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Name NVARCHAR(255) NULL,
    Description TEXT NULL,
    IsDeleted BOOLEAN NOT NULL DEFAULT 0,
    [TIMESTAMP] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER CustomerUserEvent_Insert BEFORE INSERT ON CustomerUserEvent FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER CustomerUserEvent_Update BEFORE UPDATE ON CustomerUserEvent FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE VIEW CustomerUserEventView AS
SELECT CustomerUserEventId, Name, Description, [TIMESTAMP], IsDeleted FROM CustomerUserEvent;

-- The events planned for a customer; done ones move to CustomerUserEventHistory.
CREATE TABLE IF NOT EXISTS LinkCustomerCustomerUserEvent (
    LinkCustomerCustomerUserEventId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CustomerUserEventId BIGINT NULL,
    CustomerId BIGINT NOT NULL,
    UserId BIGINT NOT NULL,
    AgentId BIGINT NOT NULL DEFAULT 0,
    Notiz TEXT NULL,
    CustomerUserEventNameBackup TEXT NULL,
    CustomerUserEventDescriptionBackup TEXT NULL,
    InsertDate DATETIME NULL,
    SollEndDate DATETIME NULL,
    EndDate DATETIME NULL,
    Sortnumber INT NOT NULL DEFAULT 0,
    KEY IX_LinkCustomerCustomerUserEvent_CustomerId (CustomerId)
);
CREATE TABLE IF NOT EXISTS CustomerUserEventHistory (
    CustomerUserEventHistoryId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CustomerUserEventId BIGINT NULL,
    CustomerId BIGINT NOT NULL,
    UserId BIGINT NULL,
    UserNameBackup NVARCHAR(255) NULL,
    UserLastNameBackup NVARCHAR(255) NULL,
    AgentId BIGINT NULL,
    AgentNameBackup NVARCHAR(255) NULL,
    AgentLastNameBackup NVARCHAR(255) NULL,
    Notiz TEXT NULL,
    CustomerUserEventNameBackup TEXT NULL,
    CustomerUserEventDescriptionBackup TEXT NULL,
    InsertDate DATETIME NULL,
    SollEndDate DATETIME NULL,
    EndDate DATETIME NULL,
    Sortnumber INT NOT NULL DEFAULT 0,
    KEY IX_CustomerUserEventHistory_CustomerId (CustomerId)
);

CREATE TABLE IF NOT EXISTS CalendarGroup (
    CalendarGroupId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Name NVARCHAR(255) NOT NULL
);
CREATE TABLE IF NOT EXISTS User_CalendarGroup (
    CalendarGroupId BIGINT NOT NULL,
    UserId BIGINT NOT NULL,
    PRIMARY KEY (CalendarGroupId, UserId)
);

DELIMITER //

CREATE OR REPLACE PROCEDURE CSLA_CustomerUserEvent_Insert(IN Name NVARCHAR(255), IN Description TEXT, OUT CustomerUserEventId BIGINT)
BEGIN
    INSERT INTO CustomerUserEvent (Name, Description) VALUES (Name, Description);
    SET CustomerUserEventId = LAST_INSERT_ID();
END//

CREATE OR REPLACE PROCEDURE CSLA_CustomerUserEvent_Update(IN CustomerUserEventId BIGINT, IN Name NVARCHAR(255), IN Description TEXT, IN IsDeleted BOOLEAN,
    IN [TIMESTAMP] BINARY(8))
BEGIN
    UPDATE CustomerUserEvent e SET e.Name = Name, e.Description = Description, e.IsDeleted = IsDeleted
    WHERE e.CustomerUserEventId = CustomerUserEventId AND e.[TIMESTAMP] = [TIMESTAMP];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'CustomerUserEvent was changed or deleted by another user', MYSQL_ERRNO = 50000;
    END IF;
END//

DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Automatic delivery conditions and number ranges.
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS AutomaticDeliveryCondition (
    AutomaticDeliveryConditionId CHAR(36) NOT NULL PRIMARY KEY,
    Description NVARCHAR(200) NULL,
    ValueOfGoodsFrom DECIMAL(19,4) NULL,
    ValueOfGoodsTo DECIMAL(19,4) NULL,
    DeliverCountryEqualsCustomerCountry BOOLEAN NULL,
    DeliverCountryEqualsStorageCountry BOOLEAN NULL,
    DispatchTypeId BIGINT NULL,
    TotalWeightTo BIGINT NULL,
    NumberOfPackagesTo BIGINT NULL,
    DeliveryTermId BIGINT NULL,
    ExpenseLinkArticleColorSizeId BIGINT NULL,
    SpecialPriceForExpense DECIMAL(19,4) NULL,
    SpecialPriceForArticle DECIMAL(19,4) NULL
);
CREATE TABLE IF NOT EXISTS LinkCountryAutomaticDeliveryCondition (
    LinkCountryAutomaticDeliveryConditionId CHAR(36) NOT NULL PRIMARY KEY,
    CountryIdPostAddress INT NOT NULL,
    CountryIdDeliveryAddress INT NOT NULL,
    AutomaticDeliveryConditionId CHAR(36) NOT NULL
);

-- Number ranges of documents and master data, one counter per NumberRangeCounterTypeEnum value;
-- the default range (NumberRangeList.DefaultNumberRangeId) comes with the installation.
CREATE TABLE IF NOT EXISTS NumberRange (
    NumberRangeId CHAR(36) NOT NULL PRIMARY KEY,
    Name NVARCHAR(255) NOT NULL,
    Description NVARCHAR(255) NULL,
    UpdateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);
CREATE TABLE IF NOT EXISTS NumberRangeCounter (
    NumberRangeCounterId CHAR(36) NOT NULL PRIMARY KEY,
    NumberRangeId CHAR(36) NOT NULL,
    CounterType INT NOT NULL,
    LastUsedNumber BIGINT NULL,
    UseOtherRangeId CHAR(36) NULL,
    UpdateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
    Used BOOLEAN NOT NULL DEFAULT 0,
    FOREIGN KEY (NumberRangeId) REFERENCES NumberRange (NumberRangeId) ON DELETE CASCADE
);
INSERT IGNORE INTO NumberRange (NumberRangeId, Name, Description) VALUES ('cc8d5dfa-af3b-43e7-a09c-2b8d73e3f750', 'Standard', NULL);
INSERT IGNORE INTO NumberRangeCounter (NumberRangeCounterId, NumberRangeId, CounterType)
SELECT UUID(), 'cc8d5dfa-af3b-43e7-a09c-2b8d73e3f750', t.CounterType
FROM (SELECT 0 AS CounterType UNION SELECT 1 UNION SELECT 2 UNION SELECT 3 UNION SELECT 4 UNION SELECT 5 UNION SELECT 6 UNION SELECT 7 UNION SELECT 8 UNION SELECT 9) t
WHERE NOT EXISTS (SELECT * FROM NumberRangeCounter c WHERE c.NumberRangeId = 'cc8d5dfa-af3b-43e7-a09c-2b8d73e3f750');

-- ---------------------------------------------------------------------------------------------
-- Customer export: one row per customer and contact person, columns in the order
-- CustomerExportMainDataItem reads them; LinkContactDetail is the owner link of contact details as
-- the export's address query joins it.
-- ---------------------------------------------------------------------------------------------
CREATE OR REPLACE VIEW LinkContactDetail AS
SELECT d.ContactDetailId AS SourceId, d.OwnerId AS TargetId, d.PrimaryReferenceTypeId FROM ContactDetail d;

CREATE OR REPLACE VIEW CustomerExportView AS
SELECT c.CustomerId, c.Name, c.NameAffex, c.DebitorNumber, c.DateInsert, c.UpdateTime, c.CreditTotal, c.SelfDefined1, c.SelfDefined2,
       c.SelfDefined3, c.Warning, c.Notice, c.LanguageId, c.IsActive, c.DeliveryTermId, c.DispatchTypeId, c.AgentId, c.AdministrativUserId,
       (SELECT d.Value FROM ContactDetail d WHERE d.OwnerId = c.CustomerId AND d.PrimaryReferenceTypeId = 2 AND d.ContactDetailTypeId = 1 LIMIT 1) AS Phone,
       (SELECT d.Value FROM ContactDetail d WHERE d.OwnerId = c.CustomerId AND d.PrimaryReferenceTypeId = 2 AND d.ContactDetailTypeId = 5 LIMIT 1) AS Email,
       (SELECT d.Value FROM ContactDetail d WHERE d.OwnerId = c.CustomerId AND d.PrimaryReferenceTypeId = 2 AND d.ContactDetailTypeId = 6 LIMIT 1) AS HomePage,
       (SELECT d.Value FROM ContactDetail d WHERE d.OwnerId = c.CustomerId AND d.PrimaryReferenceTypeId = 2 AND d.ContactDetailTypeId = 2 LIMIT 1) AS Fax,
       p.ContactPersonId, p.Salutation, p.FirstName, p.LastName, p.IsMain AS ContactPersonIsMain, p.Birthday, p.Notice AS ContactPersonNotice,
       (SELECT d.Value FROM ContactDetail d WHERE d.OwnerId = p.ContactPersonId AND d.PrimaryReferenceTypeId = 4 AND d.ContactDetailTypeId = 1 LIMIT 1) AS ContactPersonPhone,
       (SELECT d.ContactDetailId FROM ContactDetail d WHERE d.OwnerId = p.ContactPersonId AND d.PrimaryReferenceTypeId = 4 AND d.ContactDetailTypeId = 5 LIMIT 1) AS ContactPersonEmailContactDetailId,
       (SELECT d.Value FROM ContactDetail d WHERE d.OwnerId = p.ContactPersonId AND d.PrimaryReferenceTypeId = 4 AND d.ContactDetailTypeId = 5 LIMIT 1) AS ContactPersonEmail,
       (SELECT d.Value FROM ContactDetail d WHERE d.OwnerId = p.ContactPersonId AND d.PrimaryReferenceTypeId = 4 AND d.ContactDetailTypeId = 2 LIMIT 1) AS ContactPersonFax,
       (SELECT d.Value FROM ContactDetail d WHERE d.OwnerId = p.ContactPersonId AND d.PrimaryReferenceTypeId = 4 AND d.ContactDetailTypeId = 3 LIMIT 1) AS ContactPersonMobil,
       p.[Language] AS ContactPersonLanguageId, c.CustomerIdentifier, c.NumberRangeId, p.IsMailRecipient AS ContactPersonIsMailRecipient
FROM Customer c
    LEFT OUTER JOIN LinkContactPerson l ON l.TargetId = c.CustomerId AND l.PrimaryReferenceTypeId = 2
    LEFT OUTER JOIN ContactPerson p ON p.ContactPersonId = l.SourceId AND p.IsBase = 1
WHERE c.IsBase = 1;

-- ---------------------------------------------------------------------------------------------
-- Customer replace (CustomerReplace): the customers having a branch, sign, agent or discount
-- (0 = any), as CustomerListView lists them; and a discount replaced for the chosen customers
-- (TargetIdArray: the ids joined by "[;]", as StringHelper.CreateFromArray joins them).
-- ---------------------------------------------------------------------------------------------
DELIMITER //

CREATE OR REPLACE PROCEDURE _CustomerListView_GetPreviewForReplace(IN BranchId BIGINT, IN SignId BIGINT, IN UserId BIGINT, IN DiscountId BIGINT)
BEGIN
    SELECT v.* FROM CustomerListView v JOIN Customer c ON c.CustomerId = v.CustomerId
    WHERE (BranchId = 0 OR EXISTS (SELECT * FROM LinkCustomerBranch l WHERE l.CustomerId = v.CustomerId AND l.BranchId = BranchId))
      AND (SignId = 0 OR EXISTS (SELECT * FROM LinkCustomerCustomerSign l WHERE l.CustomerId = v.CustomerId AND l.CustomerSignId = SignId))
      AND (UserId = 0 OR c.AgentId = UserId)
      AND (DiscountId = 0 OR EXISTS (SELECT * FROM LinkDiscount l WHERE l.TargetId = v.CustomerId AND l.PrimaryReferenceTypeId = 2 AND l.SourceId = DiscountId));
END//

CREATE OR REPLACE PROCEDURE _CustomerListView_ReplaceSource(IN TargetIdArray TEXT, IN SourceName VARCHAR(50), IN SourceIdOld BIGINT, IN SourceIdNew BIGINT)
BEGIN
    IF SourceName = 'Discount' THEN
        DELETE l FROM LinkDiscount l WHERE l.SourceId = SourceIdNew AND l.PrimaryReferenceTypeId = 2
            AND FIND_IN_SET(l.TargetId, REPLACE(TargetIdArray, '[;]', ',')) > 0;
        UPDATE LinkDiscount l SET l.SourceId = SourceIdNew WHERE l.SourceId = SourceIdOld AND l.PrimaryReferenceTypeId = 2
            AND FIND_IN_SET(l.TargetId, REPLACE(TargetIdArray, '[;]', ',')) > 0;
    END IF;
END//

DELIMITER ;
