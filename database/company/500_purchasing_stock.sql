-- Purchasing and stock of the company database, written from their callers in the Library
-- (Models/StockManagement, OrderManagement, ProductionManagement, Factories, Commands). Re-runnable.
SET sql_mode = CONCAT(@@sql_mode, ',MSSQL');

-- Articles: only base articles are listed to order (the articles part keeps the rest).
ALTER TABLE Article ADD COLUMN IF NOT EXISTS IsBase BOOLEAN NOT NULL DEFAULT 1;
-- Article names are joined by [ArticleLanguage].[Language] (the two-letter language).
ALTER TABLE ArticleLanguage ADD COLUMN IF NOT EXISTS [Language] VARCHAR(15) AS (LanguageId) VIRTUAL;

-- Indents as the lists of what to order read them (the tender/indent area creates these tables).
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

ALTER TABLE IndentPosition ADD COLUMN IF NOT EXISTS IndentId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ArticleId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS LinkArticleColorSizeId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SupplierId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS StockType BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS DirectDispatch BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS HaveSubArticle BOOLEAN NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IsProductionArticle BOOLEAN NOT NULL DEFAULT 0;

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

-- Purchase orders.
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

-- Stock articles to order: per minimum stock amount of a variant at a location, what is missing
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

-- The addresses an order (and a delivery note) was written to, by owner.
CREATE TABLE IF NOT EXISTS OrderDeliveryNoteAddress (
    OrderDeliveryNoteAddressId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    OwnerId BIGINT NOT NULL,
    OwnerType INT NOT NULL,
    PostAddressAddressId BIGINT NULL, PostAddressCompanyName NVARCHAR(75) NULL, PostAddressCompanyNameAffex NVARCHAR(75) NULL,
    PostAddressLine1 NVARCHAR(255) NULL, PostAddressLine2 NVARCHAR(255) NULL, PostAddressLine3 NVARCHAR(255) NULL,
    PostAddressPostCode NVARCHAR(15) NULL, PostAddressCity NVARCHAR(75) NULL, PostAddressCountryId INT NOT NULL DEFAULT 0,
    PostAddressGender VARCHAR(10) NULL, PostAddressSalutation NVARCHAR(20) NULL, PostAddressAlternativSalutation TEXT NULL,
    PostAddressFirstName NVARCHAR(75) NULL, PostAddressLastName NVARCHAR(75) NULL, PostAddressInitials NVARCHAR(20) NULL,
    PostAddressLanguage VARCHAR(15) NULL, PostAddressPhoneNumberValue NVARCHAR(75) NULL, PostAddressFaxNumberValue NVARCHAR(75) NULL,
    PostAddressEMailValue NVARCHAR(75) NULL,
    DispatchAddressAddressId BIGINT NULL, DispatchAddressCompanyName NVARCHAR(75) NULL, DispatchAddressCompanyNameAffex NVARCHAR(75) NULL,
    DispatchAddressLine1 NVARCHAR(255) NULL, DispatchAddressLine2 NVARCHAR(255) NULL, DispatchAddressLine3 NVARCHAR(255) NULL,
    DispatchAddressPostCode NVARCHAR(15) NULL, DispatchAddressCity NVARCHAR(75) NULL, DispatchAddressCountryId INT NOT NULL DEFAULT 0,
    DispatchAddressDispatchTip NVARCHAR(200) NULL, DispatchAddressUstId NVARCHAR(20) NULL,
    DispatchAddressGender VARCHAR(10) NULL, DispatchAddressSalutation NVARCHAR(20) NULL, DispatchAddressAlternativSalutation TEXT NULL,
    DispatchAddressFirstName NVARCHAR(75) NULL, DispatchAddressLastName NVARCHAR(75) NULL, DispatchAddressInitials NVARCHAR(20) NULL,
    DispatchAddressLanguage VARCHAR(15) NULL, DispatchAddressPhoneNumberValue NVARCHAR(75) NULL, DispatchAddressFaxNumberValue NVARCHAR(75) NULL,
    DispatchAddressEMailValue NVARCHAR(75) NULL,
    KEY IX_OrderDeliveryNoteAddress_Owner (OwnerId, OwnerType)
);

-- Betterments of order positions, reservations of indent quantities on order positions and the
-- payment modes of an order (read with the order).
CREATE TABLE IF NOT EXISTS OrderBetterment (OrderBettermentId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, OrderPositionId BIGINT NOT NULL, KEY IX_OrderBetterment_Position (OrderPositionId));
CREATE TABLE IF NOT EXISTS LinkOrderPositionIndentManagementData (
    LinkOrderPositionIndentManagementDataId CHAR(36) NOT NULL PRIMARY KEY,
    IndentManagerPositionDataId CHAR(36) NULL,
    IndentManagerBettermentDataId CHAR(36) NULL,
    OrderPositionId BIGINT NOT NULL,
    OrderedQuantityAmount DECIMAL(19,6) NOT NULL DEFAULT 0,
    OrderedQuantityUnit VARCHAR(20) NULL,
    ReceivedQuantityAmount DECIMAL(19,6) NOT NULL DEFAULT 0,
    ReceivedQuantityUnit VARCHAR(20) NULL,
    [TIMESTAMP] BINARY(8) NULL,
    OrderedQuantityExtraAmount DECIMAL(19,6) NOT NULL DEFAULT 0,
    OrderedQuantityExtraUnit VARCHAR(20) NULL,
    KEY IX_LinkOrderPositionIndentManagementData_Position (OrderPositionId)
);
CREATE OR REPLACE TRIGGER LinkOrderPositionIndentManagementData_Insert BEFORE INSERT ON LinkOrderPositionIndentManagementData FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER LinkOrderPositionIndentManagementData_Update BEFORE UPDATE ON LinkOrderPositionIndentManagementData FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS OrderPaymentMode (OrderPaymentModeId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, OrderId BIGINT NOT NULL, PaymentModeId BIGINT NULL, KEY IX_OrderPaymentMode_Order (OrderId));

DELIMITER //
-- A new order without a number is numbered by its id.
CREATE OR REPLACE PROCEDURE CSLA_Order_Insert(IN PrimaryReferenceTypeId INT, IN TargetId BIGINT, IN StorageLocationId INT,
    IN OrderNumber NVARCHAR(80), IN SupplierCreditorNumber BIGINT, IN Notice TEXT, IN DeliveryTermId BIGINT, IN DeliveryTermShow NVARCHAR(10),
    IN DeliveryTermDescription NVARCHAR(200), IN DispatchTypeId BIGINT, IN DispatchTypeShow NVARCHAR(200), IN DispatchTypeDescription NVARCHAR(200),
    IN FooterText TEXT, IN HeaderText TEXT, IN InternOrderNotice TEXT, IN BuyingPriceTotal DECIMAL(19,4), IN hasBeenPrinted BOOLEAN,
    IN WishDeliveryDate DATETIME, IN isDirectDispatch BOOLEAN, IN Initial NVARCHAR(5), IN FirstName NVARCHAR(75), IN LastName NVARCHAR(75),
    IN DispatchTargetId BIGINT, IN DisptachPrimaryReferenceType INT, IN BelongsToOrderId TEXT, IN BelongsToOrderNumber TEXT,
    IN SourcePrimaryReferenceType INT, IN SourcePrimaryId BIGINT, IN SupplierDate DATETIME, IN IsStockOrder BOOLEAN, IN ClosingDate DATETIME,
    IN IncomingDate DATETIME, IN SendingOutDate DATETIME, IN OwnOrderNumber NVARCHAR(80), IN ProformaNumber NVARCHAR(80),
    IN SupplierInvoiceNumber NVARCHAR(80), IN AdditionalCostText NVARCHAR(80), IN AdditionalCostCurrency NVARCHAR(20),
    IN AdditionalCostValue NVARCHAR(80), IN CurrencyFactor DECIMAL(10,4), IN CurrencyShow NVARCHAR(10), IN CurrencyId BIGINT,
    OUT NewOrderId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    INSERT INTO [Order] (PrimaryReferenceTypeId, TargetId, StorageLocationId, OrderNumber, OrderDate, UpdateTime, SupplierCreditorNumber, Notice,
        DeliveryTermId, DeliveryTermShow, DeliveryTermDescription, DispatchTypeId, DispatchTypeShow, DispatchTypeDescription, FooterText, HeaderText,
        InternOrderNotice, BuyingPriceTotal, hasBeenPrinted, WishDeliveryDate, isDirectDispatch, Initial, FirstName, LastName, DispatchTargetId,
        DisptachPrimaryReferenceType, BelongsToOrderId, BelongsToOrderNumber, SourcePrimaryReferenceType, SourcePrimaryId, SupplierDate, IsStockOrder,
        ClosingDate, IncomingDate, SendingOutDate, OwnOrderNumber, ProformaNumber, SupplierInvoiceNumber, AdditionalCostText, AdditionalCostCurrency,
        AdditionalCostValue, CurrencyFactor, CurrencyShow, CurrencyId)
    VALUES (PrimaryReferenceTypeId, TargetId, StorageLocationId, OrderNumber, NOW(), NOW(), SupplierCreditorNumber, Notice,
        DeliveryTermId, DeliveryTermShow, DeliveryTermDescription, DispatchTypeId, DispatchTypeShow, DispatchTypeDescription, FooterText, HeaderText,
        InternOrderNotice, BuyingPriceTotal, hasBeenPrinted, WishDeliveryDate, isDirectDispatch, Initial, FirstName, LastName, DispatchTargetId,
        DisptachPrimaryReferenceType, BelongsToOrderId, BelongsToOrderNumber, SourcePrimaryReferenceType, SourcePrimaryId, SupplierDate, IsStockOrder,
        ClosingDate, IncomingDate, SendingOutDate, OwnOrderNumber, ProformaNumber, SupplierInvoiceNumber, AdditionalCostText, AdditionalCostCurrency,
        AdditionalCostValue, CurrencyFactor, CurrencyShow, CurrencyId);
    SET NewOrderId = LAST_INSERT_ID();
    UPDATE [Order] o SET o.OrderNumber = CAST(NewOrderId AS CHAR) WHERE o.OrderId = NewOrderId AND IFNULL(o.OrderNumber, '') = '';
    SELECT o.[TIMESTAMP] INTO NewTIMESTAMP FROM [Order] o WHERE o.OrderId = NewOrderId;
END//

CREATE OR REPLACE PROCEDURE CSLA_Order_Update(IN OrderId BIGINT, IN [TIMESTAMP] BINARY(8), IN BelongsToOrderId TEXT, IN BelongsToOrderNumber TEXT,
    IN BuyingPriceTotal DECIMAL(19,4), IN DeliveryTermDescription NVARCHAR(200), IN DeliveryTermId BIGINT, IN DeliveryTermShow NVARCHAR(10),
    IN DispatchTargetId BIGINT, IN DispatchTypeDescription NVARCHAR(200), IN DispatchTypeId BIGINT, IN DispatchTypeShow NVARCHAR(200),
    IN DisptachPrimaryReferenceType INT, IN FirstName NVARCHAR(75), IN FooterText TEXT, IN HeaderText TEXT, IN Initial NVARCHAR(5),
    IN InternOrderNotice TEXT, IN IsComplete BOOLEAN, IN LastName NVARCHAR(75), IN Notice TEXT, IN OrderDate DATETIME, IN OrderNumber NVARCHAR(80),
    IN PrimaryReferenceTypeId INT, IN StorageLocationId INT, IN TargetId BIGINT, IN WishDeliveryDate DATETIME, IN hasBeenPrinted BOOLEAN,
    IN isChanceled BOOLEAN, IN isDirectDispatch BOOLEAN, IN SupplierDate DATETIME, IN ClosingDate DATETIME, IN IncomingDate DATETIME,
    IN SendingOutDate DATETIME, IN OwnOrderNumber NVARCHAR(80), IN ProformaNumber NVARCHAR(80), IN SupplierInvoiceNumber NVARCHAR(80),
    IN AdditionalCostText NVARCHAR(80), IN AdditionalCostCurrency NVARCHAR(20), IN AdditionalCostValue NVARCHAR(80), IN CurrencyFactor DECIMAL(10,4),
    IN CurrencyShow NVARCHAR(10), IN CurrencyId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    UPDATE [Order] o SET o.BelongsToOrderId = BelongsToOrderId, o.BelongsToOrderNumber = BelongsToOrderNumber, o.BuyingPriceTotal = BuyingPriceTotal,
        o.DeliveryTermDescription = DeliveryTermDescription, o.DeliveryTermId = DeliveryTermId, o.DeliveryTermShow = DeliveryTermShow,
        o.DispatchTargetId = DispatchTargetId, o.DispatchTypeDescription = DispatchTypeDescription, o.DispatchTypeId = DispatchTypeId,
        o.DispatchTypeShow = DispatchTypeShow, o.DisptachPrimaryReferenceType = DisptachPrimaryReferenceType, o.FirstName = FirstName,
        o.FooterText = FooterText, o.HeaderText = HeaderText, o.Initial = Initial, o.InternOrderNotice = InternOrderNotice, o.IsComplete = IsComplete,
        o.LastName = LastName, o.Notice = Notice, o.OrderDate = OrderDate, o.OrderNumber = OrderNumber, o.PrimaryReferenceTypeId = PrimaryReferenceTypeId,
        o.StorageLocationId = StorageLocationId, o.TargetId = TargetId, o.WishDeliveryDate = WishDeliveryDate, o.hasBeenPrinted = hasBeenPrinted,
        o.isChanceled = isChanceled, o.isDirectDispatch = isDirectDispatch, o.SupplierDate = SupplierDate, o.ClosingDate = ClosingDate,
        o.IncomingDate = IncomingDate, o.SendingOutDate = SendingOutDate, o.OwnOrderNumber = OwnOrderNumber, o.ProformaNumber = ProformaNumber,
        o.SupplierInvoiceNumber = SupplierInvoiceNumber, o.AdditionalCostText = AdditionalCostText, o.AdditionalCostCurrency = AdditionalCostCurrency,
        o.AdditionalCostValue = AdditionalCostValue, o.CurrencyFactor = CurrencyFactor, o.CurrencyShow = CurrencyShow, o.CurrencyId = CurrencyId,
        o.UpdateTime = NOW()
    WHERE o.OrderId = OrderId AND o.[TIMESTAMP] = [TIMESTAMP];
    SELECT o.[TIMESTAMP] INTO NewTIMESTAMP FROM [Order] o WHERE o.OrderId = OrderId;
END//

-- An order with its positions, betterments, reservations, addresses and payment modes.
CREATE OR REPLACE PROCEDURE CSLA_Order_GetById(IN OrderId BIGINT)
BEGIN
    SELECT o.* FROM [Order] o WHERE o.OrderId = OrderId;
    SELECT p.*, l.ArticleId FROM OrderPosition p LEFT JOIN LinkArticleColorSize l ON l.LinkArticleColorSizeId = p.LinkArticleColorSizeId
        WHERE p.OrderId = OrderId ORDER BY p.OrderPositionId;
    SELECT b.* FROM OrderBetterment b INNER JOIN OrderPosition p ON p.OrderPositionId = b.OrderPositionId WHERE p.OrderId = OrderId;
    SELECT r.LinkOrderPositionIndentManagementDataId, r.IndentManagerPositionDataId, r.IndentManagerBettermentDataId, r.OrderPositionId,
        r.OrderedQuantityAmount, r.OrderedQuantityUnit, r.ReceivedQuantityAmount, r.ReceivedQuantityUnit, r.[TIMESTAMP],
        i.CustomerName, i.IndentNumberPrefix, i.IndentNumber, i.IndentNumberSuffix, i.IndentId, ip.IndentPositionId, 0, ip.StockType,
        r.OrderedQuantityExtraAmount, r.OrderedQuantityExtraUnit, NULL, NULL, NULL, NULL
    FROM LinkOrderPositionIndentManagementData r INNER JOIN OrderPosition p ON p.OrderPositionId = r.OrderPositionId
        LEFT JOIN IndentManagerPositionData d ON d.IndentManagerPositionDataId = r.IndentManagerPositionDataId
        LEFT JOIN IndentPosition ip ON ip.IndentPositionId = d.IndentPositionId
        LEFT JOIN Indent i ON i.IndentId = ip.IndentId
    WHERE p.OrderId = OrderId;
    SELECT a.* FROM OrderDeliveryNoteAddress a WHERE a.OwnerId = OrderId AND a.OwnerType = 7;
    SELECT m.* FROM OrderPaymentMode m WHERE m.OrderId = OrderId;
END//

CREATE OR REPLACE PROCEDURE CSLA_OrderPosition_Insert(IN ArticleDescription TEXT, IN ArticleName TEXT, IN ArticleNumber NVARCHAR(40),
    IN ArticleOrderText TEXT, IN BuyingPriceTotal DECIMAL(16,6), IN ColorId BIGINT, IN ColorName NVARCHAR(255), IN ContainsBetterment BOOLEAN,
    IN EarlyDeliveryDate DATETIME, IN HandleLacs BIGINT, IN LatestDeliveryDate DATETIME, IN LinkArticleColorSizeId BIGINT, IN OrderId BIGINT,
    IN SizeId BIGINT, IN SizeName NVARCHAR(255), IN WhoIsTheSupplier NVARCHAR(255), IN CustomerToAppoint BOOLEAN, IN ToHoldOutForCustomer BOOLEAN,
    IN IsTemp BOOLEAN, IN RelayEK TEXT,
    IN BuyingPriceBaseQuantityAmount DECIMAL(19,6), IN BuyingPriceBaseQuantityUnit VARCHAR(20), IN DeliveredQuantityAmount DECIMAL(19,6),
    IN DeliveredQuantityUnit VARCHAR(20), IN OrderedQuantityAmount DECIMAL(19,6), IN OrderedQuantityUnit VARCHAR(20),
    IN PurchaseOrderBaseQuantityAmount DECIMAL(19,6), IN PurchaseOrderBaseQuantityUnit VARCHAR(20),
    IN MinimumPurchaseOrderQuantityAmount DECIMAL(19,6), IN MinimumPurchaseOrderQuantityUnit VARCHAR(20),
    OUT NewOrderPositionId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    INSERT INTO OrderPosition (OrderId, LinkArticleColorSizeId, HandleLacs, ArticleDescription, ArticleName, ArticleNumber, ArticleOrderText,
        BuyingPriceTotal, ColorId, ColorName, SizeId, SizeName, ContainsBetterment, EarlyDeliveryDate, LatestDeliveryDate, WhoIsTheSupplier,
        CustomerToAppoint, ToHoldOutForCustomer, IsTemp, RelayEK, BuyingPriceBaseQuantityAmount, BuyingPriceBaseQuantityUnit,
        DeliveredQuantityAmount, DeliveredQuantityUnit, OrderedQuantityAmount, OrderedQuantityUnit, PurchaseOrderBaseQuantityAmount,
        PurchaseOrderBaseQuantityUnit, MinimumPurchaseOrderQuantityAmount, MinimumPurchaseOrderQuantityUnit)
    VALUES (OrderId, LinkArticleColorSizeId, HandleLacs, ArticleDescription, ArticleName, ArticleNumber, ArticleOrderText,
        BuyingPriceTotal, ColorId, ColorName, SizeId, SizeName, ContainsBetterment, EarlyDeliveryDate, LatestDeliveryDate, WhoIsTheSupplier,
        CustomerToAppoint, ToHoldOutForCustomer, IsTemp, RelayEK, BuyingPriceBaseQuantityAmount, BuyingPriceBaseQuantityUnit,
        IFNULL(DeliveredQuantityAmount, 0), DeliveredQuantityUnit, IFNULL(OrderedQuantityAmount, 0), OrderedQuantityUnit, PurchaseOrderBaseQuantityAmount,
        PurchaseOrderBaseQuantityUnit, MinimumPurchaseOrderQuantityAmount, MinimumPurchaseOrderQuantityUnit);
    SET NewOrderPositionId = LAST_INSERT_ID();
    SELECT p.[TIMESTAMP] INTO NewTIMESTAMP FROM OrderPosition p WHERE p.OrderPositionId = NewOrderPositionId;
END//

CREATE OR REPLACE PROCEDURE CSLA_OrderPosition_Update(IN OrderPositionId BIGINT, IN [TIMESTAMP] BINARY(8), IN ArticleDescription TEXT,
    IN ArticleName TEXT, IN ArticleNumber NVARCHAR(40), IN ArticleOrderText TEXT, IN BuyingPriceTotal DECIMAL(16,6), IN ColorId BIGINT,
    IN ColorName NVARCHAR(255), IN ContainsBetterment BOOLEAN, IN EarlyDeliveryDate DATETIME, IN HandleLacs BIGINT, IN LatestDeliveryDate DATETIME,
    IN LinkArticleColorSizeId BIGINT, IN OrderId BIGINT, IN SizeId BIGINT, IN SizeName NVARCHAR(255), IN WhoIsTheSupplier NVARCHAR(255),
    IN IsClosed BOOLEAN, IN CustomerToAppoint BOOLEAN, IN ToHoldOutForCustomer BOOLEAN, IN IsTemp BOOLEAN,
    IN BuyingPriceBaseQuantityAmount DECIMAL(19,6), IN BuyingPriceBaseQuantityUnit VARCHAR(20), IN DeliveredQuantityAmount DECIMAL(19,6),
    IN DeliveredQuantityUnit VARCHAR(20), IN OrderedQuantityAmount DECIMAL(19,6), IN OrderedQuantityUnit VARCHAR(20),
    IN PurchaseOrderBaseQuantityAmount DECIMAL(19,6), IN PurchaseOrderBaseQuantityUnit VARCHAR(20),
    IN MinimumPurchaseOrderQuantityAmount DECIMAL(19,6), IN MinimumPurchaseOrderQuantityUnit VARCHAR(20), OUT NewTIMESTAMP BINARY(8))
BEGIN
    UPDATE OrderPosition p SET p.ArticleDescription = ArticleDescription, p.ArticleName = ArticleName, p.ArticleNumber = ArticleNumber,
        p.ArticleOrderText = ArticleOrderText, p.BuyingPriceTotal = BuyingPriceTotal, p.ColorId = ColorId, p.ColorName = ColorName,
        p.ContainsBetterment = ContainsBetterment, p.EarlyDeliveryDate = EarlyDeliveryDate, p.HandleLacs = HandleLacs,
        p.LatestDeliveryDate = LatestDeliveryDate, p.LinkArticleColorSizeId = LinkArticleColorSizeId, p.OrderId = OrderId, p.SizeId = SizeId,
        p.SizeName = SizeName, p.WhoIsTheSupplier = WhoIsTheSupplier, p.IsClosed = IsClosed, p.CustomerToAppoint = CustomerToAppoint,
        p.ToHoldOutForCustomer = ToHoldOutForCustomer, p.IsTemp = IsTemp, p.BuyingPriceBaseQuantityAmount = BuyingPriceBaseQuantityAmount,
        p.BuyingPriceBaseQuantityUnit = BuyingPriceBaseQuantityUnit, p.DeliveredQuantityAmount = IFNULL(DeliveredQuantityAmount, 0),
        p.DeliveredQuantityUnit = DeliveredQuantityUnit, p.OrderedQuantityAmount = IFNULL(OrderedQuantityAmount, 0), p.OrderedQuantityUnit = OrderedQuantityUnit,
        p.PurchaseOrderBaseQuantityAmount = PurchaseOrderBaseQuantityAmount, p.PurchaseOrderBaseQuantityUnit = PurchaseOrderBaseQuantityUnit,
        p.MinimumPurchaseOrderQuantityAmount = MinimumPurchaseOrderQuantityAmount, p.MinimumPurchaseOrderQuantityUnit = MinimumPurchaseOrderQuantityUnit
    WHERE p.OrderPositionId = OrderPositionId AND p.[TIMESTAMP] = [TIMESTAMP];
    SELECT p.[TIMESTAMP] INTO NewTIMESTAMP FROM OrderPosition p WHERE p.OrderPositionId = OrderPositionId;
END//
DELIMITER ;

-- The main storage location's address (stock orders are sent to it).
INSERT INTO Address (Description, CompanyName, Gender, Line1, PostCode, City, [Language], IsMain, UpdateTime, AddressTypeId, CountryId, PrimaryReferenceTypeId)
SELECT 'Hauptlager', 'Hauptlager', 'Male', 'Lagerstraße 1', '10115', 'Berlin', 'de', 1, NOW(), 3, s.CountryId, 20
FROM StorageLocation s WHERE s.IsDefault = 1 AND NOT EXISTS (SELECT 1 FROM LinkAddress l WHERE l.TargetId = s.StorageLocationId AND l.PrimaryReferenceTypeId = 20);
INSERT INTO LinkAddress (SourceId, TargetId, PrimaryReferenceTypeId)
SELECT a.AddressId, s.StorageLocationId, 20 FROM Address a, StorageLocation s
WHERE a.PrimaryReferenceTypeId = 20 AND a.Description = 'Hauptlager' AND s.IsDefault = 1
    AND NOT EXISTS (SELECT 1 FROM LinkAddress l WHERE l.TargetId = s.StorageLocationId AND l.PrimaryReferenceTypeId = 20);

-- Order states and the state an order is in.
CREATE TABLE IF NOT EXISTS OrderState (
    OrderStateId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    OrderStateText NVARCHAR(255) NULL,
    OrderStateColor NVARCHAR(50) NULL,
    DateInsert DATETIME NULL,
    [Timestamp] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER OrderState_Insert BEFORE INSERT ON OrderState FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER OrderState_Update BEFORE UPDATE ON OrderState FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS LinkOrderOrderState (
    LinkOrderOrderStateId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    OrderId BIGINT NOT NULL,
    OrderStateId BIGINT NOT NULL,
    DateInsert DATETIME NULL,
    [TIMESTAMP] BINARY(8) NULL,
    KEY IX_LinkOrderOrderState_Order (OrderId)
);
CREATE OR REPLACE TRIGGER LinkOrderOrderState_Insert BEFORE INSERT ON LinkOrderOrderState FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER LinkOrderOrderState_Update BEFORE UPDATE ON LinkOrderOrderState FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_OrderState_Insert(IN OrderStateText NVARCHAR(255), IN OrderStateColor NVARCHAR(50), OUT [Timestamp] BINARY(8), OUT OrderStateId BIGINT)
BEGIN
    INSERT INTO OrderState (OrderStateText, OrderStateColor, DateInsert) VALUES (OrderStateText, OrderStateColor, NOW());
    SET OrderStateId = LAST_INSERT_ID();
    SELECT s.[Timestamp] INTO [Timestamp] FROM OrderState s WHERE s.OrderStateId = OrderStateId;
END//
CREATE OR REPLACE PROCEDURE CSLA_OrderState_Update(IN OrderStateId BIGINT, IN OrderStateText NVARCHAR(255), IN OrderStateColor NVARCHAR(50), IN [Timestamp] BINARY(8), OUT NewTimestamp BINARY(8))
BEGIN
    UPDATE OrderState s SET s.OrderStateText = OrderStateText, s.OrderStateColor = OrderStateColor WHERE s.OrderStateId = OrderStateId AND s.[Timestamp] = [Timestamp];
    SELECT s.[Timestamp] INTO NewTimestamp FROM OrderState s WHERE s.OrderStateId = OrderStateId;
END//
CREATE OR REPLACE PROCEDURE CSLA_OrderState_Delete(IN OrderStateId BIGINT)
BEGIN
    DELETE FROM OrderState WHERE OrderState.OrderStateId = OrderStateId;
END//
CREATE OR REPLACE PROCEDURE CSLA_LinkOrderOrderState_Insert(IN OrderId BIGINT, IN OrderStateId BIGINT, OUT [Timestamp] BINARY(8), OUT LinkOrderOrderStateId BIGINT)
BEGIN
    INSERT INTO LinkOrderOrderState (OrderId, OrderStateId, DateInsert) VALUES (OrderId, OrderStateId, NOW());
    SET LinkOrderOrderStateId = LAST_INSERT_ID();
    SELECT l.[TIMESTAMP] INTO [Timestamp] FROM LinkOrderOrderState l WHERE l.LinkOrderOrderStateId = LinkOrderOrderStateId;
END//
CREATE OR REPLACE PROCEDURE CSLA_LinkOrderOrderState_Update(IN LinkOrderOrderStateId BIGINT, IN OrderId BIGINT, IN OrderStateId BIGINT, IN [TIMESTAMP] BINARY(8), OUT NewTimestamp BINARY(8))
BEGIN
    UPDATE LinkOrderOrderState l SET l.OrderId = OrderId, l.OrderStateId = OrderStateId, l.DateInsert = NOW()
    WHERE l.LinkOrderOrderStateId = LinkOrderOrderStateId AND l.[TIMESTAMP] = [TIMESTAMP];
    SELECT l.[TIMESTAMP] INTO NewTimestamp FROM LinkOrderOrderState l WHERE l.LinkOrderOrderStateId = LinkOrderOrderStateId;
END//
CREATE OR REPLACE PROCEDURE CSLA_LinkOrderOrderState_Delete(IN LinkOrderOrderStateId BIGINT)
BEGIN
    DELETE FROM LinkOrderOrderState WHERE LinkOrderOrderState.LinkOrderOrderStateId = LinkOrderOrderStateId;
END//
DELIMITER ;

-- Warehouse: storage locations (created by tenders/indents) get their row version, hold storage
-- areas; Stock keeps per area the article variant it is reserved for and the quantity on it, and
-- StockRotation every movement.
ALTER TABLE StorageLocation ADD COLUMN IF NOT EXISTS [TIMESTAMP] BINARY(8) NULL;
CREATE OR REPLACE TRIGGER StorageLocation_Insert BEFORE INSERT ON StorageLocation FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER StorageLocation_Update BEFORE UPDATE ON StorageLocation FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
UPDATE StorageLocation SET [TIMESTAMP] = NEWROWVERSION() WHERE [TIMESTAMP] IS NULL;
ALTER TABLE ArticleLanguage ADD COLUMN IF NOT EXISTS IsBase BOOLEAN NOT NULL DEFAULT 1;

CREATE TABLE IF NOT EXISTS StorageArea (
    StorageAreaId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    StorageLocationId INT NOT NULL,
    Name NVARCHAR(80) NOT NULL,
    Notice NVARCHAR(80) NULL,
    IsActiv BOOLEAN NOT NULL DEFAULT 1,
    [Timestamp] BINARY(8) NULL,
    KEY IX_StorageArea_Location (StorageLocationId)
);
CREATE OR REPLACE TRIGGER StorageArea_Insert BEFORE INSERT ON StorageArea FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER StorageArea_Update BEFORE UPDATE ON StorageArea FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();

CREATE TABLE IF NOT EXISTS StockRotation (
    StockRotationId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    StorageLocationId INT NOT NULL,
    StorageAreaId INT NOT NULL,
    LinkArticleColorSizeId BIGINT NOT NULL,
    PrimaryReferenceTypeId INT NOT NULL,
    TargetId BIGINT NOT NULL DEFAULT 0,
    Description TEXT NULL,
    DifferenceAmount DECIMAL(19,6) NOT NULL,
    DifferenceUnit VARCHAR(20) NULL,
    NewQuantityAmount DECIMAL(19,6) NOT NULL,
    NewQuantityUnit VARCHAR(20) NULL,
    UpdateTime DATETIME NOT NULL,
    HandleLacs BIGINT NOT NULL DEFAULT 0,
    [TIMESTAMP] BINARY(8) NULL,
    KEY IX_StockRotation_Owner (TargetId, PrimaryReferenceTypeId)
);
CREATE OR REPLACE TRIGGER StockRotation_Insert BEFORE INSERT ON StockRotation FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

-- The stock of the areas, one row per area and variant held on it.
CREATE OR REPLACE VIEW StockListView AS
SELECT s.StorageLocationId, l.Name AS StorageLocationName, s.StorageAreaId, a.Name AS StorageAreaName, ar.ArticleNumber, ar.MyArticleNumber,
    s.QuantityTotalAmount AS StockAmountTotalAmount, s.QuantityTotalUnit AS StockAmountTotalUnit, a.Notice,
    s.AmountInUseAmount, s.AmountInUseUnit, s.AmountInUseAmount <> 0 AS StockIsInUse, s.LinkArticleColorSizeId, lacs.HasBetterment, s.HandleLACS,
    lacs.EanCode, lacs.ArticleId, lacs.ColorId, lacs.SizeId,
    (SELECT p.StockPrice FROM StockPrice p WHERE p.LacsId = s.LinkArticleColorSizeId AND p.IsActive = 1 ORDER BY p.StockPriceId DESC LIMIT 1) AS StockPrice
FROM Stock s
    INNER JOIN StorageArea a ON a.StorageAreaId = s.StorageAreaId
    INNER JOIN StorageLocation l ON l.StorageLocationId = s.StorageLocationId
    INNER JOIN LinkArticleColorSize lacs ON lacs.LinkArticleColorSizeId = s.LinkArticleColorSizeId
    INNER JOIN Article ar ON ar.ArticleId = lacs.ArticleId;

DELIMITER //
-- Storage areas as StorageArea reads them (by ordinal).
CREATE OR REPLACE PROCEDURE CSLA_StorageLocation_GetDetailById(IN StorageLocationId INT)
BEGIN
    SELECT l.StorageLocationId, l.Name, l.IsDefault, l.IsActiv, l.[TIMESTAMP] FROM StorageLocation l WHERE l.StorageLocationId = StorageLocationId;
    CALL _Address_GetByOwner(StorageLocationId, 20, 0);
    SELECT a.StorageAreaId, a.StorageLocationId, a.Name, a.[Timestamp], s.QuantityTotalAmount, s.QuantityTotalUnit, s.AmountInUseAmount,
        s.AmountInUseUnit, s.LinkArticleColorSizeId, s.HandleLACS, a.IsActiv, a.Notice
    FROM StorageArea a LEFT JOIN Stock s ON s.StorageAreaId = a.StorageAreaId WHERE a.StorageLocationId = StorageLocationId ORDER BY a.StorageAreaId;
    SELECT 1 FROM DUAL WHERE FALSE;
END//

-- The areas of a location reserved for a variant.
CREATE OR REPLACE PROCEDURE CSLA_StorageLocation_GetDetailByThisArticle(IN StorageLocationId INT, IN LacsId BIGINT, IN HandleLacs BIGINT)
BEGIN
    SELECT a.StorageAreaId, a.StorageLocationId, a.Name, a.[Timestamp], s.QuantityTotalAmount, s.QuantityTotalUnit, s.AmountInUseAmount,
        s.AmountInUseUnit, s.LinkArticleColorSizeId, s.HandleLACS, a.IsActiv, a.Notice
    FROM StorageArea a INNER JOIN Stock s ON s.StorageAreaId = a.StorageAreaId
    WHERE a.StorageLocationId = StorageLocationId AND s.LinkArticleColorSizeId = LacsId AND s.HandleLACS = HandleLacs ORDER BY a.StorageAreaId;
END//

-- The areas of a location with a variant on them (reserved for it).
CREATE OR REPLACE PROCEDURE CSLA_StorageAreaList_GetListWithArticle(IN StorageLocationId INT, IN LacsId BIGINT, IN HandleLacs BIGINT)
BEGIN
    SELECT a.StorageAreaId, a.StorageLocationId, a.Name, a.[Timestamp], s.QuantityTotalAmount, s.QuantityTotalUnit, s.AmountInUseAmount,
        s.AmountInUseUnit, s.LinkArticleColorSizeId, s.HandleLACS, a.IsActiv, a.Notice
    FROM StorageArea a INNER JOIN Stock s ON s.StorageAreaId = a.StorageAreaId
    WHERE a.StorageLocationId = StorageLocationId AND s.LinkArticleColorSizeId = LacsId AND s.HandleLACS = HandleLacs
    ORDER BY a.StorageAreaId;
END//

-- The active areas of a location reserved for no variant.
CREATE OR REPLACE PROCEDURE CSLA_StorageLocation_GetFreeAreas(IN StorageLocationId INT)
BEGIN
    SELECT a.StorageAreaId, a.StorageLocationId, a.Name, a.[Timestamp], NULL, NULL, NULL, NULL, 0, 0, a.IsActiv, a.Notice
    FROM StorageArea a
    WHERE a.StorageLocationId = StorageLocationId AND a.IsActiv = 1 AND NOT EXISTS (SELECT 1 FROM Stock s WHERE s.StorageAreaId = a.StorageAreaId)
    ORDER BY a.StorageAreaId;
END//

-- Unblocking at Time frees the areas reserved for a variant that hold nothing and have nothing in use,
-- and whose last stock movement is not later than Time (areas never moved are freed too).
CREATE OR REPLACE PROCEDURE CSLA_StorageAreaToUnblock(IN [Time] DATETIME)
BEGIN
    DELETE FROM Stock WHERE Stock.QuantityTotalAmount = 0 AND Stock.AmountInUseAmount = 0
        AND NOT EXISTS (SELECT 1 FROM StockRotation r WHERE r.StorageAreaId = Stock.StorageAreaId AND r.UpdateTime > [Time]);
END//

CREATE OR REPLACE PROCEDURE CSLA_StorageLocation_Insert(IN storageLocationName NVARCHAR(100), OUT NewStorageLocationId INT)
BEGIN
    INSERT INTO StorageLocation (Name, UpdateTime, IsActiv, IsDefault, IsBase) VALUES (storageLocationName, NOW(), 1, 0, 1);
    SET NewStorageLocationId = LAST_INSERT_ID();
END//

-- An edited storage location: its name and whether it is active (the IsDefault parameter carries
-- the address id; the default location stays as it is).
CREATE OR REPLACE PROCEDURE CSLA_StorageLocation_Update(IN StorageLocationId INT, IN [Timestamp] BINARY(8), IN Name NVARCHAR(100),
    IN IsDefault BIGINT, IN IsActiv BOOLEAN)
BEGIN
    UPDATE StorageLocation l SET l.Name = Name, l.IsActiv = IsActiv, l.UpdateTime = NOW()
    WHERE l.StorageLocationId = StorageLocationId AND l.[TIMESTAMP] = [Timestamp];
END//

CREATE OR REPLACE PROCEDURE CSLA_StorageArea_Insert(IN StorageLocationId INT, IN Name NVARCHAR(80), IN Notice NVARCHAR(80),
    OUT NewStorageAreaId INT, OUT NewTimestamp BINARY(8))
BEGIN
    INSERT INTO StorageArea (StorageLocationId, Name, Notice) VALUES (StorageLocationId, Name, Notice);
    SET NewStorageAreaId = LAST_INSERT_ID();
    SELECT a.[Timestamp] INTO NewTimestamp FROM StorageArea a WHERE a.StorageAreaId = NewStorageAreaId;
END//

CREATE OR REPLACE PROCEDURE CSLA_StorageArea_Update(IN StorageLocationId INT, IN StorageAreaId INT, IN Name NVARCHAR(80), IN IsActiv BOOLEAN,
    IN Notice NVARCHAR(80), IN [Timestamp] BINARY(8))
BEGIN
    UPDATE StorageArea a SET a.Name = Name, a.Notice = Notice, a.IsActiv = IFNULL(IsActiv, a.IsActiv)
    WHERE a.StorageAreaId = StorageAreaId AND a.StorageLocationId = StorageLocationId;
END//

-- Reserves an area for a variant.
CREATE OR REPLACE PROCEDURE CSLA_Stock_ToReserve(IN locationId INT, IN areaId INT, IN lacsId BIGINT, IN HandleLACS BIGINT)
BEGIN
    INSERT INTO Stock (StorageLocationId, StorageAreaId, LinkArticleColorSizeId, HandleLACS)
    SELECT locationId, areaId, lacsId, HandleLACS FROM DUAL
    WHERE NOT EXISTS (SELECT 1 FROM Stock s WHERE s.StorageAreaId = areaId AND s.LinkArticleColorSizeId = lacsId AND s.HandleLACS = HandleLACS);
END//

-- Frees an area of a variant it no longer holds.
CREATE OR REPLACE PROCEDURE CSLA_Stock_ToClear(IN locationId INT, IN areaId INT, IN lacsId BIGINT, IN handleLACS BIGINT)
BEGIN
    DELETE FROM Stock WHERE Stock.StorageLocationId = locationId AND Stock.StorageAreaId = areaId AND Stock.LinkArticleColorSizeId = lacsId
        AND Stock.HandleLACS = handleLACS AND Stock.QuantityTotalAmount = 0;
END//

-- The area of a location reserved for a variant; without one a new area "Auto ..." is made and reserved.
CREATE OR REPLACE PROCEDURE CSLA_Stock_GetStockLocationsForArticleOrCreateNew(IN LinkArticleColorSizeId BIGINT, IN HandleLACS BIGINT, IN StorageLocationId INT)
BEGIN
    DECLARE areaId INT DEFAULT NULL;
    SELECT s.StorageAreaId INTO areaId FROM Stock s
    WHERE s.StorageLocationId = StorageLocationId AND s.LinkArticleColorSizeId = LinkArticleColorSizeId AND s.HandleLACS = HandleLACS
    ORDER BY s.StorageAreaId LIMIT 1;
    IF areaId IS NULL THEN
        INSERT INTO StorageArea (StorageLocationId, Name) VALUES (StorageLocationId, CONCAT('Auto ', LinkArticleColorSizeId));
        SET areaId = LAST_INSERT_ID();
        CALL CSLA_Stock_ToReserve(StorageLocationId, areaId, LinkArticleColorSizeId, HandleLACS);
    END IF;
    SELECT areaId AS StorageAreaId;
END//

-- Books a quantity onto (or off) the area reserved for a variant and notes the movement for its cause
-- (reference type and id).
CREATE OR REPLACE PROCEDURE _Stock_Book(IN StorageLocationId INT, IN StorageAreaId INT, IN LinkArticleColorSizeId BIGINT, IN HandleLacs BIGINT,
    IN DifferenceAmount DECIMAL(19,6), IN DifferenceUnit VARCHAR(20), IN PrimaryReferenceTypeId INT, IN TargetId BIGINT, IN Description TEXT)
BEGIN
    CALL CSLA_Stock_ToReserve(StorageLocationId, StorageAreaId, LinkArticleColorSizeId, HandleLacs);
    UPDATE Stock s SET s.QuantityTotalAmount = s.QuantityTotalAmount + DifferenceAmount, s.QuantityTotalUnit = DifferenceUnit
    WHERE s.StorageAreaId = StorageAreaId AND s.LinkArticleColorSizeId = LinkArticleColorSizeId AND s.HandleLACS = HandleLacs;
    INSERT INTO StockRotation (StorageLocationId, StorageAreaId, LinkArticleColorSizeId, PrimaryReferenceTypeId, TargetId, Description,
        DifferenceAmount, DifferenceUnit, NewQuantityAmount, NewQuantityUnit, UpdateTime, HandleLacs)
    SELECT StorageLocationId, StorageAreaId, LinkArticleColorSizeId, PrimaryReferenceTypeId, TargetId, Description, DifferenceAmount, DifferenceUnit,
        s.QuantityTotalAmount, s.QuantityTotalUnit, NOW(), HandleLacs
    FROM Stock s WHERE s.StorageAreaId = StorageAreaId AND s.LinkArticleColorSizeId = LinkArticleColorSizeId AND s.HandleLACS = HandleLacs;
END//

-- Stock taking (reference type 18): the quantity on an area becomes the counted one.
CREATE OR REPLACE PROCEDURE CSLA_StockTaking_ChangeStockAmount(IN linkarticleColorSizeId BIGINT, IN storageAreaId INT, IN storageLocation INT,
    IN quantityAmount DECIMAL(19,6), IN quantityUnit VARCHAR(20), IN notice TEXT)
BEGIN
    DECLARE previous DECIMAL(19,6) DEFAULT 0;
    SELECT s.QuantityTotalAmount INTO previous FROM Stock s
    WHERE s.StorageAreaId = storageAreaId AND s.LinkArticleColorSizeId = linkarticleColorSizeId AND s.HandleLACS = 0;
    CALL _Stock_Book(storageLocation, storageAreaId, linkarticleColorSizeId, 0, quantityAmount - previous, quantityUnit, 18, 0, notice);
END//

-- Moves a quantity of a variant from one area to another (reference type 21: the other area).
CREATE OR REPLACE PROCEDURE CSLA_Stock_ArticleSwitching(IN locationId INT, IN oldAreaId INT, IN newAreaId INT, IN lacsId BIGINT,
    IN quantityAmount DECIMAL(19,6), IN quantityUnit VARCHAR(20), IN handleLACS BIGINT)
BEGIN
    CALL _Stock_Book(locationId, oldAreaId, lacsId, handleLACS, -quantityAmount, quantityUnit, 21, newAreaId, NULL);
    CALL _Stock_Book(locationId, newAreaId, lacsId, handleLACS, quantityAmount, quantityUnit, 21, oldAreaId, NULL);
END//

-- The movements a document (reference type and id) caused.
CREATE OR REPLACE PROCEDURE CSLA_StockRotation_GetByOwner(IN TargetId BIGINT, IN PrimaryReferenceTypeId INT)
BEGIN
    SELECT r.* FROM StockRotation r WHERE r.TargetId = TargetId AND r.PrimaryReferenceTypeId = PrimaryReferenceTypeId ORDER BY r.StockRotationId;
END//
DELIMITER ;

-- The name of a colour / size in a language (the stock search matches them).
CREATE OR REPLACE FUNCTION GetColorNameByColorId(ColorId BIGINT, LanguageId VARCHAR(15)) RETURNS NVARCHAR(255) READS SQL DATA
RETURN (SELECT c.Value FROM ColorLanguage c WHERE c.ColorId = ColorId AND c.Language = LanguageId LIMIT 1);
CREATE OR REPLACE FUNCTION GetSizeNameBySizeId(SizeId BIGINT, LanguageId VARCHAR(15)) RETURNS NVARCHAR(255) READS SQL DATA
RETURN (SELECT s.Value FROM SizeLanguage s WHERE s.SizeId = SizeId AND s.Language = LanguageId LIMIT 1);

-- Productions (read only here), their sub-articles and the areas those are taken from.
CREATE TABLE IF NOT EXISTS Production (
    ProductionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    DateCreation DATETIME NULL,
    QuantityAmount DECIMAL(19,6) NULL,
    QuantityUnit VARCHAR(20) NULL,
    UpdateTime DATETIME NULL,
    LinkArticleColorSizeId BIGINT NOT NULL,
    ProductionStateId INT NOT NULL DEFAULT 0,
    ArticleColorSizeName NVARCHAR(255) NULL,
    ArticleDescription TEXT NULL,
    ArticleName NVARCHAR(255) NULL,
    ProductionReasonNumber NVARCHAR(80) NULL,
    ProductionReasonReservationId BIGINT NOT NULL DEFAULT 0,
    StorageAreaId INT NOT NULL DEFAULT 0,
    StorageLocationId INT NOT NULL,
    StorageLocationName NVARCHAR(100) NULL,
    CreatorId BIGINT NULL,
    [TIMESTAMP] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER Production_Insert BEFORE INSERT ON Production FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Production_Update BEFORE UPDATE ON Production FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS ProductionSubArticle (
    ProductionSubArticleId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ProductionId BIGINT NOT NULL,
    Absolute BOOLEAN NOT NULL DEFAULT 0,
    ArticleName NVARCHAR(255) NULL,
    QuantityPerPackageAmount DECIMAL(19,6) NULL,
    QuantityPerPackageUnit VARCHAR(20) NULL,
    LinkArticleColorSizeId BIGINT NOT NULL,
    HandleLacs BIGINT NOT NULL DEFAULT 0,
    ReservationId BIGINT NOT NULL DEFAULT 0,
    [TIMESTAMP] BINARY(8) NULL,
    KEY IX_ProductionSubArticle_Production (ProductionId)
);
CREATE OR REPLACE TRIGGER ProductionSubArticle_Insert BEFORE INSERT ON ProductionSubArticle FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS LinkProductionSubArticleStorageArea (
    LinkProductionSubArticleStorageAreaId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ProductionSubArticleId BIGINT NOT NULL,
    IsFinished BOOLEAN NOT NULL DEFAULT 0,
    QuantityAmount DECIMAL(19,6) NULL,
    QuantityUnit VARCHAR(20) NULL,
    StorageAreaId INT NOT NULL,
    StorageLocationId INT NOT NULL,
    [TIMESTAMP] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER LinkProductionSubArticleStorageArea_Insert BEFORE INSERT ON LinkProductionSubArticleStorageArea FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

CREATE OR REPLACE VIEW ProductionOverview AS
SELECT p.ProductionId, p.DateCreation, CAST(p.QuantityAmount AS INT) AS Quantity, p.ProductionStateId, p.ArticleColorSizeName, p.ArticleName,
    p.ProductionReasonNumber, p.StorageLocationId, p.StorageLocationName
FROM Production p;

-- Stock receipts: a collection per delivery, a receipt per variant, the quantities it offsets
-- against indents and orders per area.
CREATE TABLE IF NOT EXISTS StockReceiptCollection (
    StockReceiptCollectionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Notice TEXT NULL,
    DeliveryReceiptNummer NVARCHAR(25) NULL,
    [Date] DATETIME NULL,
    PrimaryReferenceTypeId INT NOT NULL DEFAULT 0,
    TargetId BIGINT NOT NULL DEFAULT 0,
    SupplierNameBackup NVARCHAR(80) NULL,
    SupplierCreditNumber NVARCHAR(80) NULL,
    StorageLocationId INT NOT NULL DEFAULT 0,
    StorageLocationNameBackup NVARCHAR(80) NULL,
    OrderId BIGINT NULL,
    [TIMESTAMP] BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER StockReceiptCollection_Insert BEFORE INSERT ON StockReceiptCollection FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER StockReceiptCollection_Update BEFORE UPDATE ON StockReceiptCollection FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS StockReceipt (
    StockReceiptId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    QuantityAmount DECIMAL(19,6) NULL,
    QuantityUnit VARCHAR(20) NULL,
    Notice TEXT NULL,
    DeliveryReceiptNummer NVARCHAR(25) NULL,
    [Date] DATETIME NULL,
    ArticleId BIGINT NOT NULL DEFAULT 0,
    CopyArticleText1 TEXT NULL,
    CopyArticleText2 TEXT NULL,
    SizeId BIGINT NOT NULL DEFAULT 0,
    SizeNameBackup NVARCHAR(255) NULL,
    ColorId BIGINT NOT NULL DEFAULT 0,
    ColorNameBackup NVARCHAR(255) NULL,
    PrimaryReferenceTypeId INT NOT NULL DEFAULT 0,
    TargetId BIGINT NOT NULL DEFAULT 0,
    SupplierNameBackup NVARCHAR(80) NULL,
    SupplierCreditNumber NVARCHAR(80) NULL,
    StorageLocationId INT NOT NULL DEFAULT 0,
    StorageLocationNameBackup NVARCHAR(80) NULL,
    UpdateTime DATETIME NULL,
    LinkArticleColorSizeId BIGINT NOT NULL DEFAULT 0,
    HandleLacs BIGINT NOT NULL DEFAULT 0,
    StockReceiptCollectionId BIGINT NULL,
    IsCanceled BOOLEAN NOT NULL DEFAULT 0,
    StockValueChange DECIMAL(19,4) NULL,
    [TIMESTAMP] BINARY(8) NULL,
    KEY IX_StockReceipt_Collection (StockReceiptCollectionId)
);
CREATE OR REPLACE TRIGGER StockReceipt_Insert BEFORE INSERT ON StockReceipt FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER StockReceipt_Update BEFORE UPDATE ON StockReceipt FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS StockReceiptToOffset (
    StockReceiptToOffsetId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    StockReceiptId BIGINT NOT NULL,
    IndentManagerPositionDataId CHAR(36) NULL,
    IndentManagerBettermentDataItemId CHAR(36) NULL,
    QuantityAmount DECIMAL(19,6) NULL,
    QuantityUnit VARCHAR(20) NULL,
    StorageLocationId INT NOT NULL,
    StorageAreaId INT NOT NULL,
    OrderPositionId BIGINT NULL,
    QuantityCorrectionAmount DECIMAL(19,6) NULL,
    QuantityCorrectionUnit VARCHAR(20) NULL,
    KEY IX_StockReceiptToOffset_Receipt (StockReceiptId)
);


DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_StockReceiptCollection_Insert(IN Notice TEXT, IN DeliveryReceiptNummer NVARCHAR(25), IN PrimaryReferenceTypeId INT,
    IN TargetId BIGINT, IN SupplierNameBackup NVARCHAR(80), IN SupplierCreditNumber NVARCHAR(80), IN StorageLocationId INT,
    IN StorageLocationNameBackup NVARCHAR(80), IN OrderId BIGINT, OUT NewStockReceiptCollectionId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    INSERT INTO StockReceiptCollection (Notice, DeliveryReceiptNummer, [Date], PrimaryReferenceTypeId, TargetId, SupplierNameBackup, SupplierCreditNumber,
        StorageLocationId, StorageLocationNameBackup, OrderId)
    VALUES (Notice, DeliveryReceiptNummer, NOW(), PrimaryReferenceTypeId, TargetId, SupplierNameBackup, SupplierCreditNumber, StorageLocationId,
        StorageLocationNameBackup, OrderId);
    SET NewStockReceiptCollectionId = LAST_INSERT_ID();
    SELECT c.[TIMESTAMP] INTO NewTIMESTAMP FROM StockReceiptCollection c WHERE c.StockReceiptCollectionId = NewStockReceiptCollectionId;
END//

-- A stock movement of a document (reference type and id) onto an area.
CREATE OR REPLACE PROCEDURE StockChanging(IN StorageLocationId INT, IN StorageAreaId INT, IN LinkArticleColorSizeId BIGINT, IN PrimaryReferenceTypeId INT,
    IN TargetId BIGINT, IN Description TEXT, IN AmountAmount DECIMAL(19,6), IN AmountUnit VARCHAR(20), IN HandleLacs BIGINT)
BEGIN
    CALL _Stock_Book(StorageLocationId, StorageAreaId, LinkArticleColorSizeId, HandleLacs, AmountAmount, AmountUnit, PrimaryReferenceTypeId, TargetId, Description);
END//
DELIMITER ;
