-- Searches, settings, texts, notices, agenda and journal, statistics, imports and the file store of the
-- company database (jobs G1-G10), written from their callers in 004. Re-runnable.

-- G4 General settings: one character (group, key, value type) per setting with its value;
-- SettingsView joins them as POSettingList reads and PaymentModeEdit/DeliveryTermEdit update them.
CREATE TABLE IF NOT EXISTS GeneralCharacter (
    GeneralCharacterId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Group` VARCHAR(100) NOT NULL,
    `Value` VARCHAR(100) NOT NULL,
    ValueType VARCHAR(100) NOT NULL,
    UNIQUE KEY UX_GeneralCharacter (`Group`, `Value`)
);

CREATE TABLE IF NOT EXISTS GeneralSettings (
    GeneralsettingsId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    GeneralCharacterId BIGINT NOT NULL,
    SettingsValue TEXT NOT NULL DEFAULT '',
    `TIMESTAMP` BINARY(8) NULL,
    FOREIGN KEY (GeneralCharacterId) REFERENCES GeneralCharacter (GeneralCharacterId)
);
CREATE OR REPLACE TRIGGER GeneralSettings_Insert BEFORE INSERT ON GeneralSettings FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER GeneralSettings_Update BEFORE UPDATE ON GeneralSettings FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

CREATE OR REPLACE VIEW SettingsView AS
SELECT c.GeneralCharacterId, c.`Group`, c.`Value`, c.ValueType, s.GeneralsettingsId, s.SettingsValue, s.`TIMESTAMP`
FROM GeneralCharacter c INNER JOIN GeneralSettings s ON s.GeneralCharacterId = c.GeneralCharacterId;

-- Writes a setting's value while its row version is unchanged; returns the new row version.
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Generalsettings_Update(GeneralsettingsId BIGINT, GeneralCharacterId BIGINT, `Value` TEXT, `TIMESTAMP` BINARY(8), OUT NewTimestamp BINARY(8))
BEGIN
    UPDATE GeneralSettings s SET s.SettingsValue = IFNULL(`Value`, '')
    WHERE s.GeneralsettingsId = GeneralsettingsId AND s.GeneralCharacterId = GeneralCharacterId AND s.`TIMESTAMP` = `TIMESTAMP`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The setting was changed by someone else.', MYSQL_ERRNO = 50000;
    END IF;
    SELECT s.`TIMESTAMP` INTO NewTimestamp FROM GeneralSettings s WHERE s.GeneralsettingsId = GeneralsettingsId;
END//
DELIMITER ;

-- The general settings the code reads, with an installation's defaults.
INSERT IGNORE INTO GeneralCharacter (`Group`, `Value`, ValueType) VALUES
    ('AutomaticSettings', 'BookLastStockReceiptOnDirectDispatch', 'AlwayNeverAsk'),
    ('AutomaticSettings', 'DefaultIndentCategorie', 'IndentCategorieSelector'),
    ('AutomaticSettings', 'DefaultTenderCategorie', 'TenderCategorieSelector'),
    ('AutomaticSettings', 'UseNoDetailsOnDefault', 'bool'),
    ('AutomaticSettings', 'UseSmallestRelayIfQuantityHasNoRelay', 'bool'),
    ('AutomaticSettings', 'UseSyncArticleText', 'bool'),
    ('DefaultValues', 'AllowDuplicateArticle', 'bool'),
    ('DefaultValues', 'AllowExceedCreditLine', 'bool'),
    ('DefaultValues', 'CustomerNumberOnCreate', 'bool'),
    ('DefaultValues', 'DefaultCompanyLanguage', 'Language'),
    ('DefaultValues', 'DefaultCountry', 'CountrySelector'),
    ('DefaultValues', 'DefaultDeliverytermForCreatingTenderIndent', 'DeliveryTermSelector'),
    ('DefaultValues', 'DefaultDispatchTypeForCreatingTenderIndent', 'DispatchTypeSelector'),
    ('DefaultValues', 'DefaultNumberRangeId', 'NumberRangeSelector'),
    ('DefaultValues', 'DefaultPaymentModeForCreatingTenderIndent', 'PaymentModeSelector'),
    ('DefaultValues', 'DefaultUseOwnShowValue', 'bool'),
    ('DefaultValues', 'DeliveryCorrectionDaysForOrder', 'int'),
    ('DefaultValues', 'DisallowDuplicateShowValues', 'bool'),
    ('DefaultValues', 'IndentClosableWithoutInvoice', 'bool'),
    ('DefaultValues', 'MaximumPackageVolumeInCubicMeters', 'decimal'),
    ('DefaultValues', 'MaximumPackageWeightInkg', 'decimal'),
    ('DefaultValues', 'StockArticle', 'bool'),
    ('DefaultValues', 'TenderValidityDays', 'nullableint'),
    ('FastBookingSettings', 'IndentCategorieRestriction', 'IndentCategorieMultiSelector'),
    ('IndentSettings', 'CanAddExpensesToDeliveryNote', 'bool'),
    ('IndentSettings', 'CanAddExpensesToPackingList', 'bool'),
    ('IndentSettings', 'CanDeliverBlockedIndentToCustomer', 'bool'),
    ('IndentSettings', 'CanOrderReservateBlockedIndent', 'bool'),
    ('IndentSettings', 'FutureStockRotationBlocksReservation', 'bool'),
    ('IndentSettings', 'OrderStockArticleWithIndentOrdering', 'bool'),
    ('Limits', 'MaximumStockReceiptFromBettermentOrderIsDeliveredQuantity', 'bool'),
    ('Limits', 'MinimumDeliveryNoteDate', 'NullableDateSelector'),
    ('Limits', 'MinimumInvoiceCreditNoteDate', 'NullableDateSelector'),
    ('StartScreenSettings', 'ArticleOfTheDay', 'ArticleSelector');
INSERT INTO GeneralSettings (GeneralCharacterId, SettingsValue)
SELECT c.GeneralCharacterId, d.v FROM GeneralCharacter c INNER JOIN (
SELECT 'AutomaticSettings' g, 'BookLastStockReceiptOnDirectDispatch' t, 'Ask' v
    UNION ALL SELECT 'AutomaticSettings', 'DefaultIndentCategorie', '0'
    UNION ALL SELECT 'AutomaticSettings', 'DefaultTenderCategorie', '0'
    UNION ALL SELECT 'AutomaticSettings', 'UseNoDetailsOnDefault', 'False'
    UNION ALL SELECT 'AutomaticSettings', 'UseSmallestRelayIfQuantityHasNoRelay', 'False'
    UNION ALL SELECT 'AutomaticSettings', 'UseSyncArticleText', 'False'
    UNION ALL SELECT 'DefaultValues', 'AllowDuplicateArticle', 'False'
    UNION ALL SELECT 'DefaultValues', 'AllowExceedCreditLine', 'False'
    UNION ALL SELECT 'DefaultValues', 'CustomerNumberOnCreate', 'False'
    UNION ALL SELECT 'DefaultValues', 'DefaultCompanyLanguage', 'de'
    UNION ALL SELECT 'DefaultValues', 'DefaultCountry', '2'
    UNION ALL SELECT 'DefaultValues', 'DefaultDeliverytermForCreatingTenderIndent', ''
    UNION ALL SELECT 'DefaultValues', 'DefaultDispatchTypeForCreatingTenderIndent', ''
    UNION ALL SELECT 'DefaultValues', 'DefaultNumberRangeId', ''
    UNION ALL SELECT 'DefaultValues', 'DefaultPaymentModeForCreatingTenderIndent', ''
    UNION ALL SELECT 'DefaultValues', 'DefaultUseOwnShowValue', 'False'
    UNION ALL SELECT 'DefaultValues', 'DeliveryCorrectionDaysForOrder', '0'
    UNION ALL SELECT 'DefaultValues', 'DisallowDuplicateShowValues', 'False'
    UNION ALL SELECT 'DefaultValues', 'IndentClosableWithoutInvoice', 'False'
    UNION ALL SELECT 'DefaultValues', 'MaximumPackageVolumeInCubicMeters', '0'
    UNION ALL SELECT 'DefaultValues', 'MaximumPackageWeightInkg', '0'
    UNION ALL SELECT 'DefaultValues', 'StockArticle', 'False'
    UNION ALL SELECT 'DefaultValues', 'TenderValidityDays', ''
    UNION ALL SELECT 'FastBookingSettings', 'IndentCategorieRestriction', ''
    UNION ALL SELECT 'IndentSettings', 'CanAddExpensesToDeliveryNote', 'False'
    UNION ALL SELECT 'IndentSettings', 'CanAddExpensesToPackingList', 'False'
    UNION ALL SELECT 'IndentSettings', 'CanDeliverBlockedIndentToCustomer', 'False'
    UNION ALL SELECT 'IndentSettings', 'CanOrderReservateBlockedIndent', 'False'
    UNION ALL SELECT 'IndentSettings', 'FutureStockRotationBlocksReservation', 'False'
    UNION ALL SELECT 'IndentSettings', 'OrderStockArticleWithIndentOrdering', 'False'
    UNION ALL SELECT 'Limits', 'MaximumStockReceiptFromBettermentOrderIsDeliveredQuantity', 'False'
    UNION ALL SELECT 'Limits', 'MinimumDeliveryNoteDate', ''
    UNION ALL SELECT 'Limits', 'MinimumInvoiceCreditNoteDate', ''
    UNION ALL SELECT 'StartScreenSettings', 'ArticleOfTheDay', '0'
) d ON d.g = c.`Group` AND d.t = c.`Value`
WHERE NOT EXISTS (SELECT 1 FROM GeneralSettings s WHERE s.GeneralCharacterId = c.GeneralCharacterId);

-- G4 User settings: the keys of UserSettingsEnum and each user's values.
CREATE TABLE IF NOT EXISTS ConfigurationKey (
    ConfigurationKeyId INT NOT NULL PRIMARY KEY,
    `Name` VARCHAR(100) NOT NULL
);
CREATE TABLE IF NOT EXISTS UserConfiguration (
    UserId BIGINT NOT NULL,
    ConfigurationKeyId INT NOT NULL,
    ConfigurationValue VARCHAR(1024) NULL,
    PRIMARY KEY (UserId, ConfigurationKeyId),
    FOREIGN KEY (ConfigurationKeyId) REFERENCES ConfigurationKey (ConfigurationKeyId)
);
INSERT IGNORE INTO ConfigurationKey (ConfigurationKeyId, `Name`) VALUES
    (1, 'DefaultLanguage'), (2, 'DefaultCountry'), (3, 'DebitorNumberBegin'), (4, 'DebitorNumberEnd'),
    (5, 'CreditorNumberBegin'), (6, 'CreditorNumberEnd'), (7, 'CompanyRights'), (9, 'VLogCancelEmailAdress'),
    (10, 'VLogSendingEmailOnCancelDeliveryNote'), (11, 'VLogCancelEmailContent'), (12, 'VLogImportDirectory'),
    (13, 'VLogExportDirectory'), (14, 'PasswordLength'), (15, 'PasswordCharsOdd'), (16, 'PasswordCharsEven'),
    (17, 'PasswordCharsLast'), (18, 'VLogDirectExportPredefine'), (19, 'DeliveryNoteExportSelector');
-- The administrator's VLog settings as an installation leaves them.
INSERT IGNORE INTO UserConfiguration (UserId, ConfigurationKeyId, ConfigurationValue) VALUES
    (1, 9, ''), (1, 10, 'Ask'), (1, 11, ''), (1, 12, ''), (1, 13, ''), (1, 18, 'False'), (1, 19, 'VLog');

-- G4 External file viewers and the user-defined fields of the position state overview.
CREATE TABLE IF NOT EXISTS ExternalFileViewerSettings (
    ExternalFileViewerSettingsId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Name` VARCHAR(255) NOT NULL,
    FilePath VARCHAR(1024) NOT NULL,
    HasHeaderLine BOOLEAN NOT NULL DEFAULT 0,
    UserId BIGINT NULL,
    `TIMESTAMP` BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER ExternalFileViewerSettings_Insert BEFORE INSERT ON ExternalFileViewerSettings FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER ExternalFileViewerSettings_Update BEFORE UPDATE ON ExternalFileViewerSettings FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

CREATE TABLE IF NOT EXISTS IndentPositionStateCustomerDefinedFieldSettings (
    `Name` VARCHAR(64) NOT NULL PRIMARY KEY,
    Title VARCHAR(64) NOT NULL DEFAULT '',
    Description VARCHAR(512) NOT NULL DEFAULT '',
    SettingsType VARCHAR(64) NOT NULL DEFAULT 'TextBox',
    AdditionalSettings VARCHAR(512) NOT NULL DEFAULT ''
);
INSERT IGNORE INTO IndentPositionStateCustomerDefinedFieldSettings (`Name`) VALUES
    ('IndentStateOverviewCustomerDefinedField1'), ('IndentStateOverviewCustomerDefinedField2'), ('IndentStateOverviewCustomerDefinedField3'),
    ('IndentStateOverviewCustomerDefinedField4'), ('IndentStateOverviewCustomerDefinedField5'), ('IndentStateOverviewCustomerDefinedField6'),
    ('IndentStateOverviewCustomerDefinedField7'), ('IndentStateOverviewCustomerDefinedField8'), ('IndentStateOverviewCustomerDefinedField9'),
    ('IndentStateOverviewCustomerDefinedField10');

-- G5 Text blocks with their translations (TextBlockEdit) and the older per-language columns (TextBaustein).
CREATE TABLE IF NOT EXISTS TextBlockTags (
    TextBlockId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    TextBlockTag NVARCHAR(50) NOT NULL,
    Description NVARCHAR(255) NOT NULL DEFAULT '',
    German TEXT NULL,
    English TEXT NULL,
    Dutch TEXT NULL,
    Spanish TEXT NULL,
    Italian TEXT NULL,
    `Timestamp` BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER TextBlockTags_Insert BEFORE INSERT ON TextBlockTags FOR EACH ROW SET NEW.`Timestamp` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER TextBlockTags_Update BEFORE UPDATE ON TextBlockTags FOR EACH ROW SET NEW.`Timestamp` = NEWROWVERSION();

CREATE TABLE IF NOT EXISTS TextBlockTags_Language (
    TextBlockTags_LanguageId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    TextBlockId BIGINT NOT NULL,
    `Language` NVARCHAR(15) NOT NULL,
    `Value` LONGTEXT NOT NULL,
    FOREIGN KEY (TextBlockId) REFERENCES TextBlockTags (TextBlockId) ON DELETE CASCADE
);

-- G5 Predefined texts.
CREATE TABLE IF NOT EXISTS PredefinedText (
    PredefinedTextId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PredefinedTextShow NVARCHAR(255) NOT NULL,
    PredifinedTextEK DECIMAL(19,4) NOT NULL DEFAULT 0,
    PredifinedTextVK DECIMAL(19,4) NOT NULL DEFAULT 0,
    `TIMESTAMP` BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER PredefinedText_Insert BEFORE INSERT ON PredefinedText FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER PredefinedText_Update BEFORE UPDATE ON PredefinedText FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

CREATE OR REPLACE VIEW PreDefindTextView AS
SELECT PredefinedTextId, PredefinedTextShow, PredifinedTextEK, PredifinedTextVK, `TIMESTAMP` FROM PredefinedText;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_PredefindText_Insert(PredefinedTextShow NVARCHAR(255), PredifinedTextEK DECIMAL(19,4), PredifinedTextVK DECIMAL(19,4), OUT `Timestamp` BINARY(8), OUT PredefinedTextId BIGINT)
BEGIN
    INSERT INTO PredefinedText (PredefinedTextShow, PredifinedTextEK, PredifinedTextVK) VALUES (PredefinedTextShow, PredifinedTextEK, PredifinedTextVK);
    SET PredefinedTextId = LAST_INSERT_ID();
    SELECT p.`TIMESTAMP` INTO `Timestamp` FROM PredefinedText p WHERE p.PredefinedTextId = PredefinedTextId;
END//
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_PredefindText_Update(PredefinedTextId BIGINT, PredefinedTextShow NVARCHAR(255), PredifinedTextEK DECIMAL(19,4), PredifinedTextVK DECIMAL(19,4), `Timestamp` BINARY(8), OUT NewTimestamp BINARY(8))
BEGIN
    UPDATE PredefinedText p SET p.PredefinedTextShow = PredefinedTextShow, p.PredifinedTextEK = PredifinedTextEK, p.PredifinedTextVK = PredifinedTextVK
    WHERE p.PredefinedTextId = PredefinedTextId AND p.`TIMESTAMP` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The predefined text was changed by someone else.', MYSQL_ERRNO = 50000;
    END IF;
    SELECT p.`TIMESTAMP` INTO NewTimestamp FROM PredefinedText p WHERE p.PredefinedTextId = PredefinedTextId;
END//
DELIMITER ;
