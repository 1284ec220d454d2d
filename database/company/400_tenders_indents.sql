-- Tenders and indents of the company database (jobs D1-D8), written from their callers in 004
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

-- Dispatch types (owned by the master data, created here as a tender or indent loads its dispatch type).
CREATE TABLE IF NOT EXISTS DispatchType (
    DispatchTypeId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    [Show] NVARCHAR(10) NULL,
    Description NVARCHAR(200) NULL,
    UpdateTime DATETIME NULL,
    [TIMESTAMP] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER DispatchType_Insert BEFORE INSERT ON DispatchType FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER DispatchType_Update BEFORE UPDATE ON DispatchType FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS DispatchTypeTranslation (
    DispatchTypeTranslationId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    DispatchTypeId BIGINT NOT NULL,
    [Language] VARCHAR(15) NOT NULL,
    [Show] NVARCHAR(10) NULL,
    Description NVARCHAR(200) NULL
);

-- D7 Tender and indent categories (TenderCategoriesList, IndentCategoriesList); a tender or indent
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

-- D3 Indents (their columns follow with the indent jobs).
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

-- D3 The events an indent category brings (IndentCustomEvent.CategorieIdString).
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

-- D1 Tenders: one row per revision; a save of a changed tender inserts a new revision with the same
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
CREATE TABLE IF NOT EXISTS TenderBranch (TenderId BIGINT NOT NULL, BranchId BIGINT NOT NULL, PRIMARY KEY (TenderId, BranchId));
CREATE TABLE IF NOT EXISTS TenderSign (TenderId BIGINT NOT NULL, TenderSignId BIGINT NOT NULL, PRIMARY KEY (TenderId, TenderSignId));
CREATE TABLE IF NOT EXISTS TenderDiscount (TenderId BIGINT NOT NULL, DiscountId BIGINT NOT NULL, PRIMARY KEY (TenderId, DiscountId));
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
    UPDATE Tender t SET t.TenderSuccessor = NewTenderId WHERE t.TenderNumber = number AND t.TenderId <> NewTenderId AND t.TenderSuccessor = 0;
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

-- The header of a tender in the order Tender.FetchObject reads it.
CREATE OR REPLACE VIEW TenderDetailView AS
SELECT t.TenderId, t.TenderNumberPrefix, t.TenderNumber, t.TenderNumberSuffix, t.DateInsert, t.Notice, t.Warning, t.BuyingPrice,
    t.SellingPrice, t.IsClosed, t.HeaderText, t.FooterText, t.CustomerText, t.OwnText, t.UpdateTime, t.WishDeliveryDate,
    t.StorageLocationId, s.Name AS StorageLocationName, t.TargetId, t.ProjectId, t.CustomerId, IFNULL(c.DebitorNumber, 0) AS DebitorNumber,
    c.Name AS CustomerName, c.NameAffex AS CustomerNameAffex, t.CustomerCreditTotal, c.Notice AS CustomerNotice, c.Warning AS CustomerWarning,
    t.CustomerCurrencyId, t.CreatorId, cu.FirstName AS CreatorFirstName, cu.LastName AS CreatorLastName, t.AgentId,
    au.FirstName AS AgentFirstName, au.LastName AS AgentLastName, t.DeliveryTermId, t.DeliveryTermShow, t.DeliveryTermDescription,
    0 AS PhoneContactDetailId, NULL AS PhoneValue, 0 AS FaxContactDetailId, NULL AS FaxValue, 0 AS MobilContactDetailId, NULL AS MobilValue,
    0 AS SkypeContactDetailId, NULL AS SkypeValue, 0 AS EMailContactDetailId, NULL AS EMailValue, 0 AS HomePageContactDetailId,
    NULL AS HomePageValue, IFNULL(c.LanguageId, 'de') AS CustomerLanguageId, t.FileSystemId, IFNULL(au.[Language], 'de') AS AgentLanguageId,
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
LEFT JOIN [User] fu ON fu.UserId = t.FirstCreatorId;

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
    SELECT b.* FROM TenderBetterment b INNER JOIN TenderPosition p ON p.TenderPositionId = b.TenderPositionId WHERE p.TenderId = tenderId;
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
-- texts in the customer's contact language, the supplier's language and the agent's own language.
CREATE OR REPLACE PROCEDURE CSLA_Tender_SelectArticleForPosition(IN LinkArticleColorSizeId BIGINT, IN tenderId BIGINT,
    IN AgentLanguageId VARCHAR(15), IN ContactPersonLanguageId VARCHAR(15), IN StorageLocationId INT)
BEGIN
    SELECT a.IsBetterment, 0 AS Absolute, cla.[Value] AS AgentColorName, sla.[Value] AS AgentSizeName, a.ArticleId, a.ArticleNumber,
        l.ColorId, clc.[Value] AS ContactPersonColorName, slc.[Value] AS ContactPersonSizeName, cla.[Value] AS CustomerColorName,
        sla.[Value] AS CustomerSizeName, a.DateInsert, a.DiscountArticle, l.HasBetterment AS HaveBetterment,
        EXISTS (SELECT 1 FROM LinkArticleSubArticle x WHERE x.ArticleId = a.ArticleId) AS HaveSubArticle, l.LinkArticleColorSizeId,
        0 AS MarginValue, a.MyArticleNumber, a.Warning AS ArticleWarning, a.Notice AS ArticleNotice, IFNULL(tenderId, 0) AS TenderId,
        0 AS ParentArticle, a.PremiumAllowed, CAST(0 AS DECIMAL(19,4)) AS SalePercent, IFNULL(a.SaleTaxId, 0) AS SaleTaxId, 1 AS SaleTaxIsActive,
        a.SelfDefined1, a.SelfDefined2, a.SelfDefined3, a.SelfDefined4, a.SelfDefined5, a.ShowBetterment, l.SizeId, 0 AS SortNumber,
        IFNULL(su.CurrencyId, 1) AS SupplierCurrencyId, IFNULL(cu.BuyingFactor, 1) AS SupplierCurrencyFactor,
        cu.DialogSign AS SupplierCurrencyDialogSign, IFNULL(su.SupplierId, 0) AS SupplierId, su.Name AS SupplierName,
        su.NameAffex AS SupplierNameAffex, a.UpdateTime, CAST(1 AS FLOAT) AS WeightUnitFactor, IFNULL(a.WeightUnitId, 0) AS WeightUnitId,
        NULL AS WeightUnitShow, IFNULL(a.WeightValue, CAST(0 AS DECIMAL(19,6))) AS WeightValue, 0 AS TenderPositionId, NULL AS QuantityAmount, NULL AS QuantityUnit,
        a.IsExpense, a.StockType, a.UseMarginCalculation, NULL AS StockPrice, a.ArticleCountryOfOriginId,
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
        LEFT JOIN ColorLanguage cla ON cla.ColorId = l.ColorId AND cla.[Language] = AgentLanguageId
        LEFT JOIN SizeLanguage sla ON sla.SizeId = l.SizeId AND sla.[Language] = AgentLanguageId
        LEFT JOIN ColorLanguage clc ON clc.ColorId = l.ColorId AND clc.[Language] = ContactPersonLanguageId
        LEFT JOIN SizeLanguage slc ON slc.SizeId = l.SizeId AND slc.[Language] = ContactPersonLanguageId
    WHERE l.LinkArticleColorSizeId = LinkArticleColorSizeId;
END//
DELIMITER ;

-- Articles a position adds by itself (owned by the articles; created here if they are not there yet,
-- as adding a tender or indent position asks for them).
CREATE TABLE IF NOT EXISTS LinkLacsForAutomaticalInsert (
    LinkLacsForAutomaticalInsertId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    FromLacsId BIGINT NOT NULL,
    ToLacsId BIGINT NOT NULL,
    Quantity INT NOT NULL DEFAULT 1,
    ToArticleId BIGINT NOT NULL,
    [TIMESTAMP] BINARY(8) NULL,
    KEY IX_LinkLacsForAutomaticalInsert_FromLacsId (FromLacsId)
);
DELIMITER //
CREATE PROCEDURE IF NOT EXISTS CSLA_LinkLacsForAutomaticalInsert_GetByFromLacsId(IN FromLacsId BIGINT)
BEGIN
    SELECT l.LinkLacsForAutomaticalInsertId, l.FromLacsId, l.ToLacsId, l.Quantity, l.ToArticleId,
        CASE WHEN a.IsBetterment THEN 26 ELSE 8 END AS ToType, l.[TIMESTAMP]
    FROM LinkLacsForAutomaticalInsert l INNER JOIN Article a ON a.ArticleId = l.ToArticleId
    WHERE l.FromLacsId = FromLacsId;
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
