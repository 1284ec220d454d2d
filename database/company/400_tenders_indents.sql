-- Tenders and indents of the company database, written from their callers in the Library
-- (Models/TenderManagement, Models/IndentManagement, Models/Base, Commands, Factories). Re-runnable.
SET sql_mode = CONCAT(@@sql_mode, ',MSSQL');

-- Base storage locations (owned by purchasing/stock, created here as tenders and indents need one).
CREATE TABLE IF NOT EXISTS StorageLocation (
    StorageLocationId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Name NVARCHAR(100) NOT NULL,
    UpdateTime DATETIME NULL,
    IsActiv BOOLEAN NOT NULL DEFAULT 1,
    IsDefault BOOLEAN NOT NULL DEFAULT 0,
    IsBase BOOLEAN NOT NULL DEFAULT 1,
    CountryId INT NOT NULL DEFAULT 2
);
INSERT INTO StorageLocation (Name, UpdateTime, IsActiv, IsDefault, IsBase)
SELECT 'Hauptlager', NOW(), 1, 1, 1 FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM StorageLocation WHERE IsDefault = 1);

DELIMITER //
-- The country of a storage location (sales tax of tenders and indents depends on it).
CREATE OR REPLACE PROCEDURE CSLA_StorageLocation_GetCountryId(IN StorageLocationId INT, OUT CountryId INT)
BEGIN
    SELECT s.CountryId INTO CountryId FROM StorageLocation s WHERE s.StorageLocationId = StorageLocationId;
END//
DELIMITER ;

-- Countries (owned by the master data, created here as tender and indent addresses name theirs); the
-- installation's default country (DefaultValues.DefaultCountry) is 2.
CREATE TABLE IF NOT EXISTS Country (
    CountryId INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(100) NOT NULL,
    LKZ VARCHAR(5) NULL,
    IsInEU BOOLEAN NOT NULL DEFAULT 0,
    IsoCode3166Numeric VARCHAR(3) NULL,
    DiamantNumberCode VARCHAR(5) NULL,
    IsoCode31662 VARCHAR(2) NULL
);
INSERT IGNORE INTO Country (CountryId, Name, LKZ, IsInEU, IsoCode3166Numeric, DiamantNumberCode, IsoCode31662) VALUES
    (1, 'Österreich', 'A', 1, '040', '038', 'AT'),
    (2, 'Deutschland', 'D', 1, '276', '004', 'DE'),
    (3, 'Schweiz', 'CH', 0, '756', '039', 'CH');

-- Country pairs inside one VAT area (CountryList.CalculateMwst); tenders and indents ask it for their sales tax.
CREATE TABLE IF NOT EXISTS CountryToCountryForVat (
    FromCountryId INT NOT NULL,
    ToCountryId INT NOT NULL,
    PRIMARY KEY (FromCountryId, ToCountryId)
);

-- Tender and indent categories (TenderCategoriesList, IndentCategoriesList); a tender or indent
-- names its category, and TenderCustomEvent/IndentCustomEvent.CategorieIdString the categories an event is for.
CREATE TABLE IF NOT EXISTS TenderCategories (
    TenderCategoriesId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    [Show] NVARCHAR(50) NULL,
    [Value] NVARCHAR(255) NULL,
    ColorValue VARCHAR(50) NULL,
    [TIMESTAMP] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER TenderCategories_Insert BEFORE INSERT ON TenderCategories FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER TenderCategories_Update BEFORE UPDATE ON TenderCategories FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS IndentCategories (
    IndentCategoriesId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    [Show] NVARCHAR(50) NULL,
    [Value] NVARCHAR(255) NULL,
    ColorValue VARCHAR(50) NULL,
    [TIMESTAMP] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER IndentCategories_Insert BEFORE INSERT ON IndentCategories FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER IndentCategories_Update BEFORE UPDATE ON IndentCategories FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
-- Category 1 of each is the installation's own and counts as always in use (CategoriesBase.IsInUse).
INSERT IGNORE INTO TenderCategories (TenderCategoriesId, [Show], [Value], ColorValue) VALUES (1, 'Standard', 'Standard', NULL);
INSERT IGNORE INTO IndentCategories (IndentCategoriesId, [Show], [Value], ColorValue) VALUES (1, 'Standard', 'Standard', NULL);

-- Indents (their columns follow with the indent lists and processing).
CREATE TABLE IF NOT EXISTS Indent (
    IndentId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    IndentCategoriesId INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS TenderCustomEvent (
    TenderCustomEventId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    SortNumber INT NOT NULL DEFAULT 0,
    Name NVARCHAR(50) NOT NULL,
    DirectAssignedUserId BIGINT NULL,
    AssignType VARCHAR(50) NULL,
    EventDateType INT NOT NULL DEFAULT 0,
    EventDateDays INT NOT NULL DEFAULT 0,
    IsMailEvent BOOLEAN NOT NULL DEFAULT 0,
    MailTemplatePackId BIGINT NULL,
    [TIMESTAMP] BINARY(8) NULL,
    IndentProbability INT NULL,
    CustomEventType VARCHAR(255) NOT NULL DEFAULT 'Unique',
    VisibleAfterEventId BIGINT NULL,
    CategorieIdString VARCHAR(255) NULL,
    DirectAssignedCalendarGroupId BIGINT NULL
);
CREATE OR REPLACE TRIGGER TenderCustomEvent_Insert BEFORE INSERT ON TenderCustomEvent FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER TenderCustomEvent_Update BEFORE UPDATE ON TenderCustomEvent FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

-- The events an indent category brings (IndentCustomEvent.CategorieIdString).
CREATE TABLE IF NOT EXISTS IndentCustomEvent (
    IndentCustomEventId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    SortNumber INT NOT NULL DEFAULT 0,
    Name NVARCHAR(50) NOT NULL,
    DirectAssignedUserId BIGINT NULL,
    AssignType VARCHAR(50) NULL,
    EventDateType INT NOT NULL DEFAULT 0,
    EventDateDays INT NOT NULL DEFAULT 0,
    IsMailEvent BOOLEAN NOT NULL DEFAULT 0,
    MailTemplatePackId BIGINT NULL,
    [TIMESTAMP] BINARY(8) NULL,
    CustomEventType VARCHAR(255) NOT NULL DEFAULT 'Unique',
    VisibleAfterEventId BIGINT NULL,
    CategorieIdString VARCHAR(255) NULL,
    DirectAssignedCalendarGroupId BIGINT NULL
);
CREATE OR REPLACE TRIGGER IndentCustomEvent_Insert BEFORE INSERT ON IndentCustomEvent FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER IndentCustomEvent_Update BEFORE UPDATE ON IndentCustomEvent FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

-- Tenders: one row per revision; a save of a changed tender inserts a new revision with the same
-- TenderNumber and points the former one at it through TenderSuccessor (0 = the active revision).
CREATE TABLE IF NOT EXISTS Tender (
    TenderId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    TenderNumberPrefix NVARCHAR(30) NULL,
    TenderNumber BIGINT NOT NULL DEFAULT 0,
    TenderNumberSuffix NVARCHAR(30) NULL,
    TenderSuccessor BIGINT NOT NULL DEFAULT 0,
    DateInsert DATETIME NULL,
    FirstCreatorId BIGINT NULL,
    Notice TEXT NULL,
    Warning TEXT NULL,
    BuyingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    SellingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    IsClosed BOOLEAN NOT NULL DEFAULT 0,
    IsDeleted BOOLEAN NOT NULL DEFAULT 0,
    HeaderText TEXT NULL,
    FooterText TEXT NULL,
    CustomerText TEXT NULL,
    OwnText TEXT NULL,
    UpdateTime DATETIME NULL,
    WishDeliveryDate DATETIME NULL,
    StorageLocationId INT NOT NULL DEFAULT 0,
    TargetId BIGINT NOT NULL DEFAULT 0,
    ProjectId BIGINT NOT NULL DEFAULT 0,
    CustomerId BIGINT NOT NULL DEFAULT 0,
    CustomerCreditTotal DECIMAL(19,4) NOT NULL DEFAULT 0,
    CustomerCurrencyId BIGINT NOT NULL DEFAULT 1,
    CustomerCurrencyFactor DECIMAL(19,6) NOT NULL DEFAULT 1,
    CreatorId BIGINT NOT NULL DEFAULT 0,
    AgentId BIGINT NOT NULL DEFAULT 0,
    DeliveryTermId BIGINT NULL,
    DeliveryTermShow NVARCHAR(10) NULL,
    DeliveryTermDescription NVARCHAR(200) NULL,
    FileSystemId CHAR(36) NULL,
    TenderGeneralStatusId BIGINT NOT NULL DEFAULT 0,
    [TIMESTAMP] BINARY(8) NULL,
    TenderCategoriesId INT NOT NULL DEFAULT 0,
    DispatchTypeId BIGINT NULL,
    DispatchTypeShow NVARCHAR(10) NULL,
    DispatchTypeDescription NVARCHAR(200) NULL,
    ExpectedIndentValue DECIMAL(19,4) NOT NULL DEFAULT 0,
    SaleTaxFree BOOLEAN NOT NULL DEFAULT 0,
    CustomerTaxId NVARCHAR(30) NULL,
    SetSellingPriceValue DECIMAL(19,4) NULL,
    SetSellingPriceType VARCHAR(255) NULL,
    RejectionReasonId BIGINT NULL,
    RejectionReasonNotice NVARCHAR(255) NULL,
    IndentProbability INT NULL,
    JobReference NVARCHAR(255) NULL,
    DeliveryNotice NVARCHAR(255) NULL,
    ContactNotice NVARCHAR(255) NULL,
    ValidUpTo DATETIME NULL,
    NumberRangeId CHAR(36) NULL,
    TenderAdministrativeUserId BIGINT NULL,
    BankAccountOwner NVARCHAR(255) NULL,
    BankAccountIBAN NVARCHAR(34) NULL,
    BankAccountBIC NVARCHAR(11) NULL,
    KEY IX_Tender_TenderNumber (TenderNumber)
);
CREATE OR REPLACE TRIGGER Tender_Insert BEFORE INSERT ON Tender FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Tender_Update BEFORE UPDATE ON Tender FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

-- The three addresses of a tender, indent or other document as they were when it was written.
CREATE TABLE IF NOT EXISTS TenderIndentAddress (
    TenderIndentAddressId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    OwnerId BIGINT NOT NULL,
    OwnerType TINYINT UNSIGNED NOT NULL,
    PostAddressAddressId BIGINT NULL, PostAddressCompanyName NVARCHAR(255) NULL, PostAddressCompanyNameAffex NVARCHAR(255) NULL,
    PostAddressLine1 NVARCHAR(255) NULL, PostAddressLine2 NVARCHAR(255) NULL, PostAddressLine3 NVARCHAR(255) NULL,
    PostAddressPostCode NVARCHAR(20) NULL, PostAddressCity NVARCHAR(100) NULL, PostAddressCountryId INT NOT NULL DEFAULT 0,
    PostAddressGender VARCHAR(20) NULL, PostAddressSalutation NVARCHAR(100) NULL, PostAddressAlternativSalutation NVARCHAR(255) NULL,
    PostAddressFirstName NVARCHAR(100) NULL, PostAddressLastName NVARCHAR(100) NULL, PostAddressInitials NVARCHAR(20) NULL,
    PostAddressLanguage VARCHAR(15) NULL, PostAddressPhoneNumberValue NVARCHAR(100) NULL, PostAddressFaxNumberValue NVARCHAR(100) NULL,
    PostAddressEMailValue NVARCHAR(255) NULL,
    DispatchAddressAddressId BIGINT NULL, DispatchAddressCompanyName NVARCHAR(255) NULL, DispatchAddressCompanyNameAffex NVARCHAR(255) NULL,
    DispatchAddressLine1 NVARCHAR(255) NULL, DispatchAddressLine2 NVARCHAR(255) NULL, DispatchAddressLine3 NVARCHAR(255) NULL,
    DispatchAddressPostCode NVARCHAR(20) NULL, DispatchAddressCity NVARCHAR(100) NULL, DispatchAddressCountryId INT NOT NULL DEFAULT 0,
    DispatchAddressDispatchTip NVARCHAR(255) NULL, DispatchAddressUstId NVARCHAR(50) NULL,
    DispatchAddressGender VARCHAR(20) NULL, DispatchAddressSalutation NVARCHAR(100) NULL, DispatchAddressAlternativSalutation NVARCHAR(255) NULL,
    DispatchAddressFirstName NVARCHAR(100) NULL, DispatchAddressLastName NVARCHAR(100) NULL, DispatchAddressInitials NVARCHAR(20) NULL,
    DispatchAddressLanguage VARCHAR(15) NULL, DispatchAddressPhoneNumberValue NVARCHAR(100) NULL, DispatchAddressFaxNumberValue NVARCHAR(100) NULL,
    DispatchAddressEMailValue NVARCHAR(255) NULL,
    InvoiceAddressAddressId BIGINT NULL, InvoiceAddressCompanyName NVARCHAR(255) NULL, InvoiceAddressCompanyNameAffex NVARCHAR(255) NULL,
    InvoiceAddressLine1 NVARCHAR(255) NULL, InvoiceAddressLine2 NVARCHAR(255) NULL, InvoiceAddressLine3 NVARCHAR(255) NULL,
    InvoiceAddressPostCode NVARCHAR(20) NULL, InvoiceAddressCity NVARCHAR(100) NULL, InvoiceAddressCountryId INT NOT NULL DEFAULT 0,
    InvoiceAddressGender VARCHAR(20) NULL, InvoiceAddressSalutation NVARCHAR(100) NULL, InvoiceAddressAlternativSalutation NVARCHAR(255) NULL,
    InvoiceAddressFirstName NVARCHAR(100) NULL, InvoiceAddressLastName NVARCHAR(100) NULL, InvoiceAddressInitials NVARCHAR(20) NULL,
    InvoiceAddressLanguage VARCHAR(15) NULL, InvoiceAddressPhoneNumberValue NVARCHAR(100) NULL, InvoiceAddressFaxNumberValue NVARCHAR(100) NULL,
    InvoiceAddressEMailValue NVARCHAR(255) NULL, InvoiceAddressUstId NVARCHAR(50) NULL,
    LastCheckTime DATETIME NULL,
    KEY IX_TenderIndentAddress_Owner (OwnerId, OwnerType)
);

-- The events assigned to a tender (TenderAssignedCustomEventList), copied from TenderCustomEvent.
CREATE TABLE IF NOT EXISTS TenderAssignedCustomEvent (
    TenderAssignedCustomEventId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    TenderCustomEventId BIGINT NULL,
    TenderId BIGINT NOT NULL,
    SortNumber INT NOT NULL DEFAULT 0,
    Name NVARCHAR(50) NULL,
    DirectAssignedUserId BIGINT NULL,
    AssignType VARCHAR(50) NULL,
    EventDateType INT NOT NULL DEFAULT 0,
    EventDateDays INT NOT NULL DEFAULT 0,
    ShouldBeCompletedDate DATETIME NULL,
    IsComplete BOOLEAN NOT NULL DEFAULT 0,
    DateOfCompletition DATETIME NULL,
    IsCurrent BOOLEAN NOT NULL DEFAULT 0,
    Notice TEXT NULL,
    IndentProbability INT NULL,
    TenderPositionId BIGINT NULL,
    VisibleAfterEventId BIGINT NULL,
    VisibleInCalender BOOLEAN NOT NULL DEFAULT 0,
    DirectAssignedCalendarGroupId BIGINT NULL,
    [TIMESTAMP] BINARY(8) NULL,
    KEY IX_TenderAssignedCustomEvent_TenderId (TenderId)
);
CREATE OR REPLACE TRIGGER TenderAssignedCustomEvent_Insert BEFORE INSERT ON TenderAssignedCustomEvent FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER TenderAssignedCustomEvent_Update BEFORE UPDATE ON TenderAssignedCustomEvent FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

-- Positions and betterments of tenders, and the lists a tender carries.
CREATE TABLE IF NOT EXISTS TenderBetterment (
    TenderBettermentId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    TenderPositionId BIGINT NOT NULL,
    KEY IX_TenderBetterment_TenderPositionId (TenderPositionId)
);
CREATE TABLE IF NOT EXISTS LinkTenderArticleGroup (TenderId BIGINT NOT NULL, ArticleGroupId BIGINT NOT NULL, PRIMARY KEY (TenderId, ArticleGroupId));
CREATE TABLE IF NOT EXISTS TenderPaymentMode (TenderPaymentModeId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, TenderId BIGINT NOT NULL, KEY IX_TenderPaymentMode_TenderId (TenderId));
-- Branches, signs and discounts of a tender are copies of the customer's (columns as TenderBranch,
-- TenderSign and TenderDiscount read them); CSLA_Tender_Insert writes them.
CREATE TABLE IF NOT EXISTS TenderBranch (TenderBranchId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, BranchId BIGINT NOT NULL,
    [Show] NVARCHAR(50) NULL, Description NVARCHAR(255) NULL, TenderId BIGINT NOT NULL, KEY IX_TenderBranch_TenderId (TenderId));
CREATE TABLE IF NOT EXISTS TenderSign (TenderSignId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, SignId BIGINT NOT NULL,
    [Show] NVARCHAR(50) NULL, Description NVARCHAR(255) NULL, TenderId BIGINT NOT NULL, UpdateTime DATETIME NULL, KEY IX_TenderSign_TenderId (TenderId));
CREATE TABLE IF NOT EXISTS TenderDiscount (TenderDiscountId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, TenderId BIGINT NOT NULL,
    ArticleGroupId BIGINT NOT NULL DEFAULT 0, DiscountId BIGINT NOT NULL, [Show] NVARCHAR(50) NULL, Description NVARCHAR(255) NULL,
    OrderQuantityMin INT NOT NULL DEFAULT 0, OrderQuantityMax INT NOT NULL DEFAULT 0, OrderValueMin INT NOT NULL DEFAULT 0,
    OrderValueMax INT NOT NULL DEFAULT 0, Value TINYINT UNSIGNED NOT NULL DEFAULT 0, DiscountType BOOLEAN NOT NULL DEFAULT 1,
    KEY IX_TenderDiscount_TenderId (TenderId));
CREATE TABLE IF NOT EXISTS TenderPriceGroupSign (TenderPriceGroupSignId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, TenderId BIGINT NOT NULL, PriceGroupSignId BIGINT NOT NULL);
CREATE TABLE IF NOT EXISTS TenderLink (TenderLinkId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, TenderId BIGINT NOT NULL);

DELIMITER //

-- A new tender takes the next tender number; a new revision of a numbered tender keeps its number
-- and becomes the successor of the revisions before it.
CREATE OR REPLACE PROCEDURE CSLA_Tender_Insert(IN BuyingPrice DECIMAL(19,4), IN CreatorId BIGINT, IN CustomerCreditTotal DECIMAL(19,4),
    IN CustomerId BIGINT, IN CustomerText TEXT, IN DeliveryTermId BIGINT, IN DeliveryTermShow NVARCHAR(10), IN DeliveryTermDescription NVARCHAR(200),
    IN HeaderText TEXT, IN FooterText TEXT, IN Notice TEXT, IN Warning TEXT, IN OwnText TEXT, IN SellingPrice DECIMAL(19,4),
    IN StorageLocationId INT, IN TargetId BIGINT, IN TenderCategoriesId BIGINT, IN TenderNumberId BIGINT, IN TenderNumberPrefix NVARCHAR(30),
    IN TenderNumberSuffix NVARCHAR(30), IN WishDeliveryDate DATETIME, IN ExpectedIndentValue DECIMAL(19,4), IN DispatchTypeId BIGINT,
    IN DispatchTypeShow NVARCHAR(10), IN DispatchTypeDescription NVARCHAR(200), IN AgentId BIGINT, IN SaleTaxFree BOOLEAN,
    IN CustomerTaxId NVARCHAR(30), IN SetSellingPriceType VARCHAR(255), IN SetSellingPriceValue DECIMAL(19,4), IN RejectionReasonId BIGINT,
    IN RejectionReasonNotice NVARCHAR(255), IN IndentProbability INT, IN JobReference NVARCHAR(255), IN DeliveryNotice NVARCHAR(255),
    IN ContactNotice NVARCHAR(255), IN ValidUpTo DATETIME, IN CustomerCurrencyId BIGINT, IN CustomerCurrencyFactor DECIMAL(19,6),
    IN NumberRangeId CHAR(36), IN TenderAdministrativeUserId BIGINT, IN BankAccountOwner NVARCHAR(255), IN BankAccountIBAN NVARCHAR(34),
    IN BankAccountBIC NVARCHAR(11), OUT NewTenderId BIGINT)
BEGIN
    DECLARE number BIGINT DEFAULT TenderNumberId;
    DECLARE firstCreator BIGINT DEFAULT CreatorId;
    DECLARE firstInsert DATETIME DEFAULT NOW();
    IF number = 0 THEN
        SELECT IFNULL(MAX(t.TenderNumber), 0) + 1 INTO number FROM Tender t;
    ELSE
        SELECT t.FirstCreatorId, t.DateInsert INTO firstCreator, firstInsert FROM Tender t WHERE t.TenderNumber = number ORDER BY t.TenderId LIMIT 1;
    END IF;
    INSERT INTO Tender (TenderNumberPrefix, TenderNumber, TenderNumberSuffix, DateInsert, FirstCreatorId, Notice, Warning, BuyingPrice, SellingPrice,
        HeaderText, FooterText, CustomerText, OwnText, UpdateTime, WishDeliveryDate, StorageLocationId, TargetId, CustomerId, CustomerCreditTotal,
        CustomerCurrencyId, CustomerCurrencyFactor, CreatorId, AgentId, DeliveryTermId, DeliveryTermShow, DeliveryTermDescription, FileSystemId,
        TenderCategoriesId, DispatchTypeId, DispatchTypeShow, DispatchTypeDescription, ExpectedIndentValue, SaleTaxFree, CustomerTaxId,
        SetSellingPriceValue, SetSellingPriceType, RejectionReasonId, RejectionReasonNotice, IndentProbability, JobReference, DeliveryNotice,
        ContactNotice, ValidUpTo, NumberRangeId, TenderAdministrativeUserId, BankAccountOwner, BankAccountIBAN, BankAccountBIC)
    VALUES (TenderNumberPrefix, number, TenderNumberSuffix, firstInsert, firstCreator, Notice, Warning, BuyingPrice, SellingPrice,
        HeaderText, FooterText, CustomerText, OwnText, NOW(), WishDeliveryDate, StorageLocationId, TargetId, CustomerId, CustomerCreditTotal,
        CustomerCurrencyId, CustomerCurrencyFactor, CreatorId, AgentId, DeliveryTermId, DeliveryTermShow, DeliveryTermDescription, NULL,
        TenderCategoriesId, DispatchTypeId, DispatchTypeShow, DispatchTypeDescription, ExpectedIndentValue, SaleTaxFree, CustomerTaxId,
        SetSellingPriceValue, SetSellingPriceType, RejectionReasonId, RejectionReasonNotice, IndentProbability, JobReference, DeliveryNotice,
        ContactNotice, ValidUpTo, NumberRangeId, TenderAdministrativeUserId, BankAccountOwner, BankAccountIBAN, BankAccountBIC);
    SET NewTenderId = LAST_INSERT_ID();
    -- The customer's branches and signs and its discounts valid on the tender's date; a new revision, dated as the
    -- first one, takes them again.
    INSERT INTO TenderBranch (BranchId, [Show], Description, TenderId)
    SELECT b.BranchId, b.[Show], b.Description, NewTenderId FROM LinkCustomerBranch l INNER JOIN Branch b ON b.BranchId = l.BranchId
    WHERE l.CustomerId = CustomerId;
    INSERT INTO TenderSign (SignId, [Show], Description, TenderId, UpdateTime)
    SELECT s.CustomerSignId, s.[Show], s.Description, NewTenderId, NOW() FROM LinkCustomerCustomerSign l
        INNER JOIN CustomerSign s ON s.CustomerSignId = l.CustomerSignId
    WHERE l.CustomerId = CustomerId;
    INSERT INTO TenderDiscount (TenderId, ArticleGroupId, DiscountId, [Show], Description, OrderQuantityMin, OrderQuantityMax, OrderValueMin,
        OrderValueMax, Value, DiscountType)
    SELECT NewTenderId, IFNULL(d.ProductGroupId, 0), d.DiscountId, d.[Show], d.Description, d.OrderQuantityMin, d.OrderQuantityMax, d.OrderValueMin,
        d.OrderValueMax, d.Value, d.DiscountType
    FROM LinkDiscount l INNER JOIN Discount d ON d.DiscountId = l.SourceId
    WHERE l.TargetId = CustomerId AND l.PrimaryReferenceTypeId = 2 AND (d.ValidFrom IS NULL OR d.ValidFrom <= firstInsert)
        AND (d.ValidTill IS NULL OR DATE(d.ValidTill) >= DATE(firstInsert));
    -- Only a revision (saved under its number) supersedes the revisions before it; a new tender has none.
    IF TenderNumberId <> 0 THEN
        UPDATE Tender t SET t.TenderSuccessor = NewTenderId WHERE t.TenderNumber = number AND t.TenderId <> NewTenderId AND t.TenderSuccessor = 0;
    END IF;
END//

-- Updates the header of the active revision while its row version is unchanged.
CREATE OR REPLACE PROCEDURE CSLA_Tender_Update(IN TenderId BIGINT, IN [TIMESTAMP] BINARY(8), IN DeliveryTermId BIGINT, IN [Show] NVARCHAR(10),
    IN Description NVARCHAR(200), IN IsClosed BOOLEAN, IN HeaderText TEXT, IN FooterText TEXT, IN CustomerText TEXT, IN OwnText TEXT,
    IN TenderGeneralStatusId BIGINT, IN TenderCategoriesId BIGINT, IN DispatchTypeId BIGINT, IN DispatchTypeShow NVARCHAR(10),
    IN DispatchTypeDescription NVARCHAR(200), IN ExpectedIndentValue DECIMAL(19,4), OUT NewTIMESTAMP BINARY(8), IN RejectionReasonId BIGINT,
    IN RejectionReasonNotice NVARCHAR(255), IN IndentProbability INT, IN JobReference NVARCHAR(255), IN DeliveryNotice NVARCHAR(255),
    IN ContactNotice NVARCHAR(255), IN ValidUpTo DATETIME, IN TenderAdministrativeUserId BIGINT, IN BankAccountOwner NVARCHAR(255),
    IN BankAccountIBAN NVARCHAR(34), IN BankAccountBIC NVARCHAR(11))
BEGIN
    UPDATE Tender t SET t.DeliveryTermId = DeliveryTermId, t.DeliveryTermShow = [Show], t.DeliveryTermDescription = Description,
        t.IsClosed = IsClosed, t.HeaderText = HeaderText, t.FooterText = FooterText, t.CustomerText = CustomerText, t.OwnText = OwnText,
        t.TenderGeneralStatusId = TenderGeneralStatusId, t.TenderCategoriesId = TenderCategoriesId, t.DispatchTypeId = DispatchTypeId,
        t.DispatchTypeShow = DispatchTypeShow, t.DispatchTypeDescription = DispatchTypeDescription, t.ExpectedIndentValue = ExpectedIndentValue,
        t.RejectionReasonId = RejectionReasonId, t.RejectionReasonNotice = RejectionReasonNotice, t.IndentProbability = IndentProbability,
        t.JobReference = JobReference, t.DeliveryNotice = DeliveryNotice, t.ContactNotice = ContactNotice, t.ValidUpTo = ValidUpTo,
        t.TenderAdministrativeUserId = TenderAdministrativeUserId, t.BankAccountOwner = BankAccountOwner, t.BankAccountIBAN = BankAccountIBAN,
        t.BankAccountBIC = BankAccountBIC, t.UpdateTime = NOW()
    WHERE t.TenderId = TenderId AND t.[TIMESTAMP] = [TIMESTAMP];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The tender was changed by someone else.', MYSQL_ERRNO = 50000;
    END IF;
    SELECT t.[TIMESTAMP] INTO NewTIMESTAMP FROM Tender t WHERE t.TenderId = TenderId;
END//

DELIMITER ;

-- The customer's contact detail of a type (1 phone, 2 fax, 3 mobile, 4 Skype, 5 e-mail, 6 homepage) as
-- ContactDetailList.GetContactDetail finds it: the first by id; tenders and indents show the customer's.
CREATE OR REPLACE FUNCTION CustomerContactDetailId(customerId BIGINT, typeId INT) RETURNS BIGINT READS SQL DATA
    RETURN (SELECT MIN(d.ContactDetailId) FROM ContactDetail d WHERE d.OwnerId = customerId AND d.PrimaryReferenceTypeId = 2
            AND d.ContactDetailTypeId = typeId);

-- The header of a tender in the order Tender.FetchObject reads it.
CREATE OR REPLACE VIEW TenderDetailView AS
SELECT t.TenderId, t.TenderNumberPrefix, t.TenderNumber, t.TenderNumberSuffix, t.DateInsert, t.Notice, t.Warning, t.BuyingPrice,
    t.SellingPrice, t.IsClosed, t.HeaderText, t.FooterText, t.CustomerText, t.OwnText, t.UpdateTime, t.WishDeliveryDate,
    t.StorageLocationId, s.Name AS StorageLocationName, t.TargetId, t.ProjectId, t.CustomerId, IFNULL(c.DebitorNumber, 0) AS DebitorNumber,
    c.Name AS CustomerName, c.NameAffex AS CustomerNameAffex, t.CustomerCreditTotal, c.Notice AS CustomerNotice, c.Warning AS CustomerWarning,
    t.CustomerCurrencyId, t.CreatorId, cu.FirstName AS CreatorFirstName, cu.LastName AS CreatorLastName, t.AgentId,
    au.FirstName AS AgentFirstName, au.LastName AS AgentLastName, t.DeliveryTermId, t.DeliveryTermShow, t.DeliveryTermDescription,
    IFNULL(ph.ContactDetailId, 0) AS PhoneContactDetailId, ph.Value AS PhoneValue, IFNULL(fa.ContactDetailId, 0) AS FaxContactDetailId,
    fa.Value AS FaxValue, IFNULL(mo.ContactDetailId, 0) AS MobilContactDetailId, mo.Value AS MobilValue,
    IFNULL(sk.ContactDetailId, 0) AS SkypeContactDetailId, sk.Value AS SkypeValue, IFNULL(em.ContactDetailId, 0) AS EMailContactDetailId,
    em.Value AS EMailValue, IFNULL(hp.ContactDetailId, 0) AS HomePageContactDetailId, hp.Value AS HomePageValue,
    IFNULL(c.LanguageId, 'de') AS CustomerLanguageId, t.FileSystemId, IFNULL(au.[Language], 'de') AS AgentLanguageId,
    t.TenderGeneralStatusId, t.[TIMESTAMP], t.TenderCategoriesId, t.DispatchTypeId, t.DispatchTypeShow, t.DispatchTypeDescription,
    t.ExpectedIndentValue, t.SaleTaxFree, t.CustomerTaxId, t.SetSellingPriceValue, t.SetSellingPriceType, t.RejectionReasonId,
    t.RejectionReasonNotice, t.IndentProbability, t.JobReference, t.DeliveryNotice, t.ContactNotice, fu.FirstName AS FirstCreatorFirstName,
    fu.LastName AS FirstCreatorLastName, t.ValidUpTo, t.CustomerCurrencyFactor, t.NumberRangeId, t.TenderAdministrativeUserId,
    t.BankAccountOwner, t.BankAccountIBAN, t.BankAccountBIC, t.TenderSuccessor, t.IsDeleted
FROM Tender t
LEFT JOIN StorageLocation s ON s.StorageLocationId = t.StorageLocationId
LEFT JOIN Customer c ON c.CustomerId = t.CustomerId
LEFT JOIN [User] cu ON cu.UserId = t.CreatorId
LEFT JOIN [User] au ON au.UserId = t.AgentId
LEFT JOIN [User] fu ON fu.UserId = t.FirstCreatorId
LEFT JOIN ContactDetail ph ON ph.ContactDetailId = CustomerContactDetailId(t.CustomerId, 1)
LEFT JOIN ContactDetail fa ON fa.ContactDetailId = CustomerContactDetailId(t.CustomerId, 2)
LEFT JOIN ContactDetail mo ON mo.ContactDetailId = CustomerContactDetailId(t.CustomerId, 3)
LEFT JOIN ContactDetail sk ON sk.ContactDetailId = CustomerContactDetailId(t.CustomerId, 4)
LEFT JOIN ContactDetail em ON em.ContactDetailId = CustomerContactDetailId(t.CustomerId, 5)
LEFT JOIN ContactDetail hp ON hp.ContactDetailId = CustomerContactDetailId(t.CustomerId, 6);

DELIMITER //
-- Header, positions, sub-articles, betterments, address, article groups, payment modes, branches, signs,
-- discounts, event header and events, price groups and links, in the order Tender.FetchChildren reads them.
CREATE OR REPLACE PROCEDURE CSLA_Tender_GetDetailsById(IN tenderId BIGINT)
BEGIN
    SELECT * FROM TenderDetailView v WHERE v.TenderId = tenderId;
    CALL _TenderPositions_Select(tenderId);
    SELECT * FROM TenderIndentAddress a WHERE a.OwnerId = tenderId AND a.OwnerType = 5;
    CALL _TenderLists_Select(tenderId);
END//
DELIMITER ;

DELIMITER //
-- Event header (dates, tender, category) and the events, as TenderAssignedCustomEventList reads them.
CREATE OR REPLACE PROCEDURE CSLA_TenderAssignedCustomEvent_GetListByOwner(IN TenderId BIGINT)
BEGIN
    SELECT t.WishDeliveryDate, t.DateInsert, t.TenderId, t.TenderCategoriesId FROM Tender t WHERE t.TenderId = TenderId;
    SELECT e.TenderAssignedCustomEventId, e.TenderCustomEventId, e.TenderId, e.SortNumber, e.Name, e.DirectAssignedUserId, e.AssignType,
        e.EventDateType, e.EventDateDays, NULL, NULL, e.ShouldBeCompletedDate, e.IsComplete, e.DateOfCompletition, e.IsCurrent, e.[TIMESTAMP],
        e.Notice, NULL, e.IndentProbability, e.TenderPositionId, NULL, e.VisibleAfterEventId, e.VisibleInCalender, e.DirectAssignedCalendarGroupId
    FROM TenderAssignedCustomEvent e WHERE e.TenderId = TenderId ORDER BY e.SortNumber;
END//

-- Positions, sub-articles and betterments of a tender (three result sets).
CREATE OR REPLACE PROCEDURE _TenderPositions_Select(IN tenderId BIGINT)
BEGIN
    SELECT p.* FROM TenderPositionView p WHERE p.TenderId = tenderId AND p.ParentArticle = 0 ORDER BY p.SortNumber;
    SELECT p.* FROM TenderPositionView p WHERE p.TenderId = tenderId AND p.ParentArticle <> 0 ORDER BY p.SortNumber;
    SELECT b.* FROM TenderBettermentView b INNER JOIN TenderPosition p ON p.TenderPositionId = b.TenderPositionId WHERE p.TenderId = tenderId ORDER BY b.SortNumber;
END//

-- Article groups, payment modes, branches, signs, discounts, events (header and items), price groups and links.
CREATE OR REPLACE PROCEDURE _TenderLists_Select(IN tenderId BIGINT)
BEGIN
    SELECT l.* FROM LinkTenderArticleGroup l WHERE l.TenderId = tenderId;
    SELECT m.* FROM TenderPaymentMode m WHERE m.TenderId = tenderId;
    SELECT b.* FROM TenderBranch b WHERE b.TenderId = tenderId;
    SELECT s.* FROM TenderSign s WHERE s.TenderId = tenderId;
    SELECT d.* FROM TenderDiscount d WHERE d.TenderId = tenderId;
    CALL CSLA_TenderAssignedCustomEvent_GetListByOwner(tenderId);
    SELECT g.* FROM TenderPriceGroupSign g WHERE g.TenderId = tenderId;
    SELECT k.* FROM TenderLink k WHERE k.TenderId = tenderId;
END//
DELIMITER ;

DELIMITER //
-- Tender categories with how many tenders use each; insert, update and delete check the row version.
CREATE OR REPLACE PROCEDURE CSLA_TenderCategories_GetList()
BEGIN
    SELECT c.TenderCategoriesId, c.[Show], c.[Value], c.ColorValue, c.[TIMESTAMP],
        (SELECT COUNT(*) FROM Tender x WHERE x.TenderCategoriesId = c.TenderCategoriesId) AS UsageCount
    FROM TenderCategories c ORDER BY c.[Show];
END//
CREATE OR REPLACE PROCEDURE CSLA_TenderCategories_Insert(IN [Show] NVARCHAR(50), IN [Value] NVARCHAR(255), IN ColorValue VARCHAR(50),
    OUT [Timestamp] BINARY(8), OUT TenderCategoriesId INT)
BEGIN
    INSERT INTO TenderCategories ([Show], [Value], ColorValue) VALUES ([Show], [Value], ColorValue);
    SET TenderCategoriesId = LAST_INSERT_ID();
    SELECT c.[TIMESTAMP] INTO [Timestamp] FROM TenderCategories c WHERE c.TenderCategoriesId = TenderCategoriesId;
END//
CREATE OR REPLACE PROCEDURE CSLA_TenderCategories_Update(IN TenderCategoriesId INT, IN [Show] NVARCHAR(50), IN [Value] NVARCHAR(255),
    IN ColorValue VARCHAR(50), IN [Timestamp] BINARY(8), OUT NewTimestamp BINARY(8), OUT NewTenderCategoriesId INT)
BEGIN
    UPDATE TenderCategories c SET c.[Show] = [Show], c.[Value] = [Value], c.ColorValue = ColorValue
    WHERE c.TenderCategoriesId = TenderCategoriesId AND c.[TIMESTAMP] = [Timestamp];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The category was changed by someone else.', MYSQL_ERRNO = 50000;
    END IF;
    SET NewTenderCategoriesId = TenderCategoriesId;
    SELECT c.[TIMESTAMP] INTO NewTimestamp FROM TenderCategories c WHERE c.TenderCategoriesId = TenderCategoriesId;
END//
CREATE OR REPLACE PROCEDURE CSLA_TenderCategories_Delete(IN TenderCategoriesId INT, IN [Timestamp] BINARY(8))
BEGIN
    DELETE FROM TenderCategories WHERE TenderCategories.TenderCategoriesId = TenderCategoriesId AND TenderCategories.[TIMESTAMP] = [Timestamp];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The category was changed by someone else.', MYSQL_ERRNO = 50000;
    END IF;
END//

-- Indent categories with how many indents use each; insert, update and delete check the row version.
CREATE OR REPLACE PROCEDURE CSLA_IndentCategories_GetList()
BEGIN
    SELECT c.IndentCategoriesId, c.[Show], c.[Value], c.ColorValue, c.[TIMESTAMP],
        (SELECT COUNT(*) FROM Indent x WHERE x.IndentCategoriesId = c.IndentCategoriesId) AS UsageCount
    FROM IndentCategories c ORDER BY c.[Show];
END//
CREATE OR REPLACE PROCEDURE CSLA_IndentCategories_Insert(IN [Show] NVARCHAR(50), IN [Value] NVARCHAR(255), IN ColorValue VARCHAR(50),
    OUT [Timestamp] BINARY(8), OUT IndentCategoriesId INT)
BEGIN
    INSERT INTO IndentCategories ([Show], [Value], ColorValue) VALUES ([Show], [Value], ColorValue);
    SET IndentCategoriesId = LAST_INSERT_ID();
    SELECT c.[TIMESTAMP] INTO [Timestamp] FROM IndentCategories c WHERE c.IndentCategoriesId = IndentCategoriesId;
END//
CREATE OR REPLACE PROCEDURE CSLA_IndentCategories_Update(IN IndentCategoriesId INT, IN [Show] NVARCHAR(50), IN [Value] NVARCHAR(255),
    IN ColorValue VARCHAR(50), IN [Timestamp] BINARY(8), OUT NewTimestamp BINARY(8), OUT NewIndentCategoriesId INT)
BEGIN
    UPDATE IndentCategories c SET c.[Show] = [Show], c.[Value] = [Value], c.ColorValue = ColorValue
    WHERE c.IndentCategoriesId = IndentCategoriesId AND c.[TIMESTAMP] = [Timestamp];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The category was changed by someone else.', MYSQL_ERRNO = 50000;
    END IF;
    SET NewIndentCategoriesId = IndentCategoriesId;
    SELECT c.[TIMESTAMP] INTO NewTimestamp FROM IndentCategories c WHERE c.IndentCategoriesId = IndentCategoriesId;
END//
CREATE OR REPLACE PROCEDURE CSLA_IndentCategories_Delete(IN IndentCategoriesId INT, IN [Timestamp] BINARY(8))
BEGIN
    DELETE FROM IndentCategories WHERE IndentCategories.IndentCategoriesId = IndentCategoriesId AND IndentCategories.[TIMESTAMP] = [Timestamp];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The category was changed by someone else.', MYSQL_ERRNO = 50000;
    END IF;
END//
DELIMITER ;

DELIMITER //
-- The article columns of a new tender position for a colour/size variant (TenderPosition.FetchNewObject),
-- texts in the customer's contact language, the supplier's language and the agent's own language; the main
-- supplier's mark-up, the sales tax's percentage and the variant's current stock price. SaleTaxIsActive is 1:
-- nothing stores it for an article, the tender sets it from its own UseMwst on each new position.
CREATE OR REPLACE PROCEDURE CSLA_Tender_SelectArticleForPosition(IN LinkArticleColorSizeId BIGINT, IN tenderId BIGINT,
    IN AgentLanguageId VARCHAR(15), IN ContactPersonLanguageId VARCHAR(15), IN StorageLocationId INT)
BEGIN
    SELECT a.IsBetterment, 0 AS Absolute, cla.[Value] AS AgentColorName, sla.[Value] AS AgentSizeName, a.ArticleId, a.ArticleNumber,
        l.ColorId, clc.[Value] AS ContactPersonColorName, slc.[Value] AS ContactPersonSizeName, cla.[Value] AS CustomerColorName,
        sla.[Value] AS CustomerSizeName, a.DateInsert, a.DiscountArticle, l.HasBetterment AS HaveBetterment,
        EXISTS (SELECT 1 FROM LinkArticleSubArticle x WHERE x.ArticleId = a.ArticleId) AS HaveSubArticle, l.LinkArticleColorSizeId,
        IFNULL(su.MarginValue, 0) AS MarginValue, a.MyArticleNumber, a.Warning AS ArticleWarning, a.Notice AS ArticleNotice,
        IFNULL(tenderId, 0) AS TenderId, 0 AS ParentArticle, a.PremiumAllowed, IFNULL(st.[Percent], 0) AS SalePercent,
        IFNULL(a.SaleTaxId, 0) AS SaleTaxId, 1 AS SaleTaxIsActive,
        a.SelfDefined1, a.SelfDefined2, a.SelfDefined3, a.SelfDefined4, a.SelfDefined5, a.ShowBetterment, l.SizeId, 0 AS SortNumber,
        IFNULL(su.CurrencyId, 1) AS SupplierCurrencyId, IFNULL(cu.BuyingFactor, 1) AS SupplierCurrencyFactor,
        cu.DialogSign AS SupplierCurrencyDialogSign, IFNULL(su.SupplierId, 0) AS SupplierId, su.Name AS SupplierName,
        su.NameAffex AS SupplierNameAffex, a.UpdateTime, CAST(1 AS FLOAT) AS WeightUnitFactor, IFNULL(a.WeightUnitId, 0) AS WeightUnitId,
        NULL AS WeightUnitShow, IFNULL(a.WeightValue, CAST(0 AS DECIMAL(19,6))) AS WeightValue, 0 AS TenderPositionId, NULL AS QuantityAmount, NULL AS QuantityUnit,
        a.IsExpense, a.StockType, a.UseMarginCalculation,
        (SELECT sp.StockPrice FROM StockPrice sp WHERE sp.LacsId = l.LinkArticleColorSizeId AND sp.IsActive ORDER BY sp.[Date] DESC, sp.StockPriceId DESC LIMIT 1) AS StockPrice,
        a.ArticleCountryOfOriginId,
        a.PackageExpenseUnitAmount, a.PackageExpenseUnitUnit, a.MinimumPurchaseOrderQuantityAmount, a.MinimumPurchaseOrderQuantityUnit,
        a.BuyingPriceBaseQuantityAmount, a.BuyingPriceBaseQuantityUnit, a.SellingPriceBaseQuantityAmount, a.SellingPriceBaseQuantityUnit,
        a.PurchaseOrderBaseQuantityAmount, a.PurchaseOrderBaseQuantityUnit, a.IsProductionArticle,
        ArticleTextOf(a.ArticleId, 1, ContactPersonLanguageId) AS CustomerTextArticleName,
        ArticleTextOf(a.ArticleId, 2, ContactPersonLanguageId) AS CustomerTextArticleDescription,
        ArticleTextOf(a.ArticleId, 4, ContactPersonLanguageId) AS CustomerTextInternText,
        ArticleTextOf(a.ArticleId, 5, ContactPersonLanguageId) AS CustomerTextTenderPositionText,
        ArticleTextOf(a.ArticleId, 7, ContactPersonLanguageId) AS CustomerTextPackingListInvoiceText,
        ArticleTextOf(a.ArticleId, 6, ContactPersonLanguageId) AS CustomerTextIndentConfirmationText,
        ContactPersonLanguageId AS CustomerTextLanguage,
        ArticleTextOf(a.ArticleId, 1, IFNULL(su.[Language], AgentLanguageId)) AS SupplierTextArticleName,
        ArticleTextOf(a.ArticleId, 2, IFNULL(su.[Language], AgentLanguageId)) AS SupplierTextArticleDescription,
        ArticleTextOf(a.ArticleId, 4, IFNULL(su.[Language], AgentLanguageId)) AS SupplierTextInternText,
        ArticleTextOf(a.ArticleId, 3, IFNULL(su.[Language], AgentLanguageId)) AS SupplierTextPurchaseOrderText,
        IFNULL(su.[Language], AgentLanguageId) AS SupplierTextLanguage,
        ArticleTextOf(a.ArticleId, 1, AgentLanguageId) AS OwnTextArticleName,
        ArticleTextOf(a.ArticleId, 2, AgentLanguageId) AS OwnTextArticleDescription,
        ArticleTextOf(a.ArticleId, 3, AgentLanguageId) AS OwnTextPurchaseOrderText,
        ArticleTextOf(a.ArticleId, 4, AgentLanguageId) AS OwnTextInternText,
        ArticleTextOf(a.ArticleId, 5, AgentLanguageId) AS OwnTextTenderPositionText,
        ArticleTextOf(a.ArticleId, 7, AgentLanguageId) AS OwnTextPackingListInvoiceText,
        ArticleTextOf(a.ArticleId, 6, AgentLanguageId) AS OwnTextIndentConfirmationText,
        AgentLanguageId AS OwnTextLanguage
    FROM LinkArticleColorSize l
        INNER JOIN Article a ON a.ArticleId = l.ArticleId
        LEFT JOIN LinkSupplier ls ON ls.TargetId = a.ArticleId AND ls.PrimaryReferenceTypeId = 8 AND ls.IsMain
        LEFT JOIN Supplier su ON su.SupplierId = ls.SourceId
        LEFT JOIN Currency cu ON cu.CurrencyId = su.CurrencyId
        LEFT JOIN SaleTax st ON st.SaleTaxId = a.SaleTaxId
        LEFT JOIN ColorLanguage cla ON cla.ColorId = l.ColorId AND cla.[Language] = AgentLanguageId
        LEFT JOIN SizeLanguage sla ON sla.SizeId = l.SizeId AND sla.[Language] = AgentLanguageId
        LEFT JOIN ColorLanguage clc ON clc.ColorId = l.ColorId AND clc.[Language] = ContactPersonLanguageId
        LEFT JOIN SizeLanguage slc ON slc.SizeId = l.SizeId AND slc.[Language] = ContactPersonLanguageId
    WHERE l.LinkArticleColorSizeId = LinkArticleColorSizeId;
END//
DELIMITER ;

-- Tender positions as TenderPosition writes them (CSLA_TenderPosition_Insert) and reads them (by column name).
CREATE TABLE IF NOT EXISTS TenderPosition (
    TenderPositionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    TenderId BIGINT NOT NULL,
    Absolute BOOLEAN NOT NULL DEFAULT 0,
    ArticleId BIGINT NOT NULL DEFAULT 0,
    ArticleNumber NVARCHAR(40) NULL,
    BuyingPriceList DECIMAL(19,4) NOT NULL DEFAULT 0,
    BuyingPricePosition DECIMAL(19,4) NOT NULL DEFAULT 0,
    ColorId BIGINT NOT NULL DEFAULT 0,
    DiscountArticle BOOLEAN NOT NULL DEFAULT 0,
    DiscountType BOOLEAN NOT NULL DEFAULT 0,
    DiscountValue DECIMAL(19,4) NOT NULL DEFAULT 0,
    EarlyDeliveryDate DATETIME NULL,
    HaveBetterment BOOLEAN NOT NULL DEFAULT 0,
    HaveSubArticle BOOLEAN NOT NULL DEFAULT 0,
    LatestDeliveryDate DATETIME NULL,
    LinkArticleColorSizeId BIGINT NOT NULL DEFAULT 0,
    MarginValue INT NOT NULL DEFAULT 0,
    MyArticleNumber NVARCHAR(40) NULL,
    ArticleWarning TEXT NULL,
    ArticleNotice TEXT NULL,
    ParentArticle BIGINT NOT NULL DEFAULT 0,
    PremiumAllowed BOOLEAN NOT NULL DEFAULT 0,
    PrintPosition BOOLEAN NOT NULL DEFAULT 0,
    PrintPositionOnlyPrice BOOLEAN NOT NULL DEFAULT 0,
    Relay TEXT NULL,
    RelayComplete BOOLEAN NOT NULL DEFAULT 0,
    SalePercent DECIMAL(19,4) NOT NULL DEFAULT 0,
    SaleTaxId BIGINT NOT NULL DEFAULT 0,
    SaleTaxIsActive BOOLEAN NOT NULL DEFAULT 0,
    SelfDefined1 NVARCHAR(255) NULL,
    SelfDefined2 NVARCHAR(255) NULL,
    SelfDefined3 NVARCHAR(255) NULL,
    SelfDefined4 NVARCHAR(255) NULL,
    SelfDefined5 NVARCHAR(255) NULL,
    SellingPriceList DECIMAL(19,4) NOT NULL DEFAULT 0,
    SellingPricePosition DECIMAL(19,4) NOT NULL DEFAULT 0,
    ShowBetterment BOOLEAN NOT NULL DEFAULT 0,
    SizeId BIGINT NOT NULL DEFAULT 0,
    SortNumber INT NOT NULL DEFAULT 0,
    SupplierId BIGINT NOT NULL DEFAULT 0,
    WeightUnitFactor FLOAT NOT NULL DEFAULT 1,
    WeightUnitId INT NOT NULL DEFAULT 0,
    WeightUnitShow NVARCHAR(20) NULL,
    WeightValue DECIMAL(19,4) NOT NULL DEFAULT 0,
    IsExpense BOOLEAN NOT NULL DEFAULT 0,
    IsProductionArticle BOOLEAN NOT NULL DEFAULT 0,
    CustomerToAppoint BOOLEAN NOT NULL DEFAULT 0,
    ToHoldOutForCustomer BOOLEAN NOT NULL DEFAULT 0,
    IsTemp BOOLEAN NOT NULL DEFAULT 0,
    RelayEK TEXT NULL,
    StockType BOOLEAN NOT NULL DEFAULT 0,
    BelongsToPosition BIGINT NOT NULL DEFAULT 0,
    UseMarginCalculation BOOLEAN NOT NULL DEFAULT 0,
    PrintBettermentPriceSummary BOOLEAN NOT NULL DEFAULT 0,
    DirectDispatch BOOLEAN NOT NULL DEFAULT 0,
    StockPrice DECIMAL(19,4) NULL,
    TreeNodeId CHAR(36) NULL,
    ArticleCountryOfOriginId INT NULL,
    BelongsToResultRoundDigits INT NOT NULL DEFAULT 0,
    BelongsToQuantityTypeName NVARCHAR(20) NULL,
    SupplierCurrencyId BIGINT NOT NULL DEFAULT 0,
    SupplierCurrencyFactor DECIMAL(19,6) NOT NULL DEFAULT 1,
    AutoAddWithUseProductSupplier BOOLEAN NULL,
    CustomerTextArticleName TEXT NULL,
    CustomerTextArticleDescription TEXT NULL,
    CustomerTextInternText TEXT NULL,
    CustomerTextTenderPositionText TEXT NULL,
    CustomerTextPackingListInvoiceText TEXT NULL,
    CustomerTextIndentConfirmationText TEXT NULL,
    CustomerTextLanguage NVARCHAR(15) NULL,
    SupplierTextArticleName TEXT NULL,
    SupplierTextArticleDescription TEXT NULL,
    SupplierTextInternText TEXT NULL,
    SupplierTextPurchaseOrderText TEXT NULL,
    SupplierTextLanguage NVARCHAR(15) NULL,
    OwnTextArticleName TEXT NULL,
    OwnTextArticleDescription TEXT NULL,
    OwnTextPurchaseOrderText TEXT NULL,
    OwnTextInternText TEXT NULL,
    OwnTextTenderPositionText TEXT NULL,
    OwnTextPackingListInvoiceText TEXT NULL,
    OwnTextIndentConfirmationText TEXT NULL,
    OwnTextLanguage NVARCHAR(15) NULL,
    SyncArticleText BOOLEAN NOT NULL DEFAULT 0,
    BuyingPriceBaseQuantityAmount DECIMAL(19,6) NULL,
    BuyingPriceBaseQuantityUnit NVARCHAR(20) NULL,
    PurchaseOrderBaseQuantityAmount DECIMAL(19,6) NULL,
    PurchaseOrderBaseQuantityUnit NVARCHAR(20) NULL,
    SellingPriceBaseQuantityAmount DECIMAL(19,6) NULL,
    SellingPriceBaseQuantityUnit NVARCHAR(20) NULL,
    PackageExpenseUnitAmount DECIMAL(19,6) NULL,
    PackageExpenseUnitUnit NVARCHAR(20) NULL,
    QuantityAmount DECIMAL(19,6) NULL,
    QuantityUnit NVARCHAR(20) NULL,
    BelongsToQuantityNumeratorAmount DECIMAL(19,6) NULL,
    BelongsToQuantityNumeratorUnit NVARCHAR(20) NULL,
    BelongsToQuantityDenominatorAmount DECIMAL(19,6) NULL,
    BelongsToQuantityDenominatorUnit NVARCHAR(20) NULL,
    MinimumPurchaseOrderQuantityAmount DECIMAL(19,6) NULL,
    MinimumPurchaseOrderQuantityUnit NVARCHAR(20) NULL,
    DateInsert DATETIME NULL,
    UpdateTime DATETIME NULL,
    KEY IX_TenderPosition_TenderId (TenderId)
);

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_TenderPosition_Insert(IN Absolute BOOLEAN,
    IN ArticleId BIGINT,
    IN ArticleNumber NVARCHAR(40),
    IN BuyingPriceList DECIMAL(19,4),
    IN BuyingPricePosition DECIMAL(19,4),
    IN ColorId BIGINT,
    IN DiscountArticle BOOLEAN,
    IN DiscountType BOOLEAN,
    IN DiscountValue DECIMAL(19,4),
    IN EarlyDeliveryDate DATETIME,
    IN HaveBetterment BOOLEAN,
    IN HaveSubArticle BOOLEAN,
    IN LatestDeliveryDate DATETIME,
    IN LinkArticleColorSizeId BIGINT,
    IN MarginValue INT,
    IN MyArticleNumber NVARCHAR(40),
    IN ArticleWarning TEXT,
    IN ArticleNotice TEXT,
    IN ParentArticle BIGINT,
    IN PremiumAllowed BOOLEAN,
    IN PrintPosition BOOLEAN,
    IN PrintPositionOnlyPrice BOOLEAN,
    IN Relay TEXT,
    IN RelayComplete BOOLEAN,
    IN SalePercent DECIMAL(19,4),
    IN SaleTaxId BIGINT,
    IN SaleTaxIsActive BOOLEAN,
    IN SelfDefined1 NVARCHAR(255),
    IN SelfDefined2 NVARCHAR(255),
    IN SelfDefined3 NVARCHAR(255),
    IN SelfDefined4 NVARCHAR(255),
    IN SelfDefined5 NVARCHAR(255),
    IN SellingPriceList DECIMAL(19,4),
    IN SellingPricePosition DECIMAL(19,4),
    IN ShowBetterment BOOLEAN,
    IN SizeId BIGINT,
    IN SortNumber INT,
    IN SupplierId BIGINT,
    IN TenderId BIGINT,
    IN WeightUnitFactor FLOAT,
    IN WeightUnitId INT,
    IN WeightUnitShow NVARCHAR(20),
    IN WeightValue DECIMAL(19,4),
    IN IsExpense BOOLEAN,
    IN IsProductionArticle BOOLEAN,
    IN CustomerToAppoint BOOLEAN,
    IN ToHoldOutForCustomer BOOLEAN,
    IN IsTemp BOOLEAN,
    IN RelayEK TEXT,
    IN StockType BOOLEAN,
    IN BelongsToPosition BIGINT,
    IN UseMarginCalculation BOOLEAN,
    IN PrintBettermentPriceSummary BOOLEAN,
    IN DirectDispatch BOOLEAN,
    IN StockPrice DECIMAL(19,4),
    IN TreeNodeId CHAR(36),
    IN ArticleCountryOfOriginId INT,
    IN languageContactPersonId NVARCHAR(15),
    IN BelongsToResultRoundDigits INT,
    IN BelongsToQuantityTypeName NVARCHAR(20),
    IN SupplierCurrencyId BIGINT,
    IN SupplierCurrencyFactor DECIMAL(19,6),
    IN AutoAddWithUseProductSupplier BOOLEAN,
    IN CustomerTextArticleName TEXT,
    IN CustomerTextArticleDescription TEXT,
    IN CustomerTextInternText TEXT,
    IN CustomerTextTenderPositionText TEXT,
    IN CustomerTextPackingListInvoiceText TEXT,
    IN CustomerTextIndentConfirmationText TEXT,
    IN CustomerTextLanguage NVARCHAR(15),
    IN SupplierTextArticleName TEXT,
    IN SupplierTextArticleDescription TEXT,
    IN SupplierTextInternText TEXT,
    IN SupplierTextPurchaseOrderText TEXT,
    IN SupplierTextLanguage NVARCHAR(15),
    IN OwnTextArticleName TEXT,
    IN OwnTextArticleDescription TEXT,
    IN OwnTextPurchaseOrderText TEXT,
    IN OwnTextInternText TEXT,
    IN OwnTextTenderPositionText TEXT,
    IN OwnTextPackingListInvoiceText TEXT,
    IN OwnTextIndentConfirmationText TEXT,
    IN OwnTextLanguage NVARCHAR(15),
    IN SyncArticleText BOOLEAN,
    IN BuyingPriceBaseQuantityAmount DECIMAL(19,6),
    IN BuyingPriceBaseQuantityUnit NVARCHAR(20),
    IN PurchaseOrderBaseQuantityAmount DECIMAL(19,6),
    IN PurchaseOrderBaseQuantityUnit NVARCHAR(20),
    IN SellingPriceBaseQuantityAmount DECIMAL(19,6),
    IN SellingPriceBaseQuantityUnit NVARCHAR(20),
    IN PackageExpenseUnitAmount DECIMAL(19,6),
    IN PackageExpenseUnitUnit NVARCHAR(20),
    IN QuantityAmount DECIMAL(19,6),
    IN QuantityUnit NVARCHAR(20),
    IN BelongsToQuantityNumeratorAmount DECIMAL(19,6),
    IN BelongsToQuantityNumeratorUnit NVARCHAR(20),
    IN BelongsToQuantityDenominatorAmount DECIMAL(19,6),
    IN BelongsToQuantityDenominatorUnit NVARCHAR(20),
    IN MinimumPurchaseOrderQuantityAmount DECIMAL(19,6),
    IN MinimumPurchaseOrderQuantityUnit NVARCHAR(20),
    OUT newTenderPosId BIGINT)
BEGIN
    INSERT INTO TenderPosition (Absolute, ArticleId, ArticleNumber, BuyingPriceList, BuyingPricePosition, ColorId, DiscountArticle, DiscountType, DiscountValue, EarlyDeliveryDate, HaveBetterment, HaveSubArticle, LatestDeliveryDate, LinkArticleColorSizeId, MarginValue, MyArticleNumber, ArticleWarning, ArticleNotice, ParentArticle, PremiumAllowed, PrintPosition, PrintPositionOnlyPrice, Relay, RelayComplete, SalePercent, SaleTaxId, SaleTaxIsActive, SelfDefined1, SelfDefined2, SelfDefined3, SelfDefined4, SelfDefined5, SellingPriceList, SellingPricePosition, ShowBetterment, SizeId, SortNumber, SupplierId, TenderId, WeightUnitFactor, WeightUnitId, WeightUnitShow, WeightValue, IsExpense, IsProductionArticle, CustomerToAppoint, ToHoldOutForCustomer, IsTemp, RelayEK, StockType, BelongsToPosition, UseMarginCalculation, PrintBettermentPriceSummary, DirectDispatch, StockPrice, TreeNodeId, ArticleCountryOfOriginId, BelongsToResultRoundDigits, BelongsToQuantityTypeName, SupplierCurrencyId, SupplierCurrencyFactor, AutoAddWithUseProductSupplier, CustomerTextArticleName, CustomerTextArticleDescription, CustomerTextInternText, CustomerTextTenderPositionText, CustomerTextPackingListInvoiceText, CustomerTextIndentConfirmationText, CustomerTextLanguage, SupplierTextArticleName, SupplierTextArticleDescription, SupplierTextInternText, SupplierTextPurchaseOrderText, SupplierTextLanguage, OwnTextArticleName, OwnTextArticleDescription, OwnTextPurchaseOrderText, OwnTextInternText, OwnTextTenderPositionText, OwnTextPackingListInvoiceText, OwnTextIndentConfirmationText, OwnTextLanguage, SyncArticleText, BuyingPriceBaseQuantityAmount, BuyingPriceBaseQuantityUnit, PurchaseOrderBaseQuantityAmount, PurchaseOrderBaseQuantityUnit, SellingPriceBaseQuantityAmount, SellingPriceBaseQuantityUnit, PackageExpenseUnitAmount, PackageExpenseUnitUnit, QuantityAmount, QuantityUnit, BelongsToQuantityNumeratorAmount, BelongsToQuantityNumeratorUnit, BelongsToQuantityDenominatorAmount, BelongsToQuantityDenominatorUnit, MinimumPurchaseOrderQuantityAmount, MinimumPurchaseOrderQuantityUnit, DateInsert, UpdateTime)
    VALUES (Absolute, ArticleId, ArticleNumber, BuyingPriceList, BuyingPricePosition, ColorId, DiscountArticle, DiscountType, DiscountValue, EarlyDeliveryDate, HaveBetterment, HaveSubArticle, LatestDeliveryDate, LinkArticleColorSizeId, MarginValue, MyArticleNumber, ArticleWarning, ArticleNotice, ParentArticle, PremiumAllowed, PrintPosition, PrintPositionOnlyPrice, Relay, RelayComplete, SalePercent, SaleTaxId, SaleTaxIsActive, SelfDefined1, SelfDefined2, SelfDefined3, SelfDefined4, SelfDefined5, SellingPriceList, SellingPricePosition, ShowBetterment, SizeId, SortNumber, SupplierId, TenderId, WeightUnitFactor, WeightUnitId, WeightUnitShow, WeightValue, IsExpense, IsProductionArticle, CustomerToAppoint, ToHoldOutForCustomer, IsTemp, RelayEK, StockType, BelongsToPosition, UseMarginCalculation, PrintBettermentPriceSummary, DirectDispatch, StockPrice, TreeNodeId, ArticleCountryOfOriginId, BelongsToResultRoundDigits, BelongsToQuantityTypeName, SupplierCurrencyId, SupplierCurrencyFactor, AutoAddWithUseProductSupplier, CustomerTextArticleName, CustomerTextArticleDescription, CustomerTextInternText, CustomerTextTenderPositionText, CustomerTextPackingListInvoiceText, CustomerTextIndentConfirmationText, CustomerTextLanguage, SupplierTextArticleName, SupplierTextArticleDescription, SupplierTextInternText, SupplierTextPurchaseOrderText, SupplierTextLanguage, OwnTextArticleName, OwnTextArticleDescription, OwnTextPurchaseOrderText, OwnTextInternText, OwnTextTenderPositionText, OwnTextPackingListInvoiceText, OwnTextIndentConfirmationText, OwnTextLanguage, SyncArticleText, BuyingPriceBaseQuantityAmount, BuyingPriceBaseQuantityUnit, PurchaseOrderBaseQuantityAmount, PurchaseOrderBaseQuantityUnit, SellingPriceBaseQuantityAmount, SellingPriceBaseQuantityUnit, PackageExpenseUnitAmount, PackageExpenseUnitUnit, QuantityAmount, QuantityUnit, BelongsToQuantityNumeratorAmount, BelongsToQuantityNumeratorUnit, BelongsToQuantityDenominatorAmount, BelongsToQuantityDenominatorUnit, MinimumPurchaseOrderQuantityAmount, MinimumPurchaseOrderQuantityUnit, NOW(), NOW());
    SET newTenderPosId = LAST_INSERT_ID();
END//
DELIMITER ;

-- A stored position with its colour and size names (agent's and customer's language) and its supplier.
CREATE OR REPLACE VIEW TenderPositionView AS
SELECT p.*, cla.[Value] AS AgentColorName, sla.[Value] AS AgentSizeName, clc.[Value] AS ContactPersonColorName,
    slc.[Value] AS ContactPersonSizeName, clc.[Value] AS CustomerColorName, slc.[Value] AS CustomerSizeName,
    su.Name AS SupplierName, su.NameAffex AS SupplierNameAffex, cu.DialogSign AS SupplierCurrencyDialogSign
FROM TenderPosition p
    LEFT JOIN Supplier su ON su.SupplierId = p.SupplierId
    LEFT JOIN Currency cu ON cu.CurrencyId = p.SupplierCurrencyId
    LEFT JOIN ColorLanguage cla ON cla.ColorId = p.ColorId AND cla.[Language] = p.OwnTextLanguage
    LEFT JOIN SizeLanguage sla ON sla.SizeId = p.SizeId AND sla.[Language] = p.OwnTextLanguage
    LEFT JOIN ColorLanguage clc ON clc.ColorId = p.ColorId AND clc.[Language] = p.CustomerTextLanguage
    LEFT JOIN SizeLanguage slc ON slc.SizeId = p.SizeId AND slc.[Language] = p.CustomerTextLanguage;

-- Indents: one row per revision like tenders; a save of a changed indent inserts a new revision with
-- the same IndentNumber and points the former one at it through IndentSuccessor (0 = the active revision).
-- The customer's, agent's and creator's names are kept on the row as the indent lists read them.
ALTER TABLE Indent ADD COLUMN IF NOT EXISTS IndentNumberPrefix NVARCHAR(30) NULL,
    ADD COLUMN IF NOT EXISTS IndentNumber BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IndentNumberSuffix NVARCHAR(30) NULL,
    ADD COLUMN IF NOT EXISTS IndentSuccessor BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DateInsert DATETIME NULL,
    ADD COLUMN IF NOT EXISTS UpdateTime DATETIME NULL,
    ADD COLUMN IF NOT EXISTS Notice TEXT NULL,
    ADD COLUMN IF NOT EXISTS Warning TEXT NULL,
    ADD COLUMN IF NOT EXISTS IndentGeneralStatusId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS BuyingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SellingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IsClosed BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IsDeleted BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS HeaderText TEXT NULL,
    ADD COLUMN IF NOT EXISTS FooterText TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerText TEXT NULL,
    ADD COLUMN IF NOT EXISTS OwnText TEXT NULL,
    ADD COLUMN IF NOT EXISTS WishDeliveryDate DATETIME NULL,
    ADD COLUMN IF NOT EXISTS StorageLocationId INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CustomerId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DebitorNumber BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CustomerName NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS CustomerNameAffex NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS CustomerCreditTotal DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CustomerCurrencyId BIGINT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS CustomerCurrencyFactor DECIMAL(19,6) NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS DeliveryTermId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS DeliveryTermShow NVARCHAR(10) NULL,
    ADD COLUMN IF NOT EXISTS DeliveryTermDescription NVARCHAR(200) NULL,
    ADD COLUMN IF NOT EXISTS [TIMESTAMP] BINARY(8) NULL,
    ADD COLUMN IF NOT EXISTS DispatchTypeId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS DispatchTypeShow NVARCHAR(10) NULL,
    ADD COLUMN IF NOT EXISTS DispatchTypeDescription NVARCHAR(200) NULL,
    ADD COLUMN IF NOT EXISTS IndentOrderPositionStateId INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IndentDeliveryPositionStateId INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IndentDeliveredPositionStateId INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IndentCalculatedPositionStateId INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS FileSystemId CHAR(36) NULL,
    ADD COLUMN IF NOT EXISTS AgentId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS AgentFirstName NVARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS AgentLastName NVARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS CreatorId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CreatorFirstName NVARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS CreatorLastName NVARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS FirstCreatorUserId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SaleTaxFree BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CalculationCorrectionBuyingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CalculationCorrectionSellingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CalculatedSellingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CalculatedNumberOfPackages BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CalculatedTotalWeight BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CalculatedTotalVolume BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CustomerTaxId NVARCHAR(30) NULL,
    ADD COLUMN IF NOT EXISTS SetSellingPriceValue DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS SetSellingPriceType VARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS DepositBlocked BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS DepositManualUnblocked BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS JobReference NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS DeliveryNotice NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS ContactNotice NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS NumberRangeId CHAR(36) NULL,
    ADD COLUMN IF NOT EXISTS IndentAdministrativeUserId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS BankAccountOwner NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS BankAccountIBAN NVARCHAR(34) NULL,
    ADD COLUMN IF NOT EXISTS BankAccountBIC NVARCHAR(11) NULL;
CREATE OR REPLACE TRIGGER Indent_Insert BEFORE INSERT ON Indent FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Indent_Update BEFORE UPDATE ON Indent FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Indent_Insert(IN IndentNumberPrefix NVARCHAR(30), IN IndentNumberSuffix NVARCHAR(30), IN Notice TEXT,
    IN Warning TEXT, IN BuyingPrice DECIMAL(19,4), IN SellingPrice DECIMAL(19,4), IN HeaderText TEXT, IN FooterText TEXT, IN CustomerText TEXT,
    IN OwnText TEXT, IN WishDeliveryDate DATETIME, IN CustomerId BIGINT, IN CustomerCreditTotal DECIMAL(19,4), IN CreatorId BIGINT,
    IN DeliveryTermId BIGINT, IN DeliveryTermShow NVARCHAR(10), IN DeliveryTermDescription NVARCHAR(200), IN IndentCategoriesId INT,
    IN StorageLocationId INT, IN IndentNumberId BIGINT, IN DispatchTypeId BIGINT, IN DispatchTypeShow NVARCHAR(10),
    IN DispatchTypeDescription NVARCHAR(200), IN IndentDeliveryPositionStateId INT, IN IndentOrderPositionStateId INT,
    IN IndentDeliveredPositionStateId INT, IN IndentCalculatedPositionStateId INT, IN SaleTaxFree BOOLEAN,
    IN CalculationCorrectionBuyingPrice DECIMAL(19,4), IN CalculationCorrectionSellingPrice DECIMAL(19,4), IN CalculatedSellingPrice DECIMAL(19,4),
    IN CalculatedNumberOfPackages BIGINT, IN CalculatedTotalWeight BIGINT, IN CalculatedTotalVolume BIGINT, IN CustomerTaxId NVARCHAR(30),
    IN SetSellingPriceType VARCHAR(255), IN SetSellingPriceValue DECIMAL(19,4), IN DepositManualUnblocked BOOLEAN, IN AgentId BIGINT,
    IN JobReference NVARCHAR(255), IN DeliveryNotice NVARCHAR(255), IN ContactNotice NVARCHAR(255), IN CustomerCurrencyId BIGINT,
    IN CustomerCurrencyFactor DECIMAL(19,6), IN NumberRangeId CHAR(36), IN IndentAdministrativeUserId BIGINT, IN BankAccountOwner NVARCHAR(255),
    IN BankAccountIBAN NVARCHAR(34), IN BankAccountBIC NVARCHAR(11), OUT NewIndentId BIGINT)
BEGIN
    DECLARE number BIGINT DEFAULT IndentNumberId;
    DECLARE firstCreator BIGINT DEFAULT CreatorId;
    DECLARE firstInsert DATETIME DEFAULT NOW();
    IF number = 0 THEN
        SELECT IFNULL(MAX(i.IndentNumber), 0) + 1 INTO number FROM Indent i;
    ELSE
        SELECT i.FirstCreatorUserId, i.DateInsert INTO firstCreator, firstInsert FROM Indent i WHERE i.IndentNumber = number ORDER BY i.IndentId LIMIT 1;
    END IF;
    INSERT INTO Indent (IndentNumberPrefix, IndentNumber, IndentNumberSuffix, DateInsert, UpdateTime, FirstCreatorUserId, Notice, Warning,
        BuyingPrice, SellingPrice, HeaderText, FooterText, CustomerText, OwnText, WishDeliveryDate, CustomerId, DebitorNumber, CustomerName,
        CustomerNameAffex, CustomerCreditTotal, CreatorId, CreatorFirstName, CreatorLastName, DeliveryTermId, DeliveryTermShow,
        DeliveryTermDescription, IndentCategoriesId, StorageLocationId, DispatchTypeId, DispatchTypeShow, DispatchTypeDescription,
        IndentDeliveryPositionStateId, IndentOrderPositionStateId, IndentDeliveredPositionStateId, IndentCalculatedPositionStateId, SaleTaxFree,
        CalculationCorrectionBuyingPrice, CalculationCorrectionSellingPrice, CalculatedSellingPrice, CalculatedNumberOfPackages,
        CalculatedTotalWeight, CalculatedTotalVolume, CustomerTaxId, SetSellingPriceType, SetSellingPriceValue, DepositManualUnblocked, AgentId,
        AgentFirstName, AgentLastName, JobReference, DeliveryNotice, ContactNotice, CustomerCurrencyId, CustomerCurrencyFactor, NumberRangeId,
        IndentAdministrativeUserId, BankAccountOwner, BankAccountIBAN, BankAccountBIC)
    VALUES (IndentNumberPrefix, number, IndentNumberSuffix, firstInsert, NOW(), firstCreator, Notice, Warning,
        BuyingPrice, SellingPrice, HeaderText, FooterText, CustomerText, OwnText, WishDeliveryDate, CustomerId, IFNULL((SELECT c.DebitorNumber FROM Customer c WHERE c.CustomerId = CustomerId), 0),
        (SELECT c.Name FROM Customer c WHERE c.CustomerId = CustomerId), (SELECT c.NameAffex FROM Customer c WHERE c.CustomerId = CustomerId), CustomerCreditTotal, CreatorId, (SELECT u.FirstName FROM [User] u WHERE u.UserId = CreatorId), (SELECT u.LastName FROM [User] u WHERE u.UserId = CreatorId), DeliveryTermId, DeliveryTermShow,
        DeliveryTermDescription, IndentCategoriesId, StorageLocationId, DispatchTypeId, DispatchTypeShow, DispatchTypeDescription,
        IndentDeliveryPositionStateId, IndentOrderPositionStateId, IndentDeliveredPositionStateId, IndentCalculatedPositionStateId, SaleTaxFree,
        CalculationCorrectionBuyingPrice, CalculationCorrectionSellingPrice, CalculatedSellingPrice, CalculatedNumberOfPackages,
        CalculatedTotalWeight, CalculatedTotalVolume, CustomerTaxId, SetSellingPriceType, SetSellingPriceValue, DepositManualUnblocked, AgentId,
        (SELECT u.FirstName FROM [User] u WHERE u.UserId = AgentId), (SELECT u.LastName FROM [User] u WHERE u.UserId = AgentId), JobReference, DeliveryNotice, ContactNotice, CustomerCurrencyId, CustomerCurrencyFactor, NumberRangeId,
        IndentAdministrativeUserId, BankAccountOwner, BankAccountIBAN, BankAccountBIC);
    SET NewIndentId = LAST_INSERT_ID();
    -- The customer's branches and signs and its discounts valid on the indent's date; a new revision, dated as the
    -- first one, takes them again.
    INSERT INTO IndentBranch (BranchId, [Show], Description, IndentId)
    SELECT b.BranchId, b.[Show], b.Description, NewIndentId FROM LinkCustomerBranch l INNER JOIN Branch b ON b.BranchId = l.BranchId
    WHERE l.CustomerId = CustomerId;
    INSERT INTO IndentSign (SignId, [Show], Description, IndentId, UpdateTime)
    SELECT s.CustomerSignId, s.[Show], s.Description, NewIndentId, NOW() FROM LinkCustomerCustomerSign l
        INNER JOIN CustomerSign s ON s.CustomerSignId = l.CustomerSignId
    WHERE l.CustomerId = CustomerId;
    INSERT INTO IndentDiscount (IndentId, ArticleGroupId, DiscountId, [Show], Description, OrderQuantityMin, OrderQuantityMax, OrderValueMin,
        OrderValueMax, Value, DiscountType)
    SELECT NewIndentId, IFNULL(d.ProductGroupId, 0), d.DiscountId, d.[Show], d.Description, d.OrderQuantityMin, d.OrderQuantityMax, d.OrderValueMin,
        d.OrderValueMax, d.Value, d.DiscountType
    FROM LinkDiscount l INNER JOIN Discount d ON d.DiscountId = l.SourceId
    WHERE l.TargetId = CustomerId AND l.PrimaryReferenceTypeId = 2 AND (d.ValidFrom IS NULL OR d.ValidFrom <= firstInsert)
        AND (d.ValidTill IS NULL OR DATE(d.ValidTill) >= DATE(firstInsert));
    -- Only a revision (saved under its number) supersedes the revisions before it; a new indent has none.
    IF IndentNumberId <> 0 THEN
        UPDATE Indent i SET i.IndentSuccessor = NewIndentId WHERE i.IndentNumber = number AND i.IndentId <> NewIndentId AND i.IndentSuccessor = 0;
    END IF;
END//

-- Updates the header of the active revision while its row version is unchanged.
CREATE OR REPLACE PROCEDURE CSLA_Indent_Update(IN IndentId BIGINT, IN [TIMESTAMP] BINARY(8), IN DeliveryTermId BIGINT, IN [Show] NVARCHAR(10),
    IN Description NVARCHAR(200), IN IsClosed BOOLEAN, IN HeaderText TEXT, IN FooterText TEXT, IN CustomerText TEXT, IN OwnText TEXT,
    IN IndentGeneralStatusId BIGINT, IN IndentCategoriesId INT, IN DispatchTypeId BIGINT, IN DispatchTypeShow NVARCHAR(10),
    IN DispatchTypeDescription NVARCHAR(200), IN IndentDeliveryPositionStateId INT, IN IndentOrderPositionStateId INT,
    IN IndentDeliveredPositionStateId INT, IN IndentCalculatedPositionStateId INT, IN AgentId BIGINT, IN CalculatedNumberOfPackages BIGINT,
    IN CalculatedTotalWeight BIGINT, IN CalculatedTotalVolume BIGINT, IN DepositManualUnblocked BOOLEAN, IN JobReference NVARCHAR(255),
    IN DeliveryNotice NVARCHAR(255), IN ContactNotice NVARCHAR(255), IN IndentAdministrativeUserId BIGINT, IN BankAccountOwner NVARCHAR(255),
    IN BankAccountIBAN NVARCHAR(34), IN BankAccountBIC NVARCHAR(11), OUT NewTIMESTAMP BINARY(8))
BEGIN
    UPDATE Indent i LEFT JOIN [User] au ON au.UserId = AgentId
    SET i.DeliveryTermId = DeliveryTermId, i.DeliveryTermShow = [Show], i.DeliveryTermDescription = Description, i.IsClosed = IsClosed,
        i.HeaderText = HeaderText, i.FooterText = FooterText, i.CustomerText = CustomerText, i.OwnText = OwnText,
        i.IndentGeneralStatusId = IndentGeneralStatusId, i.IndentCategoriesId = IndentCategoriesId, i.DispatchTypeId = DispatchTypeId,
        i.DispatchTypeShow = DispatchTypeShow, i.DispatchTypeDescription = DispatchTypeDescription,
        i.IndentDeliveryPositionStateId = IndentDeliveryPositionStateId, i.IndentOrderPositionStateId = IndentOrderPositionStateId,
        i.IndentDeliveredPositionStateId = IndentDeliveredPositionStateId, i.IndentCalculatedPositionStateId = IndentCalculatedPositionStateId,
        i.AgentId = AgentId, i.AgentFirstName = au.FirstName, i.AgentLastName = au.LastName, i.CalculatedNumberOfPackages = CalculatedNumberOfPackages,
        i.CalculatedTotalWeight = CalculatedTotalWeight, i.CalculatedTotalVolume = CalculatedTotalVolume, i.DepositManualUnblocked = DepositManualUnblocked,
        i.JobReference = JobReference, i.DeliveryNotice = DeliveryNotice, i.ContactNotice = ContactNotice,
        i.IndentAdministrativeUserId = IndentAdministrativeUserId, i.BankAccountOwner = BankAccountOwner, i.BankAccountIBAN = BankAccountIBAN,
        i.BankAccountBIC = BankAccountBIC, i.UpdateTime = NOW()
    WHERE i.IndentId = IndentId AND i.[TIMESTAMP] = [TIMESTAMP];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The indent was changed by someone else.', MYSQL_ERRNO = 50000;
    END IF;
    SELECT i.[TIMESTAMP] INTO NewTIMESTAMP FROM Indent i WHERE i.IndentId = IndentId;
END//
DELIMITER ;

-- Indent positions as IndentPosition writes them (CSLA_IndentPosition_Insert) and reads them (by column name),
-- with what the position states and the indent manager keep on them.
CREATE TABLE IF NOT EXISTS IndentPosition (
    IndentPositionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    IndentId BIGINT NOT NULL DEFAULT 0,
    KEY IX_IndentPosition_IndentId (IndentId)
);
ALTER TABLE IndentPosition ADD COLUMN IF NOT EXISTS Absolute BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ArticleId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ArticleNumber NVARCHAR(40) NULL,
    ADD COLUMN IF NOT EXISTS BuyingPriceList DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS BuyingPricePosition DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ColorId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DiscountArticle BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DiscountType BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DiscountValue DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS EarlyDeliveryDate DATETIME NULL,
    ADD COLUMN IF NOT EXISTS HaveBetterment BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS HaveSubArticle BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS LatestDeliveryDate DATETIME NULL,
    ADD COLUMN IF NOT EXISTS LinkArticleColorSizeId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS MarginValue INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS MyArticleNumber NVARCHAR(40) NULL,
    ADD COLUMN IF NOT EXISTS ArticleWarning TEXT NULL,
    ADD COLUMN IF NOT EXISTS ArticleNotice TEXT NULL,
    ADD COLUMN IF NOT EXISTS ParentArticle BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS PremiumAllowed BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS PrintPosition BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS PrintPositionOnlyPrice BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS Relay TEXT NULL,
    ADD COLUMN IF NOT EXISTS RelayComplete BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SalePercent DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SaleTaxId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SaleTaxIsActive BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SelfDefined1 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SelfDefined2 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SelfDefined3 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SelfDefined4 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SelfDefined5 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SellingPriceList DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SellingPricePosition DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ShowBetterment BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SizeId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SortNumber INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SupplierId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS WeightUnitFactor FLOAT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS WeightUnitId INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS WeightUnitShow NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS WeightValue DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IsExpense BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IsProductionArticle BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CustomerToAppoint BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ToHoldOutForCustomer BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IsTemp BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS RelayEK TEXT NULL,
    ADD COLUMN IF NOT EXISTS StockType BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS BelongsToPosition BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS UseMarginCalculation BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS PrintBettermentPriceSummary BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DirectDispatch BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS StockPrice DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS TreeNodeId CHAR(36) NULL,
    ADD COLUMN IF NOT EXISTS ArticleCountryOfOriginId INT NULL,
    ADD COLUMN IF NOT EXISTS BelongsToResultRoundDigits INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS BelongsToQuantityTypeName NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS SupplierCurrencyId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SupplierCurrencyFactor DECIMAL(19,6) NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS AutoAddWithUseProductSupplier BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextArticleName TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextArticleDescription TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextInternText TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextTenderPositionText TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextPackingListInvoiceText TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextIndentConfirmationText TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextLanguage NVARCHAR(15) NULL,
    ADD COLUMN IF NOT EXISTS SupplierTextArticleName TEXT NULL,
    ADD COLUMN IF NOT EXISTS SupplierTextArticleDescription TEXT NULL,
    ADD COLUMN IF NOT EXISTS SupplierTextInternText TEXT NULL,
    ADD COLUMN IF NOT EXISTS SupplierTextPurchaseOrderText TEXT NULL,
    ADD COLUMN IF NOT EXISTS SupplierTextLanguage NVARCHAR(15) NULL,
    ADD COLUMN IF NOT EXISTS OwnTextArticleName TEXT NULL,
    ADD COLUMN IF NOT EXISTS OwnTextArticleDescription TEXT NULL,
    ADD COLUMN IF NOT EXISTS OwnTextPurchaseOrderText TEXT NULL,
    ADD COLUMN IF NOT EXISTS OwnTextInternText TEXT NULL,
    ADD COLUMN IF NOT EXISTS OwnTextTenderPositionText TEXT NULL,
    ADD COLUMN IF NOT EXISTS OwnTextPackingListInvoiceText TEXT NULL,
    ADD COLUMN IF NOT EXISTS OwnTextIndentConfirmationText TEXT NULL,
    ADD COLUMN IF NOT EXISTS OwnTextLanguage NVARCHAR(15) NULL,
    ADD COLUMN IF NOT EXISTS SyncArticleText BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS BuyingPriceBaseQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS BuyingPriceBaseQuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS PurchaseOrderBaseQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS PurchaseOrderBaseQuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS SellingPriceBaseQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS SellingPriceBaseQuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS PackageExpenseUnitAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS PackageExpenseUnitUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS QuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS QuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS BelongsToQuantityNumeratorAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS BelongsToQuantityNumeratorUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS BelongsToQuantityDenominatorAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS BelongsToQuantityDenominatorUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS MinimumPurchaseOrderQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS MinimumPurchaseOrderQuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS DateInsert DATETIME NULL,
    ADD COLUMN IF NOT EXISTS UpdateTime DATETIME NULL,
    ADD COLUMN IF NOT EXISTS HandleLacs BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CalculationCorrectionBuyingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CalculationCorrectionSellingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CalculationCorrectionQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS CalculationCorrectionQuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS ExpenseQuantityUsedAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS ExpenseQuantityUsedUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS DeliveredQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS DeliveredQuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS OrderedQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS OrderedQuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS OrderPositionStateId INT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS DeliveryPositionStateId INT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS DeliveredPositionStateId INT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS CalculatedPositionStateId INT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField1 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField2 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField3 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField4 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField5 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField6 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField7 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField8 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField9 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField10 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField11 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField12 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField13 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField14 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField15 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField16 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField17 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField18 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField19 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField20 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField21 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField22 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField23 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField24 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField25 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SupplierName NVARCHAR(255) NULL;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_IndentPosition_Insert(IN IndentId BIGINT, IN Absolute BOOLEAN, IN ArticleId BIGINT, IN ArticleNumber NVARCHAR(40), IN BuyingPriceList DECIMAL(19,6), IN BuyingPricePosition DECIMAL(19,6), IN ColorId BIGINT, IN DiscountArticle BOOLEAN, IN DiscountType BOOLEAN, IN DiscountValue DECIMAL(19,6), IN EarlyDeliveryDate DATETIME, IN HaveBetterment BOOLEAN, IN HaveSubArticle BOOLEAN, IN LatestDeliveryDate DATETIME, IN LinkArticleColorSizeId BIGINT, IN MarginValue INT, IN MyArticleNumber NVARCHAR(40), IN ArticleWarning TEXT, IN ArticleNotice TEXT, IN ParentArticle BIGINT, IN PremiumAllowed BOOLEAN, IN PrintPosition BOOLEAN, IN PrintPositionOnlyPrice BOOLEAN, IN Relay TEXT, IN RelayComplete BOOLEAN, IN SalePercent DECIMAL(19,6), IN SaleTaxId BIGINT, IN SaleTaxIsActive BOOLEAN, IN SelfDefined1 NVARCHAR(255), IN SelfDefined2 NVARCHAR(255), IN SelfDefined3 NVARCHAR(255), IN SelfDefined4 NVARCHAR(255), IN SelfDefined5 NVARCHAR(255), IN SellingPriceList DECIMAL(19,6), IN SellingPricePosition DECIMAL(19,6), IN ShowBetterment BOOLEAN, IN SizeId BIGINT, IN SortNumber INT, IN SupplierId BIGINT, IN WeightUnitFactor FLOAT, IN WeightUnitId INT, IN WeightUnitShow NVARCHAR(20), IN WeightValue DECIMAL(19,6), IN IsExpense BOOLEAN, IN IsProductionArticle BOOLEAN, IN CustomerToAppoint BOOLEAN, IN ToHoldOutForCustomer BOOLEAN, IN IsTemp BOOLEAN, IN RelayEK TEXT, IN StockType BOOLEAN, IN BelongsToPosition BIGINT, IN UseMarginCalculation BOOLEAN, IN PrintBettermentPriceSummary BOOLEAN, IN DirectDispatch BOOLEAN, IN StockPrice DECIMAL(19,6), IN TreeNodeId CHAR(36), IN ArticleCountryOfOriginId INT, IN languageContactPersonId NVARCHAR(15), IN BelongsToResultRoundDigits INT, IN BelongsToQuantityTypeName NVARCHAR(20), IN SupplierCurrencyId BIGINT, IN SupplierCurrencyFactor DECIMAL(19,6), IN AutoAddWithUseProductSupplier BOOLEAN, IN CustomerTextArticleName TEXT, IN CustomerTextArticleDescription TEXT, IN CustomerTextInternText TEXT, IN CustomerTextTenderPositionText TEXT, IN CustomerTextPackingListInvoiceText TEXT, IN CustomerTextIndentConfirmationText TEXT, IN CustomerTextLanguage NVARCHAR(15), IN SupplierTextArticleName TEXT, IN SupplierTextArticleDescription TEXT, IN SupplierTextInternText TEXT, IN SupplierTextPurchaseOrderText TEXT, IN SupplierTextLanguage NVARCHAR(15), IN OwnTextArticleName TEXT, IN OwnTextArticleDescription TEXT, IN OwnTextPurchaseOrderText TEXT, IN OwnTextInternText TEXT, IN OwnTextTenderPositionText TEXT, IN OwnTextPackingListInvoiceText TEXT, IN OwnTextIndentConfirmationText TEXT, IN OwnTextLanguage NVARCHAR(15), IN SyncArticleText BOOLEAN, IN BuyingPriceBaseQuantityAmount DECIMAL(19,6), IN BuyingPriceBaseQuantityUnit NVARCHAR(20), IN PurchaseOrderBaseQuantityAmount DECIMAL(19,6), IN PurchaseOrderBaseQuantityUnit NVARCHAR(20), IN SellingPriceBaseQuantityAmount DECIMAL(19,6), IN SellingPriceBaseQuantityUnit NVARCHAR(20), IN PackageExpenseUnitAmount DECIMAL(19,6), IN PackageExpenseUnitUnit NVARCHAR(20), IN QuantityAmount DECIMAL(19,6), IN QuantityUnit NVARCHAR(20), IN BelongsToQuantityNumeratorAmount DECIMAL(19,6), IN BelongsToQuantityNumeratorUnit NVARCHAR(20), IN BelongsToQuantityDenominatorAmount DECIMAL(19,6), IN BelongsToQuantityDenominatorUnit NVARCHAR(20), IN MinimumPurchaseOrderQuantityAmount DECIMAL(19,6), IN MinimumPurchaseOrderQuantityUnit NVARCHAR(20), IN OrderPositionStateId INT, IN DeliveryPositionStateId INT, IN DeliveredPositionStateId INT, IN CalculatedPositionStateId INT, IN CalculationCorrectionBuyingPrice DECIMAL(19,4), IN CalculationCorrectionSellingPrice DECIMAL(19,4), IN CalculationCorrectionQuantityAmount DECIMAL(19,6), IN CalculationCorrectionQuantityUnit NVARCHAR(20), IN ExpenseQuantityUsedAmount DECIMAL(19,6), IN ExpenseQuantityUsedUnit NVARCHAR(20), IN IndentStateOverviewCustomerDefinedField1 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField2 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField3 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField4 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField5 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField6 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField7 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField8 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField9 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField10 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField11 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField12 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField13 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField14 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField15 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField16 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField17 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField18 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField19 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField20 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField21 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField22 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField23 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField24 NVARCHAR(1024), IN IndentStateOverviewCustomerDefinedField25 NVARCHAR(1024), OUT newIndentPosId BIGINT)
BEGIN
    INSERT INTO IndentPosition (IndentId, Absolute, ArticleId, ArticleNumber, BuyingPriceList, BuyingPricePosition, ColorId, DiscountArticle, DiscountType, DiscountValue, EarlyDeliveryDate, HaveBetterment, HaveSubArticle, LatestDeliveryDate, LinkArticleColorSizeId, MarginValue, MyArticleNumber, ArticleWarning, ArticleNotice, ParentArticle, PremiumAllowed, PrintPosition, PrintPositionOnlyPrice, Relay, RelayComplete, SalePercent, SaleTaxId, SaleTaxIsActive, SelfDefined1, SelfDefined2, SelfDefined3, SelfDefined4, SelfDefined5, SellingPriceList, SellingPricePosition, ShowBetterment, SizeId, SortNumber, SupplierId, WeightUnitFactor, WeightUnitId, WeightUnitShow, WeightValue, IsExpense, IsProductionArticle, CustomerToAppoint, ToHoldOutForCustomer, IsTemp, RelayEK, StockType, BelongsToPosition, UseMarginCalculation, PrintBettermentPriceSummary, DirectDispatch, StockPrice, TreeNodeId, ArticleCountryOfOriginId, BelongsToResultRoundDigits, BelongsToQuantityTypeName, SupplierCurrencyId, SupplierCurrencyFactor, AutoAddWithUseProductSupplier, CustomerTextArticleName, CustomerTextArticleDescription, CustomerTextInternText, CustomerTextTenderPositionText, CustomerTextPackingListInvoiceText, CustomerTextIndentConfirmationText, CustomerTextLanguage, SupplierTextArticleName, SupplierTextArticleDescription, SupplierTextInternText, SupplierTextPurchaseOrderText, SupplierTextLanguage, OwnTextArticleName, OwnTextArticleDescription, OwnTextPurchaseOrderText, OwnTextInternText, OwnTextTenderPositionText, OwnTextPackingListInvoiceText, OwnTextIndentConfirmationText, OwnTextLanguage, SyncArticleText, BuyingPriceBaseQuantityAmount, BuyingPriceBaseQuantityUnit, PurchaseOrderBaseQuantityAmount, PurchaseOrderBaseQuantityUnit, SellingPriceBaseQuantityAmount, SellingPriceBaseQuantityUnit, PackageExpenseUnitAmount, PackageExpenseUnitUnit, QuantityAmount, QuantityUnit, BelongsToQuantityNumeratorAmount, BelongsToQuantityNumeratorUnit, BelongsToQuantityDenominatorAmount, BelongsToQuantityDenominatorUnit, MinimumPurchaseOrderQuantityAmount, MinimumPurchaseOrderQuantityUnit, OrderPositionStateId, DeliveryPositionStateId, DeliveredPositionStateId, CalculatedPositionStateId, CalculationCorrectionBuyingPrice, CalculationCorrectionSellingPrice, CalculationCorrectionQuantityAmount, CalculationCorrectionQuantityUnit, ExpenseQuantityUsedAmount, ExpenseQuantityUsedUnit, IndentStateOverviewCustomerDefinedField1, IndentStateOverviewCustomerDefinedField2, IndentStateOverviewCustomerDefinedField3, IndentStateOverviewCustomerDefinedField4, IndentStateOverviewCustomerDefinedField5, IndentStateOverviewCustomerDefinedField6, IndentStateOverviewCustomerDefinedField7, IndentStateOverviewCustomerDefinedField8, IndentStateOverviewCustomerDefinedField9, IndentStateOverviewCustomerDefinedField10, IndentStateOverviewCustomerDefinedField11, IndentStateOverviewCustomerDefinedField12, IndentStateOverviewCustomerDefinedField13, IndentStateOverviewCustomerDefinedField14, IndentStateOverviewCustomerDefinedField15, IndentStateOverviewCustomerDefinedField16, IndentStateOverviewCustomerDefinedField17, IndentStateOverviewCustomerDefinedField18, IndentStateOverviewCustomerDefinedField19, IndentStateOverviewCustomerDefinedField20, IndentStateOverviewCustomerDefinedField21, IndentStateOverviewCustomerDefinedField22, IndentStateOverviewCustomerDefinedField23, IndentStateOverviewCustomerDefinedField24, IndentStateOverviewCustomerDefinedField25, DateInsert, UpdateTime)
    VALUES (IndentId, Absolute, ArticleId, ArticleNumber, BuyingPriceList, BuyingPricePosition, ColorId, DiscountArticle, DiscountType, DiscountValue, EarlyDeliveryDate, HaveBetterment, HaveSubArticle, LatestDeliveryDate, LinkArticleColorSizeId, MarginValue, MyArticleNumber, ArticleWarning, ArticleNotice, ParentArticle, PremiumAllowed, PrintPosition, PrintPositionOnlyPrice, Relay, RelayComplete, SalePercent, SaleTaxId, SaleTaxIsActive, SelfDefined1, SelfDefined2, SelfDefined3, SelfDefined4, SelfDefined5, SellingPriceList, SellingPricePosition, ShowBetterment, SizeId, SortNumber, SupplierId, WeightUnitFactor, WeightUnitId, WeightUnitShow, WeightValue, IsExpense, IsProductionArticle, CustomerToAppoint, ToHoldOutForCustomer, IsTemp, RelayEK, StockType, BelongsToPosition, UseMarginCalculation, PrintBettermentPriceSummary, DirectDispatch, StockPrice, TreeNodeId, ArticleCountryOfOriginId, BelongsToResultRoundDigits, BelongsToQuantityTypeName, SupplierCurrencyId, SupplierCurrencyFactor, AutoAddWithUseProductSupplier, CustomerTextArticleName, CustomerTextArticleDescription, CustomerTextInternText, CustomerTextTenderPositionText, CustomerTextPackingListInvoiceText, CustomerTextIndentConfirmationText, CustomerTextLanguage, SupplierTextArticleName, SupplierTextArticleDescription, SupplierTextInternText, SupplierTextPurchaseOrderText, SupplierTextLanguage, OwnTextArticleName, OwnTextArticleDescription, OwnTextPurchaseOrderText, OwnTextInternText, OwnTextTenderPositionText, OwnTextPackingListInvoiceText, OwnTextIndentConfirmationText, OwnTextLanguage, SyncArticleText, BuyingPriceBaseQuantityAmount, BuyingPriceBaseQuantityUnit, PurchaseOrderBaseQuantityAmount, PurchaseOrderBaseQuantityUnit, SellingPriceBaseQuantityAmount, SellingPriceBaseQuantityUnit, PackageExpenseUnitAmount, PackageExpenseUnitUnit, QuantityAmount, QuantityUnit, BelongsToQuantityNumeratorAmount, BelongsToQuantityNumeratorUnit, BelongsToQuantityDenominatorAmount, BelongsToQuantityDenominatorUnit, MinimumPurchaseOrderQuantityAmount, MinimumPurchaseOrderQuantityUnit, OrderPositionStateId, DeliveryPositionStateId, DeliveredPositionStateId, CalculatedPositionStateId, CalculationCorrectionBuyingPrice, CalculationCorrectionSellingPrice, CalculationCorrectionQuantityAmount, CalculationCorrectionQuantityUnit, ExpenseQuantityUsedAmount, ExpenseQuantityUsedUnit, IndentStateOverviewCustomerDefinedField1, IndentStateOverviewCustomerDefinedField2, IndentStateOverviewCustomerDefinedField3, IndentStateOverviewCustomerDefinedField4, IndentStateOverviewCustomerDefinedField5, IndentStateOverviewCustomerDefinedField6, IndentStateOverviewCustomerDefinedField7, IndentStateOverviewCustomerDefinedField8, IndentStateOverviewCustomerDefinedField9, IndentStateOverviewCustomerDefinedField10, IndentStateOverviewCustomerDefinedField11, IndentStateOverviewCustomerDefinedField12, IndentStateOverviewCustomerDefinedField13, IndentStateOverviewCustomerDefinedField14, IndentStateOverviewCustomerDefinedField15, IndentStateOverviewCustomerDefinedField16, IndentStateOverviewCustomerDefinedField17, IndentStateOverviewCustomerDefinedField18, IndentStateOverviewCustomerDefinedField19, IndentStateOverviewCustomerDefinedField20, IndentStateOverviewCustomerDefinedField21, IndentStateOverviewCustomerDefinedField22, IndentStateOverviewCustomerDefinedField23, IndentStateOverviewCustomerDefinedField24, IndentStateOverviewCustomerDefinedField25, NOW(), NOW());
    SET newIndentPosId = LAST_INSERT_ID();
    UPDATE IndentPosition p SET p.SupplierName = (SELECT s.Name FROM Supplier s WHERE s.SupplierId = p.SupplierId) WHERE p.IndentPositionId = newIndentPosId;
END//
DELIMITER ;

-- A stored indent position with its colour and size names (agent's and customer's language) and its supplier.
CREATE OR REPLACE VIEW IndentPositionView AS
SELECT p.*, cla.[Value] AS AgentColorName, sla.[Value] AS AgentSizeName, clc.[Value] AS ContactPersonColorName,
    slc.[Value] AS ContactPersonSizeName, clc.[Value] AS CustomerColorName, slc.[Value] AS CustomerSizeName,
    su.NameAffex AS SupplierNameAffex, cu.DialogSign AS SupplierCurrencyDialogSign
FROM IndentPosition p
    LEFT JOIN Supplier su ON su.SupplierId = p.SupplierId
    LEFT JOIN Currency cu ON cu.CurrencyId = p.SupplierCurrencyId
    LEFT JOIN ColorLanguage cla ON cla.ColorId = p.ColorId AND cla.[Language] = p.OwnTextLanguage
    LEFT JOIN SizeLanguage sla ON sla.SizeId = p.SizeId AND sla.[Language] = p.OwnTextLanguage
    LEFT JOIN ColorLanguage clc ON clc.ColorId = p.ColorId AND clc.[Language] = p.CustomerTextLanguage
    LEFT JOIN SizeLanguage slc ON slc.SizeId = p.SizeId AND slc.[Language] = p.CustomerTextLanguage;

-- The events assigned to an indent (IndentAssignedCustomEventList), copied from IndentCustomEvent.
CREATE TABLE IF NOT EXISTS IndentAssignedCustomEvent (
    IndentAssignedCustomEventId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    IndentId BIGINT NOT NULL,
    KEY IX_IndentAssignedCustomEvent_IndentId (IndentId)
);
ALTER TABLE IndentAssignedCustomEvent ADD COLUMN IF NOT EXISTS Name NVARCHAR(50) NULL,
    ADD COLUMN IF NOT EXISTS ShouldBeCompletedDate DATETIME NULL,
    ADD COLUMN IF NOT EXISTS IsComplete BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DateOfCompletition DATETIME NULL,
    ADD COLUMN IF NOT EXISTS IsCurrent BOOLEAN NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS IndentCustomEventId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS SortNumber INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS EventDateType INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS EventDateDays INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS Notice TEXT NULL,
    ADD COLUMN IF NOT EXISTS IndentPositionId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS AssignType VARCHAR(50) NULL,
    ADD COLUMN IF NOT EXISTS DirectAssignedUserId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS DirectAssignedCalendarGroupId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS VisibleAfterEventId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS VisibleInCalender BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS [TIMESTAMP] BINARY(8) NULL;
CREATE OR REPLACE TRIGGER IndentAssignedCustomEvent_Insert BEFORE INSERT ON IndentAssignedCustomEvent FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER IndentAssignedCustomEvent_Update BEFORE UPDATE ON IndentAssignedCustomEvent FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

-- What the indent manager keeps per position and finishing (IndentManagerPositionDataItem, IndentManagerBettermentDataItem).
CREATE TABLE IF NOT EXISTS IndentManagerPositionData (IndentManagerPositionDataId CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE IndentManagerPositionData ADD COLUMN IF NOT EXISTS IndentPositionId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IndentPositionSortNumber INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS LinkArticleColorSizeId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS HandleLacs BIGINT NULL,
    ADD COLUMN IF NOT EXISTS IsClosed BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IndentQuantityAmount DECIMAL(19,6) NULL, ADD COLUMN IF NOT EXISTS IndentQuantityUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS IndentQuantityCorrectionAmount DECIMAL(19,6) NULL, ADD COLUMN IF NOT EXISTS IndentQuantityCorrectionUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS ArticleQuantityMissingAmount DECIMAL(19,6) NULL, ADD COLUMN IF NOT EXISTS ArticleQuantityMissingUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS ArticleQuantityReservatedAmount DECIMAL(19,6) NULL, ADD COLUMN IF NOT EXISTS ArticleQuantityReservatedUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS ArticleQuantityOrderedAmount DECIMAL(19,6) NULL, ADD COLUMN IF NOT EXISTS ArticleQuantityOrderedUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS CustomerQuantityPackableAmount DECIMAL(19,6) NULL, ADD COLUMN IF NOT EXISTS CustomerQuantityPackableUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS CustomerQuantityDeliverableAmount DECIMAL(19,6) NULL, ADD COLUMN IF NOT EXISTS CustomerQuantityDeliverableUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS CustomerQuantityDeliveredAmount DECIMAL(19,6) NULL, ADD COLUMN IF NOT EXISTS CustomerQuantityDeliveredUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [Timestamp] BINARY(8) NULL;
CREATE OR REPLACE TRIGGER IndentManagerPositionData_Insert BEFORE INSERT ON IndentManagerPositionData FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER IndentManagerPositionData_Update BEFORE UPDATE ON IndentManagerPositionData FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS IndentManagerBettermentData (
    IndentManagerBettermentDataId CHAR(36) NOT NULL PRIMARY KEY,
    IndentManagerPositionDataId CHAR(36) NOT NULL,
    IndentBettermentId BIGINT NOT NULL DEFAULT 0,
    IndentBettermentSortNumber INT NOT NULL DEFAULT 0,
    LinkArticleColorSizeId BIGINT NOT NULL DEFAULT 0,
    BettermentQuantityToOrderAmount DECIMAL(19,6) NULL, BettermentQuantityToOrderUnit VARCHAR(20) NULL,
    BettermentQuantityOrderableAmount DECIMAL(19,6) NULL, BettermentQuantityOrderableUnit VARCHAR(20) NULL,
    BettermentQuantityOrderedAmount DECIMAL(19,6) NULL, BettermentQuantityOrderedUnit VARCHAR(20) NULL,
    BettermentQuantityNotDeliveredAmount DECIMAL(19,6) NULL, BettermentQuantityNotDeliveredUnit VARCHAR(20) NULL,
    [Timestamp] BINARY(8) NULL,
    KEY IX_IndentManagerBettermentData_PositionData (IndentManagerPositionDataId)
);
CREATE OR REPLACE TRIGGER IndentManagerBettermentData_Insert BEFORE INSERT ON IndentManagerBettermentData FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER IndentManagerBettermentData_Update BEFORE UPDATE ON IndentManagerBettermentData FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS IndentBetterment (
    IndentBettermentId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    IndentPositionId BIGINT NOT NULL,
    KEY IX_IndentBetterment_IndentPositionId (IndentPositionId)
);
ALTER TABLE IndentBetterment ADD COLUMN IF NOT EXISTS RatioToPositionNumeratorAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS RatioToPositionNumeratorUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS RatioToPositionDenominatorAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS RatioToPositionDenominatorUnit NVARCHAR(20) NULL;

-- Payment modes of an indent (IndentPaymentMode reads them by ordinal up to UseOwnShowValue, then Deposit).
CREATE TABLE IF NOT EXISTS IndentPaymentMode (
    IndentPaymentModeId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    IndentId BIGINT NOT NULL,
    PaymentModeId BIGINT NULL,
    PaymentTarget TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Skonto TINYINT UNSIGNED NOT NULL DEFAULT 0,
    [Show] NVARCHAR(20) NULL,
    Description NVARCHAR(255) NULL,
    [TIMESTAMP] BINARY(8) NULL,
    UseOwnShowValue BOOLEAN NOT NULL DEFAULT 0,
    Deposit DECIMAL(19,4) NOT NULL DEFAULT 0,
    KEY IX_IndentPaymentMode_IndentId (IndentId)
);
CREATE OR REPLACE TRIGGER IndentPaymentMode_Insert BEFORE INSERT ON IndentPaymentMode FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER IndentPaymentMode_Update BEFORE UPDATE ON IndentPaymentMode FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

-- The lists an indent carries, and the tenders whose events change when the indent is saved.
CREATE TABLE IF NOT EXISTS LinkIndentArticleGroup (IndentId BIGINT NOT NULL, ArticleGroupId BIGINT NOT NULL, PRIMARY KEY (IndentId, ArticleGroupId));
-- Branches, signs and discounts of an indent are copies of the customer's (columns as IndentBranch,
-- IndentSign and IndentDiscount read them); CSLA_Indent_Insert writes them.
CREATE TABLE IF NOT EXISTS IndentBranch (IndentBranchId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, BranchId BIGINT NOT NULL,
    [Show] NVARCHAR(50) NULL, Description NVARCHAR(255) NULL, IndentId BIGINT NOT NULL, KEY IX_IndentBranch_IndentId (IndentId));
CREATE TABLE IF NOT EXISTS IndentSign (IndentSignId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, SignId BIGINT NOT NULL,
    [Show] NVARCHAR(50) NULL, Description NVARCHAR(255) NULL, IndentId BIGINT NOT NULL, UpdateTime DATETIME NULL, KEY IX_IndentSign_IndentId (IndentId));
CREATE TABLE IF NOT EXISTS IndentDiscount (IndentDiscountId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, IndentId BIGINT NOT NULL,
    ArticleGroupId BIGINT NOT NULL DEFAULT 0, DiscountId BIGINT NOT NULL, [Show] NVARCHAR(50) NULL, Description NVARCHAR(255) NULL,
    OrderQuantityMin INT NOT NULL DEFAULT 0, OrderQuantityMax INT NOT NULL DEFAULT 0, OrderValueMin INT NOT NULL DEFAULT 0,
    OrderValueMax INT NOT NULL DEFAULT 0, Value TINYINT UNSIGNED NOT NULL DEFAULT 0, DiscountType BOOLEAN NOT NULL DEFAULT 1,
    KEY IX_IndentDiscount_IndentId (IndentId));
CREATE TABLE IF NOT EXISTS IndentPriceGroupSign (IndentPriceGroupSignId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, IndentId BIGINT NOT NULL, PriceGroupSignId BIGINT NOT NULL);
CREATE TABLE IF NOT EXISTS IndentLink (IndentLinkId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, IndentId BIGINT NOT NULL);
CREATE TABLE IF NOT EXISTS TenderToChangeIndent (
    TenderToChangeIndentId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    TenderId BIGINT NOT NULL,
    IndentId BIGINT NOT NULL,
    DateToChange DATETIME NULL,
    Notice TEXT NULL,
    KEY IX_TenderToChangeIndent_IndentId (IndentId)
);

DELIMITER //
-- A new position or finishing of an article variant; a finishing starts at no quantity in its selling unit. Mark-up,
-- sales tax percentage and stock price as for a tender position; SaleTaxIsActive is 1: nothing stores it for an
-- article, the indent sets it from its own UseMwst on each new position.
CREATE OR REPLACE PROCEDURE CSLA_Indent_SelectArticleForPosition(IN LinkArticleColorSizeId BIGINT, IN indentId BIGINT,
    IN AgentLanguageId VARCHAR(15), IN ContactPersonLanguageId VARCHAR(15), IN StorageLocationId INT)
BEGIN
    SELECT a.IsBetterment, 0 AS Absolute, cla.[Value] AS AgentColorName, sla.[Value] AS AgentSizeName, a.ArticleId, a.ArticleNumber,
        l.ColorId, clc.[Value] AS ContactPersonColorName, slc.[Value] AS ContactPersonSizeName, cla.[Value] AS CustomerColorName,
        sla.[Value] AS CustomerSizeName, a.DateInsert, a.DiscountArticle, l.HasBetterment AS HaveBetterment,
        EXISTS (SELECT 1 FROM LinkArticleSubArticle x WHERE x.ArticleId = a.ArticleId) AS HaveSubArticle, l.LinkArticleColorSizeId,
        IFNULL(su.MarginValue, 0) AS MarginValue, a.MyArticleNumber, a.Warning AS ArticleWarning, a.Notice AS ArticleNotice,
        IFNULL(indentId, 0) AS IndentId, 0 AS ParentArticle, a.PremiumAllowed, IFNULL(st.[Percent], 0) AS SalePercent,
        IFNULL(a.SaleTaxId, 0) AS SaleTaxId, 1 AS SaleTaxIsActive,
        a.SelfDefined1, a.SelfDefined2, a.SelfDefined3, a.SelfDefined4, a.SelfDefined5, a.ShowBetterment, l.SizeId, 0 AS SortNumber,
        IFNULL(su.CurrencyId, 1) AS SupplierCurrencyId, IFNULL(cu.BuyingFactor, 1) AS SupplierCurrencyFactor,
        cu.DialogSign AS SupplierCurrencyDialogSign, IFNULL(su.SupplierId, 0) AS SupplierId, su.Name AS SupplierName,
        su.NameAffex AS SupplierNameAffex, a.UpdateTime, CAST(1 AS FLOAT) AS WeightUnitFactor, IFNULL(a.WeightUnitId, 0) AS WeightUnitId,
        NULL AS WeightUnitShow, IFNULL(a.WeightValue, CAST(0 AS DECIMAL(19,6))) AS WeightValue, 0 AS IndentPositionId, CAST(0 AS DECIMAL(19,6)) AS QuantityAmount, a.SellingPriceBaseQuantityUnit AS QuantityUnit,
        a.IsExpense, a.StockType, a.UseMarginCalculation,
        (SELECT sp.StockPrice FROM StockPrice sp WHERE sp.LacsId = l.LinkArticleColorSizeId AND sp.IsActive ORDER BY sp.[Date] DESC, sp.StockPriceId DESC LIMIT 1) AS StockPrice,
        a.ArticleCountryOfOriginId,
        a.PackageExpenseUnitAmount, a.PackageExpenseUnitUnit, a.MinimumPurchaseOrderQuantityAmount, a.MinimumPurchaseOrderQuantityUnit,
        a.BuyingPriceBaseQuantityAmount, a.BuyingPriceBaseQuantityUnit, a.SellingPriceBaseQuantityAmount, a.SellingPriceBaseQuantityUnit,
        a.PurchaseOrderBaseQuantityAmount, a.PurchaseOrderBaseQuantityUnit, a.IsProductionArticle,
        ArticleTextOf(a.ArticleId, 1, ContactPersonLanguageId) AS CustomerTextArticleName,
        ArticleTextOf(a.ArticleId, 2, ContactPersonLanguageId) AS CustomerTextArticleDescription,
        ArticleTextOf(a.ArticleId, 4, ContactPersonLanguageId) AS CustomerTextInternText,
        ArticleTextOf(a.ArticleId, 5, ContactPersonLanguageId) AS CustomerTextTenderPositionText,
        ArticleTextOf(a.ArticleId, 7, ContactPersonLanguageId) AS CustomerTextPackingListInvoiceText,
        ArticleTextOf(a.ArticleId, 6, ContactPersonLanguageId) AS CustomerTextIndentConfirmationText,
        ContactPersonLanguageId AS CustomerTextLanguage,
        ArticleTextOf(a.ArticleId, 1, IFNULL(su.[Language], AgentLanguageId)) AS SupplierTextArticleName,
        ArticleTextOf(a.ArticleId, 2, IFNULL(su.[Language], AgentLanguageId)) AS SupplierTextArticleDescription,
        ArticleTextOf(a.ArticleId, 4, IFNULL(su.[Language], AgentLanguageId)) AS SupplierTextInternText,
        ArticleTextOf(a.ArticleId, 3, IFNULL(su.[Language], AgentLanguageId)) AS SupplierTextPurchaseOrderText,
        IFNULL(su.[Language], AgentLanguageId) AS SupplierTextLanguage,
        ArticleTextOf(a.ArticleId, 1, AgentLanguageId) AS OwnTextArticleName,
        ArticleTextOf(a.ArticleId, 2, AgentLanguageId) AS OwnTextArticleDescription,
        ArticleTextOf(a.ArticleId, 3, AgentLanguageId) AS OwnTextPurchaseOrderText,
        ArticleTextOf(a.ArticleId, 4, AgentLanguageId) AS OwnTextInternText,
        ArticleTextOf(a.ArticleId, 5, AgentLanguageId) AS OwnTextTenderPositionText,
        ArticleTextOf(a.ArticleId, 7, AgentLanguageId) AS OwnTextPackingListInvoiceText,
        ArticleTextOf(a.ArticleId, 6, AgentLanguageId) AS OwnTextIndentConfirmationText,
        AgentLanguageId AS OwnTextLanguage
    FROM LinkArticleColorSize l
        INNER JOIN Article a ON a.ArticleId = l.ArticleId
        LEFT JOIN LinkSupplier ls ON ls.TargetId = a.ArticleId AND ls.PrimaryReferenceTypeId = 8 AND ls.IsMain
        LEFT JOIN Supplier su ON su.SupplierId = ls.SourceId
        LEFT JOIN Currency cu ON cu.CurrencyId = su.CurrencyId
        LEFT JOIN SaleTax st ON st.SaleTaxId = a.SaleTaxId
        LEFT JOIN ColorLanguage cla ON cla.ColorId = l.ColorId AND cla.[Language] = AgentLanguageId
        LEFT JOIN SizeLanguage sla ON sla.SizeId = l.SizeId AND sla.[Language] = AgentLanguageId
        LEFT JOIN ColorLanguage clc ON clc.ColorId = l.ColorId AND clc.[Language] = ContactPersonLanguageId
        LEFT JOIN SizeLanguage slc ON slc.SizeId = l.SizeId AND slc.[Language] = ContactPersonLanguageId
    WHERE l.LinkArticleColorSizeId = LinkArticleColorSizeId;
END//

-- Payment modes of an indent; an update checks the row version.
CREATE OR REPLACE PROCEDURE CSLA_IndentPaymentMode_Insert(IN IndentId BIGINT, IN PaymentModeId BIGINT, IN PaymentTarget TINYINT UNSIGNED,
    IN Skonto TINYINT UNSIGNED, IN [Show] NVARCHAR(20), IN Description NVARCHAR(255), IN UseOwnShowValue BOOLEAN, IN Deposit DECIMAL(19,4),
    OUT NewIndentPaymentModeId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    INSERT INTO IndentPaymentMode (IndentId, PaymentModeId, PaymentTarget, Skonto, [Show], Description, UseOwnShowValue, Deposit)
    VALUES (IndentId, PaymentModeId, PaymentTarget, Skonto, [Show], Description, UseOwnShowValue, IFNULL(Deposit, 0));
    SET NewIndentPaymentModeId = LAST_INSERT_ID();
    SELECT m.[TIMESTAMP] INTO NewTIMESTAMP FROM IndentPaymentMode m WHERE m.IndentPaymentModeId = NewIndentPaymentModeId;
END//
CREATE OR REPLACE PROCEDURE CSLA_IndentPaymentMode_Update(IN IndentPaymentModeId BIGINT, IN [TIMESTAMP] BINARY(8), IN PaymentModeId BIGINT,
    IN PaymentTarget TINYINT UNSIGNED, IN Skonto TINYINT UNSIGNED, IN [Show] NVARCHAR(20), IN Description NVARCHAR(255), IN UseOwnShowValue BOOLEAN,
    IN Deposit DECIMAL(19,4), OUT NewTIMESTAMP BINARY(8))
BEGIN
    UPDATE IndentPaymentMode m SET m.PaymentModeId = PaymentModeId, m.PaymentTarget = PaymentTarget, m.Skonto = Skonto, m.[Show] = [Show],
        m.Description = Description, m.UseOwnShowValue = UseOwnShowValue, m.Deposit = IFNULL(Deposit, 0)
    WHERE m.IndentPaymentModeId = IndentPaymentModeId AND m.[TIMESTAMP] = [TIMESTAMP];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The payment mode was changed by someone else.', MYSQL_ERRNO = 50000;
    END IF;
    SELECT m.[TIMESTAMP] INTO NewTIMESTAMP FROM IndentPaymentMode m WHERE m.IndentPaymentModeId = IndentPaymentModeId;
END//

-- A tender converted into the indent: its events are changed when the indent is saved.
CREATE OR REPLACE PROCEDURE CSLA_TenderToChangeIndent_Insert(IN TenderId BIGINT, IN IndentId BIGINT, IN Notice TEXT, OUT NewTenderToChangeIndentId BIGINT)
BEGIN
    INSERT INTO TenderToChangeIndent (TenderId, IndentId, DateToChange, Notice) VALUES (TenderId, IndentId, NOW(), Notice);
    SET NewTenderToChangeIndentId = LAST_INSERT_ID();
END//

-- Event header (dates, indent, row version, category) and the events, as IndentAssignedCustomEventList reads them.
CREATE OR REPLACE PROCEDURE CSLA_IndentAssignedCustomEvent_GetListByOwner(IN IndentId BIGINT)
BEGIN
    SELECT i.WishDeliveryDate, i.DateInsert, i.IndentId, i.[TIMESTAMP], i.IndentCategoriesId FROM Indent i WHERE i.IndentId = IndentId;
    SELECT e.IndentAssignedCustomEventId, e.IndentCustomEventId, e.IndentId, e.SortNumber, e.Name, e.DirectAssignedUserId, e.AssignType,
        e.EventDateType, e.EventDateDays, NULL, NULL, e.ShouldBeCompletedDate, e.IsComplete, e.DateOfCompletition, e.IsCurrent, e.[TIMESTAMP],
        e.Notice, NULL, e.IndentPositionId, p.MyArticleNumber, e.VisibleAfterEventId, e.VisibleInCalender, e.DirectAssignedCalendarGroupId
    FROM IndentAssignedCustomEvent e LEFT JOIN IndentPosition p ON p.IndentPositionId = e.IndentPositionId
    WHERE e.IndentId = IndentId ORDER BY e.SortNumber;
END//

-- Header, positions, sub-articles, betterments, address, article groups, payment modes, branches, signs, discounts,
-- event header and events, tenders to change, price groups, the manager's position and finishing data (only the
-- position data of a former revision, which has no manager) and links, in the order Indent.FetchChildren reads them.
-- Whether there is a successor is read once, so the header's HasSuccessor and the result sets sent agree even
-- when a revision is saved while the indent is read.
CREATE OR REPLACE PROCEDURE CSLA_Indent_GetDetailsById(IN IndentId BIGINT)
BEGIN
    DECLARE hasSuccessor BOOLEAN DEFAULT IFNULL((SELECT i.IndentSuccessor <> 0 FROM Indent i WHERE i.IndentId = IndentId), 0);
    SELECT i.IndentId, i.IndentNumberPrefix, i.IndentNumber, i.IndentNumberSuffix, i.DateInsert, i.Notice, i.Warning, i.IndentGeneralStatusId,
        i.BuyingPrice, i.SellingPrice, i.IsClosed, i.HeaderText, i.FooterText, i.CustomerText, i.OwnText, i.UpdateTime, i.WishDeliveryDate,
        i.StorageLocationId, s.Name AS StorageLocationName, i.CustomerId, IFNULL(c.DebitorNumber, 0) AS DebitorNumber, c.Name AS CustomerName,
        c.NameAffex AS CustomerNameAffex, i.CustomerCreditTotal, c.Notice AS CustomerNotice, c.Warning AS CustomerWarning, i.CustomerCurrencyId,
        IFNULL(c.LanguageId, 'de') AS CustomerLanguageId, i.DeliveryTermId, i.DeliveryTermShow, i.DeliveryTermDescription,
        IFNULL(ph.ContactDetailId, 0) AS PhoneContactDetailId, ph.Value AS PhoneValue, IFNULL(fa.ContactDetailId, 0) AS FaxContactDetailId,
        fa.Value AS FaxValue, IFNULL(mo.ContactDetailId, 0) AS MobilContactDetailId, mo.Value AS MobilValue,
        IFNULL(sk.ContactDetailId, 0) AS SkypeContactDetailId, sk.Value AS SkypeValue, IFNULL(em.ContactDetailId, 0) AS EMailContactDetailId,
        em.Value AS EMailValue, IFNULL(hp.ContactDetailId, 0) AS HomePageContactDetailId, hp.Value AS HomePageValue,
        IFNULL(au.[Language], 'de') AS AgentLanguageId, i.[TIMESTAMP], IFNULL(i.IndentCategoriesId, 0), i.DispatchTypeId,
        i.DispatchTypeShow, i.DispatchTypeDescription, i.IndentDeliveryPositionStateId, i.IndentOrderPositionStateId,
        i.IndentDeliveredPositionStateId, i.IndentCalculatedPositionStateId, hasSuccessor AS HasSuccessor, i.FileSystemId, i.AgentId,
        au.FirstName AS AgentFirstName, au.LastName AS AgentLastName, i.CreatorId, cu.FirstName AS CreatorFirstName, cu.LastName AS CreatorLastName,
        fu.FirstName AS FirstCreatorFirstName, fu.LastName AS FirstCreatorLastName, i.SaleTaxFree, i.CalculationCorrectionBuyingPrice,
        i.CalculationCorrectionSellingPrice, i.CalculatedSellingPrice, i.CalculatedNumberOfPackages, i.CalculatedTotalWeight,
        i.CalculatedTotalVolume, i.CustomerTaxId, i.SetSellingPriceValue, i.SetSellingPriceType, IFNULL(c.CreditUsed, 0) AS CustomerCreditUsed,
        i.DepositBlocked, i.DepositManualUnblocked, i.JobReference, i.DeliveryNotice, i.ContactNotice, i.CustomerCurrencyFactor, i.NumberRangeId,
        i.IndentAdministrativeUserId, i.BankAccountOwner, i.BankAccountIBAN, i.BankAccountBIC
    FROM Indent i
        LEFT JOIN StorageLocation s ON s.StorageLocationId = i.StorageLocationId
        LEFT JOIN Customer c ON c.CustomerId = i.CustomerId
        LEFT JOIN [User] cu ON cu.UserId = i.CreatorId
        LEFT JOIN [User] au ON au.UserId = i.AgentId
        LEFT JOIN [User] fu ON fu.UserId = i.FirstCreatorUserId
        LEFT JOIN ContactDetail ph ON ph.ContactDetailId = CustomerContactDetailId(i.CustomerId, 1)
        LEFT JOIN ContactDetail fa ON fa.ContactDetailId = CustomerContactDetailId(i.CustomerId, 2)
        LEFT JOIN ContactDetail mo ON mo.ContactDetailId = CustomerContactDetailId(i.CustomerId, 3)
        LEFT JOIN ContactDetail sk ON sk.ContactDetailId = CustomerContactDetailId(i.CustomerId, 4)
        LEFT JOIN ContactDetail em ON em.ContactDetailId = CustomerContactDetailId(i.CustomerId, 5)
        LEFT JOIN ContactDetail hp ON hp.ContactDetailId = CustomerContactDetailId(i.CustomerId, 6)
    WHERE i.IndentId = IndentId;
    SELECT p.* FROM IndentPositionView p WHERE p.IndentId = IndentId AND p.ParentArticle = 0 ORDER BY p.SortNumber;
    SELECT p.* FROM IndentPositionView p WHERE p.IndentId = IndentId AND p.ParentArticle <> 0 ORDER BY p.SortNumber;
    SELECT b.* FROM IndentBettermentView b INNER JOIN IndentPosition p ON p.IndentPositionId = b.IndentPositionId WHERE p.IndentId = IndentId ORDER BY b.SortNumber;
    SELECT * FROM TenderIndentAddress a WHERE a.OwnerId = IndentId AND a.OwnerType = 15;
    SELECT l.* FROM LinkIndentArticleGroup l WHERE l.IndentId = IndentId;
    SELECT m.IndentPaymentModeId, m.IndentId, m.PaymentModeId, m.PaymentTarget, m.Skonto, m.[Show], m.Description, m.[TIMESTAMP],
        m.UseOwnShowValue, m.Deposit FROM IndentPaymentMode m WHERE m.IndentId = IndentId;
    SELECT b.* FROM IndentBranch b WHERE b.IndentId = IndentId;
    SELECT s.* FROM IndentSign s WHERE s.IndentId = IndentId;
    SELECT d.* FROM IndentDiscount d WHERE d.IndentId = IndentId;
    CALL CSLA_IndentAssignedCustomEvent_GetListByOwner(IndentId);
    SELECT t.TenderToChangeIndentId, t.TenderId, t.IndentId, t.DateToChange, t.Notice FROM TenderToChangeIndent t WHERE t.IndentId = IndentId;
    SELECT g.* FROM IndentPriceGroupSign g WHERE g.IndentId = IndentId;
    SELECT d.IndentManagerPositionDataId, d.IndentPositionId, d.IndentPositionSortNumber, d.LinkArticleColorSizeId, d.HandleLacs, d.IsClosed,
        d.IndentQuantityAmount, d.IndentQuantityUnit, d.IndentQuantityCorrectionAmount, d.IndentQuantityCorrectionUnit,
        d.ArticleQuantityMissingAmount, d.ArticleQuantityMissingUnit, d.ArticleQuantityReservatedAmount, d.ArticleQuantityReservatedUnit,
        d.ArticleQuantityOrderedAmount, d.ArticleQuantityOrderedUnit, d.CustomerQuantityPackableAmount, d.CustomerQuantityPackableUnit,
        d.CustomerQuantityDeliverableAmount, d.CustomerQuantityDeliverableUnit, d.CustomerQuantityDeliveredAmount, d.CustomerQuantityDeliveredUnit,
        d.[Timestamp]
    FROM IndentManagerPositionData d INNER JOIN IndentPosition p ON p.IndentPositionId = d.IndentPositionId WHERE p.IndentId = IndentId;
    IF NOT hasSuccessor THEN
        SELECT m.IndentManagerBettermentDataId, m.IndentManagerPositionDataId, m.IndentBettermentId, m.IndentBettermentSortNumber,
            m.LinkArticleColorSizeId, m.BettermentQuantityToOrderAmount, m.BettermentQuantityToOrderUnit, m.BettermentQuantityOrderableAmount,
            m.BettermentQuantityOrderableUnit, m.BettermentQuantityOrderedAmount, m.BettermentQuantityOrderedUnit,
            m.BettermentQuantityNotDeliveredAmount, m.BettermentQuantityNotDeliveredUnit, m.[Timestamp], b.RatioToPositionNumeratorAmount,
            b.RatioToPositionNumeratorUnit, b.RatioToPositionDenominatorAmount, b.RatioToPositionDenominatorUnit
        FROM IndentManagerBettermentData m INNER JOIN IndentBetterment b ON b.IndentBettermentId = m.IndentBettermentId
            INNER JOIN IndentPosition p ON p.IndentPositionId = b.IndentPositionId
        WHERE p.IndentId = IndentId;
    END IF;
    SELECT k.* FROM IndentLink k WHERE k.IndentId = IndentId;
END//
DELIMITER ;

DELIMITER //
-- A deleted indent stays as a closed row marked deleted (as a deleted tender does).
CREATE OR REPLACE PROCEDURE CSLA_Indent_Delete(IN IndentId BIGINT)
BEGIN
    UPDATE Indent i SET i.IsClosed = 1, i.IsDeleted = 1 WHERE i.IndentId = IndentId;
END//
DELIMITER ;
