-- Reference lists, open/close, states and overviews of tenders and indents,
-- written from their callers in the Library. Re-runnable; builds on the tables of 400_tenders_indents.sql.
SET sql_mode = CONCAT(@@sql_mode, ',MSSQL');

-- General statuses of indents and tenders (IndentStatusList, TenderStatusList); the names are
-- translation keys. Indent and tender take 2 as closed (Indent.IsClosed, Tender.IsClosed).
CREATE TABLE IF NOT EXISTS IndentGeneralStatus (
    IndentGeneralStatusId BIGINT NOT NULL PRIMARY KEY,
    ForerunnerId BIGINT NOT NULL DEFAULT 0,
    SuccessorId BIGINT NOT NULL DEFAULT 0,
    Name NVARCHAR(100) NOT NULL
);
INSERT IGNORE INTO IndentGeneralStatus (IndentGeneralStatusId, ForerunnerId, SuccessorId, Name) VALUES
    (1, 0, 2, 'Open'), (2, 1, 0, 'Closed'), (3, 0, 0, 'Deleted');
CREATE TABLE IF NOT EXISTS TenderGeneralStatus (
    TenderGeneralStatusId BIGINT NOT NULL PRIMARY KEY,
    Name NVARCHAR(100) NOT NULL
);
INSERT IGNORE INTO TenderGeneralStatus (TenderGeneralStatusId, Name) VALUES (1, 'Open'), (2, 'Closed');

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_IndentGeneralStatus_Select()
BEGIN
    SELECT s.IndentGeneralStatusId, s.ForerunnerId, s.SuccessorId, s.Name FROM IndentGeneralStatus s ORDER BY s.IndentGeneralStatusId;
END//
CREATE OR REPLACE PROCEDURE CSLA_TenderGeneralStatus_Select()
BEGIN
    SELECT s.TenderGeneralStatusId, s.Name FROM TenderGeneralStatus s ORDER BY s.TenderGeneralStatusId;
END//
DELIMITER ;

-- States of indent positions (PositionStateList reads SELECT * and the colour as RRGGBB from
-- Color): order states 1-5, delivery 6-8, delivered 9-11 (IndentStateCalculatorPosition), calculated 12-14.
CREATE TABLE IF NOT EXISTS PositionState (
    PositionStateId INT NOT NULL PRIMARY KEY,
    NAME NVARCHAR(100) NOT NULL,
    Color VARCHAR(6) NOT NULL DEFAULT '000000'
);
INSERT IGNORE INTO PositionState (PositionStateId, NAME, Color) VALUES
    (1, 'Error', 'FF0000'), (2, 'NotNecessary', '808080'), (3, 'Needed', 'FF0000'), (4, 'Partial', 'FF8000'), (5, 'Complete', '008000'),
    (6, 'Nothing', 'FF0000'), (7, 'Partial', 'FF8000'), (8, 'Complete', '008000'),
    (9, 'Nothing', 'FF0000'), (10, 'Partial', 'FF8000'), (11, 'Complete', '008000'),
    (12, 'NotInvoiced', 'FF0000'), (13, 'PartlyInvoiced', 'FF8000'), (14, 'Invoiced', '008000');

-- Finishing positions (BettermentPositionList) with their names per language (PositionLanguage of
-- 300_articles.sql). The list reads each position as one result set followed by its languages.
CREATE TABLE IF NOT EXISTS [Position] (
    PositionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    IsBase BOOLEAN NOT NULL DEFAULT 0,
    [TIMESTAMP] BINARY(8) NULL,
    IsActive BOOLEAN NOT NULL DEFAULT 1
);
CREATE OR REPLACE TRIGGER Position_Insert BEFORE INSERT ON [Position] FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Position_Update BEFORE UPDATE ON [Position] FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Position_GetList()
BEGIN
    DECLARE done BOOLEAN DEFAULT FALSE;
    DECLARE id BIGINT;
    DECLARE positions CURSOR FOR SELECT p.PositionId FROM [Position] p ORDER BY p.PositionId;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET done = TRUE;
    OPEN positions;
    next_position: LOOP
        FETCH positions INTO id;
        IF done THEN LEAVE next_position; END IF;
        SELECT p.PositionId, p.IsBase, p.[TIMESTAMP], p.IsActive FROM [Position] p WHERE p.PositionId = id;
        SELECT l.PositionId, l.[Language], l.[Value], l.[TIMESTAMP] FROM PositionLanguage l WHERE l.PositionId = id;
    END LOOP;
    CLOSE positions;
END//
CREATE OR REPLACE PROCEDURE CSLA_Position_Insert(OUT NewPositionId BIGINT, OUT NewTimestamp BINARY(8))
BEGIN
    INSERT INTO [Position] (IsBase, IsActive) VALUES (0, 1);
    SET NewPositionId = LAST_INSERT_ID();
    SELECT p.[TIMESTAMP] INTO NewTimestamp FROM [Position] p WHERE p.PositionId = NewPositionId;
END//
CREATE OR REPLACE PROCEDURE CSLA_Position_Delete(IN PositionId BIGINT, IN [Timestamp] BINARY(8))
BEGIN
    DELETE FROM [Position] WHERE [Position].PositionId = PositionId AND [Position].[TIMESTAMP] = [Timestamp];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The position was changed by someone else.', MYSQL_ERRNO = 50000;
    END IF;
    DELETE FROM PositionLanguage WHERE PositionLanguage.PositionId = PositionId;
END//
DELIMITER ;

-- The indent columns that open/close, the active-revision lookup and the indent search row
-- (IndentSearchResultItem.GetByIndentId) read and write (the indent's owner extends the table).
-- A save of a changed indent inserts a new revision with the same IndentNumber; IndentSuccessor 0 is the active one.
ALTER TABLE Indent ADD COLUMN IF NOT EXISTS CustomerId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IndentSuccessor BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IndentGeneralStatusId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DateInsert DATETIME NULL,
    ADD COLUMN IF NOT EXISTS UpdateTime DATETIME NULL,
    ADD COLUMN IF NOT EXISTS SellingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS BuyingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CalculatedSellingPrice DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS AgentId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS AgentFirstName NVARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS AgentLastName NVARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS CreatorId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CreatorFirstName NVARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS CreatorLastName NVARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS FirstCreatorUserId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IndentAdministrativeUserId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS IndentOrderPositionStateId INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IndentDeliveryPositionStateId INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IndentDeliveredPositionStateId INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IndentCalculatedPositionStateId INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CustomerText TEXT NULL,
    ADD COLUMN IF NOT EXISTS DispatchTypeShow NVARCHAR(10) NULL,
    ADD COLUMN IF NOT EXISTS JobReference NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS Warning TEXT NULL,
    ADD COLUMN IF NOT EXISTS Notice TEXT NULL,
    ADD COLUMN IF NOT EXISTS [TIMESTAMP] BINARY(8) NULL;

-- T-SQL LEN: the length without trailing blanks (the indent search reads the lengths of notice and warning).
CREATE OR REPLACE FUNCTION LEN(s LONGTEXT) RETURNS BIGINT DETERMINISTIC RETURN CHAR_LENGTH(RTRIM(s));

DELIMITER //
-- A new id of a saved indent or indent position takes over what referred to the former one: the
-- "open in client" marks of the indent and the manager data of the position.
CREATE OR REPLACE PROCEDURE CSLA_UpdateIndentIds_update(IN OldIntendId BIGINT, IN NewIntendId BIGINT)
BEGIN
    UPDATE IndentOpenInClient o SET o.IndentId = NewIntendId WHERE o.IndentId = OldIntendId;
END//
CREATE OR REPLACE PROCEDURE CSLA_UpdateIndentPositionIds_update(IN OldIndentPositionId BIGINT, IN NewIndentPositionId BIGINT)
BEGIN
    UPDATE IndentManagerPositionData d SET d.IndentPositionId = NewIndentPositionId WHERE d.IndentPositionId = OldIndentPositionId;
END//
DELIMITER ;

-- What the indent overviews and the customer info report read: the customer's debitor number and
-- the discount as the indent keeps them, its deleted flag, the position prices and quantities and
-- the events' notice, position and assignee; the customer's agent is read as AgentUserId.
ALTER TABLE Indent ADD COLUMN IF NOT EXISTS IsDeleted BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DebitorNumber BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DiscountValue DECIMAL(19,4) NOT NULL DEFAULT 0;
ALTER TABLE IndentPosition ADD COLUMN IF NOT EXISTS MyArticleNumber NVARCHAR(40) NULL,
    ADD COLUMN IF NOT EXISTS SellingPricePosition DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS QuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS QuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS SellingPriceBaseQuantityAmount DECIMAL(19,6) NULL;
ALTER TABLE IndentAssignedCustomEvent ADD COLUMN IF NOT EXISTS Notice TEXT NULL,
    ADD COLUMN IF NOT EXISTS IndentPositionId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS AssignType VARCHAR(50) NULL,
    ADD COLUMN IF NOT EXISTS DirectAssignedUserId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS DirectAssignedCalendarGroupId BIGINT NULL;
ALTER TABLE Customer ADD COLUMN IF NOT EXISTS AgentUserId BIGINT AS (AgentId) VIRTUAL;

-- The position-state overview (IndentPositionStateOverviewCollection) reads the indent with its
-- positions and their finishings, 25 free fields each (IndentPositionStateCustomerDefinedFieldSettings).
ALTER TABLE Indent ADD COLUMN IF NOT EXISTS CustomerNameAffex NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS DispatchTypeDescription NVARCHAR(200) NULL,
    ADD COLUMN IF NOT EXISTS DeliveryTermId BIGINT NULL;
ALTER TABLE IndentPosition ADD COLUMN IF NOT EXISTS IsExpense BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ArticleNumber NVARCHAR(40) NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextArticleName TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextArticleDescription TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextInternText TEXT NULL,
    ADD COLUMN IF NOT EXISTS ColorId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SizeId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS EarlyDeliveryDate DATETIME NULL,
    ADD COLUMN IF NOT EXISTS LatestDeliveryDate DATETIME NULL,
    ADD COLUMN IF NOT EXISTS OrderPositionStateId INT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS DeliveryPositionStateId INT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS DeliveredPositionStateId INT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS CalculatedPositionStateId INT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS BelongsToPosition BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SortNumber INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SupplierName NVARCHAR(255) NULL,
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
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField25 NVARCHAR(255) NULL;
ALTER TABLE IndentBetterment ADD COLUMN IF NOT EXISTS CustomerTextArticleName TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextArticleDescription TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerTextInternText TEXT NULL,
    ADD COLUMN IF NOT EXISTS ColorId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SizeId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS OrderedState INT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS DeliveredState INT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS ReceivedState INT NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS BettermentDetailsLinkLacsPositionId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS ArticleNumber NVARCHAR(40) NULL,
    ADD COLUMN IF NOT EXISTS MyArticleNumber NVARCHAR(40) NULL,
    ADD COLUMN IF NOT EXISTS DirectDispatch BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SortNumber INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SupplierName NVARCHAR(255) NULL,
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
    ADD COLUMN IF NOT EXISTS IndentStateOverviewCustomerDefinedField25 NVARCHAR(255) NULL;
-- The finishing details and position a finishing is done with (owned by the articles).
CREATE TABLE IF NOT EXISTS LinkLACSPosition (
    LinkLACSPositionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PositionId BIGINT NOT NULL
);
CREATE TABLE IF NOT EXISTS BettermentDetailsLinkLacsPosition (
    BettermentDetailsLinkLacsPositionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    BettermentDetailsId BIGINT NOT NULL,
    LinkLACSPositionId BIGINT NOT NULL
);

-- The stock manager's data of a position and its finishings (IndentManagerPositionDataItem) that
-- the state calculation reads, and the states and quantities it writes to the position.
ALTER TABLE IndentManagerPositionData ADD COLUMN IF NOT EXISTS IndentPositionSortNumber INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS HandleLacs BIGINT NULL,
    ADD COLUMN IF NOT EXISTS IndentQuantityAmount DECIMAL(19,6) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IndentQuantityUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS IndentQuantityCorrectionAmount DECIMAL(19,6) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IndentQuantityCorrectionUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS CustomerQuantityPackableAmount DECIMAL(19,6) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CustomerQuantityPackableUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS CustomerQuantityDeliverableAmount DECIMAL(19,6) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CustomerQuantityDeliverableUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS CustomerQuantityDeliveredAmount DECIMAL(19,6) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CustomerQuantityDeliveredUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [timestamp] BINARY(8) NULL;
ALTER TABLE IndentBetterment ADD COLUMN IF NOT EXISTS RatioToPositionNumeratorAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS RatioToPositionNumeratorUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS RatioToPositionDenominatorAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS RatioToPositionDenominatorUnit VARCHAR(20) NULL;
ALTER TABLE IndentPosition ADD COLUMN IF NOT EXISTS DeliveredQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS DeliveredQuantityUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS OrderedQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS OrderedQuantityUnit VARCHAR(20) NULL;

-- The state of many positions as one (an indent's): none counted 0, any error 1 (Error), all in the
-- "nothing" state that one, all complete the complete one, else the partial one.
CREATE OR REPLACE FUNCTION _IndentState(total INT, errors INT, nothing INT, complete INT, nothingState INT, partialState INT, completeState INT)
    RETURNS INT DETERMINISTIC
    RETURN CASE WHEN total = 0 THEN 0 WHEN errors > 0 THEN 1 WHEN nothing = total THEN nothingState
        WHEN complete = total THEN completeState ELSE partialState END;

DELIMITER //
-- The calculated (invoiced) state of a position: 12 nothing invoiced, 13 partly, 14 its indent
-- quantity with correction invoiced (invoices not cancelled, less credit notes).
CREATE OR REPLACE PROCEDURE _BerechnetStatusPosition_Update(IN IndentPositionId BIGINT)
BEGIN
    DECLARE needed DECIMAL(19,6);
    DECLARE invoiced DECIMAL(19,6);
    SELECT IFNULL(MAX(d.IndentQuantityAmount + d.IndentQuantityCorrectionAmount), MAX(p.QuantityAmount)) INTO needed
    FROM IndentPosition p LEFT JOIN IndentManagerPositionData d ON d.IndentPositionId = p.IndentPositionId
    WHERE p.IndentPositionId = IndentPositionId;
    SELECT IFNULL(SUM(ip.QuantityAmount - IFNULL(ip.QuantityOnCreditNotesAmount, 0)), 0) INTO invoiced
    FROM InvoicePosition ip INNER JOIN Invoice i ON i.InvoiceId = ip.InvoiceId
    WHERE ip.IndentPositionId = IndentPositionId AND i.IsStorno = 0;
    UPDATE IndentPosition p SET p.CalculatedPositionStateId = CASE WHEN invoiced <= 0 THEN 12 WHEN invoiced >= needed THEN 14 ELSE 13 END
    WHERE p.IndentPositionId = IndentPositionId;
END//
-- An indent's states from its positions' (order 2/5 count complete; with no positions 0, 0, 0, 12).
CREATE OR REPLACE PROCEDURE CSLA_Indent_RefreshState(IN indentId BIGINT)
BEGIN
    UPDATE Indent i INNER JOIN (
        SELECT COUNT(*) AS total,
            SUM(p.OrderPositionStateId = 1) AS oe, SUM(p.OrderPositionStateId = 3) AS o0, SUM(p.OrderPositionStateId IN (2, 5)) AS o1,
            SUM(p.DeliveryPositionStateId = 1) AS ye, SUM(p.DeliveryPositionStateId = 6) AS y0, SUM(p.DeliveryPositionStateId = 8) AS y1,
            SUM(p.DeliveredPositionStateId = 1) AS de, SUM(p.DeliveredPositionStateId = 9) AS d0, SUM(p.DeliveredPositionStateId = 11) AS d1,
            SUM(p.CalculatedPositionStateId = 12) AS c0, SUM(p.CalculatedPositionStateId = 14) AS c1
        FROM IndentPosition p WHERE p.IndentId = indentId) s
    SET i.IndentOrderPositionStateId = _IndentState(s.total, s.oe, s.o0, s.o1, 3, 4, 5),
        i.IndentDeliveryPositionStateId = _IndentState(s.total, s.ye, s.y0, s.y1, 6, 7, 8),
        i.IndentDeliveredPositionStateId = _IndentState(s.total, s.de, s.d0, s.d1, 9, 10, 11),
        i.IndentCalculatedPositionStateId = IF(s.total = 0, 12, _IndentState(s.total, 0, s.c0, s.c1, 12, 13, 14))
    WHERE i.IndentId = indentId;
END//
DELIMITER ;

-- Finishings (betterments) of tender and indent positions: the columns the inserts write, and a view that
-- adds the colour/size names, the supplier and the finishing details and print position the CheckAndSet procedures link.
ALTER TABLE TenderBetterment ADD COLUMN IF NOT EXISTS ArticleId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS ArticleNumber NVARCHAR(40) NULL,
    ADD COLUMN IF NOT EXISTS BettermentTime INT NULL,
    ADD COLUMN IF NOT EXISTS BuyingPriceList DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS BuyingPricePosition DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS ColorId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS DiscountArticle BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS DiscountType BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS DiscountValue DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS LinkArticleColorSizeId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS MarginValue INT NULL,
    ADD COLUMN IF NOT EXISTS MyArticleNumber NVARCHAR(40) NULL,
    ADD COLUMN IF NOT EXISTS ArticleWarning TEXT NULL,
    ADD COLUMN IF NOT EXISTS ArticleNotice TEXT NULL,
    ADD COLUMN IF NOT EXISTS PremiumAllowed BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS PrintPosition BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS PrintPositionOnlyPrice BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS Relay TEXT NULL,
    ADD COLUMN IF NOT EXISTS RelayComplete BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS SalePercent DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS SaleTaxId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS SaleTaxIsActive BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS SelfDefined1 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SelfDefined2 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SelfDefined3 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SelfDefined4 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SelfDefined5 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SellingPriceList DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS SellingPricePosition DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS SetupCostDescription TEXT NULL,
    ADD COLUMN IF NOT EXISTS SetupCostEK DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS SetupCostVK DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS ShowBetterment BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS SizeId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS SortNumber INT NULL,
    ADD COLUMN IF NOT EXISTS SupplierId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS UseMarginCalculation BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS DoNotPrintIfPriceSummaryOnPosition BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS DirectDispatch BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS TreeNodeId CHAR(36) NULL,
    ADD COLUMN IF NOT EXISTS RelayEK TEXT NULL,
    ADD COLUMN IF NOT EXISTS BuyingPriceBaseQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS BuyingPriceBaseQuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS PurchaseOrderBaseQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS PurchaseOrderBaseQuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS SellingPriceBaseQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS SellingPriceBaseQuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS QuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS QuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS RatioToPositionNumeratorAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS RatioToPositionNumeratorUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS RatioToPositionDenominatorAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS RatioToPositionDenominatorUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS SupplierCurrencyId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS SupplierCurrencyFactor DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS BelongsToResultRoundDigits INT NULL,
    ADD COLUMN IF NOT EXISTS BelongsToQuantityTypeName NVARCHAR(20) NULL,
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
    ADD COLUMN IF NOT EXISTS SyncArticleText BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS BettermentDetailsLinkLacsPositionId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS DateInsert DATETIME NULL,
    ADD COLUMN IF NOT EXISTS UpdateTime DATETIME NULL;
ALTER TABLE IndentBetterment ADD COLUMN IF NOT EXISTS ArticleId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS BettermentTime INT NULL,
    ADD COLUMN IF NOT EXISTS BuyingPriceList DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS BuyingPricePosition DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS DiscountArticle BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS DiscountType BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS DiscountValue DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS LinkArticleColorSizeId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS MarginValue INT NULL,
    ADD COLUMN IF NOT EXISTS ArticleWarning TEXT NULL,
    ADD COLUMN IF NOT EXISTS ArticleNotice TEXT NULL,
    ADD COLUMN IF NOT EXISTS PremiumAllowed BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS PrintPosition BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS PrintPositionOnlyPrice BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS Relay TEXT NULL,
    ADD COLUMN IF NOT EXISTS RelayComplete BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS SalePercent DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS SaleTaxId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS SaleTaxIsActive BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS SelfDefined1 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SelfDefined2 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SelfDefined3 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SelfDefined4 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SelfDefined5 NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS SellingPriceList DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS SellingPricePosition DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS SetupCostDescription TEXT NULL,
    ADD COLUMN IF NOT EXISTS SetupCostEK DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS SetupCostVK DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS ShowBetterment BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS SupplierId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS UseMarginCalculation BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS DoNotPrintIfPriceSummaryOnPosition BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS CalculationCorrectionBuyingPrice DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS CalculationCorrectionSellingPrice DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS TreeNodeId CHAR(36) NULL,
    ADD COLUMN IF NOT EXISTS RelayEK TEXT NULL,
    ADD COLUMN IF NOT EXISTS BuyingPriceBaseQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS BuyingPriceBaseQuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS PurchaseOrderBaseQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS PurchaseOrderBaseQuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS SellingPriceBaseQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS SellingPriceBaseQuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS QuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS QuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS CalculationCorrectionQuantityAmount DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS CalculationCorrectionQuantityUnit NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS SupplierCurrencyId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS SupplierCurrencyFactor DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS BelongsToResultRoundDigits INT NULL,
    ADD COLUMN IF NOT EXISTS BelongsToQuantityTypeName NVARCHAR(20) NULL,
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
    ADD COLUMN IF NOT EXISTS SyncArticleText BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS DateInsert DATETIME NULL,
    ADD COLUMN IF NOT EXISTS UpdateTime DATETIME NULL;
-- A finishing belongs to its position; its tender or indent is the position's.
ALTER TABLE TenderBetterment DROP COLUMN IF EXISTS TenderId;
ALTER TABLE IndentBetterment DROP COLUMN IF EXISTS IndentId;
ALTER TABLE LinkLACSPosition ADD COLUMN IF NOT EXISTS LinkArticleColorSizeId BIGINT NOT NULL DEFAULT 0;
-- A handle stands for one combination of finishings (their detail links, sorted); stock of a finished
-- article is kept under its article and this handle.
CREATE TABLE IF NOT EXISTS HandleLacsCombination (
    HandleLacs BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Combination VARCHAR(700) NOT NULL,
    UNIQUE KEY UX_HandleLacsCombination (Combination)
);

CREATE OR REPLACE VIEW TenderBettermentView AS
SELECT b.*, cla.[Value] AS AgentColorName, sla.[Value] AS AgentSizeName, clc.[Value] AS ContactPersonColorName,
    slc.[Value] AS ContactPersonSizeName, clc.[Value] AS CustomerColorName, slc.[Value] AS CustomerSizeName,
    su.Name AS SupplierName, su.NameAffex AS SupplierNameAffex, cu.DialogSign AS SupplierCurrencyDialogSign,
    IFNULL(d.BettermentDetailsId, 0) AS BettermentDetailsId, IFNULL(l.PositionId, 0) AS PositionId
FROM TenderBetterment b
    LEFT JOIN Supplier su ON su.SupplierId = b.SupplierId
    LEFT JOIN Currency cu ON cu.CurrencyId = b.SupplierCurrencyId
    LEFT JOIN ColorLanguage cla ON cla.ColorId = b.ColorId AND cla.[Language] = b.OwnTextLanguage
    LEFT JOIN SizeLanguage sla ON sla.SizeId = b.SizeId AND sla.[Language] = b.OwnTextLanguage
    LEFT JOIN ColorLanguage clc ON clc.ColorId = b.ColorId AND clc.[Language] = b.CustomerTextLanguage
    LEFT JOIN SizeLanguage slc ON slc.SizeId = b.SizeId AND slc.[Language] = b.CustomerTextLanguage
    LEFT JOIN BettermentDetailsLinkLacsPosition d ON d.BettermentDetailsLinkLacsPositionId = b.BettermentDetailsLinkLacsPositionId
    LEFT JOIN LinkLACSPosition l ON l.LinkLACSPositionId = d.LinkLACSPositionId;

CREATE OR REPLACE VIEW IndentBettermentView AS
SELECT b.*, cla.[Value] AS AgentColorName, sla.[Value] AS AgentSizeName, clc.[Value] AS ContactPersonColorName,
    slc.[Value] AS ContactPersonSizeName, clc.[Value] AS CustomerColorName, slc.[Value] AS CustomerSizeName,
    su.NameAffex AS SupplierNameAffex, cu.DialogSign AS SupplierCurrencyDialogSign,
    IFNULL(d.BettermentDetailsId, 0) AS BettermentDetailsId, IFNULL(l.PositionId, 0) AS PositionId
FROM IndentBetterment b
    LEFT JOIN Supplier su ON su.SupplierId = b.SupplierId
    LEFT JOIN Currency cu ON cu.CurrencyId = b.SupplierCurrencyId
    LEFT JOIN ColorLanguage cla ON cla.ColorId = b.ColorId AND cla.[Language] = b.OwnTextLanguage
    LEFT JOIN SizeLanguage sla ON sla.SizeId = b.SizeId AND sla.[Language] = b.OwnTextLanguage
    LEFT JOIN ColorLanguage clc ON clc.ColorId = b.ColorId AND clc.[Language] = b.CustomerTextLanguage
    LEFT JOIN SizeLanguage slc ON slc.SizeId = b.SizeId AND slc.[Language] = b.CustomerTextLanguage
    LEFT JOIN BettermentDetailsLinkLacsPosition d ON d.BettermentDetailsLinkLacsPositionId = b.BettermentDetailsLinkLacsPositionId
    LEFT JOIN LinkLACSPosition l ON l.LinkLACSPositionId = d.LinkLACSPositionId;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_TenderBetterment_Insert(IN ArticleId BIGINT, IN ArticleNumber NVARCHAR(40), IN BettermentTime INT, IN BuyingPriceList DECIMAL(19,4), IN BuyingPricePosition DECIMAL(19,4), IN ColorId BIGINT, IN DiscountArticle BOOLEAN, IN DiscountType BOOLEAN, IN DiscountValue DECIMAL(19,4), IN LinkArticleColorSizeId BIGINT, IN MarginValue INT, IN MyArticleNumber NVARCHAR(40), IN ArticleWarning TEXT, IN ArticleNotice TEXT, IN PremiumAllowed BOOLEAN, IN PrintPosition BOOLEAN, IN PrintPositionOnlyPrice BOOLEAN, IN Relay TEXT, IN RelayComplete BOOLEAN, IN SalePercent DECIMAL(19,4), IN SaleTaxId BIGINT, IN SaleTaxIsActive BOOLEAN, IN SelfDefined1 NVARCHAR(255), IN SelfDefined2 NVARCHAR(255), IN SelfDefined3 NVARCHAR(255), IN SelfDefined4 NVARCHAR(255), IN SelfDefined5 NVARCHAR(255), IN SellingPriceList DECIMAL(19,4), IN SellingPricePosition DECIMAL(19,4), IN SetupCostDescription TEXT, IN SetupCostEK DECIMAL(19,4), IN SetupCostVK DECIMAL(19,4), IN ShowBetterment BOOLEAN, IN SizeId BIGINT, IN SortNumber INT, IN SupplierId BIGINT, IN TenderId BIGINT, IN TenderPositionId BIGINT, IN UseMarginCalculation BOOLEAN, IN DoNotPrintIfPriceSummaryOnPosition BOOLEAN, IN DirectDispatch BOOLEAN, IN TreeNodeId CHAR(36), IN RelayEK TEXT, IN languageContactPersonId NVARCHAR(15), IN BuyingPriceBaseQuantityAmount DECIMAL(19,6), IN BuyingPriceBaseQuantityUnit NVARCHAR(20), IN PurchaseOrderBaseQuantityAmount DECIMAL(19,6), IN PurchaseOrderBaseQuantityUnit NVARCHAR(20), IN SellingPriceBaseQuantityAmount DECIMAL(19,6), IN SellingPriceBaseQuantityUnit NVARCHAR(20), IN QuantityAmount DECIMAL(19,6), IN QuantityUnit NVARCHAR(20), IN RatioToPositionNumeratorAmount DECIMAL(19,6), IN RatioToPositionNumeratorUnit NVARCHAR(20), IN RatioToPositionDenominatorAmount DECIMAL(19,6), IN RatioToPositionDenominatorUnit NVARCHAR(20), IN SupplierCurrencyId BIGINT, IN SupplierCurrencyFactor DECIMAL(19,6), IN BelongsToResultRoundDigits INT, IN BelongsToQuantityTypeName NVARCHAR(20), IN CustomerTextArticleName TEXT, IN CustomerTextArticleDescription TEXT, IN CustomerTextInternText TEXT, IN CustomerTextTenderPositionText TEXT, IN CustomerTextPackingListInvoiceText TEXT, IN CustomerTextIndentConfirmationText TEXT, IN CustomerTextLanguage NVARCHAR(15), IN SupplierTextArticleName TEXT, IN SupplierTextArticleDescription TEXT, IN SupplierTextInternText TEXT, IN SupplierTextPurchaseOrderText TEXT, IN SupplierTextLanguage NVARCHAR(15), IN OwnTextArticleName TEXT, IN OwnTextArticleDescription TEXT, IN OwnTextPurchaseOrderText TEXT, IN OwnTextInternText TEXT, IN OwnTextTenderPositionText TEXT, IN OwnTextPackingListInvoiceText TEXT, IN OwnTextIndentConfirmationText TEXT, IN OwnTextLanguage NVARCHAR(15), IN SyncArticleText BOOLEAN, OUT newTenderBettermentId BIGINT)
BEGIN
    INSERT INTO TenderBetterment (ArticleId, ArticleNumber, BettermentTime, BuyingPriceList, BuyingPricePosition, ColorId, DiscountArticle, DiscountType, DiscountValue, LinkArticleColorSizeId, MarginValue, MyArticleNumber, ArticleWarning, ArticleNotice, PremiumAllowed, PrintPosition, PrintPositionOnlyPrice, Relay, RelayComplete, SalePercent, SaleTaxId, SaleTaxIsActive, SelfDefined1, SelfDefined2, SelfDefined3, SelfDefined4, SelfDefined5, SellingPriceList, SellingPricePosition, SetupCostDescription, SetupCostEK, SetupCostVK, ShowBetterment, SizeId, SortNumber, SupplierId, TenderPositionId, UseMarginCalculation, DoNotPrintIfPriceSummaryOnPosition, DirectDispatch, TreeNodeId, RelayEK, BuyingPriceBaseQuantityAmount, BuyingPriceBaseQuantityUnit, PurchaseOrderBaseQuantityAmount, PurchaseOrderBaseQuantityUnit, SellingPriceBaseQuantityAmount, SellingPriceBaseQuantityUnit, QuantityAmount, QuantityUnit, RatioToPositionNumeratorAmount, RatioToPositionNumeratorUnit, RatioToPositionDenominatorAmount, RatioToPositionDenominatorUnit, SupplierCurrencyId, SupplierCurrencyFactor, BelongsToResultRoundDigits, BelongsToQuantityTypeName, CustomerTextArticleName, CustomerTextArticleDescription, CustomerTextInternText, CustomerTextTenderPositionText, CustomerTextPackingListInvoiceText, CustomerTextIndentConfirmationText, CustomerTextLanguage, SupplierTextArticleName, SupplierTextArticleDescription, SupplierTextInternText, SupplierTextPurchaseOrderText, SupplierTextLanguage, OwnTextArticleName, OwnTextArticleDescription, OwnTextPurchaseOrderText, OwnTextInternText, OwnTextTenderPositionText, OwnTextPackingListInvoiceText, OwnTextIndentConfirmationText, OwnTextLanguage, SyncArticleText, DateInsert, UpdateTime)
    VALUES (ArticleId, ArticleNumber, BettermentTime, BuyingPriceList, BuyingPricePosition, ColorId, DiscountArticle, DiscountType, DiscountValue, LinkArticleColorSizeId, MarginValue, MyArticleNumber, ArticleWarning, ArticleNotice, PremiumAllowed, PrintPosition, PrintPositionOnlyPrice, Relay, RelayComplete, SalePercent, SaleTaxId, SaleTaxIsActive, SelfDefined1, SelfDefined2, SelfDefined3, SelfDefined4, SelfDefined5, SellingPriceList, SellingPricePosition, SetupCostDescription, SetupCostEK, SetupCostVK, ShowBetterment, SizeId, SortNumber, SupplierId, TenderPositionId, UseMarginCalculation, DoNotPrintIfPriceSummaryOnPosition, DirectDispatch, TreeNodeId, RelayEK, BuyingPriceBaseQuantityAmount, BuyingPriceBaseQuantityUnit, PurchaseOrderBaseQuantityAmount, PurchaseOrderBaseQuantityUnit, SellingPriceBaseQuantityAmount, SellingPriceBaseQuantityUnit, QuantityAmount, QuantityUnit, RatioToPositionNumeratorAmount, RatioToPositionNumeratorUnit, RatioToPositionDenominatorAmount, RatioToPositionDenominatorUnit, SupplierCurrencyId, SupplierCurrencyFactor, BelongsToResultRoundDigits, BelongsToQuantityTypeName, CustomerTextArticleName, CustomerTextArticleDescription, CustomerTextInternText, CustomerTextTenderPositionText, CustomerTextPackingListInvoiceText, CustomerTextIndentConfirmationText, CustomerTextLanguage, SupplierTextArticleName, SupplierTextArticleDescription, SupplierTextInternText, SupplierTextPurchaseOrderText, SupplierTextLanguage, OwnTextArticleName, OwnTextArticleDescription, OwnTextPurchaseOrderText, OwnTextInternText, OwnTextTenderPositionText, OwnTextPackingListInvoiceText, OwnTextIndentConfirmationText, OwnTextLanguage, SyncArticleText, NOW(), NOW());
    SET newTenderBettermentId = LAST_INSERT_ID();
END//
CREATE OR REPLACE PROCEDURE CSLA_IndentBetterment_Insert(IN ArticleId BIGINT, IN ArticleNumber NVARCHAR(40), IN BettermentTime INT, IN BuyingPriceList DECIMAL(19,4), IN BuyingPricePosition DECIMAL(19,4), IN ColorId BIGINT, IN DirectDispatch BOOLEAN, IN DiscountArticle BOOLEAN, IN DiscountType BOOLEAN, IN DiscountValue DECIMAL(19,4), IN IndentId BIGINT, IN IndentPositionId BIGINT, IN LinkArticleColorSizeId BIGINT, IN MarginValue INT, IN MyArticleNumber NVARCHAR(40), IN ArticleWarning TEXT, IN ArticleNotice TEXT, IN PremiumAllowed BOOLEAN, IN PrintPosition BOOLEAN, IN PrintPositionOnlyPrice BOOLEAN, IN Relay TEXT, IN RelayComplete BOOLEAN, IN SalePercent DECIMAL(19,4), IN SaleTaxId BIGINT, IN SaleTaxIsActive BOOLEAN, IN SelfDefined1 NVARCHAR(255), IN SelfDefined2 NVARCHAR(255), IN SelfDefined3 NVARCHAR(255), IN SelfDefined4 NVARCHAR(255), IN SelfDefined5 NVARCHAR(255), IN SellingPriceList DECIMAL(19,4), IN SellingPricePosition DECIMAL(19,4), IN SetupCostDescription TEXT, IN SetupCostEK DECIMAL(19,4), IN SetupCostVK DECIMAL(19,4), IN ShowBetterment BOOLEAN, IN SizeId BIGINT, IN SortNumber INT, IN SupplierId BIGINT, IN UseMarginCalculation BOOLEAN, IN DoNotPrintIfPriceSummaryOnPosition BOOLEAN, IN CalculationCorrectionBuyingPrice DECIMAL(19,4), IN CalculationCorrectionSellingPrice DECIMAL(19,4), IN TreeNodeId CHAR(36), IN IndentStateOverviewCustomerDefinedField1 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField2 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField3 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField4 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField5 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField6 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField7 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField8 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField9 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField10 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField11 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField12 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField13 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField14 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField15 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField16 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField17 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField18 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField19 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField20 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField21 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField22 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField23 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField24 NVARCHAR(255), IN IndentStateOverviewCustomerDefinedField25 NVARCHAR(255), IN RelayEK TEXT, IN languageContactPersonId NVARCHAR(15), IN BuyingPriceBaseQuantityAmount DECIMAL(19,6), IN BuyingPriceBaseQuantityUnit NVARCHAR(20), IN PurchaseOrderBaseQuantityAmount DECIMAL(19,6), IN PurchaseOrderBaseQuantityUnit NVARCHAR(20), IN SellingPriceBaseQuantityAmount DECIMAL(19,6), IN SellingPriceBaseQuantityUnit NVARCHAR(20), IN QuantityAmount DECIMAL(19,6), IN QuantityUnit NVARCHAR(20), IN RatioToPositionNumeratorAmount DECIMAL(19,6), IN RatioToPositionNumeratorUnit NVARCHAR(20), IN RatioToPositionDenominatorAmount DECIMAL(19,6), IN RatioToPositionDenominatorUnit NVARCHAR(20), IN CalculationCorrectionQuantityAmount DECIMAL(19,6), IN CalculationCorrectionQuantityUnit NVARCHAR(20), IN SupplierCurrencyId BIGINT, IN SupplierCurrencyFactor DECIMAL(19,6), IN BelongsToResultRoundDigits INT, IN BelongsToQuantityTypeName NVARCHAR(20), IN CustomerTextArticleName TEXT, IN CustomerTextArticleDescription TEXT, IN CustomerTextInternText TEXT, IN CustomerTextTenderPositionText TEXT, IN CustomerTextPackingListInvoiceText TEXT, IN CustomerTextIndentConfirmationText TEXT, IN CustomerTextLanguage NVARCHAR(15), IN SupplierTextArticleName TEXT, IN SupplierTextArticleDescription TEXT, IN SupplierTextInternText TEXT, IN SupplierTextPurchaseOrderText TEXT, IN SupplierTextLanguage NVARCHAR(15), IN OwnTextArticleName TEXT, IN OwnTextArticleDescription TEXT, IN OwnTextPurchaseOrderText TEXT, IN OwnTextInternText TEXT, IN OwnTextTenderPositionText TEXT, IN OwnTextPackingListInvoiceText TEXT, IN OwnTextIndentConfirmationText TEXT, IN OwnTextLanguage NVARCHAR(15), IN SyncArticleText BOOLEAN, OUT newIndentBettermentId BIGINT)
BEGIN
    INSERT INTO IndentBetterment (ArticleId, ArticleNumber, BettermentTime, BuyingPriceList, BuyingPricePosition, ColorId, DirectDispatch, DiscountArticle, DiscountType, DiscountValue, IndentPositionId, LinkArticleColorSizeId, MarginValue, MyArticleNumber, ArticleWarning, ArticleNotice, PremiumAllowed, PrintPosition, PrintPositionOnlyPrice, Relay, RelayComplete, SalePercent, SaleTaxId, SaleTaxIsActive, SelfDefined1, SelfDefined2, SelfDefined3, SelfDefined4, SelfDefined5, SellingPriceList, SellingPricePosition, SetupCostDescription, SetupCostEK, SetupCostVK, ShowBetterment, SizeId, SortNumber, SupplierId, UseMarginCalculation, DoNotPrintIfPriceSummaryOnPosition, CalculationCorrectionBuyingPrice, CalculationCorrectionSellingPrice, TreeNodeId, IndentStateOverviewCustomerDefinedField1, IndentStateOverviewCustomerDefinedField2, IndentStateOverviewCustomerDefinedField3, IndentStateOverviewCustomerDefinedField4, IndentStateOverviewCustomerDefinedField5, IndentStateOverviewCustomerDefinedField6, IndentStateOverviewCustomerDefinedField7, IndentStateOverviewCustomerDefinedField8, IndentStateOverviewCustomerDefinedField9, IndentStateOverviewCustomerDefinedField10, IndentStateOverviewCustomerDefinedField11, IndentStateOverviewCustomerDefinedField12, IndentStateOverviewCustomerDefinedField13, IndentStateOverviewCustomerDefinedField14, IndentStateOverviewCustomerDefinedField15, IndentStateOverviewCustomerDefinedField16, IndentStateOverviewCustomerDefinedField17, IndentStateOverviewCustomerDefinedField18, IndentStateOverviewCustomerDefinedField19, IndentStateOverviewCustomerDefinedField20, IndentStateOverviewCustomerDefinedField21, IndentStateOverviewCustomerDefinedField22, IndentStateOverviewCustomerDefinedField23, IndentStateOverviewCustomerDefinedField24, IndentStateOverviewCustomerDefinedField25, RelayEK, BuyingPriceBaseQuantityAmount, BuyingPriceBaseQuantityUnit, PurchaseOrderBaseQuantityAmount, PurchaseOrderBaseQuantityUnit, SellingPriceBaseQuantityAmount, SellingPriceBaseQuantityUnit, QuantityAmount, QuantityUnit, RatioToPositionNumeratorAmount, RatioToPositionNumeratorUnit, RatioToPositionDenominatorAmount, RatioToPositionDenominatorUnit, CalculationCorrectionQuantityAmount, CalculationCorrectionQuantityUnit, SupplierCurrencyId, SupplierCurrencyFactor, BelongsToResultRoundDigits, BelongsToQuantityTypeName, CustomerTextArticleName, CustomerTextArticleDescription, CustomerTextInternText, CustomerTextTenderPositionText, CustomerTextPackingListInvoiceText, CustomerTextIndentConfirmationText, CustomerTextLanguage, SupplierTextArticleName, SupplierTextArticleDescription, SupplierTextInternText, SupplierTextPurchaseOrderText, SupplierTextLanguage, OwnTextArticleName, OwnTextArticleDescription, OwnTextPurchaseOrderText, OwnTextInternText, OwnTextTenderPositionText, OwnTextPackingListInvoiceText, OwnTextIndentConfirmationText, OwnTextLanguage, SyncArticleText, SupplierName, DateInsert, UpdateTime)
    VALUES (ArticleId, ArticleNumber, BettermentTime, BuyingPriceList, BuyingPricePosition, ColorId, DirectDispatch, DiscountArticle, DiscountType, DiscountValue, IndentPositionId, LinkArticleColorSizeId, MarginValue, MyArticleNumber, ArticleWarning, ArticleNotice, PremiumAllowed, PrintPosition, PrintPositionOnlyPrice, Relay, RelayComplete, SalePercent, SaleTaxId, SaleTaxIsActive, SelfDefined1, SelfDefined2, SelfDefined3, SelfDefined4, SelfDefined5, SellingPriceList, SellingPricePosition, SetupCostDescription, SetupCostEK, SetupCostVK, ShowBetterment, SizeId, SortNumber, SupplierId, UseMarginCalculation, DoNotPrintIfPriceSummaryOnPosition, CalculationCorrectionBuyingPrice, CalculationCorrectionSellingPrice, TreeNodeId, IndentStateOverviewCustomerDefinedField1, IndentStateOverviewCustomerDefinedField2, IndentStateOverviewCustomerDefinedField3, IndentStateOverviewCustomerDefinedField4, IndentStateOverviewCustomerDefinedField5, IndentStateOverviewCustomerDefinedField6, IndentStateOverviewCustomerDefinedField7, IndentStateOverviewCustomerDefinedField8, IndentStateOverviewCustomerDefinedField9, IndentStateOverviewCustomerDefinedField10, IndentStateOverviewCustomerDefinedField11, IndentStateOverviewCustomerDefinedField12, IndentStateOverviewCustomerDefinedField13, IndentStateOverviewCustomerDefinedField14, IndentStateOverviewCustomerDefinedField15, IndentStateOverviewCustomerDefinedField16, IndentStateOverviewCustomerDefinedField17, IndentStateOverviewCustomerDefinedField18, IndentStateOverviewCustomerDefinedField19, IndentStateOverviewCustomerDefinedField20, IndentStateOverviewCustomerDefinedField21, IndentStateOverviewCustomerDefinedField22, IndentStateOverviewCustomerDefinedField23, IndentStateOverviewCustomerDefinedField24, IndentStateOverviewCustomerDefinedField25, RelayEK, BuyingPriceBaseQuantityAmount, BuyingPriceBaseQuantityUnit, PurchaseOrderBaseQuantityAmount, PurchaseOrderBaseQuantityUnit, SellingPriceBaseQuantityAmount, SellingPriceBaseQuantityUnit, QuantityAmount, QuantityUnit, RatioToPositionNumeratorAmount, RatioToPositionNumeratorUnit, RatioToPositionDenominatorAmount, RatioToPositionDenominatorUnit, CalculationCorrectionQuantityAmount, CalculationCorrectionQuantityUnit, SupplierCurrencyId, SupplierCurrencyFactor, BelongsToResultRoundDigits, BelongsToQuantityTypeName, CustomerTextArticleName, CustomerTextArticleDescription, CustomerTextInternText, CustomerTextTenderPositionText, CustomerTextPackingListInvoiceText, CustomerTextIndentConfirmationText, CustomerTextLanguage, SupplierTextArticleName, SupplierTextArticleDescription, SupplierTextInternText, SupplierTextPurchaseOrderText, SupplierTextLanguage, OwnTextArticleName, OwnTextArticleDescription, OwnTextPurchaseOrderText, OwnTextInternText, OwnTextTenderPositionText, OwnTextPackingListInvoiceText, OwnTextIndentConfirmationText, OwnTextLanguage, SyncArticleText, (SELECT su.Name FROM Supplier su WHERE su.SupplierId = SupplierId), NOW(), NOW());
    SET newIndentBettermentId = LAST_INSERT_ID();
END//
-- Links the i-th finishing of a position (ids in the "[;]"-separated lists: finishing article, print position,
-- finishing details, finishing row) to its details and print position, and returns the handle of the
-- combination. OnlyCheck only looks the handle up (0 when there is none) and writes nothing.
CREATE OR REPLACE PROCEDURE _BettermentDetails_CheckAndSet(IN tableName VARCHAR(30), IN BettermentIds TEXT, IN PositionIds TEXT,
    IN DetailsIds TEXT, IN RowIds TEXT, IN OnlyCheck BOOLEAN, OUT NewHandleLacs BIGINT)
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE n INT DEFAULT IF(IFNULL(BettermentIds, '') = '', 0, 1 + (CHAR_LENGTH(BettermentIds) - CHAR_LENGTH(REPLACE(BettermentIds, '[;]', ''))) DIV 3);
    DECLARE lacsId, positionId, detailsId, rowId, linkId, detailsLinkId BIGINT;
    DECLARE combination VARCHAR(700) DEFAULT '';
    DROP TEMPORARY TABLE IF EXISTS _DetailLinks;
    CREATE TEMPORARY TABLE _DetailLinks (LinkId BIGINT);
    WHILE i <= n DO
        SET lacsId = SUBSTRING_INDEX(SUBSTRING_INDEX(BettermentIds, '[;]', i), '[;]', -1);
        SET positionId = SUBSTRING_INDEX(SUBSTRING_INDEX(PositionIds, '[;]', i), '[;]', -1);
        SET detailsId = SUBSTRING_INDEX(SUBSTRING_INDEX(DetailsIds, '[;]', i), '[;]', -1);
        SET rowId = SUBSTRING_INDEX(SUBSTRING_INDEX(RowIds, '[;]', i), '[;]', -1);
        SET linkId = NULL, detailsLinkId = NULL;
        SELECT l.LinkLACSPositionId INTO linkId FROM LinkLACSPosition l
            WHERE l.LinkArticleColorSizeId = lacsId AND l.PositionId = positionId LIMIT 1;
        IF linkId IS NULL AND NOT OnlyCheck THEN
            INSERT INTO LinkLACSPosition (LinkArticleColorSizeId, PositionId) VALUES (lacsId, positionId);
            SET linkId = LAST_INSERT_ID();
        END IF;
        SELECT d.BettermentDetailsLinkLacsPositionId INTO detailsLinkId FROM BettermentDetailsLinkLacsPosition d
            WHERE d.BettermentDetailsId = detailsId AND d.LinkLACSPositionId = linkId LIMIT 1;
        IF detailsLinkId IS NULL AND NOT OnlyCheck THEN
            INSERT INTO BettermentDetailsLinkLacsPosition (BettermentDetailsId, LinkLACSPositionId) VALUES (detailsId, linkId);
            SET detailsLinkId = LAST_INSERT_ID();
        END IF;
        IF NOT OnlyCheck AND tableName = 'TenderBetterment' THEN
            UPDATE TenderBetterment SET BettermentDetailsLinkLacsPositionId = detailsLinkId WHERE TenderBettermentId = rowId;
        ELSEIF NOT OnlyCheck AND tableName = 'IndentBetterment' THEN
            UPDATE IndentBetterment SET BettermentDetailsLinkLacsPositionId = detailsLinkId WHERE IndentBettermentId = rowId;
        END IF;
        INSERT INTO _DetailLinks VALUES (IFNULL(detailsLinkId, 0));
        SET i = i + 1;
    END WHILE;
    SELECT IFNULL(GROUP_CONCAT(LinkId ORDER BY LinkId SEPARATOR ','), '') INTO combination FROM _DetailLinks;
    DROP TEMPORARY TABLE _DetailLinks;
    SET NewHandleLacs = 0;
    IF combination <> '' THEN
        SELECT h.HandleLacs INTO NewHandleLacs FROM HandleLacsCombination h WHERE h.Combination = combination;
        IF NewHandleLacs = 0 AND NOT OnlyCheck THEN
            INSERT INTO HandleLacsCombination (Combination) VALUES (combination);
            SET NewHandleLacs = LAST_INSERT_ID();
        END IF;
    END IF;
END//

CREATE OR REPLACE PROCEDURE CSLA_TenderBettermentTenderDetails_CheckAndSet(IN TargetId BIGINT, IN PrimeryreferenceId INT,
    IN BettermentIds TEXT, IN PositionIds TEXT, IN DetailsIds TEXT, IN TenderBettermentIdArray TEXT)
BEGIN
    CALL _BettermentDetails_CheckAndSet('TenderBetterment', BettermentIds, PositionIds, DetailsIds, TenderBettermentIdArray, 0, @handleLacs);
END//

-- For an indent position (not OnlyCheck) the position keeps the handle of its finishings.
CREATE OR REPLACE PROCEDURE CSLA_IndentBettermentIndentDetails_CheckAndSet(IN TargetId BIGINT, IN PrimeryreferenceId INT,
    IN BettermentIds TEXT, IN PositionIds TEXT, IN DetailsIds TEXT, IN IndentBettermentIdArray TEXT, IN OnlyCheck BOOLEAN, OUT NewHandleLacs BIGINT)
BEGIN
    CALL _BettermentDetails_CheckAndSet('IndentBetterment', BettermentIds, PositionIds, DetailsIds, IndentBettermentIdArray, IFNULL(OnlyCheck, 0), NewHandleLacs);
    IF NOT IFNULL(OnlyCheck, 0) THEN
        UPDATE IndentPosition SET HandleLacs = NewHandleLacs WHERE IndentPositionId = TargetId;
    END IF;
END//

-- Payment modes of a tender (read by ordinal like the indent's); an update checks the row version.
CREATE OR REPLACE PROCEDURE CSLA_TenderPaymentMode_Insert(IN TenderId BIGINT, IN PaymentModeId BIGINT, IN PaymentTarget TINYINT UNSIGNED,
    IN Skonto TINYINT UNSIGNED, IN [Show] NVARCHAR(20), IN Description NVARCHAR(255), IN UseOwnShowValue BOOLEAN, IN Deposit DECIMAL(19,4),
    OUT NewTenderPaymentModeId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    INSERT INTO TenderPaymentMode (TenderId, PaymentModeId, PaymentTarget, Skonto, [Show], Description, UseOwnShowValue, Deposit)
    VALUES (TenderId, PaymentModeId, PaymentTarget, Skonto, [Show], Description, UseOwnShowValue, IFNULL(Deposit, 0));
    SET NewTenderPaymentModeId = LAST_INSERT_ID();
    SELECT m.[TIMESTAMP] INTO NewTIMESTAMP FROM TenderPaymentMode m WHERE m.TenderPaymentModeId = NewTenderPaymentModeId;
END//
CREATE OR REPLACE PROCEDURE CSLA_TenderPaymentMode_Update(IN TenderPaymentModeId BIGINT, IN [TIMESTAMP] BINARY(8), IN PaymentModeId BIGINT,
    IN PaymentTarget TINYINT UNSIGNED, IN Skonto TINYINT UNSIGNED, IN [Show] NVARCHAR(20), IN Description NVARCHAR(255), IN UseOwnShowValue BOOLEAN,
    IN Deposit DECIMAL(19,4), OUT NewTIMESTAMP BINARY(8))
BEGIN
    UPDATE TenderPaymentMode m SET m.PaymentModeId = PaymentModeId, m.PaymentTarget = PaymentTarget, m.Skonto = Skonto, m.[Show] = [Show],
        m.Description = Description, m.UseOwnShowValue = UseOwnShowValue, m.Deposit = IFNULL(Deposit, 0)
    WHERE m.TenderPaymentModeId = TenderPaymentModeId AND m.[TIMESTAMP] = [TIMESTAMP];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The payment mode was changed by someone else.', MYSQL_ERRNO = 50000;
    END IF;
    SELECT m.[TIMESTAMP] INTO NewTIMESTAMP FROM TenderPaymentMode m WHERE m.TenderPaymentModeId = TenderPaymentModeId;
END//
DELIMITER ;
ALTER TABLE TenderPaymentMode ADD COLUMN IF NOT EXISTS PaymentModeId BIGINT NULL,
    ADD COLUMN IF NOT EXISTS PaymentTarget TINYINT UNSIGNED NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS Skonto TINYINT UNSIGNED NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS [Show] NVARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS Description NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [TIMESTAMP] BINARY(8) NULL,
    ADD COLUMN IF NOT EXISTS UseOwnShowValue BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS Deposit DECIMAL(19,4) NOT NULL DEFAULT 0;
CREATE OR REPLACE TRIGGER TenderPaymentMode_Insert BEFORE INSERT ON TenderPaymentMode FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER TenderPaymentMode_Update BEFORE UPDATE ON TenderPaymentMode FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
