-- Indent processing, fast booking and reservations of the company database, written from
-- their callers in the Library (Commands/Factories, Commands/IndentManagement). Re-runnable. The stock,
-- packing and delivery tables come from later files: only functions and procedures use them here.
SET sql_mode = CONCAT(@@sql_mode, ',MSSQL');

DELIMITER //

-- The free stock of a variant at a storage location: what its areas hold less what open indents
-- of that location have reserved. The code calls it CalculateStockAmountFreeByLinkArticleColorSizeIdStorageLocationId,
-- longer than MariaDB's 64 characters, so it bears the first 64 of them.
CREATE OR REPLACE FUNCTION CalculateStockAmountFreeByLinkArticleColorSizeIdStorageLocationI(LinkArticleColorSizeId BIGINT, StorageLocationId INT)
RETURNS DECIMAL(19,6) READS SQL DATA
BEGIN
    RETURN IFNULL((SELECT SUM(s.QuantityTotalAmount) FROM Stock s
            WHERE s.LinkArticleColorSizeId = LinkArticleColorSizeId AND s.StorageLocationId = StorageLocationId AND s.HandleLACS = 0), 0)
        - IFNULL((SELECT SUM(d.ArticleQuantityReservatedAmount) FROM IndentManagerPositionData d
            INNER JOIN IndentPosition p ON p.IndentPositionId = d.IndentPositionId INNER JOIN Indent i ON i.IndentId = p.IndentId
            WHERE d.LinkArticleColorSizeId = LinkArticleColorSizeId AND d.IsClosed = 0 AND i.StorageLocationId = StorageLocationId), 0);
END//

DELIMITER ;
