-- Packing lists (PackingList, PackingListPosition, StorageAreaPackingListPosition,
-- PackingListExpense): save, fetch by id or number, update (close/cancel). Re-runnable.
SET sql_mode = CONCAT(@@sql_mode, ',MSSQL');
CREATE TABLE IF NOT EXISTS PackingList (
    PackingListId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PackingListNumber BIGINT NOT NULL DEFAULT 0,
    DateInsert DATETIME NULL,
    IsClosed BOOLEAN NOT NULL DEFAULT 0,
    WishDeliveryDate DATETIME NULL,
    StorageLocationId INT NOT NULL DEFAULT 0,
    StorageLocationNameBackup NVARCHAR(80) NULL,
    PackerName NVARCHAR(255) NULL,
    hasBeenPrinted BOOLEAN NOT NULL DEFAULT 0,
    LieferscheinId BIGINT NOT NULL DEFAULT 0,
    IndentId BIGINT NOT NULL DEFAULT 0,
    IsCanceled BOOLEAN NOT NULL DEFAULT 0
);
ALTER TABLE PackingList ADD COLUMN IF NOT EXISTS OwnText TEXT NULL,
    ADD COLUMN IF NOT EXISTS UpdateTime DATETIME NULL,
    ADD COLUMN IF NOT EXISTS CustomerId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CustomerName NVARCHAR(80) NULL,
    ADD COLUMN IF NOT EXISTS CreatorId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CreatorFirstName NVARCHAR(80) NULL,
    ADD COLUMN IF NOT EXISTS CreatorLastName NVARCHAR(80) NULL,
    ADD COLUMN IF NOT EXISTS [Timestamp] BINARY(8) NULL,
    ADD COLUMN IF NOT EXISTS OrderId BIGINT NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS AutomaticalyDoneStockReceiptCollectionIds TEXT NULL,
    ADD COLUMN IF NOT EXISTS CustomerTaxId NVARCHAR(30) NULL,
    ADD COLUMN IF NOT EXISTS JobReference NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS DeliveryNotice NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS ContactNotice NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS NumberRangeId CHAR(36) NULL;
CREATE OR REPLACE TRIGGER PackingList_Insert BEFORE INSERT ON PackingList FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER PackingList_Update BEFORE UPDATE ON PackingList FOR EACH ROW SET NEW.[Timestamp] = NEWROWVERSION();

CREATE TABLE IF NOT EXISTS PackingListPosition (
    PackingListPositionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PackingListId BIGINT NOT NULL,
    ArticleId BIGINT NOT NULL DEFAULT 0, LinkArticleColorSizeId BIGINT NOT NULL DEFAULT 0, SortNumber INT NOT NULL DEFAULT 0,
    ArticleNumber NVARCHAR(40) NULL, MyArticleNumber NVARCHAR(40) NULL, HaveBetterment BOOLEAN NOT NULL DEFAULT 0,
    HaveSubArticle BOOLEAN NOT NULL DEFAULT 0, ShowBetterment BOOLEAN NOT NULL DEFAULT 0, DateInsert DATETIME NULL,
    ParentArticle BIGINT NOT NULL DEFAULT 0, WeightValue DECIMAL(19,6) NOT NULL DEFAULT 0, WeightUnitId INT NOT NULL DEFAULT 0,
    WeightUnitShow NVARCHAR(20) NULL, WeightUnitFactor FLOAT NOT NULL DEFAULT 0, DiscountArticle BOOLEAN NOT NULL DEFAULT 0,
    UpdateTime DATETIME NULL, ColorId BIGINT NOT NULL DEFAULT 0, ColorName NVARCHAR(80) NULL, SizeId BIGINT NOT NULL DEFAULT 0,
    SizeName NVARCHAR(80) NULL, Absolute BOOLEAN NOT NULL DEFAULT 0,
    BuyingPriceList DECIMAL(19,6) NOT NULL DEFAULT 0, BuyingPricePosition DECIMAL(19,6) NOT NULL DEFAULT 0,
    SellingPriceList DECIMAL(19,6) NOT NULL DEFAULT 0, SellingPricePosition DECIMAL(19,6) NOT NULL DEFAULT 0,
    SellingPriceDiscountValue DECIMAL(19,6) NOT NULL DEFAULT 0, SellingPriceDiscountType BOOLEAN NOT NULL DEFAULT 0,
    SupplierId BIGINT NOT NULL DEFAULT 0, SupplierName NVARCHAR(255) NULL, SupplierNameAffex NVARCHAR(255) NULL,
    MarginValue INT NOT NULL DEFAULT 0, [TIMESTAMP] BINARY(8) NULL, SaleTaxId BIGINT NOT NULL DEFAULT 0,
    SalePercent DECIMAL(19,6) NOT NULL DEFAULT 0, SaleTaxIsActive BOOLEAN NOT NULL DEFAULT 0, Relay TEXT NULL,
    RelayComplete BOOLEAN NOT NULL DEFAULT 0, EarlyDeliveryDate DATETIME NULL, LatestDeliveryDate DATETIME NULL,
    PrintPosition BOOLEAN NOT NULL DEFAULT 0, PrintPositionOnlyPrice BOOLEAN NOT NULL DEFAULT 0, HandleLacs BIGINT NOT NULL DEFAULT 0,
    DirectDispatch BOOLEAN NOT NULL DEFAULT 0, IndentPositionId BIGINT NOT NULL DEFAULT 0,
    CustomerToAppoint BOOLEAN NOT NULL DEFAULT 0, ToHoldOutForCustomer BOOLEAN NOT NULL DEFAULT 0, IsTemp BOOLEAN NOT NULL DEFAULT 0,
    RelayEK TEXT NULL, IsProductionArticle BOOLEAN NOT NULL DEFAULT 0, IndentPositionBaseId BIGINT NULL,
    SupplierCurrencyId BIGINT NOT NULL DEFAULT 0, SupplierCurrencyFactor DECIMAL(16,6) NOT NULL DEFAULT 1, ArticleCountryOfOriginId INT NULL,
    PackageExpenseUnitAmount DECIMAL(19,6) NULL, PackageExpenseUnitUnit NVARCHAR(20) NULL,
    MinimumPurchaseOrderQuantityAmount DECIMAL(19,6) NULL, MinimumPurchaseOrderQuantityUnit NVARCHAR(20) NULL,
    BuyingPriceBaseQuantityAmount DECIMAL(19,6) NULL, BuyingPriceBaseQuantityUnit NVARCHAR(20) NULL,
    SellingPriceBaseQuantityAmount DECIMAL(19,6) NULL, SellingPriceBaseQuantityUnit NVARCHAR(20) NULL,
    PurchaseOrderBaseQuantityAmount DECIMAL(19,6) NULL, PurchaseOrderBaseQuantityUnit NVARCHAR(20) NULL,
    DeliveryQuantityAmount DECIMAL(19,6) NULL, DeliveryQuantityUnit NVARCHAR(20) NULL,
    RemovalQuantityAmount DECIMAL(19,6) NULL, RemovalQuantityUnit NVARCHAR(20) NULL,
    IndentDeliveryQuantityAmount DECIMAL(19,6) NULL, IndentDeliveryQuantityUnit NVARCHAR(20) NULL,
    OwnTextArticleName TEXT NULL, OwnTextArticleDescription TEXT NULL, OwnTextPurchaseOrderText TEXT NULL, OwnTextInternText TEXT NULL,
    OwnTextTenderPositionText TEXT NULL, OwnTextPackingListInvoiceText TEXT NULL, OwnTextIndentConfirmationText TEXT NULL,
    OwnTextLanguage NVARCHAR(15) NULL,
    KEY IX_PackingListPosition_PackingList (PackingListId)
);
CREATE OR REPLACE TRIGGER PackingListPosition_Insert BEFORE INSERT ON PackingListPosition FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER PackingListPosition_Update BEFORE UPDATE ON PackingListPosition FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

CREATE TABLE IF NOT EXISTS StorageAreaPackingListPosition (
    StorageAreaPackingListPositionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PackingListPositionId BIGINT NOT NULL,
    StorageLocationId INT NOT NULL,
    StorageAreaId INT NOT NULL,
    QuantityAmount DECIMAL(19,6) NULL,
    QuantityUnit NVARCHAR(20) NULL,
    IsClosed BOOLEAN NOT NULL DEFAULT 0,
    [TIMESTAMP] BINARY(8) NULL,
    KEY IX_StorageAreaPackingListPosition_Position (PackingListPositionId)
);
CREATE OR REPLACE TRIGGER StorageAreaPackingListPosition_Insert BEFORE INSERT ON StorageAreaPackingListPosition FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER StorageAreaPackingListPosition_Update BEFORE UPDATE ON StorageAreaPackingListPosition FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

-- Expenses of the indent taken onto the packing list (PackingListExpenseItem writes them and adds
-- their quantity to the indent position's ExpenseQuantityUsed).
CREATE TABLE IF NOT EXISTS PackingListExpense (
    PackingListExpenseId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PackingListId BIGINT NOT NULL,
    ArticleId BIGINT NOT NULL DEFAULT 0,
    LinkArticleColorSizeId BIGINT NOT NULL DEFAULT 0,
    ArticleNumber NVARCHAR(40) NULL,
    MyArticleNumber NVARCHAR(40) NULL,
    ArticleName TEXT NULL,
    ArticleDescription TEXT NULL,
    IndentPositionId BIGINT NOT NULL DEFAULT 0,
    QuantityAmount DECIMAL(19,6) NULL,
    QuantityUnit NVARCHAR(20) NULL,
    ColorName NVARCHAR(255) NULL,
    SizeName NVARCHAR(255) NULL,
    KEY IX_PackingListExpense_PackingList (PackingListId)
);

DELIMITER //
-- The number is the next one after the highest given so far.
CREATE OR REPLACE PROCEDURE CSLA_PackingList_CreateNew(IN OwnText TEXT, IN WishDeliveryDate DATETIME, IN StorageLocationId INT,
    IN StorageLocationNameBackup NVARCHAR(80), IN CreatorId BIGINT, IN CreatorFirstName NVARCHAR(80), IN CreatorLastName NVARCHAR(80),
    IN PackerName NVARCHAR(255), IN hasBeenPrinted BOOLEAN, IN LieferscheinId BIGINT, IN CustomerId BIGINT, IN CustomerName NVARCHAR(80),
    IN IndentId BIGINT, IN OrderId BIGINT, IN AutomaticalyDoneStockReceiptCollectionIds TEXT, IN CustomerTaxId NVARCHAR(30),
    IN JobReference NVARCHAR(255), IN DeliveryNotice NVARCHAR(255), IN ContactNotice NVARCHAR(255), IN NumberRangeId CHAR(36),
    OUT NewPackingListId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    INSERT INTO PackingList (PackingListNumber, DateInsert, UpdateTime, OwnText, WishDeliveryDate, StorageLocationId, StorageLocationNameBackup,
        CreatorId, CreatorFirstName, CreatorLastName, PackerName, hasBeenPrinted, LieferscheinId, CustomerId, CustomerName, IndentId, OrderId,
        AutomaticalyDoneStockReceiptCollectionIds, CustomerTaxId, JobReference, DeliveryNotice, ContactNotice, NumberRangeId)
    SELECT COALESCE(MAX(p.PackingListNumber), 0) + 1, NOW(), NOW(), OwnText, WishDeliveryDate, StorageLocationId, StorageLocationNameBackup,
        CreatorId, CreatorFirstName, CreatorLastName, PackerName, hasBeenPrinted, LieferscheinId, CustomerId, CustomerName, IndentId, OrderId,
        AutomaticalyDoneStockReceiptCollectionIds, CustomerTaxId, JobReference, DeliveryNotice, ContactNotice, NumberRangeId
    FROM PackingList p;
    SET NewPackingListId = LAST_INSERT_ID();
    SELECT [Timestamp] INTO NewTIMESTAMP FROM PackingList WHERE PackingList.PackingListId = NewPackingListId;
END //

CREATE OR REPLACE PROCEDURE CSLA_PackingList_Update(IN PackingListId BIGINT, IN [TIMESTAMP] BINARY(8), IN IsClosed BOOLEAN,
    IN LieferscheinId BIGINT, IN hasBeenPrinted BOOLEAN, IN IsCanceled BOOLEAN, OUT NewTIMESTAMP BINARY(8))
BEGIN
    UPDATE PackingList p SET p.IsClosed = IsClosed, p.LieferscheinId = LieferscheinId, p.hasBeenPrinted = hasBeenPrinted,
        p.IsCanceled = IsCanceled, p.UpdateTime = NOW()
    WHERE p.PackingListId = PackingListId AND p.[Timestamp] = [TIMESTAMP];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'ConcurrencyException';
    END IF;
    SELECT p.[Timestamp] INTO NewTIMESTAMP FROM PackingList p WHERE p.PackingListId = PackingListId;
END //

-- Head, positions, betterments, storage area positions, expenses (each with what its indent
-- position still has free: quantity less the expense quantity used).
CREATE OR REPLACE PROCEDURE CSLA_PackingList_GetDetailsById(IN PackingListId BIGINT)
BEGIN
    SELECT p.PackingListId, p.PackingListNumber, p.IndentId, p.DateInsert, p.IsClosed, p.OwnText, p.UpdateTime, p.WishDeliveryDate,
        p.StorageLocationId, p.StorageLocationNameBackup, p.CustomerId, p.CustomerName, p.CreatorId, p.CreatorFirstName, p.CreatorLastName,
        p.PackerName, p.[Timestamp], p.hasBeenPrinted, p.LieferscheinId, p.OrderId, p.IsCanceled, p.AutomaticalyDoneStockReceiptCollectionIds,
        p.CustomerTaxId, p.JobReference, p.DeliveryNotice, p.ContactNotice, p.NumberRangeId
    FROM PackingList p WHERE p.PackingListId = PackingListId;
    SELECT l.*, c.DialogSign AS SupplierCurrencyDialogSign
    FROM PackingListPosition l LEFT OUTER JOIN Currency c ON c.CurrencyId = l.SupplierCurrencyId
    WHERE l.PackingListId = PackingListId ORDER BY l.SortNumber;
    SELECT b.*, c.DialogSign AS SupplierCurrencyDialogSign
    FROM PackingListBetterment b INNER JOIN PackingListPosition l ON l.PackingListPositionId = b.PackingListPositionId
        LEFT OUTER JOIN Currency c ON c.CurrencyId = b.SupplierCurrencyId
    WHERE l.PackingListId = PackingListId ORDER BY b.SortNumber;
    SELECT s.StorageAreaPackingListPositionId, s.PackingListPositionId, s.StorageLocationId, s.StorageAreaId, s.QuantityAmount, s.QuantityUnit,
        s.IsClosed, s.[TIMESTAMP]
    FROM StorageAreaPackingListPosition s INNER JOIN PackingListPosition l ON l.PackingListPositionId = s.PackingListPositionId
    WHERE l.PackingListId = PackingListId;
    SELECT e.PackingListExpenseId, e.ArticleId, e.LinkArticleColorSizeId, e.ArticleNumber, e.MyArticleNumber, e.ArticleName, e.ArticleDescription,
        e.IndentPositionId, e.QuantityAmount, e.QuantityUnit, e.ColorName, e.SizeName,
        ip.QuantityAmount - IFNULL(ip.ExpenseQuantityUsedAmount, 0) AS FreeQuantityAmount, ip.QuantityUnit AS FreeQuantityUnit
    FROM PackingListExpense e LEFT OUTER JOIN IndentPosition ip ON ip.IndentPositionId = e.IndentPositionId
    WHERE e.PackingListId = PackingListId ORDER BY e.PackingListExpenseId;
END //

CREATE OR REPLACE PROCEDURE CSLA_PackingListPosition_CreateNew(IN PackingListId BIGINT, IN Absolute BOOLEAN, IN ArticleId BIGINT,
    IN ArticleNumber NVARCHAR(40), IN BuyingPriceList DECIMAL(19,6), IN BuyingPricePosition DECIMAL(19,6), IN ColorId BIGINT,
    IN ColorName NVARCHAR(80), IN DirectDispatch BOOLEAN, IN DiscountArticle BOOLEAN, IN EarlyDeliveryDate DATETIME, IN HandleLacs BIGINT,
    IN HaveBetterment BOOLEAN, IN HaveSubArticle BOOLEAN, IN LatestDeliveryDate DATETIME, IN LinkArticleColorSizeId BIGINT,
    IN MarginValue INT, IN MyArticleNumber NVARCHAR(40), IN ParentArticle BIGINT, IN PrintPosition BOOLEAN,
    IN PrintPositionOnlyPrice BOOLEAN, IN Relay TEXT, IN RelayComplete BOOLEAN, IN SalePercent DECIMAL(19,6), IN SaleTaxId BIGINT,
    IN SaleTaxIsActive BOOLEAN, IN SellingPriceDiscountType BOOLEAN, IN SellingPriceDiscountValue DECIMAL(19,6),
    IN SellingPriceList DECIMAL(19,6), IN SellingPricePosition DECIMAL(19,6), IN ShowBetterment BOOLEAN, IN SizeId BIGINT,
    IN SizeName NVARCHAR(80), IN SortNumber INT, IN SupplierId BIGINT, IN SupplierName NVARCHAR(255), IN SupplierNameAffex NVARCHAR(255),
    IN WeightUnitFactor FLOAT, IN WeightUnitId INT, IN WeightUnitShow NVARCHAR(20), IN WeightValue DECIMAL(19,6),
    IN IndentPositionId BIGINT, IN CustomerToAppoint BOOLEAN, IN ToHoldOutForCustomer BOOLEAN, IN IsTemp BOOLEAN, IN RelayEK TEXT,
    IN IsProductionArticle BOOLEAN, IN IndentPositionBaseId BIGINT, OUT NewPackingListPositionId BIGINT, OUT NewTIMESTAMP BINARY(8),
    IN ArticleCountryOfOriginId INT, IN BuyingPriceBaseQuantityAmount DECIMAL(19,6), IN BuyingPriceBaseQuantityUnit NVARCHAR(20),
    IN PurchaseOrderBaseQuantityAmount DECIMAL(19,6), IN PurchaseOrderBaseQuantityUnit NVARCHAR(20),
    IN SellingPriceBaseQuantityAmount DECIMAL(19,6), IN SellingPriceBaseQuantityUnit NVARCHAR(20),
    IN PackageExpenseUnitAmount DECIMAL(19,6), IN PackageExpenseUnitUnit NVARCHAR(20),
    IN IndentDeliveryQuantityAmount DECIMAL(19,6), IN IndentDeliveryQuantityUnit NVARCHAR(20),
    IN RemovalQuantityAmount DECIMAL(19,6), IN RemovalQuantityUnit NVARCHAR(20),
    IN DeliveryQuantityAmount DECIMAL(19,6), IN DeliveryQuantityUnit NVARCHAR(20),
    IN MinimumPurchaseOrderQuantityAmount DECIMAL(19,6), IN MinimumPurchaseOrderQuantityUnit NVARCHAR(20),
    IN SupplierCurrencyId BIGINT, IN SupplierCurrencyFactor DECIMAL(16,6), IN OwnTextArticleName TEXT, IN OwnTextArticleDescription TEXT,
    IN OwnTextPurchaseOrderText TEXT, IN OwnTextInternText TEXT, IN OwnTextTenderPositionText TEXT, IN OwnTextPackingListInvoiceText TEXT,
    IN OwnTextIndentConfirmationText TEXT, IN OwnTextLanguage NVARCHAR(15))
BEGIN
    INSERT INTO PackingListPosition (PackingListId, Absolute, ArticleId, ArticleNumber, BuyingPriceList, BuyingPricePosition, ColorId, ColorName,
        DirectDispatch, DiscountArticle, EarlyDeliveryDate, HandleLacs, HaveBetterment, HaveSubArticle, LatestDeliveryDate, LinkArticleColorSizeId,
        MarginValue, MyArticleNumber, ParentArticle, PrintPosition, PrintPositionOnlyPrice, Relay, RelayComplete, SalePercent, SaleTaxId,
        SaleTaxIsActive, SellingPriceDiscountType, SellingPriceDiscountValue, SellingPriceList, SellingPricePosition, ShowBetterment, SizeId,
        SizeName, SortNumber, SupplierId, SupplierName, SupplierNameAffex, WeightUnitFactor, WeightUnitId, WeightUnitShow, WeightValue,
        IndentPositionId, CustomerToAppoint, ToHoldOutForCustomer, IsTemp, RelayEK, IsProductionArticle, IndentPositionBaseId,
        ArticleCountryOfOriginId, BuyingPriceBaseQuantityAmount, BuyingPriceBaseQuantityUnit, PurchaseOrderBaseQuantityAmount,
        PurchaseOrderBaseQuantityUnit, SellingPriceBaseQuantityAmount, SellingPriceBaseQuantityUnit, PackageExpenseUnitAmount,
        PackageExpenseUnitUnit, IndentDeliveryQuantityAmount, IndentDeliveryQuantityUnit, RemovalQuantityAmount, RemovalQuantityUnit,
        DeliveryQuantityAmount, DeliveryQuantityUnit, MinimumPurchaseOrderQuantityAmount, MinimumPurchaseOrderQuantityUnit,
        SupplierCurrencyId, SupplierCurrencyFactor, OwnTextArticleName, OwnTextArticleDescription, OwnTextPurchaseOrderText,
        OwnTextInternText, OwnTextTenderPositionText, OwnTextPackingListInvoiceText, OwnTextIndentConfirmationText, OwnTextLanguage,
        DateInsert, UpdateTime)
    VALUES (PackingListId, Absolute, ArticleId, ArticleNumber, BuyingPriceList, BuyingPricePosition, ColorId, ColorName,
        DirectDispatch, DiscountArticle, EarlyDeliveryDate, HandleLacs, HaveBetterment, HaveSubArticle, LatestDeliveryDate, LinkArticleColorSizeId,
        MarginValue, MyArticleNumber, ParentArticle, PrintPosition, PrintPositionOnlyPrice, Relay, RelayComplete, SalePercent, SaleTaxId,
        SaleTaxIsActive, SellingPriceDiscountType, SellingPriceDiscountValue, SellingPriceList, SellingPricePosition, ShowBetterment, SizeId,
        SizeName, SortNumber, SupplierId, SupplierName, SupplierNameAffex, WeightUnitFactor, WeightUnitId, WeightUnitShow, WeightValue,
        IndentPositionId, CustomerToAppoint, ToHoldOutForCustomer, IsTemp, RelayEK, IsProductionArticle, IndentPositionBaseId,
        ArticleCountryOfOriginId, BuyingPriceBaseQuantityAmount, BuyingPriceBaseQuantityUnit, PurchaseOrderBaseQuantityAmount,
        PurchaseOrderBaseQuantityUnit, SellingPriceBaseQuantityAmount, SellingPriceBaseQuantityUnit, PackageExpenseUnitAmount,
        PackageExpenseUnitUnit, IndentDeliveryQuantityAmount, IndentDeliveryQuantityUnit, RemovalQuantityAmount, RemovalQuantityUnit,
        DeliveryQuantityAmount, DeliveryQuantityUnit, MinimumPurchaseOrderQuantityAmount, MinimumPurchaseOrderQuantityUnit,
        SupplierCurrencyId, COALESCE(SupplierCurrencyFactor, 1), OwnTextArticleName, OwnTextArticleDescription, OwnTextPurchaseOrderText,
        OwnTextInternText, OwnTextTenderPositionText, OwnTextPackingListInvoiceText, OwnTextIndentConfirmationText, OwnTextLanguage,
        NOW(), NOW());
    SET NewPackingListPositionId = LAST_INSERT_ID();
    SELECT l.[TIMESTAMP] INTO NewTIMESTAMP FROM PackingListPosition l WHERE l.PackingListPositionId = NewPackingListPositionId;
END //

CREATE OR REPLACE PROCEDURE CSLA_PackingListPosition_Update(IN PackingListPositionId BIGINT, IN [TIMESTAMP] BINARY(8),
    IN DeliveryQuantityAmount DECIMAL(19,6), IN DeliveryQuantityUnit NVARCHAR(20), IN IndentDeliveryQuantityAmount DECIMAL(19,6),
    IN IndentDeliveryQuantityUnit NVARCHAR(20), IN RemovalQuantityAmount DECIMAL(19,6), IN RemovalQuantityUnit NVARCHAR(20),
    OUT NewTIMESTAMP BINARY(8))
BEGIN
    UPDATE PackingListPosition l SET l.DeliveryQuantityAmount = DeliveryQuantityAmount, l.DeliveryQuantityUnit = DeliveryQuantityUnit,
        l.IndentDeliveryQuantityAmount = IndentDeliveryQuantityAmount, l.IndentDeliveryQuantityUnit = IndentDeliveryQuantityUnit,
        l.RemovalQuantityAmount = RemovalQuantityAmount, l.RemovalQuantityUnit = RemovalQuantityUnit, l.UpdateTime = NOW()
    WHERE l.PackingListPositionId = PackingListPositionId AND l.[TIMESTAMP] = [TIMESTAMP];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'ConcurrencyException';
    END IF;
    SELECT l.[TIMESTAMP] INTO NewTIMESTAMP FROM PackingListPosition l WHERE l.PackingListPositionId = PackingListPositionId;
END //

CREATE OR REPLACE PROCEDURE CSLA_StorageAreaPackingListPosition_Insert(IN PackingListPositionId BIGINT, IN StorageLocationId INT,
    IN StorageAreaId INT, IN QuantityAmount DECIMAL(19,6), IN QuantityUnit NVARCHAR(20),
    OUT NewStorageAreaPackingListPositionId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    INSERT INTO StorageAreaPackingListPosition (PackingListPositionId, StorageLocationId, StorageAreaId, QuantityAmount, QuantityUnit)
    VALUES (PackingListPositionId, StorageLocationId, StorageAreaId, QuantityAmount, QuantityUnit);
    SET NewStorageAreaPackingListPositionId = LAST_INSERT_ID();
    SELECT s.[TIMESTAMP] INTO NewTIMESTAMP FROM StorageAreaPackingListPosition s WHERE s.StorageAreaPackingListPositionId = NewStorageAreaPackingListPositionId;
END //

CREATE OR REPLACE PROCEDURE CSLA_StorageAreaPackingListPosition_Update(IN StorageAreaPackingListPositionId BIGINT, IN [TIMESTAMP] BINARY(8),
    IN IsClosed BOOLEAN, IN QuantityAmount DECIMAL(19,6), IN QuantityUnit NVARCHAR(20), OUT NewTIMESTAMP BINARY(8))
BEGIN
    UPDATE StorageAreaPackingListPosition s SET s.IsClosed = IsClosed, s.QuantityAmount = QuantityAmount, s.QuantityUnit = QuantityUnit
    WHERE s.StorageAreaPackingListPositionId = StorageAreaPackingListPositionId AND s.[TIMESTAMP] = [TIMESTAMP];
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'ConcurrencyException';
    END IF;
    SELECT s.[TIMESTAMP] INTO NewTIMESTAMP FROM StorageAreaPackingListPosition s WHERE s.StorageAreaPackingListPositionId = StorageAreaPackingListPositionId;
END //

CREATE OR REPLACE PROCEDURE CSLA_StorageAreaPackingListPosition_Delete(IN StorageAreaPackingListPositionId BIGINT, IN [TIMESTAMP] BINARY(8))
BEGIN
    DELETE FROM StorageAreaPackingListPosition
    WHERE StorageAreaPackingListPosition.StorageAreaPackingListPositionId = StorageAreaPackingListPositionId
        AND StorageAreaPackingListPosition.[TIMESTAMP] = [TIMESTAMP];
END //
DELIMITER ;

-- Finishings of packing list positions (packing lists for finishing orders), with the columns their insert writes.
CREATE TABLE IF NOT EXISTS PackingListBetterment (
    PackingListBettermentId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PackingListPositionId BIGINT NOT NULL,
    LinkArticleColorSizeId BIGINT NOT NULL DEFAULT 0,
    KEY IX_PackingListBetterment_PackingListPositionId (PackingListPositionId)
);
ALTER TABLE PackingListBetterment ADD COLUMN IF NOT EXISTS DateInsert DATETIME NULL, ADD COLUMN IF NOT EXISTS UpdateTime DATETIME NULL,
    ADD COLUMN IF NOT EXISTS [TIMESTAMP] BINARY(8) NULL,
    ADD COLUMN IF NOT EXISTS [ArticleId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [ArticleNumber] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [BettermenpositionId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [BettermentDetailsLinkLacsPositionId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [BettermentTime] INT NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPriceList] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPricePosition] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [ColorId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [ColorName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [DetailsId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [DirectDispatch] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [MarginValue] INT NULL,
    ADD COLUMN IF NOT EXISTS [MyArticleNumber] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [PrintPosition] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [PrintPositionOnlyPrice] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [Relay] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [RelayComplete] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SalePercent] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [SaleTaxId] INT NULL,
    ADD COLUMN IF NOT EXISTS [SaleTaxIsActive] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceDiscountType] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceDiscountValue] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceList] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPricePosition] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [SetupCostDescription] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [SetupCostEK] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [SetupCostVK] DECIMAL(19,4) NULL,
    ADD COLUMN IF NOT EXISTS [ShowBetterment] BOOLEAN NULL,
    ADD COLUMN IF NOT EXISTS [SizeId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [SizeName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SortNumber] INT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierName] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [SupplierNameAffex] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [RelayEK] NVARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPriceBaseQuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [BuyingPriceBaseQuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [PurchaseOrderBaseQuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [PurchaseOrderBaseQuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceBaseQuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [SellingPriceBaseQuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [QuantityAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [QuantityUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [RatioToPositionNumeratorAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [RatioToPositionNumeratorUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [RatioToPositionDenominatorAmount] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [RatioToPositionDenominatorUnit] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [SupplierCurrencyId] BIGINT NULL,
    ADD COLUMN IF NOT EXISTS [SupplierCurrencyFactor] DECIMAL(19,6) NULL,
    ADD COLUMN IF NOT EXISTS [BelongsToResultRoundDigits] INT NULL,
    ADD COLUMN IF NOT EXISTS [BelongsToQuantityTypeName] VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextArticleName] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextArticleDescription] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextPurchaseOrderText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextInternText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextTenderPositionText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextPackingListInvoiceText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextIndentConfirmationText] TEXT NULL,
    ADD COLUMN IF NOT EXISTS [OwnTextLanguage] TEXT NULL;
CREATE OR REPLACE TRIGGER PackingListBetterment_Insert BEFORE INSERT ON PackingListBetterment FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();
CREATE OR REPLACE TRIGGER PackingListBetterment_Update BEFORE UPDATE ON PackingListBetterment FOR EACH ROW SET NEW.[TIMESTAMP] = NEWROWVERSION();

DELIMITER //
-- Writes a new row with the values as sent; the id and row version come back.
CREATE OR REPLACE PROCEDURE CSLA_PackingListBetterment_Insert(
    IN [ArticleId] BIGINT,
    IN [ArticleNumber] NVARCHAR(255),
    IN [BettermenpositionId] BIGINT,
    IN [BettermentDetailsLinkLacsPositionId] BIGINT,
    IN [BettermentTime] INT,
    IN [BuyingPriceList] DECIMAL(19,4),
    IN [BuyingPricePosition] DECIMAL(19,4),
    IN [ColorId] BIGINT,
    IN [ColorName] NVARCHAR(255),
    IN [DetailsId] BIGINT,
    IN [DirectDispatch] BOOLEAN,
    IN [LinkArticleColorSizeId] BIGINT,
    IN [MarginValue] INT,
    IN [MyArticleNumber] NVARCHAR(255),
    IN [PackingListPositionId] BIGINT,
    IN [PrintPosition] BOOLEAN,
    IN [PrintPositionOnlyPrice] BOOLEAN,
    IN [Relay] NVARCHAR(255),
    IN [RelayComplete] BOOLEAN,
    IN [SalePercent] DECIMAL(19,4),
    IN [SaleTaxId] INT,
    IN [SaleTaxIsActive] BOOLEAN,
    IN [SellingPriceDiscountType] BOOLEAN,
    IN [SellingPriceDiscountValue] DECIMAL(19,4),
    IN [SellingPriceList] DECIMAL(19,4),
    IN [SellingPricePosition] DECIMAL(19,4),
    IN [SetupCostDescription] TEXT,
    IN [SetupCostEK] DECIMAL(19,4),
    IN [SetupCostVK] DECIMAL(19,4),
    IN [ShowBetterment] BOOLEAN,
    IN [SizeId] BIGINT,
    IN [SizeName] NVARCHAR(255),
    IN [SortNumber] INT,
    IN [SupplierId] BIGINT,
    IN [SupplierName] NVARCHAR(255),
    IN [SupplierNameAffex] NVARCHAR(255),
    IN [RelayEK] NVARCHAR(255),
    IN [BuyingPriceBaseQuantityAmount] DECIMAL(19,6),
    IN [BuyingPriceBaseQuantityUnit] VARCHAR(20),
    IN [PurchaseOrderBaseQuantityAmount] DECIMAL(19,6),
    IN [PurchaseOrderBaseQuantityUnit] VARCHAR(20),
    IN [SellingPriceBaseQuantityAmount] DECIMAL(19,6),
    IN [SellingPriceBaseQuantityUnit] VARCHAR(20),
    IN [QuantityAmount] DECIMAL(19,6),
    IN [QuantityUnit] VARCHAR(20),
    IN [RatioToPositionNumeratorAmount] DECIMAL(19,6),
    IN [RatioToPositionNumeratorUnit] VARCHAR(20),
    IN [RatioToPositionDenominatorAmount] DECIMAL(19,6),
    IN [RatioToPositionDenominatorUnit] VARCHAR(20),
    IN [SupplierCurrencyId] BIGINT,
    IN [SupplierCurrencyFactor] DECIMAL(19,6),
    IN [BelongsToResultRoundDigits] INT,
    IN [BelongsToQuantityTypeName] VARCHAR(20),
    IN [OwnTextArticleName] TEXT,
    IN [OwnTextArticleDescription] TEXT,
    IN [OwnTextPurchaseOrderText] TEXT,
    IN [OwnTextInternText] TEXT,
    IN [OwnTextTenderPositionText] TEXT,
    IN [OwnTextPackingListInvoiceText] TEXT,
    IN [OwnTextIndentConfirmationText] TEXT,
    IN [OwnTextLanguage] TEXT,
    OUT NewPackingListBettermentId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    INSERT INTO PackingListBetterment (DateInsert, UpdateTime, [ArticleId], [ArticleNumber], [BettermenpositionId], [BettermentDetailsLinkLacsPositionId], [BettermentTime], [BuyingPriceList], [BuyingPricePosition], [ColorId], [ColorName], [DetailsId], [DirectDispatch], [LinkArticleColorSizeId], [MarginValue], [MyArticleNumber], [PackingListPositionId], [PrintPosition], [PrintPositionOnlyPrice], [Relay], [RelayComplete], [SalePercent], [SaleTaxId], [SaleTaxIsActive], [SellingPriceDiscountType], [SellingPriceDiscountValue], [SellingPriceList], [SellingPricePosition], [SetupCostDescription], [SetupCostEK], [SetupCostVK], [ShowBetterment], [SizeId], [SizeName], [SortNumber], [SupplierId], [SupplierName], [SupplierNameAffex], [RelayEK], [BuyingPriceBaseQuantityAmount], [BuyingPriceBaseQuantityUnit], [PurchaseOrderBaseQuantityAmount], [PurchaseOrderBaseQuantityUnit], [SellingPriceBaseQuantityAmount], [SellingPriceBaseQuantityUnit], [QuantityAmount], [QuantityUnit], [RatioToPositionNumeratorAmount], [RatioToPositionNumeratorUnit], [RatioToPositionDenominatorAmount], [RatioToPositionDenominatorUnit], [SupplierCurrencyId], [SupplierCurrencyFactor], [BelongsToResultRoundDigits], [BelongsToQuantityTypeName], [OwnTextArticleName], [OwnTextArticleDescription], [OwnTextPurchaseOrderText], [OwnTextInternText], [OwnTextTenderPositionText], [OwnTextPackingListInvoiceText], [OwnTextIndentConfirmationText], [OwnTextLanguage])
    VALUES (NOW(), NOW(), [ArticleId], [ArticleNumber], [BettermenpositionId], [BettermentDetailsLinkLacsPositionId], [BettermentTime], [BuyingPriceList], [BuyingPricePosition], [ColorId], [ColorName], [DetailsId], [DirectDispatch], [LinkArticleColorSizeId], [MarginValue], [MyArticleNumber], [PackingListPositionId], [PrintPosition], [PrintPositionOnlyPrice], [Relay], [RelayComplete], [SalePercent], [SaleTaxId], [SaleTaxIsActive], [SellingPriceDiscountType], [SellingPriceDiscountValue], [SellingPriceList], [SellingPricePosition], [SetupCostDescription], [SetupCostEK], [SetupCostVK], [ShowBetterment], [SizeId], [SizeName], [SortNumber], [SupplierId], [SupplierName], [SupplierNameAffex], [RelayEK], [BuyingPriceBaseQuantityAmount], [BuyingPriceBaseQuantityUnit], [PurchaseOrderBaseQuantityAmount], [PurchaseOrderBaseQuantityUnit], [SellingPriceBaseQuantityAmount], [SellingPriceBaseQuantityUnit], [QuantityAmount], [QuantityUnit], [RatioToPositionNumeratorAmount], [RatioToPositionNumeratorUnit], [RatioToPositionDenominatorAmount], [RatioToPositionDenominatorUnit], [SupplierCurrencyId], [SupplierCurrencyFactor], [BelongsToResultRoundDigits], [BelongsToQuantityTypeName], [OwnTextArticleName], [OwnTextArticleDescription], [OwnTextPurchaseOrderText], [OwnTextInternText], [OwnTextTenderPositionText], [OwnTextPackingListInvoiceText], [OwnTextIndentConfirmationText], [OwnTextLanguage]);
    SET NewPackingListBettermentId = LAST_INSERT_ID();
    SELECT t.[TIMESTAMP] INTO NewTIMESTAMP FROM PackingListBetterment t WHERE t.PackingListBettermentId = NewPackingListBettermentId;
END//
DELIMITER ;

