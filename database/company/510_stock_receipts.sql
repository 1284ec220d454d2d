-- Stock receipts of the company database (jobs E3-E5), written from their callers in 004
-- (Models/StockManagement, Commands, Factories). Re-runnable.
SET sql_mode = CONCAT(@@sql_mode, ',MSSQL');

-- The storage corrections of a stock receipt (read with the receipt).
CREATE TABLE IF NOT EXISTS StockReceiptStorageCorrection (
    StockReceiptStorageCorrectionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    StockReceiptId BIGINT NOT NULL,
    IndentManagerPositionDataId CHAR(36) NULL,
    IndentManagerBettermentDataItemId CHAR(36) NULL,
    QuantityAmount DECIMAL(19,6) NULL,
    QuantityUnit VARCHAR(20) NULL,
    StorageLocationId INT NOT NULL,
    StorageAreaId INT NOT NULL,
    OrderPositionId BIGINT NULL,
    KEY IX_StockReceiptStorageCorrection_Receipt (StockReceiptId)
);

DELIMITER //
-- The state of an indent from the states of its positions (IndentStateCalculator: after the
-- positions): per kind the state all its positions share, else the kind's partial state
-- (order 4, delivery 7, delivered 10, calculated 13); positions that need no order are left out
-- of the order state. An indent without positions, or an unknown id (0: free stock), stays as it is.
CREATE OR REPLACE PROCEDURE CSLA_Indent_RefreshState(IN indentId BIGINT)
BEGIN
    UPDATE Indent i
        INNER JOIN (SELECT p.IndentId,
                CASE WHEN MIN(NULLIF(p.OrderPositionStateId, 2)) IS NULL THEN 2
                    WHEN MIN(NULLIF(p.OrderPositionStateId, 2)) = MAX(NULLIF(p.OrderPositionStateId, 2)) THEN MIN(NULLIF(p.OrderPositionStateId, 2)) ELSE 4 END AS OrderState,
                CASE WHEN MIN(p.DeliveryPositionStateId) = MAX(p.DeliveryPositionStateId) THEN MIN(p.DeliveryPositionStateId) ELSE 7 END AS DeliveryState,
                CASE WHEN MIN(p.DeliveredPositionStateId) = MAX(p.DeliveredPositionStateId) THEN MIN(p.DeliveredPositionStateId) ELSE 10 END AS DeliveredState,
                CASE WHEN MIN(p.CalculatedPositionStateId) = MAX(p.CalculatedPositionStateId) THEN MIN(p.CalculatedPositionStateId) ELSE 13 END AS CalculatedState
            FROM IndentPosition p WHERE p.IndentId = indentId AND p.IsExpense = 0 GROUP BY p.IndentId) s ON s.IndentId = i.IndentId
    SET i.IndentOrderPositionStateId = s.OrderState, i.IndentDeliveryPositionStateId = s.DeliveryState,
        i.IndentDeliveredPositionStateId = s.DeliveredState, i.IndentCalculatedPositionStateId = s.CalculatedState;
END//
DELIMITER ;

DELIMITER //
-- E5 A receipt of a variant without an order (from a supplier, reference type 3): one receipt row
-- with the article's texts and the backups of supplier and location, and its quantities booked onto
-- the areas (arrays joined by "[;]", amounts as the client wrote them: a decimal comma is read as a
-- point) as movements of the receipt (reference type 17).
CREATE OR REPLACE PROCEDURE CSLA_StockReceipt_BookByLinkArticleColorSizeId(IN LinkArticleColorSizeId BIGINT, IN TargetId BIGINT,
    IN PrimaryReferenceTypeId INT, IN StorageLocationId INT, IN QuantityAmountArray TEXT, IN QuantityUnitArray TEXT, IN StorageAreaIdArray TEXT,
    IN DeliveryReceiptNummer NVARCHAR(25), IN Notice TEXT, IN HandleLacs BIGINT, IN StockReceiptCollectionId BIGINT, OUT StockReceiptId BIGINT)
BEGIN
    DECLARE n INT DEFAULT (LENGTH(StorageAreaIdArray) - LENGTH(REPLACE(StorageAreaIdArray, '[;]', ''))) / 3 + 1;
    DECLARE i INT DEFAULT 1;
    DECLARE total DECIMAL(19,6) DEFAULT 0;
    WHILE i <= n DO
        SET total = total + CAST(REPLACE(SUBSTRING_INDEX(SUBSTRING_INDEX(QuantityAmountArray, '[;]', i), '[;]', -1), ',', '.') AS DECIMAL(19,6));
        SET i = i + 1;
    END WHILE;
    INSERT INTO StockReceipt (QuantityAmount, QuantityUnit, Notice, DeliveryReceiptNummer, [Date], ArticleId, CopyArticleText1, CopyArticleText2,
        SizeId, ColorId, PrimaryReferenceTypeId, TargetId, SupplierNameBackup, SupplierCreditNumber, StorageLocationId, StorageLocationNameBackup,
        UpdateTime, LinkArticleColorSizeId, HandleLacs, StockReceiptCollectionId, IsCanceled)
    SELECT total, SUBSTRING_INDEX(QuantityUnitArray, '[;]', 1), Notice, DeliveryReceiptNummer, NOW(), l.ArticleId,
        (SELECT al.Value FROM ArticleLanguage al WHERE al.ArticleId = l.ArticleId AND al.ArticleLanguageTypeId = 1 LIMIT 1),
        (SELECT al.Value FROM ArticleLanguage al WHERE al.ArticleId = l.ArticleId AND al.ArticleLanguageTypeId = 2 LIMIT 1),
        l.SizeId, l.ColorId, PrimaryReferenceTypeId, TargetId, s.Name, s.CreditorNumber, StorageLocationId,
        (SELECT sl.Name FROM StorageLocation sl WHERE sl.StorageLocationId = StorageLocationId), NOW(), LinkArticleColorSizeId, HandleLacs,
        StockReceiptCollectionId, 0
    FROM LinkArticleColorSize l LEFT JOIN Supplier s ON s.SupplierId = TargetId
    WHERE l.LinkArticleColorSizeId = LinkArticleColorSizeId;
    SET StockReceiptId = LAST_INSERT_ID();
    SET i = 1;
    WHILE i <= n DO
        CALL _Stock_Book(StorageLocationId, CAST(SUBSTRING_INDEX(SUBSTRING_INDEX(StorageAreaIdArray, '[;]', i), '[;]', -1) AS INT), LinkArticleColorSizeId,
            HandleLacs, CAST(REPLACE(SUBSTRING_INDEX(SUBSTRING_INDEX(QuantityAmountArray, '[;]', i), '[;]', -1), ',', '.') AS DECIMAL(19,6)),
            SUBSTRING_INDEX(SUBSTRING_INDEX(QuantityUnitArray, '[;]', i), '[;]', -1), 17, StockReceiptId, DeliveryReceiptNummer);
        SET i = i + 1;
    END WHILE;
END//
DELIMITER ;
