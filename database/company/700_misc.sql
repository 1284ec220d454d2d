-- Searches, settings, texts, notices, agenda and journal, statistics, imports and the file store of the
-- company database, written from their callers in the Library. Re-runnable.

-- General settings: one character (group, key, value type) per setting with its value;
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
    UNION ALL SELECT 'DefaultValues', 'DefaultNumberRangeId', 'cc8d5dfa-af3b-43e7-a09c-2b8d73e3f750' -- the installed default range (NumberRangeList.DefaultNumberRangeId)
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

-- User settings: the keys of UserSettingsEnum and each user's values.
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

-- External file viewers and the user-defined fields of the position state overview.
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

-- Text blocks with their translations (TextBlockEdit) and the older per-language columns (TextBaustein).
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

-- Predefined texts.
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

-- Journal: entries written by AddToJournalCommand, with the time they were written.
CREATE TABLE IF NOT EXISTS Journal (
    JournalId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Reporter NVARCHAR(255) NOT NULL,
    Entry TEXT NOT NULL,
    EntryDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- File store (the DataLayer's SqlCommands/FileSystem): directories, files and links form one tree of nodes.
-- A business entity's root directory carries the entity's type (PrimaryReferenceType) and id; a
-- template directory (NodeType 3) for a type is copied for each new entity of that type. Links
-- name their target file in TreeNode_LinkedTreeNodes, which keeps a linked file from being deleted.
CREATE TABLE IF NOT EXISTS TreeNode (
    TreeNodeId CHAR(36) NOT NULL PRIMARY KEY,
    ParentTreeNodeId CHAR(36) NULL,
    NodeType INT NOT NULL,
    `Name` NVARCHAR(255) NOT NULL,
    Description NVARCHAR(1024) NOT NULL DEFAULT '',
    CreatedAt DATETIME NOT NULL,
    LastChangedAt DATETIME NULL,
    PartialUpload BOOLEAN NOT NULL DEFAULT 0,
    CreatorId BIGINT NOT NULL DEFAULT 0,
    `Timestamp` BINARY(8) NULL,
    FileTypeId INT NOT NULL DEFAULT 0,
    IsSystemFolder BOOLEAN NOT NULL DEFAULT 0,
    BusinessEntityType INT NULL,
    BusinessEntityId BIGINT NULL,
    IsAttachement BOOLEAN NOT NULL DEFAULT 0,
    FileLocation NVARCHAR(255) NULL,
    FileSize BIGINT NOT NULL DEFAULT 0,
    FileExtension NVARCHAR(50) NOT NULL DEFAULT '',
    KEY IX_TreeNode_Parent (ParentTreeNodeId),
    KEY IX_TreeNode_BusinessEntity (BusinessEntityType, BusinessEntityId)
);
CREATE OR REPLACE TRIGGER TreeNode_Insert BEFORE INSERT ON TreeNode FOR EACH ROW SET NEW.`Timestamp` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER TreeNode_Update BEFORE UPDATE ON TreeNode FOR EACH ROW SET NEW.`Timestamp` = NEWROWVERSION();

-- The article pictures' query reads a node's name as NodeName.
ALTER TABLE TreeNode ADD COLUMN IF NOT EXISTS NodeName NVARCHAR(255) AS (`Name`) VIRTUAL;

CREATE TABLE IF NOT EXISTS TreeNode_LinkedTreeNodes (
    TreeNodeId CHAR(36) NOT NULL PRIMARY KEY,
    TargetTreeNodeId CHAR(36) NOT NULL,
    FOREIGN KEY (TreeNodeId) REFERENCES TreeNode (TreeNodeId) ON DELETE CASCADE,
    FOREIGN KEY (TargetTreeNodeId) REFERENCES TreeNode (TreeNodeId)
);

DELIMITER //
CREATE OR REPLACE PROCEDURE Directory_Insert(FolderId CHAR(36), ParentFolderId CHAR(36), FolderName NVARCHAR(255), OUT NewCreatedAt DATETIME, OUT NewTimestamp BINARY(8), CreatorId BIGINT, Description NVARCHAR(1024))
BEGIN
    SET NewCreatedAt = NOW();
    INSERT INTO TreeNode (TreeNodeId, ParentTreeNodeId, NodeType, `Name`, Description, CreatedAt, CreatorId, FileTypeId)
    VALUES (FolderId, ParentFolderId, 1, FolderName, IFNULL(Description, ''), NewCreatedAt, IFNULL(CreatorId, 0), 1);
    SELECT t.`Timestamp` INTO NewTimestamp FROM TreeNode t WHERE t.TreeNodeId = FolderId;
END//

CREATE OR REPLACE PROCEDURE Folder_CreateNew(FolderId CHAR(36), ParentFolderId CHAR(36), `Name` NVARCHAR(255), OUT NewCreatedAt DATETIME)
BEGIN
    SET NewCreatedAt = NOW();
    INSERT INTO TreeNode (TreeNodeId, ParentTreeNodeId, NodeType, `Name`, CreatedAt, FileTypeId) VALUES (FolderId, ParentFolderId, 1, `Name`, NewCreatedAt, 1);
END//

CREATE OR REPLACE PROCEDURE Directory_Update(DirectoryId CHAR(36), `Name` NVARCHAR(255), `Timestamp` BINARY(8), OUT NewTimestamp BINARY(8), OUT NewUpdatedAt DATETIME)
BEGIN
    SET NewUpdatedAt = NOW();
    UPDATE TreeNode t SET t.`Name` = `Name`, t.LastChangedAt = NewUpdatedAt WHERE t.TreeNodeId = DirectoryId AND t.`Timestamp` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The directory was changed by someone else.', MYSQL_ERRNO = 50000;
    END IF;
    SELECT t.`Timestamp` INTO NewTimestamp FROM TreeNode t WHERE t.TreeNodeId = DirectoryId;
END//

CREATE OR REPLACE PROCEDURE Directory_Delete(DirectoryId CHAR(36))
BEGIN
    DELETE FROM TreeNode WHERE TreeNodeId = DirectoryId;
END//

CREATE OR REPLACE PROCEDURE Directory_Exists(DirectoryId CHAR(36), OUT DirectoryExists BOOLEAN)
BEGIN
    SET DirectoryExists = EXISTS (SELECT 1 FROM TreeNode t WHERE t.TreeNodeId = DirectoryId AND t.NodeType NOT IN (2, 9));
END//

-- The directory, then its children.
CREATE OR REPLACE PROCEDURE Directory_GetById(DirectoryId CHAR(36))
BEGIN
    SELECT t.TreeNodeId, t.ParentTreeNodeId, t.`Name`, t.Description, t.CreatedAt, t.LastChangedAt, t.CreatorId, t.`Timestamp`, t.IsSystemFolder, t.NodeType, t.IsAttachement
    FROM TreeNode t WHERE t.TreeNodeId = DirectoryId AND t.NodeType NOT IN (2, 9);
    SELECT t.TreeNodeId, t.NodeType, t.`Name`, t.Description, t.CreatedAt, t.LastChangedAt, t.CreatorId
    FROM TreeNode t WHERE t.ParentTreeNodeId = DirectoryId ORDER BY t.`Name`;
END//

CREATE OR REPLACE PROCEDURE File_Insert(FileId CHAR(36), FileName NVARCHAR(255), FileLocation NVARCHAR(255), FileSize BIGINT, Description NVARCHAR(1024), ParentDirectoryId CHAR(36), FileExtension NVARCHAR(50), CreatorId BIGINT, OUT NewTimestamp BINARY(8), OUT NewCreatedAt DATETIME, FileTypeId INT)
BEGIN
    SET NewCreatedAt = NOW();
    INSERT INTO TreeNode (TreeNodeId, ParentTreeNodeId, NodeType, `Name`, Description, CreatedAt, CreatorId, FileTypeId, FileLocation, FileSize, FileExtension)
    VALUES (FileId, ParentDirectoryId, 2, FileName, IFNULL(Description, ''), NewCreatedAt, IFNULL(CreatorId, 0), FileTypeId, FileLocation, FileSize, IFNULL(FileExtension, ''));
    SELECT t.`Timestamp` INTO NewTimestamp FROM TreeNode t WHERE t.TreeNodeId = FileId;
END//

CREATE OR REPLACE PROCEDURE File_Update(FileId CHAR(36), ParentDirectoryId CHAR(36), `Name` NVARCHAR(255), Description NVARCHAR(1024), `Timestamp` BINARY(8), OUT NewLastChangedAt DATETIME, OUT NewTimestamp BINARY(8), FileTypeId INT)
BEGIN
    SET NewLastChangedAt = NOW();
    UPDATE TreeNode t SET t.ParentTreeNodeId = ParentDirectoryId, t.`Name` = `Name`, t.Description = IFNULL(Description, ''), t.FileTypeId = FileTypeId, t.LastChangedAt = NewLastChangedAt
    WHERE t.TreeNodeId = FileId AND t.`Timestamp` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The file was changed by someone else.', MYSQL_ERRNO = 50000;
    END IF;
    SELECT t.`Timestamp` INTO NewTimestamp FROM TreeNode t WHERE t.TreeNodeId = FileId;
END//

-- A file that links point at stays, with the message SQL Server gives for the links' constraint.
CREATE OR REPLACE PROCEDURE File_Delete(FileId CHAR(36))
BEGIN
    IF EXISTS (SELECT 1 FROM TreeNode_LinkedTreeNodes l WHERE l.TargetTreeNodeId = FileId) THEN
        SIGNAL SQLSTATE '23000' SET MESSAGE_TEXT = 'The DELETE statement conflicted with the REFERENCE constraint. The conflict occurred in table "dbo.TreeNode_LinkedTreeNodes", column ''TargetTreeNodeId''.', MYSQL_ERRNO = 547;
    END IF;
    DELETE FROM TreeNode WHERE TreeNodeId = FileId AND NodeType = 2;
END//

CREATE OR REPLACE PROCEDURE File_GetById(FileId CHAR(36))
BEGIN
    SELECT t.TreeNodeId, t.ParentTreeNodeId, t.`Name`, t.Description, t.CreatedAt, t.LastChangedAt, t.CreatorId, t.`Timestamp`, t.FileTypeId, t.NodeType,
        IFNULL(t.FileLocation, ''), t.FileSize, t.FileExtension, t.IsSystemFolder, t.IsAttachement
    FROM TreeNode t WHERE t.TreeNodeId = FileId AND t.NodeType = 2;
END//

-- The files of a directory, then its links with the file each points at.
CREATE OR REPLACE PROCEDURE FileList_GetList(DirectoryId CHAR(36))
BEGIN
    SELECT t.TreeNodeId, t.ParentTreeNodeId, t.`Name`, t.Description, t.CreatedAt, t.CreatorId, t.FileTypeId, t.IsSystemFolder, t.NodeType, t.FileSize, t.FileExtension, t.IsAttachement
    FROM TreeNode t WHERE t.ParentTreeNodeId = DirectoryId AND t.NodeType = 2 ORDER BY t.`Name`;
    SELECT t.TreeNodeId, t.ParentTreeNodeId, t.`Name`, t.Description, t.CreatedAt, t.CreatorId, f.FileTypeId, t.IsSystemFolder, t.NodeType, f.FileSize, f.FileExtension, l.TargetTreeNodeId, t.IsAttachement
    FROM TreeNode t INNER JOIN TreeNode_LinkedTreeNodes l ON l.TreeNodeId = t.TreeNodeId INNER JOIN TreeNode f ON f.TreeNodeId = l.TargetTreeNodeId
    WHERE t.ParentTreeNodeId = DirectoryId ORDER BY t.`Name`;
END//

CREATE OR REPLACE PROCEDURE FileLink_Insert(TreeNodeId CHAR(36), FileName NVARCHAR(255), Description NVARCHAR(1024), ParentDirectoryId CHAR(36), TargetFileId CHAR(36), CreatorId BIGINT, OUT NewTimestamp BINARY(8), OUT NewCreatedAt DATETIME)
BEGIN
    SET NewCreatedAt = NOW();
    INSERT INTO TreeNode (TreeNodeId, ParentTreeNodeId, NodeType, `Name`, Description, CreatedAt, CreatorId)
    VALUES (TreeNodeId, ParentDirectoryId, 9, FileName, IFNULL(Description, ''), NewCreatedAt, IFNULL(CreatorId, 0));
    INSERT INTO TreeNode_LinkedTreeNodes (TreeNodeId, TargetTreeNodeId) VALUES (TreeNodeId, TargetFileId);
    SELECT t.`Timestamp` INTO NewTimestamp FROM TreeNode t WHERE t.TreeNodeId = TreeNodeId;
END//

CREATE OR REPLACE PROCEDURE FileLink_Delete(TreeNodeId CHAR(36))
BEGIN
    DELETE FROM TreeNode WHERE TreeNode.TreeNodeId = TreeNodeId AND NodeType = 9;
END//

-- A file entry whose content is still being uploaded, and an existing file being uploaded again.
CREATE OR REPLACE PROCEDURE TreeNode_CreatePartialFileEntry(TreeNodeId CHAR(36), ParentTreeNodeId CHAR(36), `Name` NVARCHAR(255), Description NVARCHAR(1024), CreatorId BIGINT, FileTypeId INT, FileSize BIGINT, FileExtension NVARCHAR(50), OUT NewCreatedAt DATETIME)
BEGIN
    SET NewCreatedAt = NOW();
    INSERT INTO TreeNode (TreeNodeId, ParentTreeNodeId, NodeType, `Name`, Description, CreatedAt, CreatorId, FileTypeId, FileSize, FileExtension, PartialUpload)
    VALUES (TreeNodeId, ParentTreeNodeId, 2, `Name`, Description, NewCreatedAt, CreatorId, FileTypeId, FileSize, FileExtension, 1);
END//

CREATE OR REPLACE PROCEDURE FileSystem_File_CreatePartialFile(FileId CHAR(36), CreatorId INT, OUT NewCreatedAt DATETIME, OUT NewTimestamp BINARY(8))
BEGIN
    SET NewCreatedAt = NOW();
    UPDATE TreeNode t SET t.PartialUpload = 1, t.LastChangedAt = NewCreatedAt WHERE t.TreeNodeId = FileId AND t.NodeType = 2;
    SELECT t.`Timestamp` INTO NewTimestamp FROM TreeNode t WHERE t.TreeNodeId = FileId;
END//

CREATE OR REPLACE PROCEDURE TreeNode_GetById(TreeNodeId CHAR(36))
BEGIN
    SELECT t.TreeNodeId, t.ParentTreeNodeId, t.NodeType, t.`Name`, t.Description, t.CreatedAt, t.LastChangedAt, t.PartialUpload, t.CreatorId, t.`Timestamp`, t.IsAttachement
    FROM TreeNode t WHERE t.TreeNodeId = TreeNodeId;
END//

CREATE OR REPLACE PROCEDURE TreeNodeInfo_GetInfo(TreeNodeId CHAR(36))
BEGIN
    SELECT t.TreeNodeId, t.`Name`, t.Description, t.CreatedAt, t.CreatorId, t.FileTypeId, t.IsSystemFolder, t.NodeType, t.ParentTreeNodeId, t.IsAttachement
    FROM TreeNode t WHERE t.TreeNodeId = TreeNodeId;
END//

-- The node and the nodes down to Level levels below it (the node itself is level 0).
CREATE OR REPLACE PROCEDURE TreeNode_GetTreeNodeWithChilds(TreeNodeId CHAR(36), `Level` INT)
BEGIN
    WITH RECURSIVE tree (TreeNodeId, Depth) AS (
        SELECT TreeNodeId, 0
        UNION ALL
        SELECT c.TreeNodeId, tree.Depth + 1 FROM TreeNode c INNER JOIN tree ON c.ParentTreeNodeId = tree.TreeNodeId WHERE tree.Depth < `Level`
    )
    SELECT t.TreeNodeId, t.`Name`, t.Description, t.CreatedAt, t.CreatorId, t.FileTypeId, t.IsSystemFolder, t.NodeType, t.ParentTreeNodeId, CAST(tree.Depth AS INT), t.IsAttachement
    FROM tree INNER JOIN TreeNode t ON t.TreeNodeId = tree.TreeNodeId ORDER BY tree.Depth, t.`Name`;
END//

-- The node and its parents up to Level levels above it.
CREATE OR REPLACE PROCEDURE TreeNode_GetTreeNodeWithParents(TreeNodeId CHAR(36), `Level` INT)
BEGIN
    WITH RECURSIVE tree (TreeNodeId, ParentTreeNodeId, Depth) AS (
        SELECT t.TreeNodeId, t.ParentTreeNodeId, 0 FROM TreeNode t WHERE t.TreeNodeId = TreeNodeId
        UNION ALL
        SELECT p.TreeNodeId, p.ParentTreeNodeId, tree.Depth + 1 FROM TreeNode p INNER JOIN tree ON p.TreeNodeId = tree.ParentTreeNodeId WHERE tree.Depth < `Level`
    )
    SELECT t.TreeNodeId, t.`Name`, t.Description, t.CreatedAt, t.CreatorId, t.FileTypeId, t.IsSystemFolder, t.NodeType, t.ParentTreeNodeId, CAST(tree.Depth AS INT), t.IsAttachement
    FROM tree INNER JOIN TreeNode t ON t.TreeNodeId = tree.TreeNodeId ORDER BY tree.Depth;
END//

-- The files of the given type anywhere below the directory.
CREATE OR REPLACE PROCEDURE TreeNode_FindChildsByFileType(DirectoryId CHAR(36), FileTypeId INT)
BEGIN
    WITH RECURSIVE tree (TreeNodeId) AS (
        SELECT DirectoryId
        UNION ALL
        SELECT c.TreeNodeId FROM TreeNode c INNER JOIN tree ON c.ParentTreeNodeId = tree.TreeNodeId
    )
    SELECT t.TreeNodeId, t.ParentTreeNodeId, t.`Name`, t.Description, t.CreatedAt, t.CreatorId, t.FileTypeId, t.IsSystemFolder, t.NodeType, t.FileSize, t.FileExtension, t.IsAttachement
    FROM tree INNER JOIN TreeNode t ON t.TreeNodeId = tree.TreeNodeId WHERE t.NodeType = 2 AND t.FileTypeId = FileTypeId ORDER BY t.`Name`;
END//

-- A business entity's directory, with the entity's id in the column of its type.
CREATE OR REPLACE PROCEDURE TreeNode_GetBusinessEntityInfo(TreeNodeId CHAR(36))
BEGIN
    SELECT t.TreeNodeId, t.ParentTreeNodeId, t.NodeType, t.`Name`, t.Description, t.CreatedAt, t.LastChangedAt, t.PartialUpload, t.CreatorId, t.`Timestamp`, t.FileTypeId, t.IsSystemFolder,
        IF(t.BusinessEntityType = 8, t.BusinessEntityId, NULL), IF(t.BusinessEntityType = 2, t.BusinessEntityId, NULL), IF(t.BusinessEntityType = 48, t.BusinessEntityId, NULL),
        IF(t.BusinessEntityType = 49, t.BusinessEntityId, NULL), IF(t.BusinessEntityType = 50, t.BusinessEntityId, NULL), IF(t.BusinessEntityType = 51, t.BusinessEntityId, NULL),
        IF(t.BusinessEntityType = 3, t.BusinessEntityId, NULL), IF(t.BusinessEntityType = 52, t.BusinessEntityId, NULL), IF(t.BusinessEntityType = 11, t.BusinessEntityId, NULL),
        t.IsAttachement
    FROM TreeNode t WHERE t.TreeNodeId = TreeNodeId AND t.BusinessEntityId IS NOT NULL;
END//

CREATE OR REPLACE PROCEDURE TreeNode_GetFileSystemNode(PrimaryReferenceType INT, Id BIGINT)
BEGIN
    SELECT t.TreeNodeId FROM TreeNode t WHERE t.BusinessEntityType = PrimaryReferenceType AND t.BusinessEntityId = Id AND t.NodeType <> 3 LIMIT 1;
END//

CREATE OR REPLACE PROCEDURE TreeNode_IsUnique(TreeNodeId CHAR(36), NodeName NVARCHAR(255), OUT IsUnique BOOLEAN)
BEGIN
    SET IsUnique = NOT EXISTS (SELECT 1 FROM TreeNode t WHERE t.ParentTreeNodeId = TreeNodeId AND t.`Name` = NodeName);
END//

CREATE OR REPLACE PROCEDURE DeleteTreeNodeWithChilds(TreeNodeId CHAR(36))
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE DeletedTreeNode (TreeNodeId CHAR(36) NOT NULL PRIMARY KEY) AS
        WITH RECURSIVE tree (TreeNodeId) AS (
            SELECT TreeNodeId
            UNION ALL
            SELECT c.TreeNodeId FROM TreeNode c INNER JOIN tree ON c.ParentTreeNodeId = tree.TreeNodeId
        )
        SELECT tree.TreeNodeId FROM tree;
    DELETE l FROM TreeNode_LinkedTreeNodes l INNER JOIN DeletedTreeNode d ON d.TreeNodeId = l.TreeNodeId;
    DELETE t FROM TreeNode t INNER JOIN DeletedTreeNode d ON d.TreeNodeId = t.TreeNodeId;
    DROP TEMPORARY TABLE DeletedTreeNode;
END//

-- The directory of a new business entity: a copy of its type's template directory (with the
-- directories below it) or, without a template, an empty directory.
CREATE OR REPLACE PROCEDURE TreeNode_CopyTemplateDirectory(BusinessEntityType INT, BusinessEntityId BIGINT, OUT NewTreeNodeId CHAR(36))
BEGIN
    DECLARE templateId CHAR(36);
    SELECT t.TreeNodeId INTO templateId FROM TreeNode t WHERE t.NodeType = 3 AND t.BusinessEntityType = BusinessEntityType LIMIT 1;
    SET NewTreeNodeId = UUID();
    CREATE OR REPLACE TEMPORARY TABLE CopiedTreeNode AS
        WITH RECURSIVE tree (TreeNodeId, NewId, NewParentId) AS (
            SELECT templateId, NewTreeNodeId, CAST(NULL AS CHAR(36))
            UNION ALL
            SELECT c.TreeNodeId, UUID(), tree.NewId FROM TreeNode c INNER JOIN tree ON c.ParentTreeNodeId = tree.TreeNodeId WHERE c.NodeType = 1
        )
        SELECT tree.TreeNodeId, tree.NewId, tree.NewParentId FROM tree;
    INSERT INTO TreeNode (TreeNodeId, ParentTreeNodeId, NodeType, `Name`, Description, CreatedAt, FileTypeId, IsSystemFolder, BusinessEntityType, BusinessEntityId)
    VALUES (NewTreeNodeId, NULL,
        CASE BusinessEntityType WHEN 2 THEN 4 WHEN 3 THEN 5 WHEN 8 THEN 6 WHEN 5 THEN 7 WHEN 15 THEN 8 WHEN 22 THEN 10 WHEN 24 THEN 11 WHEN 27 THEN 12 WHEN 28 THEN 13 ELSE 1 END,
        IFNULL((SELECT t.`Name` FROM TreeNode t WHERE t.TreeNodeId = templateId), ''), '', NOW(), 1, 1, BusinessEntityType, BusinessEntityId);
    INSERT INTO TreeNode (TreeNodeId, ParentTreeNodeId, NodeType, `Name`, Description, CreatedAt, FileTypeId, IsSystemFolder)
    SELECT c.NewId, c.NewParentId, 1, t.`Name`, t.Description, NOW(), 1, t.IsSystemFolder FROM CopiedTreeNode c INNER JOIN TreeNode t ON t.TreeNodeId = c.TreeNodeId WHERE c.NewParentId IS NOT NULL;
    DROP TEMPORARY TABLE CopiedTreeNode;
END//

-- Copies the files of one record's directory into another's (made from the template if missing).
CREATE OR REPLACE PROCEDURE CSLA_BeldelinFileSystem_Copy(fromType INT, fromId BIGINT, toType INT, toId BIGINT)
BEGIN
    DECLARE sourceId CHAR(36);
    DECLARE targetId CHAR(36);
    SELECT t.TreeNodeId INTO sourceId FROM TreeNode t WHERE t.BusinessEntityType = fromType AND t.BusinessEntityId = fromId AND t.NodeType <> 3 LIMIT 1;
    IF sourceId IS NOT NULL AND EXISTS (SELECT 1 FROM TreeNode t WHERE t.ParentTreeNodeId = sourceId AND t.NodeType = 2) THEN
        SELECT t.TreeNodeId INTO targetId FROM TreeNode t WHERE t.BusinessEntityType = toType AND t.BusinessEntityId = toId AND t.NodeType <> 3 LIMIT 1;
        IF targetId IS NULL THEN
            CALL TreeNode_CopyTemplateDirectory(toType, toId, targetId);
        END IF;
        INSERT INTO TreeNode (TreeNodeId, ParentTreeNodeId, NodeType, `Name`, Description, CreatedAt, CreatorId, FileTypeId, IsAttachement, FileLocation, FileSize, FileExtension)
        SELECT UUID(), targetId, 2, t.`Name`, t.Description, NOW(), t.CreatorId, t.FileTypeId, t.IsAttachement, t.FileLocation, t.FileSize, t.FileExtension
        FROM TreeNode t WHERE t.ParentTreeNodeId = sourceId AND t.NodeType = 2;
    END IF;
END//
DELIMITER ;

-- Import sources: where imported articles and persons come from.
CREATE TABLE IF NOT EXISTS ImportSource (
    ImportSourceId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Name` NVARCHAR(50) NOT NULL,
    ImportSourceIdentifier CHAR(36) NOT NULL,
    SystemSource BOOLEAN NOT NULL DEFAULT 0,
    UNIQUE KEY UX_ImportSource_Identifier (ImportSourceIdentifier)
);

-- Article import: the current version of an article is its base record; suppliers are found by
-- name from the list of quoted names the importer sends ('A','B''s').
ALTER TABLE Article ADD COLUMN IF NOT EXISTS IsBase BOOLEAN NOT NULL DEFAULT 1;

DELIMITER //
-- SupplierNames is one value: the names quoted, their quotes doubled, comma-separated ('O''Neil','Acme');
-- each name is taken out of it as data and compared as a value (an empty value gives no rows).
CREATE OR REPLACE PROCEDURE CSLA_Supplier_SelectSupplierIds(SupplierNames TEXT)
BEGIN
    DECLARE rest TEXT DEFAULT IFNULL(SupplierNames, '');
    DECLARE quoted TEXT;
    CREATE OR REPLACE TEMPORARY TABLE SelectedSupplierName (Name VARCHAR(255));
    WHILE rest <> '' DO
        SET quoted = REGEXP_SUBSTR(rest, '^\'([^\']|\'\')*\'');
        INSERT INTO SelectedSupplierName (Name) VALUES (REPLACE(SUBSTRING(quoted, 2, CHAR_LENGTH(quoted) - 2), '\'\'', '\''));
        SET rest = SUBSTRING(rest, CHAR_LENGTH(quoted) + 2);
    END WHILE;
    SELECT Name, SupplierId FROM Supplier WHERE IsBase = 1 AND Name IN (SELECT Name FROM SelectedSupplierName);
    DROP TEMPORARY TABLE SelectedSupplierName;
END//
DELIMITER ;

-- Customer search (CustomerSearchCommand): the current customers with their main post address,
-- main contact person and main phone number (and the columns the lookups by debitor number read) and
-- the next planned event (the one due first: its name, due date and AgentId, the event's agent;
-- AgentUserId is the customer's agent).
CREATE OR REPLACE VIEW CustomerListView AS
SELECT c.CustomerId, c.DebitorNumber, c.Name, c.NameAffex, c.AdministrativUserId,
    CAST(CHAR_LENGTH(IFNULL(c.Warning, '')) AS SIGNED) AS CustomerWarningLength, CAST(CHAR_LENGTH(IFNULL(c.Notice, '')) AS SIGNED) AS CustomerNoticeLength,
    c.IsActive, c.UpdateTime, a.Line1, a.PostCode, a.City, a.CountryId, p.FirstName, p.LastName, c.AgentId AS AgentUserId,
    e.CustomerUserEventNameBackup, e.SollEndDate, CAST(NULL AS CHAR(20)) AS ColorCode, e.AgentId,
    (SELECT d.`Value` FROM ContactDetail d WHERE d.OwnerId = c.CustomerId AND d.PrimaryReferenceTypeId = 2 AND d.ContactDetailTypeId = 1 ORDER BY d.IsMain DESC, d.ContactDetailId LIMIT 1) AS `Value`,
    CAST(c.CreditTotal - c.CreditUsed AS DECIMAL(19,4)) AS CreditLeft, a.Line2, a.Line3, c.CustomerIdentifier, c.IsTemp, c.LanguageId
FROM Customer c
    LEFT OUTER JOIN RootAddress a ON a.RootAddressId = (SELECT r.RootAddressId FROM RootAddress r WHERE r.CustomerId = c.CustomerId AND r.AddressType = 'PostAddress' ORDER BY r.IsMain DESC, r.RootAddressId LIMIT 1)
    LEFT OUTER JOIN ContactPerson p ON p.ContactPersonId = (SELECT l.SourceId FROM LinkContactPerson l INNER JOIN ContactPerson m ON m.ContactPersonId = l.SourceId
        WHERE l.TargetId = c.CustomerId AND l.PrimaryReferenceTypeId = 2 AND m.IsBase = 1 ORDER BY m.IsMain DESC, m.ContactPersonId LIMIT 1)
    LEFT OUTER JOIN LinkCustomerCustomerUserEvent e ON e.LinkCustomerCustomerUserEventId = (SELECT n.LinkCustomerCustomerUserEventId
        FROM LinkCustomerCustomerUserEvent n WHERE n.CustomerId = c.CustomerId ORDER BY n.SollEndDate IS NULL, n.SollEndDate, n.LinkCustomerCustomerUserEventId LIMIT 1)
WHERE c.IsBase = 1;

-- Supplier search (SupplierSearchCommand): as CustomerListView, for the current suppliers
-- (and the columns the lookups by creditor number read; no agent is kept for suppliers, so SourceId stays empty).
CREATE OR REPLACE VIEW SupplierListView AS
SELECT s.SupplierId, s.CreditorNumber, s.Name, s.NameAffex, s.PromotionalContentANumber,
    CAST(CHAR_LENGTH(IFNULL(s.Warning, '')) AS SIGNED) AS SupplierWarningLength, CAST(CHAR_LENGTH(IFNULL(s.Notice, '')) AS SIGNED) AS SupplierNoticeLength,
    s.IsActive, s.UpdateTime, a.Line1, a.Line2, a.Line3, a.PostCode, a.City, a.CountryId, p.FirstName, p.LastName,
    (SELECT d.`Value` FROM ContactDetail d WHERE d.OwnerId = s.SupplierId AND d.PrimaryReferenceTypeId = 3 AND d.ContactDetailTypeId = 1 ORDER BY d.IsMain DESC, d.ContactDetailId LIMIT 1) AS `Value`,
    CAST(s.CurrencyId AS SIGNED) AS CurrencyId, s.ArticleInfo, s.SupplierIdentifier, CAST(NULL AS SIGNED) AS SourceId, s.CustomerNumber, s.`Language`
FROM Supplier s
    LEFT OUTER JOIN RootAddress a ON a.RootAddressId = (SELECT r.RootAddressId FROM RootAddress r WHERE r.SupplierId = s.SupplierId AND r.AddressType = 'PostAddress' ORDER BY r.IsMain DESC, r.RootAddressId LIMIT 1)
    LEFT OUTER JOIN ContactPerson p ON p.ContactPersonId = (SELECT l.SourceId FROM LinkContactPerson l INNER JOIN ContactPerson m ON m.ContactPersonId = l.SourceId
        WHERE l.TargetId = s.SupplierId AND l.PrimaryReferenceTypeId = 3 AND m.IsBase = 1 ORDER BY m.IsMain DESC, m.ContactPersonId LIMIT 1)
WHERE s.IsBase = 1;

-- Contact person overview (ContactPersonSearchDashboardCommand): the current contact persons of
-- customers (OwnerTypeId 2) and suppliers (3) with their main e-mail address and phone number.
CREATE OR REPLACE VIEW ContactPersonListView AS
SELECT p.ContactPersonId, p.Birthday, p.FirstName, p.LastName,
    (SELECT d.`Value` FROM ContactDetail d WHERE d.OwnerId = p.ContactPersonId AND d.PrimaryReferenceTypeId = 4 AND d.ContactDetailTypeId = 5 ORDER BY d.IsMain DESC, d.ContactDetailId LIMIT 1) AS EMailValue,
    (SELECT d.`Value` FROM ContactDetail d WHERE d.OwnerId = p.ContactPersonId AND d.PrimaryReferenceTypeId = 4 AND d.ContactDetailTypeId = 1 ORDER BY d.IsMain DESC, d.ContactDetailId LIMIT 1) AS PhonenumberValue,
    l.PrimaryReferenceTypeId AS OwnerTypeId, l.TargetId AS OwnerId, IFNULL(c.Name, s.Name) AS OwnerName
FROM ContactPerson p
    INNER JOIN LinkContactPerson l ON l.SourceId = p.ContactPersonId AND l.PrimaryReferenceTypeId IN (2, 3)
    LEFT OUTER JOIN Customer c ON l.PrimaryReferenceTypeId = 2 AND c.CustomerId = l.TargetId
    LEFT OUTER JOIN Supplier s ON l.PrimaryReferenceTypeId = 3 AND s.SupplierId = l.TargetId
WHERE p.IsBase = 1 AND (c.IsBase = 1 OR s.IsBase = 1);

-- Turnover on articles of purchase orders: the name of the customer (2) or supplier (3) a record points at.
CREATE OR REPLACE FUNCTION GetNameByPrimaryReferenceTypeIdTargetId(PrimaryReferenceTypeId INT, TargetId BIGINT) RETURNS NVARCHAR(80) READS SQL DATA
RETURN CASE PrimaryReferenceTypeId
    WHEN 2 THEN (SELECT c.Name FROM Customer c WHERE c.CustomerId = TargetId)
    WHEN 3 THEN (SELECT s.Name FROM Supplier s WHERE s.SupplierId = TargetId)
END;

-- T-SQL's DATEPART(part, d) and DATEADD(part, n, d) for the parts the statistics name; the
-- replacement passes the part as a string ('year'). Weeks start on Monday, as GetMonday counts them,
-- and week 1 is the week of 1 January.
CREATE OR REPLACE FUNCTION DATEPART(part VARCHAR(20), d DATETIME) RETURNS INT DETERMINISTIC
RETURN CASE LOWER(part)
    WHEN 'year' THEN YEAR(d)
    WHEN 'month' THEN MONTH(d)
    WHEN 'week' THEN WEEK(d, 5) + IF(WEEKDAY(MAKEDATE(YEAR(d), 1)) = 0, 0, 1)
    WHEN 'day' THEN DAY(d)
END;

CREATE OR REPLACE FUNCTION DATEADD(part VARCHAR(20), n INT, d DATETIME) RETURNS DATETIME DETERMINISTIC
RETURN CASE LOWER(part)
    WHEN 'year' THEN d + INTERVAL n YEAR
    WHEN 'month' THEN d + INTERVAL n MONTH
    WHEN 'week' THEN d + INTERVAL n WEEK
    WHEN 'day' THEN d + INTERVAL n DAY
END;

-- Indent statistics (GetIndentStatisticCommand): the open current indents, and the indents of the
-- last year per day with the year of their (Monday, first-four-day) week.
CREATE OR REPLACE VIEW IndentStatisticView AS
SELECT INT32(COUNT(*)) AS IndentCount, IFNULL(SUM(i.SellingPrice), 0) AS IndentSellingPrice
FROM Indent i WHERE i.IndentSuccessor = 0 AND i.IsDeleted = 0 AND i.IsClosed = 0;

CREATE OR REPLACE VIEW IndentStatisticListView AS
SELECT DATE(i.DateInsert) AS DateInsert, INT32(YEARWEEK(i.DateInsert, 3) DIV 100) AS WeekYear, SUM(i.SellingPrice) AS IndentSellingPrice, INT32(COUNT(*)) AS IndentCount
FROM Indent i WHERE i.IndentSuccessor = 0 AND i.IsDeleted = 0 AND i.DateInsert >= CURDATE() - INTERVAL 1 YEAR
GROUP BY DATE(i.DateInsert), YEARWEEK(i.DateInsert, 3) DIV 100;

-- Stock statistic (CreateStorageStatisticCommand): the stock movements of each article variant
-- per year and month, without (1) and with (2) betterment handling.
CREATE OR REPLACE VIEW StockStatistikView1 AS
SELECT r.LinkArticleColorSizeId, SUM(r.DifferenceAmount) AS DiffenenceSumAmount, MAX(r.DifferenceUnit) AS DiffenenceSumUnit, MONTH(r.UpdateTime) AS `Month`, YEAR(r.UpdateTime) AS `Year`
FROM StockRotation r WHERE r.HandleLacs = 0 GROUP BY r.LinkArticleColorSizeId, YEAR(r.UpdateTime), MONTH(r.UpdateTime);

CREATE OR REPLACE VIEW StockStatistikView2 AS
SELECT r.LinkArticleColorSizeId, SUM(r.DifferenceAmount) AS DiffenenceSumAmount, MAX(r.DifferenceUnit) AS DiffenenceSumUnit, MONTH(r.UpdateTime) AS `Month`, YEAR(r.UpdateTime) AS `Year`
FROM StockRotation r WHERE r.HandleLacs != 0 GROUP BY r.LinkArticleColorSizeId, YEAR(r.UpdateTime), MONTH(r.UpdateTime);

-- Turnover on articles of tenders: a tender position keeps its supplier's name, as indent positions do
-- (invisible, so that the views over TenderPosition's * keep their own SupplierName).
ALTER TABLE TenderPosition ADD COLUMN IF NOT EXISTS SupplierName NVARCHAR(255) NULL INVISIBLE;
CREATE OR REPLACE TRIGGER TenderPosition_SupplierName BEFORE INSERT ON TenderPosition FOR EACH ROW
SET NEW.SupplierName = (SELECT s.Name FROM Supplier s WHERE s.SupplierId = NEW.SupplierId);

-- Invoice betterment statistic (CreateInvoiceBettermentStatisticCommand) and invoice searches: the columns they read.
ALTER TABLE InvoiceBetterment ADD COLUMN IF NOT EXISTS OwnTextArticleName TEXT NULL,
    ADD COLUMN IF NOT EXISTS OwnTextArticleDescription TEXT NULL,
    ADD COLUMN IF NOT EXISTS AgentColorName NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS AgentSizeName NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS ArticleNumber NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS MyArticleNumber NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SellingPricePosition DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS BuyingPricePosition DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DiscountValue DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SetupCostDescription TEXT NULL,
    ADD COLUMN IF NOT EXISTS SetupCostVK DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SetupCostEK DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS QuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS QuantityUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS SellingPriceBaseQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS SellingPriceBaseQuantityUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS BuyingPriceBaseQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS BuyingPriceBaseQuantityUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS ArticleId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS CustomerColorName NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextArticleDescription TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextIndentConfirmationText TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextInternText TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextPackingListInvoiceText TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextTenderPositionText TEXT NULL,
    ADD COLUMN IF NOT EXISTS SupplierTextArticleName TEXT NULL,
    ADD COLUMN IF NOT EXISTS SupplierTextArticleDescription TEXT NULL,
    ADD COLUMN IF NOT EXISTS SupplierTextInternText TEXT NULL,
    ADD COLUMN IF NOT EXISTS SupplierTextPurchaseOrderText TEXT NULL,
    ADD COLUMN IF NOT EXISTS OwnTextPurchaseOrderText TEXT NULL,
    ADD COLUMN IF NOT EXISTS OwnTextInternText TEXT NULL,
    ADD COLUMN IF NOT EXISTS OwnTextTenderPositionText TEXT NULL,
    ADD COLUMN IF NOT EXISTS OwnTextPackingListInvoiceText TEXT NULL,
    ADD COLUMN IF NOT EXISTS OwnTextIndentConfirmationText TEXT NULL;

-- Article text and number searches of tenders, indents and purchase orders: the columns they
-- read that the documents' tables lack (invisible to their views over *).
ALTER TABLE TenderPosition ADD COLUMN IF NOT EXISTS CustomerColorName NVARCHAR(255) NULL INVISIBLE;
ALTER TABLE IndentPosition ADD COLUMN IF NOT EXISTS CustomerColorName NVARCHAR(255) NULL INVISIBLE;
ALTER TABLE TenderBetterment ADD COLUMN IF NOT EXISTS CustomerColorName NVARCHAR(255) NULL INVISIBLE;
ALTER TABLE IndentBetterment ADD COLUMN IF NOT EXISTS CustomerColorName NVARCHAR(255) NULL INVISIBLE;
-- A tender finishing keeps its supplier's name, as indent finishings do (supplier name search).
ALTER TABLE TenderBetterment ADD COLUMN IF NOT EXISTS SupplierName NVARCHAR(255) NULL INVISIBLE;
CREATE OR REPLACE TRIGGER TenderBetterment_SupplierName BEFORE INSERT ON TenderBetterment FOR EACH ROW
SET NEW.SupplierName = (SELECT s.Name FROM Supplier s WHERE s.SupplierId = NEW.SupplierId);
ALTER TABLE OrderBetterment ADD COLUMN IF NOT EXISTS ArticleNumber NVARCHAR(255) NULL INVISIBLE,
    ADD COLUMN IF NOT EXISTS ArticleName TEXT NULL INVISIBLE,
    ADD COLUMN IF NOT EXISTS ArticleDescription TEXT NULL INVISIBLE,
    ADD COLUMN IF NOT EXISTS ArticleOrderText TEXT NULL INVISIBLE;

-- Start screen (StartScreenStatistikObject), tender search by debitor number: a tender keeps
-- its customer's name and debitor number and names its first creator as indents do (invisible to Tender's *).
ALTER TABLE Tender ADD COLUMN IF NOT EXISTS CustomerName NVARCHAR(255) NULL INVISIBLE,
    ADD COLUMN IF NOT EXISTS DebitorNumber BIGINT NULL INVISIBLE,
    ADD COLUMN IF NOT EXISTS FirstCreatorUserId BIGINT AS (FirstCreatorId) VIRTUAL INVISIBLE;
CREATE OR REPLACE TRIGGER Tender_CustomerName_Insert BEFORE INSERT ON Tender FOR EACH ROW
SET NEW.CustomerName = (SELECT c.Name FROM Customer c WHERE c.CustomerId = NEW.CustomerId),
    NEW.DebitorNumber = (SELECT c.DebitorNumber FROM Customer c WHERE c.CustomerId = NEW.CustomerId);
CREATE OR REPLACE TRIGGER Tender_CustomerName_Update BEFORE UPDATE ON Tender FOR EACH ROW
SET NEW.CustomerName = (SELECT c.Name FROM Customer c WHERE c.CustomerId = NEW.CustomerId),
    NEW.DebitorNumber = (SELECT c.DebitorNumber FROM Customer c WHERE c.CustomerId = NEW.CustomerId);
