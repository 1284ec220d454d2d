-- Purchasing and stock of the company database (jobs E1-E7), written from their callers in 004
-- (Models/StockManagement, OrderManagement, ProductionManagement, Factories, Commands). Re-runnable.
SET sql_mode = CONCAT(@@sql_mode, ',MSSQL');

-- Articles: only base articles are listed to order (the articles part keeps the rest).
ALTER TABLE Article ADD COLUMN IF NOT EXISTS IsBase BOOLEAN NOT NULL DEFAULT 1;
-- Article names are joined by [ArticleLanguage].[Language] (the two-letter language).
ALTER TABLE ArticleLanguage ADD COLUMN IF NOT EXISTS [Language] VARCHAR(15) AS (LanguageId) VIRTUAL;

-- Indents as the lists of what to order read them (owned by tenders/indents, created here as
-- purchasing needs them; the owner extends them).
CREATE TABLE IF NOT EXISTS Indent (
    IndentId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY
);
ALTER TABLE Indent ADD COLUMN IF NOT EXISTS StorageLocationId INT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CustomerName NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS IndentNumberPrefix NVARCHAR(30) NULL,
    ADD COLUMN IF NOT EXISTS IndentNumber BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IndentNumberSuffix NVARCHAR(30) NULL,
    ADD COLUMN IF NOT EXISTS IndentCategoriesId INT NULL,
    ADD COLUMN IF NOT EXISTS WishDeliveryDate DATETIME NULL,
    ADD COLUMN IF NOT EXISTS DepositBlocked BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS DepositManualUnblocked BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IsClosed BOOLEAN NOT NULL DEFAULT 0;

CREATE TABLE IF NOT EXISTS IndentPosition (
    IndentPositionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY
);
ALTER TABLE IndentPosition ADD COLUMN IF NOT EXISTS IndentId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ArticleId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS LinkArticleColorSizeId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SupplierId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS StockType BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DirectDispatch BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS HaveSubArticle BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IsProductionArticle BOOLEAN NOT NULL DEFAULT 0;

CREATE TABLE IF NOT EXISTS IndentManagerPositionData (
    IndentManagerPositionDataId CHAR(36) NOT NULL PRIMARY KEY
);
ALTER TABLE IndentManagerPositionData ADD COLUMN IF NOT EXISTS IndentPositionId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS LinkArticleColorSizeId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ArticleQuantityMissingAmount DECIMAL(19,6) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ArticleQuantityMissingUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS ArticleQuantityOrderedAmount DECIMAL(19,6) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ArticleQuantityOrderedUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS ArticleQuantityReservatedAmount DECIMAL(19,6) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ArticleQuantityReservatedUnit VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS IsClosed BOOLEAN NOT NULL DEFAULT 0;

-- Stock: one row per storage area and article variant (HandleLACS: the handled variant, 0 = none);
-- QuantityTotal is on the area, AmountInUse of it is reserved.
CREATE TABLE IF NOT EXISTS Stock (
    StockId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    StorageLocationId INT NOT NULL,
    StorageAreaId INT NOT NULL,
    LinkArticleColorSizeId BIGINT NOT NULL,
    HandleLACS BIGINT NOT NULL DEFAULT 0,
    QuantityTotalAmount DECIMAL(19,6) NOT NULL DEFAULT 0,
    QuantityTotalUnit VARCHAR(20) NULL,
    AmountInUseAmount DECIMAL(19,6) NOT NULL DEFAULT 0,
    AmountInUseUnit VARCHAR(20) NULL,
    KEY IX_Stock_Lacs (LinkArticleColorSizeId, StorageLocationId)
);

-- E2 Purchase orders.
CREATE TABLE IF NOT EXISTS [Order] (
    OrderId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PrimaryReferenceTypeId INT NOT NULL DEFAULT 0,
    TargetId BIGINT NOT NULL DEFAULT 0,
    StorageLocationId INT NOT NULL DEFAULT 0,
    OrderNumber NVARCHAR(80) NULL,
    OrderDate DATETIME NULL,
    IsComplete BOOLEAN NOT NULL DEFAULT 0,
    UpdateTime DATETIME NULL,
    SupplierCreditorNumber BIGINT NOT NULL DEFAULT 0,
    Notice TEXT NULL,
    DeliveryTermId BIGINT NULL,
    DeliveryTermShow NVARCHAR(10) NULL,
    DeliveryTermDescription NVARCHAR(200) NULL,
    DispatchTypeId BIGINT NULL,
    DispatchTypeShow NVARCHAR(200) NULL,
    DispatchTypeDescription NVARCHAR(200) NULL,
    HeaderText TEXT NULL,
    FooterText TEXT NULL,
    InternOrderNotice TEXT NULL,
    BuyingPriceTotal DECIMAL(19,4) NOT NULL DEFAULT 0,
    hasBeenPrinted BOOLEAN NOT NULL DEFAULT 0,
    WishDeliveryDate DATETIME NULL,
    isDirectDispatch BOOLEAN NOT NULL DEFAULT 0,
    isChanceled BOOLEAN NOT NULL DEFAULT 0,
    Initial NVARCHAR(5) NULL,
    FirstName NVARCHAR(75) NULL,
    LastName NVARCHAR(75) NULL,
    DispatchTargetId BIGINT NOT NULL DEFAULT 0,
    DisptachPrimaryReferenceType INT NOT NULL DEFAULT 0,
    BelongsToOrderId TEXT NULL,
    BelongsToOrderNumber TEXT NULL,
    SourcePrimaryReferenceType INT NOT NULL DEFAULT 0,
    SourcePrimaryId BIGINT NOT NULL DEFAULT 0,
    SupplierDate DATETIME NULL,
    IsStockOrder BOOLEAN NOT NULL DEFAULT 0,
    ClosingDate DATETIME NULL,
    IncomingDate DATETIME NULL,
    SendingOutDate DATETIME NULL,
    OwnOrderNumber NVARCHAR(80) NULL,
    ProformaNumber NVARCHAR(80) NULL,
    SupplierInvoiceNumber NVARCHAR(80) NULL,
    AdditionalCostText NVARCHAR(80) NULL,
    AdditionalCostCurrency NVARCHAR(20) NULL,
    AdditionalCostValue NVARCHAR(80) NULL,
    CurrencyFactor DECIMAL(10,4) NOT NULL DEFAULT 1,
    CurrencyShow NVARCHAR(10) NULL,
    CurrencyId BIGINT NOT NULL DEFAULT 0,
    [TIMESTAMP] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER Order_Insert BEFORE INSERT ON [Order] FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Order_Update BEFORE UPDATE ON [Order] FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

CREATE TABLE IF NOT EXISTS OrderPosition (
    OrderPositionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    OrderId BIGINT NOT NULL,
    ArticleId BIGINT NOT NULL DEFAULT 0,
    LinkArticleColorSizeId BIGINT NOT NULL DEFAULT 0,
    HandleLacs BIGINT NOT NULL DEFAULT 0,
    ArticleDescription TEXT NULL,
    ArticleName TEXT NULL,
    ArticleNumber NVARCHAR(40) NULL,
    ArticleOrderText TEXT NULL,
    BuyingPriceTotal DECIMAL(19,4) NOT NULL DEFAULT 0,
    ColorId BIGINT NOT NULL DEFAULT 0,
    ColorName NVARCHAR(255) NULL,
    SizeId BIGINT NOT NULL DEFAULT 0,
    SizeName NVARCHAR(255) NULL,
    ContainsBetterment BOOLEAN NOT NULL DEFAULT 0,
    EarlyDeliveryDate DATETIME NULL,
    LatestDeliveryDate DATETIME NULL,
    WhoIsTheSupplier NVARCHAR(255) NULL,
    IsClosed BOOLEAN NOT NULL DEFAULT 0,
    CustomerToAppoint BOOLEAN NOT NULL DEFAULT 0,
    ToHoldOutForCustomer BOOLEAN NOT NULL DEFAULT 0,
    IsTemp BOOLEAN NOT NULL DEFAULT 0,
    RelayEK TEXT NULL,
    BuyingPriceBaseQuantityAmount DECIMAL(19,6) NULL,
    BuyingPriceBaseQuantityUnit VARCHAR(20) NULL,
    DeliveredQuantityAmount DECIMAL(19,6) NOT NULL DEFAULT 0,
    DeliveredQuantityUnit VARCHAR(20) NULL,
    OrderedQuantityAmount DECIMAL(19,6) NOT NULL DEFAULT 0,
    OrderedQuantityUnit VARCHAR(20) NULL,
    PurchaseOrderBaseQuantityAmount DECIMAL(19,6) NULL,
    PurchaseOrderBaseQuantityUnit VARCHAR(20) NULL,
    MinimumPurchaseOrderQuantityAmount DECIMAL(19,6) NULL,
    MinimumPurchaseOrderQuantityUnit VARCHAR(20) NULL,
    [TIMESTAMP] BINARY(8) NULL,
    KEY IX_OrderPosition_Order (OrderId)
);
CREATE OR REPLACE TRIGGER OrderPosition_Insert BEFORE INSERT ON OrderPosition FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER OrderPosition_Update BEFORE UPDATE ON OrderPosition FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

-- E1 Stock articles to order: per minimum stock amount of a variant at a location, what is missing
-- to it after the stock on hand and the open quantities of open orders.
CREATE OR REPLACE VIEW ArticleToOrderForStock AS
SELECT
    m.StorageLocationId, m.LinkArticleColorSizeId, l.ArticleId, l.ColorId, l.SizeId,
    a.ArticleNumber, a.MyArticleNumber, a.StockType,
    (SELECT al.Value FROM ArticleLanguage al WHERE al.ArticleId = a.ArticleId AND al.ArticleLanguageTypeId = 1 LIMIT 1) AS ArticleName,
    (SELECT c.Value FROM ColorLanguage c WHERE c.ColorId = l.ColorId LIMIT 1) AS ColorName,
    (SELECT s.Value FROM SizeLanguage s WHERE s.SizeId = l.SizeId LIMIT 1) AS SizeName,
    IFNULL((SELECT ls.SourceId FROM LinkSupplier ls WHERE ls.TargetId = a.ArticleId AND ls.PrimaryReferenceTypeId = 8 AND ls.IsMain = 1 LIMIT 1), 0) AS SupplierId,
    m.QuantityAmount
        - IFNULL((SELECT SUM(st.QuantityTotalAmount) FROM Stock st WHERE st.LinkArticleColorSizeId = m.LinkArticleColorSizeId AND st.StorageLocationId = m.StorageLocationId), 0)
        - IFNULL((SELECT SUM(op.OrderedQuantityAmount - op.DeliveredQuantityAmount) FROM OrderPosition op INNER JOIN [Order] o ON o.OrderId = op.OrderId
                  WHERE op.LinkArticleColorSizeId = m.LinkArticleColorSizeId AND o.StorageLocationId = m.StorageLocationId AND o.IsComplete = 0 AND o.isChanceled = 0), 0) AS QuantityToOrderAmount,
    m.QuantityUnit AS QuantityToOrderUnit,
    a.PurchaseOrderBaseQuantityAmount, a.PurchaseOrderBaseQuantityUnit
FROM ArticleMinimumAmount m
    INNER JOIN LinkArticleColorSize l ON l.LinkArticleColorSizeId = m.LinkArticleColorSizeId
    INNER JOIN Article a ON a.ArticleId = l.ArticleId
WHERE a.IsActive = 1 AND a.IsTemp = 0
    AND m.QuantityAmount
        - IFNULL((SELECT SUM(st.QuantityTotalAmount) FROM Stock st WHERE st.LinkArticleColorSizeId = m.LinkArticleColorSizeId AND st.StorageLocationId = m.StorageLocationId), 0)
        - IFNULL((SELECT SUM(op.OrderedQuantityAmount - op.DeliveredQuantityAmount) FROM OrderPosition op INNER JOIN [Order] o ON o.OrderId = op.OrderId
                  WHERE op.LinkArticleColorSizeId = m.LinkArticleColorSizeId AND o.StorageLocationId = m.StorageLocationId AND o.IsComplete = 0 AND o.isChanceled = 0), 0) > 0;
