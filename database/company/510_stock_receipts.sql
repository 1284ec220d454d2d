-- Stock receipts of the company database, written from their callers in the Library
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
-- A receipt of a variant without an order (from a supplier, reference type 3): one receipt row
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

-- The locations of the areas (the article info reads the areas with stock through it).
CREATE OR REPLACE VIEW LinkStorageAreaStorageLocation AS
SELECT a.StorageAreaId, a.StorageLocationId, a.IsActiv, a.Notice FROM StorageArea a;
-- The amount of an area's stock in use (reserved for productions and packing lists).
CREATE OR REPLACE FUNCTION CalculateUsedAmountInProductionAndPackingList(StorageLocationId INT, StorageAreaId INT) RETURNS DECIMAL(19,6) READS SQL DATA
RETURN IFNULL((SELECT SUM(s.AmountInUseAmount) FROM Stock s WHERE s.StorageLocationId = StorageLocationId AND s.StorageAreaId = StorageAreaId), 0);

-- A link of an order position with an indent position's (or finishing's) management data, as
-- the reservation writes it.
ALTER TABLE LinkOrderPositionIndentManagementData ADD COLUMN IF NOT EXISTS IndentManagerBettermentDataItemId CHAR(36) NULL,
    ADD COLUMN IF NOT EXISTS JobReference NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS DeliveryNotice TEXT NULL,
    ADD COLUMN IF NOT EXISTS ContactNotice TEXT NULL,
    ADD COLUMN IF NOT EXISTS IndentAdministrativeUserId BIGINT NULL;

DELIMITER //
-- The orders with positions linked to indent positions (ids joined by commas).
CREATE OR REPLACE PROCEDURE CSLA_OrderIds_GetByIndentPositionIds(IN IndentPositionList TEXT)
BEGIN
    SELECT DISTINCT op.OrderId FROM LinkOrderPositionIndentManagementData l
        INNER JOIN IndentManagerPositionData d ON d.IndentManagerPositionDataId = l.IndentManagerPositionDataId
        INNER JOIN OrderPosition op ON op.OrderPositionId = l.OrderPositionId
    WHERE FIND_IN_SET(d.IndentPositionId, IndentPositionList) > 0
    ORDER BY op.OrderId;
END//
DELIMITER ;

-- The open positions of open orders per indent reservation (the automatic receipt of a variant
-- spreads the received quantity over them): the position's ordered and received totals and the
-- reservation's ordered (with extra) and received quantities, with the indent's number and dates.
CREATE OR REPLACE VIEW OpenOrderPostionsView AS
SELECT o.OrderId, p.OrderPositionId, p.OrderedQuantityAmount AS TotalOrderedQuantityAmount, p.OrderedQuantityUnit AS TotalOrderedQuantityUnit,
    p.DeliveredQuantityAmount AS TotalReceiptQuantityAmount, p.DeliveredQuantityUnit AS TotalReceiptQuantityUnit,
    p.LinkArticleColorSizeId, p.HandleLacs, p.ArticleName, o.OrderNumber, i.IndentNumberPrefix, i.IndentNumber, i.IndentNumberSuffix,
    i.CustomerName, i.WishDeliveryDate AS IndentWishDeliveryDate, i.DateInsert AS IndentInsertDate, o.StorageLocationId,
    r.OrderedQuantityAmount + r.OrderedQuantityExtraAmount AS IndentOrderedQuantityAmount, r.OrderedQuantityUnit AS IndentOrderedQuantityUnit,
    r.ReceivedQuantityAmount AS IndentReceiptQuantityAmount, r.ReceivedQuantityUnit AS IndentReceiptQuantityUnit,
    r.IndentManagerPositionDataId, r.IndentManagerBettermentDataId
FROM LinkOrderPositionIndentManagementData r INNER JOIN OrderPosition p ON p.OrderPositionId = r.OrderPositionId
    INNER JOIN [Order] o ON o.OrderId = p.OrderId
    LEFT JOIN IndentManagerPositionData d ON d.IndentManagerPositionDataId = r.IndentManagerPositionDataId
    LEFT JOIN IndentPosition ip ON ip.IndentPositionId = d.IndentPositionId
    LEFT JOIN Indent i ON i.IndentId = ip.IndentId
WHERE o.IsComplete = 0 AND o.isChanceled = 0 AND p.DeliveredQuantityAmount < p.OrderedQuantityAmount;

DELIMITER //
-- The packing list made for an order (a cancelled order cancels it; a betterment order is received
-- only once it is delivered): the newest not cancelled one, read as by its id (none: no rows).
CREATE OR REPLACE PROCEDURE CSLA_PackingList_GetByOrderId(IN OrderId BIGINT)
BEGIN
    DECLARE id BIGINT;
    SELECT MAX(p.PackingListId) INTO id FROM PackingList p WHERE p.OrderId = OrderId AND p.IsCanceled = 0;
    CALL CSLA_PackingList_GetDetailsById(id);
END//
DELIMITER ;
