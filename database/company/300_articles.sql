-- Articles: the article master record with its texts, colour/size variants, prices,
-- suppliers, sub-articles and lookup tables, and the procedures the article classes of
-- 004 Models/ArticleManagement call, and the first currency (200_persons.sql creates the table).
-- Re-runnable. Columns inside procedures are always qualified: parameters share their names.

INSERT INTO Currency (CurrencyId, Name, DialogSign, PrintingSign, ExportSign) SELECT 1, 'Euro', 'EUR', 'EUR', 'EUR' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM Currency);



-- The article master record.
CREATE TABLE IF NOT EXISTS Article (
    ArticleId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ArticleNumber NVARCHAR(40) NULL,
    MyArticleNumber NVARCHAR(40) NULL,
    IsBetterment BOOLEAN NOT NULL DEFAULT 0,
    IsProductionArticle BOOLEAN NOT NULL DEFAULT 0,
    ShowBetterment BOOLEAN NOT NULL DEFAULT 0,
    IsActive BOOLEAN NOT NULL DEFAULT 0,
    CatalogPage INT NULL,
    WeightValue DECIMAL(19,6) NULL,
    WeightUnitId INT NULL,
    SelfDefined1 NVARCHAR(255) NULL,
    SelfDefined2 NVARCHAR(255) NULL,
    SelfDefined3 NVARCHAR(255) NULL,
    SelfDefined4 NVARCHAR(255) NULL,
    SelfDefined5 NVARCHAR(255) NULL,
    Notice TEXT NULL,
    Warning TEXT NULL,
    StockType BOOLEAN NOT NULL DEFAULT 0,
    IsStockArticle BOOLEAN NOT NULL DEFAULT 0,
    PremiumAllowed BOOLEAN NOT NULL DEFAULT 0,
    DiscountArticle BOOLEAN NOT NULL DEFAULT 0,
    IsTemp BOOLEAN NOT NULL DEFAULT 0,
    DutyId BIGINT NULL,
    SaleTaxId BIGINT NULL,
    PrintPosition BOOLEAN NOT NULL DEFAULT 0,
    PrintPositionOnlyPrice BOOLEAN NOT NULL DEFAULT 0,
    IsComposite BOOLEAN NOT NULL DEFAULT 0,
    UseNoDetailsOnDefault BOOLEAN NOT NULL DEFAULT 0,
    ImportSourceId INT NULL,
    ExternId NVARCHAR(75) NULL,
    UseMarginCalculation BOOLEAN NOT NULL DEFAULT 0,
    ArticleUserDefindedField30 TEXT NULL,
    ArticleUserDefindedField01 TEXT NULL,
    ArticleUserDefindedField02 TEXT NULL,
    ArticleUserDefindedField03 TEXT NULL,
    ArticleUserDefindedField04 TEXT NULL,
    ArticleUserDefindedField05 TEXT NULL,
    ArticleUserDefindedField06 TEXT NULL,
    ArticleUserDefindedField07 TEXT NULL,
    ArticleUserDefindedField08 TEXT NULL,
    ArticleUserDefindedField09 TEXT NULL,
    ArticleUserDefindedField10 TEXT NULL,
    ArticleUserDefindedField11 TEXT NULL,
    ArticleUserDefindedField12 TEXT NULL,
    ArticleUserDefindedField13 TEXT NULL,
    ArticleUserDefindedField14 TEXT NULL,
    ArticleUserDefindedField15 TEXT NULL,
    ArticleUserDefindedField16 TEXT NULL,
    ArticleUserDefindedField17 TEXT NULL,
    ArticleUserDefindedField18 TEXT NULL,
    ArticleUserDefindedField19 TEXT NULL,
    ArticleUserDefindedField20 TEXT NULL,
    ArticleUserDefindedField21 TEXT NULL,
    ArticleUserDefindedField22 TEXT NULL,
    ArticleUserDefindedField23 TEXT NULL,
    ArticleUserDefindedField24 TEXT NULL,
    ArticleUserDefindedField25 TEXT NULL,
    ArticleUserDefindedField26 TEXT NULL,
    ArticleUserDefindedField27 TEXT NULL,
    ArticleUserDefindedField28 TEXT NULL,
    ArticleUserDefindedField29 TEXT NULL,
    DeliveryDateCalculationDaysAway INT NULL,
    DeliveryDateCalculationDaysOff INT NULL,
    ArticleSingleCartonHeight BIGINT NULL,
    ArticleSingleCartonWidth BIGINT NULL,
    ArticleSingleCartonDepth BIGINT NULL,
    ArticleCollectingCartonHeight BIGINT NULL,
    ArticleCollectingCartonWidth BIGINT NULL,
    ArticleCollectingCartonDepth BIGINT NULL,
    ArticleSingleCartonWeight BIGINT NULL,
    ArticleCollectingCartonWeight BIGINT NULL,
    ArticleSinglePackagingUnit BIGINT NULL,
    ArticleCountryOfOriginId INT NULL,
    BuyingPriceBaseQuantityAmount DECIMAL(19,6) NULL,
    BuyingPriceBaseQuantityUnit NVARCHAR(20) NULL,
    PurchaseOrderBaseQuantityAmount DECIMAL(19,6) NULL,
    PurchaseOrderBaseQuantityUnit NVARCHAR(20) NULL,
    MinimumPurchaseOrderQuantityAmount DECIMAL(19,6) NULL,
    MinimumPurchaseOrderQuantityUnit NVARCHAR(20) NULL,
    SellingPriceBaseQuantityAmount DECIMAL(19,6) NULL,
    SellingPriceBaseQuantityUnit NVARCHAR(20) NULL,
    PackageExpenseUnitAmount DECIMAL(19,6) NULL,
    PackageExpenseUnitUnit NVARCHAR(20) NULL,
    ArticleCollectingPackagingUnitAmount DECIMAL(19,6) NULL,
    ArticleCollectingPackagingUnitUnit NVARCHAR(20) NULL,
    ArticleBaseUnit NVARCHAR(20) NULL,
    IsExpense BOOLEAN NOT NULL DEFAULT 0,
    IsImported BOOLEAN NOT NULL DEFAULT 0,
    IsInUse BOOLEAN NOT NULL DEFAULT 0,
    DateInsert DATETIME NULL,
    UpdateTime DATETIME NULL,
    FileSystemId CHAR(36) NULL,
    ProductIdentifier CHAR(36) NOT NULL,
    `Timestamp` BINARY(8) NULL,
    KEY IX_Article_MyArticleNumber (MyArticleNumber),
    UNIQUE KEY UX_Article_ProductIdentifier (ProductIdentifier)
);

CREATE OR REPLACE TRIGGER Article_Insert BEFORE INSERT ON Article FOR EACH ROW SET NEW.`Timestamp` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Article_Update BEFORE UPDATE ON Article FOR EACH ROW SET NEW.`Timestamp` = NEWROWVERSION();

-- CSLA_Article_Insert: a new article row, linked to its sales tax and duty (LinkSaleTax, LinkDuty, as
-- the export reads them); gives back its id, row version and the id of its file-system folder.
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Article_Insert(
    IN ArticleNumber NVARCHAR(40),
    IN MyArticleNumber NVARCHAR(40),
    IN IsBetterment BOOLEAN,
    IN IsProductionArticle BOOLEAN,
    IN ShowBetterment BOOLEAN,
    IN IsActive BOOLEAN,
    IN CatalogPage INT,
    IN WeightValue DECIMAL(19,6),
    IN WeightUnitId INT,
    IN SelfDefined1 NVARCHAR(255),
    IN SelfDefined2 NVARCHAR(255),
    IN SelfDefined3 NVARCHAR(255),
    IN SelfDefined4 NVARCHAR(255),
    IN SelfDefined5 NVARCHAR(255),
    IN Notice TEXT,
    IN Warning TEXT,
    IN StockType BOOLEAN,
    IN IsStockArticle BOOLEAN,
    IN PremiumAllowed BOOLEAN,
    IN DiscountArticle BOOLEAN,
    IN IsTemp BOOLEAN,
    IN DutyId BIGINT,
    IN SaleTaxId BIGINT,
    IN PrintPosition BOOLEAN,
    IN PrintPositionOnlyPrice BOOLEAN,
    IN IsComposite BOOLEAN,
    IN UseNoDetailsOnDefault BOOLEAN,
    IN ImportSourceId INT,
    IN ExternId NVARCHAR(75),
    IN UseMarginCalculation BOOLEAN,
    IN ArticleUserDefindedField30 TEXT,
    IN ArticleUserDefindedField01 TEXT,
    IN ArticleUserDefindedField02 TEXT,
    IN ArticleUserDefindedField03 TEXT,
    IN ArticleUserDefindedField04 TEXT,
    IN ArticleUserDefindedField05 TEXT,
    IN ArticleUserDefindedField06 TEXT,
    IN ArticleUserDefindedField07 TEXT,
    IN ArticleUserDefindedField08 TEXT,
    IN ArticleUserDefindedField09 TEXT,
    IN ArticleUserDefindedField10 TEXT,
    IN ArticleUserDefindedField11 TEXT,
    IN ArticleUserDefindedField12 TEXT,
    IN ArticleUserDefindedField13 TEXT,
    IN ArticleUserDefindedField14 TEXT,
    IN ArticleUserDefindedField15 TEXT,
    IN ArticleUserDefindedField16 TEXT,
    IN ArticleUserDefindedField17 TEXT,
    IN ArticleUserDefindedField18 TEXT,
    IN ArticleUserDefindedField19 TEXT,
    IN ArticleUserDefindedField20 TEXT,
    IN ArticleUserDefindedField21 TEXT,
    IN ArticleUserDefindedField22 TEXT,
    IN ArticleUserDefindedField23 TEXT,
    IN ArticleUserDefindedField24 TEXT,
    IN ArticleUserDefindedField25 TEXT,
    IN ArticleUserDefindedField26 TEXT,
    IN ArticleUserDefindedField27 TEXT,
    IN ArticleUserDefindedField28 TEXT,
    IN ArticleUserDefindedField29 TEXT,
    IN DeliveryDateCalculationDaysAway INT,
    IN DeliveryDateCalculationDaysOff INT,
    IN ArticleSingleCartonHeight BIGINT,
    IN ArticleSingleCartonWidth BIGINT,
    IN ArticleSingleCartonDepth BIGINT,
    IN ArticleCollectingCartonHeight BIGINT,
    IN ArticleCollectingCartonWidth BIGINT,
    IN ArticleCollectingCartonDepth BIGINT,
    IN ArticleSingleCartonWeight BIGINT,
    IN ArticleCollectingCartonWeight BIGINT,
    IN ArticleSinglePackagingUnit BIGINT,
    IN ArticleCountryOfOriginId INT,
    IN BuyingPriceBaseQuantityAmount DECIMAL(19,6),
    IN BuyingPriceBaseQuantityUnit NVARCHAR(20),
    IN PurchaseOrderBaseQuantityAmount DECIMAL(19,6),
    IN PurchaseOrderBaseQuantityUnit NVARCHAR(20),
    IN MinimumPurchaseOrderQuantityAmount DECIMAL(19,6),
    IN MinimumPurchaseOrderQuantityUnit NVARCHAR(20),
    IN SellingPriceBaseQuantityAmount DECIMAL(19,6),
    IN SellingPriceBaseQuantityUnit NVARCHAR(20),
    IN PackageExpenseUnitAmount DECIMAL(19,6),
    IN PackageExpenseUnitUnit NVARCHAR(20),
    IN ArticleCollectingPackagingUnitAmount DECIMAL(19,6),
    IN ArticleCollectingPackagingUnitUnit NVARCHAR(20),
    IN ArticleBaseUnit NVARCHAR(20),
    IN IsExpense BOOLEAN,
    IN IsImported BOOLEAN,
    OUT `Timestamp` BINARY(8),
    OUT ArticleId BIGINT,
    OUT FileSystemId CHAR(36))
BEGIN
    SET FileSystemId = UUID();
    INSERT INTO Article (ArticleNumber, MyArticleNumber, IsBetterment, IsProductionArticle, ShowBetterment, IsActive, CatalogPage, WeightValue, WeightUnitId, SelfDefined1, SelfDefined2, SelfDefined3, SelfDefined4, SelfDefined5, Notice, Warning, StockType, IsStockArticle, PremiumAllowed, DiscountArticle, IsTemp, DutyId, SaleTaxId, PrintPosition, PrintPositionOnlyPrice, IsComposite, UseNoDetailsOnDefault, ImportSourceId, ExternId, UseMarginCalculation, ArticleUserDefindedField30, ArticleUserDefindedField01, ArticleUserDefindedField02, ArticleUserDefindedField03, ArticleUserDefindedField04, ArticleUserDefindedField05, ArticleUserDefindedField06, ArticleUserDefindedField07, ArticleUserDefindedField08, ArticleUserDefindedField09, ArticleUserDefindedField10, ArticleUserDefindedField11, ArticleUserDefindedField12, ArticleUserDefindedField13, ArticleUserDefindedField14, ArticleUserDefindedField15, ArticleUserDefindedField16, ArticleUserDefindedField17, ArticleUserDefindedField18, ArticleUserDefindedField19, ArticleUserDefindedField20, ArticleUserDefindedField21, ArticleUserDefindedField22, ArticleUserDefindedField23, ArticleUserDefindedField24, ArticleUserDefindedField25, ArticleUserDefindedField26, ArticleUserDefindedField27, ArticleUserDefindedField28, ArticleUserDefindedField29, DeliveryDateCalculationDaysAway, DeliveryDateCalculationDaysOff, ArticleSingleCartonHeight, ArticleSingleCartonWidth, ArticleSingleCartonDepth, ArticleCollectingCartonHeight, ArticleCollectingCartonWidth, ArticleCollectingCartonDepth, ArticleSingleCartonWeight, ArticleCollectingCartonWeight, ArticleSinglePackagingUnit, ArticleCountryOfOriginId, BuyingPriceBaseQuantityAmount, BuyingPriceBaseQuantityUnit, PurchaseOrderBaseQuantityAmount, PurchaseOrderBaseQuantityUnit, MinimumPurchaseOrderQuantityAmount, MinimumPurchaseOrderQuantityUnit, SellingPriceBaseQuantityAmount, SellingPriceBaseQuantityUnit, PackageExpenseUnitAmount, PackageExpenseUnitUnit, ArticleCollectingPackagingUnitAmount, ArticleCollectingPackagingUnitUnit, ArticleBaseUnit, IsExpense, IsImported, DateInsert, UpdateTime, FileSystemId, ProductIdentifier)
    VALUES (ArticleNumber, MyArticleNumber, IsBetterment, IsProductionArticle, ShowBetterment, IsActive, CatalogPage, WeightValue, WeightUnitId, SelfDefined1, SelfDefined2, SelfDefined3, SelfDefined4, SelfDefined5, Notice, Warning, StockType, IsStockArticle, PremiumAllowed, DiscountArticle, IsTemp, DutyId, SaleTaxId, PrintPosition, PrintPositionOnlyPrice, IsComposite, UseNoDetailsOnDefault, ImportSourceId, ExternId, UseMarginCalculation, ArticleUserDefindedField30, ArticleUserDefindedField01, ArticleUserDefindedField02, ArticleUserDefindedField03, ArticleUserDefindedField04, ArticleUserDefindedField05, ArticleUserDefindedField06, ArticleUserDefindedField07, ArticleUserDefindedField08, ArticleUserDefindedField09, ArticleUserDefindedField10, ArticleUserDefindedField11, ArticleUserDefindedField12, ArticleUserDefindedField13, ArticleUserDefindedField14, ArticleUserDefindedField15, ArticleUserDefindedField16, ArticleUserDefindedField17, ArticleUserDefindedField18, ArticleUserDefindedField19, ArticleUserDefindedField20, ArticleUserDefindedField21, ArticleUserDefindedField22, ArticleUserDefindedField23, ArticleUserDefindedField24, ArticleUserDefindedField25, ArticleUserDefindedField26, ArticleUserDefindedField27, ArticleUserDefindedField28, ArticleUserDefindedField29, DeliveryDateCalculationDaysAway, DeliveryDateCalculationDaysOff, ArticleSingleCartonHeight, ArticleSingleCartonWidth, ArticleSingleCartonDepth, ArticleCollectingCartonHeight, ArticleCollectingCartonWidth, ArticleCollectingCartonDepth, ArticleSingleCartonWeight, ArticleCollectingCartonWeight, ArticleSinglePackagingUnit, ArticleCountryOfOriginId, BuyingPriceBaseQuantityAmount, BuyingPriceBaseQuantityUnit, PurchaseOrderBaseQuantityAmount, PurchaseOrderBaseQuantityUnit, MinimumPurchaseOrderQuantityAmount, MinimumPurchaseOrderQuantityUnit, SellingPriceBaseQuantityAmount, SellingPriceBaseQuantityUnit, PackageExpenseUnitAmount, PackageExpenseUnitUnit, ArticleCollectingPackagingUnitAmount, ArticleCollectingPackagingUnitUnit, ArticleBaseUnit, IsExpense, IsImported, NOW(), NOW(), FileSystemId, UUID());
    SET ArticleId = LAST_INSERT_ID();
    INSERT INTO LinkSaleTax (SourceId, TargetId, PrimaryReferenceTypeId) VALUES (SaleTaxId, ArticleId, 8);
    IF DutyId IS NOT NULL THEN
        INSERT INTO LinkDuty (SourceId, TargetId, PrimaryReferenceTypeId) VALUES (DutyId, ArticleId, 8);
    END IF;
    SELECT a.`Timestamp` INTO `Timestamp` FROM Article a WHERE a.ArticleId = ArticleId;
END //
DELIMITER ;

-- CSLA_Article_Update: writes the article if its row version is still the one read; refuses otherwise.
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Article_Update(
    IN ArticleId BIGINT,
    IN `Timestamp` BINARY(8),
    IN ArticleNumber NVARCHAR(40),
    IN MyArticleNumber NVARCHAR(40),
    IN IsBetterment BOOLEAN,
    IN IsProductionArticle BOOLEAN,
    IN ShowBetterment BOOLEAN,
    IN IsActive BOOLEAN,
    IN CatalogPage INT,
    IN WeightValue DECIMAL(19,6),
    IN WeightUnitId INT,
    IN SelfDefined1 NVARCHAR(255),
    IN SelfDefined2 NVARCHAR(255),
    IN SelfDefined3 NVARCHAR(255),
    IN SelfDefined4 NVARCHAR(255),
    IN SelfDefined5 NVARCHAR(255),
    IN Notice TEXT,
    IN Warning TEXT,
    IN StockType BOOLEAN,
    IN IsStockArticle BOOLEAN,
    IN PremiumAllowed BOOLEAN,
    IN DiscountArticle BOOLEAN,
    IN IsTemp BOOLEAN,
    IN DutyId BIGINT,
    IN SaleTaxId BIGINT,
    IN PrintPosition BOOLEAN,
    IN PrintPositionOnlyPrice BOOLEAN,
    IN IsComposite BOOLEAN,
    IN UseNoDetailsOnDefault BOOLEAN,
    IN ImportSourceId INT,
    IN ExternId NVARCHAR(75),
    IN UseMarginCalculation BOOLEAN,
    IN ArticleUserDefindedField30 TEXT,
    IN ArticleUserDefindedField01 TEXT,
    IN ArticleUserDefindedField02 TEXT,
    IN ArticleUserDefindedField03 TEXT,
    IN ArticleUserDefindedField04 TEXT,
    IN ArticleUserDefindedField05 TEXT,
    IN ArticleUserDefindedField06 TEXT,
    IN ArticleUserDefindedField07 TEXT,
    IN ArticleUserDefindedField08 TEXT,
    IN ArticleUserDefindedField09 TEXT,
    IN ArticleUserDefindedField10 TEXT,
    IN ArticleUserDefindedField11 TEXT,
    IN ArticleUserDefindedField12 TEXT,
    IN ArticleUserDefindedField13 TEXT,
    IN ArticleUserDefindedField14 TEXT,
    IN ArticleUserDefindedField15 TEXT,
    IN ArticleUserDefindedField16 TEXT,
    IN ArticleUserDefindedField17 TEXT,
    IN ArticleUserDefindedField18 TEXT,
    IN ArticleUserDefindedField19 TEXT,
    IN ArticleUserDefindedField20 TEXT,
    IN ArticleUserDefindedField21 TEXT,
    IN ArticleUserDefindedField22 TEXT,
    IN ArticleUserDefindedField23 TEXT,
    IN ArticleUserDefindedField24 TEXT,
    IN ArticleUserDefindedField25 TEXT,
    IN ArticleUserDefindedField26 TEXT,
    IN ArticleUserDefindedField27 TEXT,
    IN ArticleUserDefindedField28 TEXT,
    IN ArticleUserDefindedField29 TEXT,
    IN DeliveryDateCalculationDaysAway INT,
    IN DeliveryDateCalculationDaysOff INT,
    IN ArticleSingleCartonHeight BIGINT,
    IN ArticleSingleCartonWidth BIGINT,
    IN ArticleSingleCartonDepth BIGINT,
    IN ArticleCollectingCartonHeight BIGINT,
    IN ArticleCollectingCartonWidth BIGINT,
    IN ArticleCollectingCartonDepth BIGINT,
    IN ArticleSingleCartonWeight BIGINT,
    IN ArticleCollectingCartonWeight BIGINT,
    IN ArticleSinglePackagingUnit BIGINT,
    IN ArticleCountryOfOriginId INT,
    IN BuyingPriceBaseQuantityAmount DECIMAL(19,6),
    IN BuyingPriceBaseQuantityUnit NVARCHAR(20),
    IN PurchaseOrderBaseQuantityAmount DECIMAL(19,6),
    IN PurchaseOrderBaseQuantityUnit NVARCHAR(20),
    IN MinimumPurchaseOrderQuantityAmount DECIMAL(19,6),
    IN MinimumPurchaseOrderQuantityUnit NVARCHAR(20),
    IN SellingPriceBaseQuantityAmount DECIMAL(19,6),
    IN SellingPriceBaseQuantityUnit NVARCHAR(20),
    IN PackageExpenseUnitAmount DECIMAL(19,6),
    IN PackageExpenseUnitUnit NVARCHAR(20),
    IN ArticleCollectingPackagingUnitAmount DECIMAL(19,6),
    IN ArticleCollectingPackagingUnitUnit NVARCHAR(20),
    IN ArticleBaseUnit NVARCHAR(20),
    OUT NewTimestamp BINARY(8),
    OUT NewArticleId BIGINT)
BEGIN
    UPDATE Article a SET
        a.ArticleNumber = ArticleNumber,
        a.MyArticleNumber = MyArticleNumber,
        a.IsBetterment = IsBetterment,
        a.IsProductionArticle = IsProductionArticle,
        a.ShowBetterment = ShowBetterment,
        a.IsActive = IsActive,
        a.CatalogPage = CatalogPage,
        a.WeightValue = WeightValue,
        a.WeightUnitId = WeightUnitId,
        a.SelfDefined1 = SelfDefined1,
        a.SelfDefined2 = SelfDefined2,
        a.SelfDefined3 = SelfDefined3,
        a.SelfDefined4 = SelfDefined4,
        a.SelfDefined5 = SelfDefined5,
        a.Notice = Notice,
        a.Warning = Warning,
        a.StockType = StockType,
        a.IsStockArticle = IsStockArticle,
        a.PremiumAllowed = PremiumAllowed,
        a.DiscountArticle = DiscountArticle,
        a.IsTemp = IsTemp,
        a.DutyId = DutyId,
        a.SaleTaxId = SaleTaxId,
        a.PrintPosition = PrintPosition,
        a.PrintPositionOnlyPrice = PrintPositionOnlyPrice,
        a.IsComposite = IsComposite,
        a.UseNoDetailsOnDefault = UseNoDetailsOnDefault,
        a.ImportSourceId = ImportSourceId,
        a.ExternId = ExternId,
        a.UseMarginCalculation = UseMarginCalculation,
        a.ArticleUserDefindedField30 = ArticleUserDefindedField30,
        a.ArticleUserDefindedField01 = ArticleUserDefindedField01,
        a.ArticleUserDefindedField02 = ArticleUserDefindedField02,
        a.ArticleUserDefindedField03 = ArticleUserDefindedField03,
        a.ArticleUserDefindedField04 = ArticleUserDefindedField04,
        a.ArticleUserDefindedField05 = ArticleUserDefindedField05,
        a.ArticleUserDefindedField06 = ArticleUserDefindedField06,
        a.ArticleUserDefindedField07 = ArticleUserDefindedField07,
        a.ArticleUserDefindedField08 = ArticleUserDefindedField08,
        a.ArticleUserDefindedField09 = ArticleUserDefindedField09,
        a.ArticleUserDefindedField10 = ArticleUserDefindedField10,
        a.ArticleUserDefindedField11 = ArticleUserDefindedField11,
        a.ArticleUserDefindedField12 = ArticleUserDefindedField12,
        a.ArticleUserDefindedField13 = ArticleUserDefindedField13,
        a.ArticleUserDefindedField14 = ArticleUserDefindedField14,
        a.ArticleUserDefindedField15 = ArticleUserDefindedField15,
        a.ArticleUserDefindedField16 = ArticleUserDefindedField16,
        a.ArticleUserDefindedField17 = ArticleUserDefindedField17,
        a.ArticleUserDefindedField18 = ArticleUserDefindedField18,
        a.ArticleUserDefindedField19 = ArticleUserDefindedField19,
        a.ArticleUserDefindedField20 = ArticleUserDefindedField20,
        a.ArticleUserDefindedField21 = ArticleUserDefindedField21,
        a.ArticleUserDefindedField22 = ArticleUserDefindedField22,
        a.ArticleUserDefindedField23 = ArticleUserDefindedField23,
        a.ArticleUserDefindedField24 = ArticleUserDefindedField24,
        a.ArticleUserDefindedField25 = ArticleUserDefindedField25,
        a.ArticleUserDefindedField26 = ArticleUserDefindedField26,
        a.ArticleUserDefindedField27 = ArticleUserDefindedField27,
        a.ArticleUserDefindedField28 = ArticleUserDefindedField28,
        a.ArticleUserDefindedField29 = ArticleUserDefindedField29,
        a.DeliveryDateCalculationDaysAway = DeliveryDateCalculationDaysAway,
        a.DeliveryDateCalculationDaysOff = DeliveryDateCalculationDaysOff,
        a.ArticleSingleCartonHeight = ArticleSingleCartonHeight,
        a.ArticleSingleCartonWidth = ArticleSingleCartonWidth,
        a.ArticleSingleCartonDepth = ArticleSingleCartonDepth,
        a.ArticleCollectingCartonHeight = ArticleCollectingCartonHeight,
        a.ArticleCollectingCartonWidth = ArticleCollectingCartonWidth,
        a.ArticleCollectingCartonDepth = ArticleCollectingCartonDepth,
        a.ArticleSingleCartonWeight = ArticleSingleCartonWeight,
        a.ArticleCollectingCartonWeight = ArticleCollectingCartonWeight,
        a.ArticleSinglePackagingUnit = ArticleSinglePackagingUnit,
        a.ArticleCountryOfOriginId = ArticleCountryOfOriginId,
        a.BuyingPriceBaseQuantityAmount = BuyingPriceBaseQuantityAmount,
        a.BuyingPriceBaseQuantityUnit = BuyingPriceBaseQuantityUnit,
        a.PurchaseOrderBaseQuantityAmount = PurchaseOrderBaseQuantityAmount,
        a.PurchaseOrderBaseQuantityUnit = PurchaseOrderBaseQuantityUnit,
        a.MinimumPurchaseOrderQuantityAmount = MinimumPurchaseOrderQuantityAmount,
        a.MinimumPurchaseOrderQuantityUnit = MinimumPurchaseOrderQuantityUnit,
        a.SellingPriceBaseQuantityAmount = SellingPriceBaseQuantityAmount,
        a.SellingPriceBaseQuantityUnit = SellingPriceBaseQuantityUnit,
        a.PackageExpenseUnitAmount = PackageExpenseUnitAmount,
        a.PackageExpenseUnitUnit = PackageExpenseUnitUnit,
        a.ArticleCollectingPackagingUnitAmount = ArticleCollectingPackagingUnitAmount,
        a.ArticleCollectingPackagingUnitUnit = ArticleCollectingPackagingUnitUnit,
        a.ArticleBaseUnit = ArticleBaseUnit,
        a.UpdateTime = NOW()
    WHERE a.ArticleId = ArticleId AND a.`Timestamp` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The article was changed or deleted by another user.';
    END IF;
    DELETE FROM LinkSaleTax WHERE LinkSaleTax.TargetId = ArticleId AND LinkSaleTax.PrimaryReferenceTypeId = 8;
    DELETE FROM LinkDuty WHERE LinkDuty.TargetId = ArticleId AND LinkDuty.PrimaryReferenceTypeId = 8;
    INSERT INTO LinkSaleTax (SourceId, TargetId, PrimaryReferenceTypeId) VALUES (SaleTaxId, ArticleId, 8);
    IF DutyId IS NOT NULL THEN
        INSERT INTO LinkDuty (SourceId, TargetId, PrimaryReferenceTypeId) VALUES (DutyId, ArticleId, 8);
    END IF;
    SET NewArticleId = ArticleId;
    SELECT a.`Timestamp` INTO NewTimestamp FROM Article a WHERE a.ArticleId = ArticleId;
END //
DELIMITER ;

-- Colours and sizes with their names per language; colour 1 and size 1 stand for "none", the
-- variant every new article of any type starts with, so they belong to reference type 1 (Empty),
-- which the colour and size lists of every type include.
CREATE TABLE IF NOT EXISTS Color (
    ColorId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UpdateTime DATETIME NULL,
    PrimaryReferenceTypeId INT NOT NULL DEFAULT 8,
    `Count` INT NOT NULL DEFAULT 0,
    ColorKey NVARCHAR(50) NULL,
    `TIMESTAMP` BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER Color_Insert BEFORE INSERT ON Color FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Color_Update BEFORE UPDATE ON Color FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS ColorLanguage (
    ColorLanguageId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ColorId BIGINT NOT NULL,
    `Language` VARCHAR(15) NOT NULL,
    `Value` NVARCHAR(255) NULL,
    KEY IX_ColorLanguage_ColorId (ColorId)
);
CREATE TABLE IF NOT EXISTS Size (
    SizeId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UpdateTime DATETIME NULL,
    PrimaryReferenceTypeId INT NOT NULL DEFAULT 8,
    SizeKey NVARCHAR(50) NULL,
    `TIMESTAMP` BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER Size_Insert BEFORE INSERT ON Size FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Size_Update BEFORE UPDATE ON Size FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS SizeLanguage (
    SizeLanguageId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    SizeId BIGINT NOT NULL,
    `Language` VARCHAR(15) NOT NULL,
    `Value` NVARCHAR(255) NULL,
    KEY IX_SizeLanguage_SizeId (SizeId)
);
INSERT INTO Color (ColorId, UpdateTime, PrimaryReferenceTypeId, ColorKey) SELECT 1, NOW(), 1, '' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM Color WHERE ColorId = 1);
INSERT INTO Size (SizeId, UpdateTime, PrimaryReferenceTypeId, SizeKey) SELECT 1, NOW(), 1, '' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM Size WHERE SizeId = 1);

-- Texts of an article (name, descriptions, ...) per language and type.
CREATE TABLE IF NOT EXISTS ArticleLanguage (
    ArticleLanguageId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ArticleId BIGINT NOT NULL,
    LanguageId VARCHAR(15) NOT NULL,
    ArticleLanguageTypeId INT NOT NULL,
    `Value` LONGTEXT NULL,
    UpdateTime DATETIME NULL,
    `TIMESTAMP` BINARY(8) NULL,
    KEY IX_ArticleLanguage_ArticleId (ArticleId)
);
-- The code reads the language under both names (procedure parameters LanguageId, given SQL Language).
ALTER TABLE ArticleLanguage ADD COLUMN IF NOT EXISTS `Language` VARCHAR(15) AS (LanguageId) VIRTUAL;
CREATE OR REPLACE TRIGGER ArticleLanguage_Insert BEFORE INSERT ON ArticleLanguage FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER ArticleLanguage_Update BEFORE UPDATE ON ArticleLanguage FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_ArticleLanguage_Insert(IN ArticleId BIGINT, IN LanguageId VARCHAR(15), IN ArticleLanguageTypeId INT, IN `Value` LONGTEXT,
    OUT NewArticleLanguageId BIGINT, OUT NewTimestamp BINARY(8))
BEGIN
    INSERT INTO ArticleLanguage (ArticleId, LanguageId, ArticleLanguageTypeId, `Value`, UpdateTime) VALUES (ArticleId, LanguageId, ArticleLanguageTypeId, `Value`, NOW());
    SET NewArticleLanguageId = LAST_INSERT_ID();
    SELECT l.`TIMESTAMP` INTO NewTimestamp FROM ArticleLanguage l WHERE l.ArticleLanguageId = NewArticleLanguageId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_ArticleLanguage_Update(IN ArticleLanguageId BIGINT, IN `Timestamp` BINARY(8), IN `Value` LONGTEXT,
    OUT NewArticleLanguageId BIGINT, OUT NewTimestamp BINARY(8))
BEGIN
    UPDATE ArticleLanguage l SET l.`Value` = `Value`, l.UpdateTime = NOW() WHERE l.ArticleLanguageId = ArticleLanguageId AND l.`TIMESTAMP` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The article text was changed or deleted by another user.';
    END IF;
    SET NewArticleLanguageId = ArticleLanguageId;
    SELECT l.`TIMESTAMP` INTO NewTimestamp FROM ArticleLanguage l WHERE l.ArticleLanguageId = ArticleLanguageId;
END //
DELIMITER ;

-- Colour/size variants of an article ("LACS") with their links.
CREATE TABLE IF NOT EXISTS LinkArticleColorSize (
    LinkArticleColorSizeId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ColorId BIGINT NOT NULL,
    SizeId BIGINT NOT NULL,
    ArticleId BIGINT NOT NULL,
    Notice TEXT NULL,
    EanCode NVARCHAR(40) NULL,
    UpdateTime DATETIME NULL,
    `TIMESTAMP` BINARY(8) NULL,
    HasBetterment BOOLEAN NOT NULL DEFAULT 0,
    additionalEk NVARCHAR(40) NULL,
    additionalVk NVARCHAR(40) NULL,
    IsInUse BOOLEAN NOT NULL DEFAULT 0,
    DefaultPurchasingCosts DECIMAL(16,4) NULL,
    ColorSizeFreeText1 TEXT NULL,
    ColorSizeFreeText2 TEXT NULL,
    ColorSizeFreeText3 TEXT NULL,
    Enabled BOOLEAN NOT NULL DEFAULT 1,
    HandleLacs BOOLEAN NOT NULL DEFAULT 0,
    MainLACSId BIGINT NULL,
    KEY IX_LinkArticleColorSize_ArticleId (ArticleId),
    KEY IX_LinkArticleColorSize_EanCode (EanCode)
);
CREATE OR REPLACE TRIGGER LinkArticleColorSize_Insert BEFORE INSERT ON LinkArticleColorSize FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER LinkArticleColorSize_Update BEFORE UPDATE ON LinkArticleColorSize FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_LinkArticleColorSize_InsertForArticle(IN ColorId BIGINT, IN SizeId BIGINT, IN ArticleId BIGINT, IN Notice TEXT,
    IN EanCode NVARCHAR(40), IN AdditionalEk NVARCHAR(40), IN AdditionalVk NVARCHAR(40), IN DefaultPurchasingCosts DECIMAL(16,4),
    IN ColorSizeFreeText1 TEXT, IN ColorSizeFreeText2 TEXT, IN ColorSizeFreeText3 TEXT, IN Enabled BOOLEAN,
    OUT LinkArticleColorSizeId BIGINT, OUT `Timestamp` BINARY(8))
BEGIN
    INSERT INTO LinkArticleColorSize (ColorId, SizeId, ArticleId, Notice, EanCode, additionalEk, additionalVk, DefaultPurchasingCosts,
        ColorSizeFreeText1, ColorSizeFreeText2, ColorSizeFreeText3, Enabled, UpdateTime)
    VALUES (ColorId, SizeId, ArticleId, Notice, EanCode, AdditionalEk, AdditionalVk, DefaultPurchasingCosts,
        ColorSizeFreeText1, ColorSizeFreeText2, ColorSizeFreeText3, COALESCE(Enabled, 1), NOW());
    SET LinkArticleColorSizeId = LAST_INSERT_ID();
    SELECT l.`TIMESTAMP` INTO `Timestamp` FROM LinkArticleColorSize l WHERE l.LinkArticleColorSizeId = LinkArticleColorSizeId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_LinkArticleColorSize_UpdateForArticle(IN LinkArticleColorSizeId BIGINT, IN `Timestamp` BINARY(8), IN Notice TEXT,
    IN EanCode NVARCHAR(40), IN AdditionalEk NVARCHAR(40), IN AdditionalVk NVARCHAR(40), IN DefaultPurchasingCosts DECIMAL(16,4),
    IN ColorSizeFreeText1 TEXT, IN ColorSizeFreeText2 TEXT, IN ColorSizeFreeText3 TEXT, IN Enabled BOOLEAN, OUT NewTimestamp BINARY(8))
BEGIN
    UPDATE LinkArticleColorSize l SET l.Notice = Notice, l.EanCode = EanCode, l.additionalEk = AdditionalEk, l.additionalVk = AdditionalVk,
        l.DefaultPurchasingCosts = DefaultPurchasingCosts, l.ColorSizeFreeText1 = ColorSizeFreeText1, l.ColorSizeFreeText2 = ColorSizeFreeText2,
        l.ColorSizeFreeText3 = ColorSizeFreeText3, l.Enabled = COALESCE(Enabled, 1), l.UpdateTime = NOW()
    WHERE l.LinkArticleColorSizeId = LinkArticleColorSizeId AND l.`TIMESTAMP` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The article variant was changed or deleted by another user.';
    END IF;
    SELECT l.`TIMESTAMP` INTO NewTimestamp FROM LinkArticleColorSize l WHERE l.LinkArticleColorSizeId = LinkArticleColorSizeId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_LinkArticleColorSize_DeleteForArticle(IN LinkArticleColorSizeId BIGINT, IN `Timestamp` BINARY(8))
BEGIN
    IF EXISTS (SELECT 1 FROM LinkArticleColorSize l WHERE l.LinkArticleColorSizeId = LinkArticleColorSizeId AND l.IsInUse) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The article variant is in use.';
    END IF;
    DELETE FROM Relay WHERE Relay.TargetId = LinkArticleColorSizeId AND Relay.PrimaryReferenceTypeId = 14;
    DELETE FROM LinkArticleColorSizeLinks WHERE LinkArticleColorSizeLinks.LinkArticleColorSizeId = LinkArticleColorSizeId;
    DELETE FROM LinkArticleColorSize WHERE LinkArticleColorSize.LinkArticleColorSizeId = LinkArticleColorSizeId AND LinkArticleColorSize.`TIMESTAMP` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The article variant was changed or deleted by another user.';
    END IF;
END //
DELIMITER ;

CREATE TABLE IF NOT EXISTS LinkArticleColorSizeLinks (
    LinkArticleColorSizeLinksId CHAR(36) NOT NULL PRIMARY KEY,
    LinkArticleColorSizeId BIGINT NOT NULL,
    LinkName NVARCHAR(255) NULL,
    LinkUri NVARCHAR(2083) NULL,
    KEY IX_LinkArticleColorSizeLinks_Owner (LinkArticleColorSizeId)
);

-- Buying and selling price tiers of a variant (PrimaryReferenceTypeId 14: LinkArticleColorSize).
CREATE TABLE IF NOT EXISTS Relay (
    RelayId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    TargetId BIGINT NOT NULL,
    PrimaryReferenceTypeId INT NOT NULL,
    Price DECIMAL(19,6) NOT NULL DEFAULT 0,
    CurrencyId BIGINT NOT NULL,
    Quantity BIGINT NOT NULL,
    IsSellingRelay BOOLEAN NOT NULL,
    UpdateTime DATETIME NULL,
    IsTemp BOOLEAN NOT NULL DEFAULT 0,
    AllRoundPrice BOOLEAN NOT NULL DEFAULT 0,
    `TIMESTAMP` BINARY(8) NULL,
    KEY IX_Relay_Target (TargetId, PrimaryReferenceTypeId)
);
CREATE OR REPLACE TRIGGER Relay_Insert BEFORE INSERT ON Relay FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Relay_Update BEFORE UPDATE ON Relay FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Relay_Insert(IN TargetId BIGINT, IN PrimaryReferenceTypeId INT, IN CurrencyId BIGINT, IN IsSellingRelay BOOLEAN,
    IN Price DECIMAL(19,6), IN Quantity BIGINT, IN AllRoundPrice BOOLEAN, OUT NewRelayId BIGINT, OUT NewTimestamp BINARY(8))
BEGIN
    INSERT INTO Relay (TargetId, PrimaryReferenceTypeId, Price, CurrencyId, Quantity, IsSellingRelay, AllRoundPrice, UpdateTime)
    VALUES (TargetId, PrimaryReferenceTypeId, Price, CurrencyId, Quantity, IsSellingRelay, COALESCE(AllRoundPrice, 0), NOW());
    SET NewRelayId = LAST_INSERT_ID();
    SELECT r.`TIMESTAMP` INTO NewTimestamp FROM Relay r WHERE r.RelayId = NewRelayId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Relay_Update(IN RelayId BIGINT, IN `Timestamp` BINARY(8), IN CurrencyId BIGINT, IN IsSellingRelay BOOLEAN,
    IN Price DECIMAL(19,6), IN Quantity BIGINT, IN AllRoundPrice BOOLEAN, OUT NewRelayId BIGINT, OUT NewTimestamp BINARY(8))
BEGIN
    UPDATE Relay r SET r.CurrencyId = CurrencyId, r.IsSellingRelay = IsSellingRelay, r.Price = Price, r.Quantity = Quantity,
        r.AllRoundPrice = COALESCE(AllRoundPrice, 0), r.IsTemp = 0, r.UpdateTime = NOW()
    WHERE r.RelayId = RelayId AND r.`TIMESTAMP` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The price was changed or deleted by another user.';
    END IF;
    SET NewRelayId = RelayId;
    SELECT r.`TIMESTAMP` INTO NewTimestamp FROM Relay r WHERE r.RelayId = RelayId;
END //
DELIMITER ;

-- Stock prices of a variant.
CREATE TABLE IF NOT EXISTS StockPrice (
    StockPriceId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    LacsId BIGINT NOT NULL,
    StockPrice DECIMAL(19,6) NOT NULL DEFAULT 0,
    `Date` DATETIME NULL,
    IsActive BOOLEAN NOT NULL DEFAULT 1,
    `TIMESTAMP` BINARY(8) NULL,
    KEY IX_StockPrice_LacsId (LacsId)
);
CREATE OR REPLACE TRIGGER StockPrice_Insert BEFORE INSERT ON StockPrice FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER StockPrice_Update BEFORE UPDATE ON StockPrice FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

-- Minimum stock amounts of a variant per storage location.
CREATE TABLE IF NOT EXISTS ArticleMinimumAmount (
    ArticleMinimumAmountId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    StorageLocationId INT NOT NULL,
    LinkArticleColorSizeId BIGINT NOT NULL,
    QuantityAmount DECIMAL(19,6) NULL,
    QuantityUnit NVARCHAR(20) NULL,
    `TIMESTAMP` BINARY(8) NULL,
    KEY IX_ArticleMinimumAmount_Lacs (LinkArticleColorSizeId)
);
CREATE OR REPLACE TRIGGER ArticleMinimumAmount_Insert BEFORE INSERT ON ArticleMinimumAmount FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER ArticleMinimumAmount_Update BEFORE UPDATE ON ArticleMinimumAmount FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

-- Suppliers of an article (SourceId: supplier, TargetId: article); one of them is the main one.
CREATE TABLE IF NOT EXISTS LinkSupplier (
    LinkSupplierId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    SourceId BIGINT NOT NULL,
    TargetId BIGINT NOT NULL,
    PrimaryReferenceTypeId INT NOT NULL,
    ArticleNumber NVARCHAR(40) NULL,
    Notice TEXT NULL,
    IsMain BOOLEAN NOT NULL DEFAULT 0,
    UpdateTime DATETIME NULL,
    `TIMESTAMP` BINARY(8) NULL,
    KEY IX_LinkSupplier_Target (TargetId, PrimaryReferenceTypeId),
    KEY IX_LinkSupplier_Source (SourceId)
);
CREATE OR REPLACE TRIGGER LinkSupplier_Insert BEFORE INSERT ON LinkSupplier FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER LinkSupplier_Update BEFORE UPDATE ON LinkSupplier FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_LinkSupplier_Insert(IN SourceId BIGINT, IN TargetId BIGINT, IN PrimaryReferenceTypeId INT, IN ArticleNumber NVARCHAR(40),
    IN Notice TEXT, IN IsMain BOOLEAN, OUT NewLinkSupplierId BIGINT, OUT NewTimestamp BINARY(8))
BEGIN
    INSERT INTO LinkSupplier (SourceId, TargetId, PrimaryReferenceTypeId, ArticleNumber, Notice, IsMain, UpdateTime)
    VALUES (SourceId, TargetId, PrimaryReferenceTypeId, ArticleNumber, Notice, IsMain, NOW());
    SET NewLinkSupplierId = LAST_INSERT_ID();
    SELECT l.`TIMESTAMP` INTO NewTimestamp FROM LinkSupplier l WHERE l.LinkSupplierId = NewLinkSupplierId;
END //
DELIMITER ;

-- Product groups an article belongs to, print groups and ideas (linked by type and owner).
CREATE TABLE IF NOT EXISTS ArticleGroup (
    ArticleGroupId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Show` NVARCHAR(20) NULL,
    Description NVARCHAR(255) NULL,
    UpdateTime DATETIME NULL,
    PremiumRate DECIMAL(19,6) NOT NULL DEFAULT 0,
    ProductGroupIdentifier CHAR(36) NULL,
    `TIMESTAMP` BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER ArticleGroup_Insert BEFORE INSERT ON ArticleGroup FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER ArticleGroup_Update BEFORE UPDATE ON ArticleGroup FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS ProductGroupTranslation (
    ProductGroupTranslationId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ProductGroupId BIGINT NOT NULL,
    `Language` VARCHAR(15) NOT NULL,
    `Show` NVARCHAR(20) NULL,
    Description NVARCHAR(255) NULL,
    KEY IX_ProductGroupTranslation_ProductGroupId (ProductGroupId)
);
CREATE TABLE IF NOT EXISTS Article_ProductGroup (
    Article_ProductGroup BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ArticleId BIGINT NOT NULL,
    ProductGroupId BIGINT NOT NULL,
    KEY IX_Article_ProductGroup_ArticleId (ArticleId)
);
CREATE TABLE IF NOT EXISTS PrintGroup (
    PrintGroupId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Show` NVARCHAR(50) NULL,
    Description NVARCHAR(255) NULL,
    UpdateTime DATETIME NULL,
    `TIMESTAMP` BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER PrintGroup_Insert BEFORE INSERT ON PrintGroup FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER PrintGroup_Update BEFORE UPDATE ON PrintGroup FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS Idea (
    IdeaId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Show` NVARCHAR(50) NULL,
    Description NVARCHAR(255) NULL,
    UpdateTime DATETIME NULL,
    IsBase BOOLEAN NOT NULL DEFAULT 1,
    BaseId BIGINT NULL,
    `TIMESTAMP` BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER Idea_Insert BEFORE INSERT ON Idea FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Idea_Update BEFORE UPDATE ON Idea FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS LinkIdea (
    SourceId BIGINT NOT NULL,
    TargetId BIGINT NOT NULL,
    PrimaryReferenceTypeId INT NOT NULL,
    PRIMARY KEY (SourceId, TargetId, PrimaryReferenceTypeId)
);

-- Webshops an article is exported to.
CREATE TABLE IF NOT EXISTS Webshop (
    WebshopId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    WebshopName NVARCHAR(255) NULL,
    Username NVARCHAR(255) NULL,
    `Password` NVARCHAR(255) NULL,
    ServiceUrl NVARCHAR(2083) NULL,
    ArticleExportTargetId INT NOT NULL DEFAULT 0,
    `Timestamp` BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER Webshop_Insert BEFORE INSERT ON Webshop FOR EACH ROW SET NEW.`Timestamp` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Webshop_Update BEFORE UPDATE ON Webshop FOR EACH ROW SET NEW.`Timestamp` = NEWROWVERSION();
-- The product group mapping an article's webshop link uses cannot be deleted while the link stands.
CREATE TABLE IF NOT EXISTS ProductGroupMapping (
    ProductGroupMappingId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Name NVARCHAR(255) NULL
);
CREATE TABLE IF NOT EXISTS Article_Webshop (
    ArticleId BIGINT NOT NULL,
    WebshopId INT NOT NULL,
    `Language` VARCHAR(15) NULL,
    ProductGroupMappingId INT NULL,
    PRIMARY KEY (ArticleId, WebshopId),
    FOREIGN KEY (ProductGroupMappingId) REFERENCES ProductGroupMapping (ProductGroupMappingId)
);

-- Sub-articles of a composite article and the sales taxes.
CREATE TABLE IF NOT EXISTS SaleTax (
    SaleTaxId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Show` NVARCHAR(50) NULL,
    `Percent` DECIMAL(19,6) NOT NULL DEFAULT 0,
    UpdateTime DATETIME NULL,
    IsBase BOOLEAN NOT NULL DEFAULT 1,
    BaseId BIGINT NULL,
    `TIMESTAMP` BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER SaleTax_Insert BEFORE INSERT ON SaleTax FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER SaleTax_Update BEFORE UPDATE ON SaleTax FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS LinkSaleTax (
    SourceId BIGINT NOT NULL,
    TargetId BIGINT NOT NULL,
    PrimaryReferenceTypeId INT NOT NULL,
    PRIMARY KEY (SourceId, TargetId, PrimaryReferenceTypeId)
);
-- Sales tax 1 and weight unit 1 are what a new article starts with.
INSERT INTO SaleTax (SaleTaxId, `Show`, `Percent`, UpdateTime) SELECT 1, '19 %', 19, NOW() FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM SaleTax WHERE SaleTaxId = 1);

-- Customs duties, quantity and weight units.
CREATE TABLE IF NOT EXISTS Duty (
    DutyId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Show` NVARCHAR(50) NULL,
    Description NVARCHAR(255) NULL,
    DutyNumber NVARCHAR(50) NULL,
    CustomsTariffRate DECIMAL(19,6) NOT NULL DEFAULT 0,
    MinimumCustomsTariffPrice DECIMAL(19,6) NOT NULL DEFAULT 0,
    MaximumCustomsTariffPrice DECIMAL(19,6) NOT NULL DEFAULT 0,
    UpdateTime DATETIME NULL,
    IsBase BOOLEAN NOT NULL DEFAULT 1,
    BaseId BIGINT NULL,
    `TIMESTAMP` BINARY(8) NULL
);
CREATE TABLE IF NOT EXISTS LinkDuty (
    SourceId BIGINT NOT NULL,
    TargetId BIGINT NOT NULL,
    PrimaryReferenceTypeId INT NOT NULL,
    PRIMARY KEY (SourceId, TargetId, PrimaryReferenceTypeId)
);
CREATE OR REPLACE TRIGGER Duty_Insert BEFORE INSERT ON Duty FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER Duty_Update BEFORE UPDATE ON Duty FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS QuantityUnit (
    QuantityUnitId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Show` NVARCHAR(50) NULL,
    UpdateTime DATETIME NULL,
    `TIMESTAMP` BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER QuantityUnit_Insert BEFORE INSERT ON QuantityUnit FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER QuantityUnit_Update BEFORE UPDATE ON QuantityUnit FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS WeightUnit (
    WeightUnitId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Show` NVARCHAR(50) NULL,
    Factor DOUBLE NOT NULL DEFAULT 1,
    UpdateTime DATETIME NULL,
    `TIMESTAMP` BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER WeightUnit_Insert BEFORE INSERT ON WeightUnit FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER WeightUnit_Update BEFORE UPDATE ON WeightUnit FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
INSERT INTO WeightUnit (WeightUnitId, `Show`, Factor, UpdateTime) SELECT 1, 'kg', 1, NOW() FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM WeightUnit WHERE WeightUnitId = 1);
CREATE TABLE IF NOT EXISTS LinkArticleSubArticle (
    LinkArticleSubArticleId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ArticleId BIGINT NOT NULL,
    SubArticleId BIGINT NOT NULL,
    Quantity INT NOT NULL DEFAULT 1,
    Absolute BOOLEAN NOT NULL DEFAULT 0,
    Sortnumber INT NOT NULL DEFAULT 0,
    LacsId BIGINT NOT NULL,
    `TIMESTAMP` BINARY(8) NULL,
    KEY IX_LinkArticleSubArticle_ArticleId (ArticleId)
);
CREATE OR REPLACE TRIGGER LinkArticleSubArticle_Insert BEFORE INSERT ON LinkArticleSubArticle FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER LinkArticleSubArticle_Update BEFORE UPDATE ON LinkArticleSubArticle FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

-- Pictures of an article: files of the file store (TreeNode) shown for it.
CREATE TABLE IF NOT EXISTS ArticlePicture (
    ArticleId BIGINT NOT NULL,
    PictureId CHAR(36) NOT NULL,
    PRIMARY KEY (ArticleId, PictureId)
);

-- An article's text of one type in a language, or in any language when it has none in that one.
CREATE OR REPLACE FUNCTION ArticleTextOf(articleId BIGINT, typeId INT, languageId VARCHAR(15)) RETURNS LONGTEXT READS SQL DATA
    RETURN (SELECT l.`Value` FROM ArticleLanguage l WHERE l.ArticleId = articleId AND l.ArticleLanguageTypeId = typeId
            ORDER BY l.LanguageId = languageId DESC, l.ArticleLanguageId LIMIT 1);

-- The unit buying or selling price of a variant for a quantity: the price of the largest tier the
-- quantity reaches, else of the smallest tier; an all-round price is spread over the quantity.
CREATE OR REPLACE FUNCTION RelayPriceOf(lacsId BIGINT, selling BOOLEAN, quantity BIGINT) RETURNS DECIMAL(19,6) READS SQL DATA
    RETURN COALESCE((SELECT IF(r.AllRoundPrice AND quantity > 0, r.Price / quantity, r.Price) FROM Relay r
                     WHERE r.TargetId = lacsId AND r.PrimaryReferenceTypeId = 14 AND r.IsSellingRelay = selling
                     ORDER BY r.Quantity <= quantity DESC, IF(r.Quantity <= quantity, -r.Quantity, r.Quantity) LIMIT 1), 0);

-- CSLA_Article_GetDetailsByArticleId: the article and, one result set each, its texts, print groups,
-- ideas, product groups, variants, the variants' price tiers, sub-articles, suppliers, minimum
-- amounts, webshops and the variants' links (the order Article.FetchObject/FetchChildren read).
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Article_GetDetailsByArticleId(IN ArticleId BIGINT, IN LanguageId VARCHAR(15))
BEGIN
    SELECT
        a.ArticleId,
        a.MyArticleNumber,
        a.IsBetterment,
        a.IsProductionArticle,
        a.ShowBetterment,
        a.IsActive,
        a.DateInsert,
        a.CatalogPage,
        a.WeightValue,
        a.WeightUnitId,
        a.SelfDefined1,
        a.SelfDefined2,
        a.SelfDefined3,
        a.SelfDefined4,
        a.SelfDefined5,
        a.Notice,
        a.Warning,
        a.StockType,
        a.PremiumAllowed,
        a.DiscountArticle,
        a.UpdateTime,
        a.IsTemp,
        a.`Timestamp`,
        a.DutyId,
        a.SaleTaxId,
        a.IsInUse,
        a.PrintPosition,
        a.PrintPositionOnlyPrice,
        a.IsComposite,
        a.IsExpense,
        a.UseNoDetailsOnDefault,
        a.ImportSourceId,
        a.ExternId,
        a.UseMarginCalculation,
        a.FileSystemId,
        a.ArticleUserDefindedField30,
        a.ArticleUserDefindedField01,
        a.ArticleUserDefindedField02,
        a.ArticleUserDefindedField03,
        a.ArticleUserDefindedField04,
        a.ArticleUserDefindedField05,
        a.ArticleUserDefindedField06,
        a.ArticleUserDefindedField07,
        a.ArticleUserDefindedField08,
        a.ArticleUserDefindedField09,
        a.ArticleUserDefindedField10,
        a.ArticleUserDefindedField11,
        a.ArticleUserDefindedField12,
        a.ArticleUserDefindedField13,
        a.ArticleUserDefindedField14,
        a.ArticleUserDefindedField15,
        a.ArticleUserDefindedField16,
        a.ArticleUserDefindedField17,
        a.ArticleUserDefindedField18,
        a.ArticleUserDefindedField19,
        a.ArticleUserDefindedField20,
        a.ArticleUserDefindedField21,
        a.ArticleUserDefindedField22,
        a.ArticleUserDefindedField23,
        a.ArticleUserDefindedField24,
        a.ArticleUserDefindedField25,
        a.ArticleUserDefindedField26,
        a.ArticleUserDefindedField27,
        a.ArticleUserDefindedField28,
        a.ArticleUserDefindedField29,
        a.DeliveryDateCalculationDaysAway,
        a.DeliveryDateCalculationDaysOff,
        a.ArticleSingleCartonHeight,
        a.ArticleSingleCartonWidth,
        a.ArticleSingleCartonDepth,
        a.ArticleCollectingCartonHeight,
        a.ArticleCollectingCartonWidth,
        a.ArticleCollectingCartonDepth,
        a.ArticleSingleCartonWeight,
        a.ArticleCollectingCartonWeight,
        a.ArticleSinglePackagingUnit,
        a.ArticleCountryOfOriginId,
        a.BuyingPriceBaseQuantityAmount,
        a.BuyingPriceBaseQuantityUnit,
        a.PurchaseOrderBaseQuantityAmount,
        a.PurchaseOrderBaseQuantityUnit,
        a.MinimumPurchaseOrderQuantityAmount,
        a.MinimumPurchaseOrderQuantityUnit,
        a.SellingPriceBaseQuantityAmount,
        a.SellingPriceBaseQuantityUnit,
        a.ArticleBaseUnit,
        a.PackageExpenseUnitAmount,
        a.PackageExpenseUnitUnit,
        a.ArticleCollectingPackagingUnitAmount,
        a.ArticleCollectingPackagingUnitUnit,
        a.ProductIdentifier
    FROM Article a WHERE a.ArticleId = ArticleId;

    SELECT l.ArticleLanguageId, l.ArticleId, l.LanguageId, NULL AS Reserved3, NULL AS Reserved4, l.ArticleLanguageTypeId, l.`Value`, l.UpdateTime, l.`TIMESTAMP`
    FROM ArticleLanguage l WHERE l.ArticleId = ArticleId ORDER BY l.ArticleLanguageId;

    -- Print groups have no link to articles: the list is always empty.
    SELECT p.PrintGroupId, p.`Show`, p.Description, p.UpdateTime, p.`TIMESTAMP` FROM PrintGroup p WHERE FALSE;

    SELECT i.IdeaId, i.`Show`, i.Description, i.UpdateTime, i.IsBase, i.BaseId, i.`TIMESTAMP`
    FROM Idea i INNER JOIN LinkIdea li ON li.SourceId = i.IdeaId
    WHERE li.TargetId = ArticleId AND li.PrimaryReferenceTypeId = 8;

    SELECT g.Article_ProductGroup, g.ProductGroupId FROM Article_ProductGroup g WHERE g.ArticleId = ArticleId;

    SELECT l.LinkArticleColorSizeId, l.ColorId, l.SizeId, l.ArticleId, l.Notice, l.EanCode, l.UpdateTime, l.`TIMESTAMP`, l.HasBetterment,
        l.additionalEk, l.additionalVk, l.IsInUse,
        (SELECT cl.`Value` FROM ColorLanguage cl WHERE cl.ColorId = l.ColorId ORDER BY cl.`Language` = LanguageId DESC LIMIT 1) AS ArticleText1,
        (SELECT sl.`Value` FROM SizeLanguage sl WHERE sl.SizeId = l.SizeId ORDER BY sl.`Language` = LanguageId DESC LIMIT 1) AS ArticleText2,
        (SELECT CONCAT(COALESCE(s.ArticleNumber, ''), COALESCE(l.additionalEk, '')) FROM LinkSupplier s
            WHERE s.TargetId = l.ArticleId AND s.IsMain AND s.PrimaryReferenceTypeId = 8 LIMIT 1) AS ArticleNumber,
        l.DefaultPurchasingCosts, l.ColorSizeFreeText1, l.ColorSizeFreeText2, l.ColorSizeFreeText3, l.Enabled,
        COALESCE((SELECT sp.StockPrice FROM StockPrice sp WHERE sp.LacsId = l.LinkArticleColorSizeId AND sp.IsActive ORDER BY sp.`Date` DESC, sp.StockPriceId DESC LIMIT 1), 0) AS StockPrice
    FROM LinkArticleColorSize l WHERE l.ArticleId = ArticleId ORDER BY l.LinkArticleColorSizeId;

    SELECT r.RelayId, r.TargetId, r.PrimaryReferenceTypeId, r.Price, r.CurrencyId, r.Quantity, r.IsSellingRelay, r.UpdateTime, r.IsTemp,
        NULL AS Reserved9, NULL AS Reserved10, r.AllRoundPrice, r.`TIMESTAMP`
    FROM Relay r INNER JOIN LinkArticleColorSize l ON l.LinkArticleColorSizeId = r.TargetId
    WHERE l.ArticleId = ArticleId AND r.PrimaryReferenceTypeId = 14 ORDER BY r.IsSellingRelay, r.Quantity;

    SELECT s.LinkArticleSubArticleId, s.ArticleId, s.SubArticleId, s.Quantity, s.Absolute, s.Sortnumber, s.LacsId, s.`TIMESTAMP`,
        (SELECT cl.`Value` FROM ColorLanguage cl WHERE cl.ColorId = l.ColorId ORDER BY cl.`Language` = LanguageId DESC LIMIT 1) AS ColorName,
        (SELECT sl.`Value` FROM SizeLanguage sl WHERE sl.SizeId = l.SizeId ORDER BY sl.`Language` = LanguageId DESC LIMIT 1) AS SizeName,
        EXISTS (SELECT 1 FROM LinkArticleSubArticle x WHERE x.ArticleId = s.SubArticleId) AS HasSubArticle,
        sub.MyArticleNumber AS ArticleNumber,
        (SELECT su.Name FROM LinkSupplier ls INNER JOIN Supplier su ON su.SupplierId = ls.SourceId WHERE ls.TargetId = s.SubArticleId AND ls.IsMain LIMIT 1) AS SupplierName,
        ArticleTextOf(s.SubArticleId, 1, LanguageId) AS ArticleText,
        (SELECT t.`Show` FROM SaleTax t WHERE t.SaleTaxId = sub.SaleTaxId) AS SaleTax,
        RelayPriceOf(s.LacsId, 0, s.Quantity) AS BuyingPrice, RelayPriceOf(s.LacsId, 1, s.Quantity) AS SellingPrice
    FROM LinkArticleSubArticle s
        INNER JOIN Article sub ON sub.ArticleId = s.SubArticleId
        LEFT JOIN LinkArticleColorSize l ON l.LinkArticleColorSizeId = s.LacsId
    WHERE s.ArticleId = ArticleId ORDER BY s.Sortnumber;

    SELECT ls.LinkSupplierId, ls.SourceId, ls.TargetId, ls.PrimaryReferenceTypeId, ls.ArticleNumber, ls.Notice, ls.IsMain, ls.UpdateTime, ls.`TIMESTAMP`,
        su.Name AS SupplierName, su.CurrencyId, c.Name AS CurrencyShow
    FROM LinkSupplier ls
        INNER JOIN Supplier su ON su.SupplierId = ls.SourceId
        LEFT JOIN Currency c ON c.CurrencyId = su.CurrencyId
    WHERE ls.TargetId = ArticleId AND ls.PrimaryReferenceTypeId = 8 ORDER BY ls.IsMain DESC, ls.LinkSupplierId;

    SELECT m.ArticleMinimumAmountId, m.StorageLocationId, m.LinkArticleColorSizeId, m.QuantityAmount, m.QuantityUnit, m.`TIMESTAMP`
    FROM ArticleMinimumAmount m INNER JOIN LinkArticleColorSize l ON l.LinkArticleColorSizeId = m.LinkArticleColorSizeId
    WHERE l.ArticleId = ArticleId;

    SELECT w.WebshopId, ws.WebshopName, w.`Language`, w.ProductGroupMappingId
    FROM Article_Webshop w INNER JOIN Webshop ws ON ws.WebshopId = w.WebshopId WHERE w.ArticleId = ArticleId;

    SELECT k.LinkArticleColorSizeLinksId, k.LinkArticleColorSizeId, k.LinkName, k.LinkUri
    FROM LinkArticleColorSizeLinks k INNER JOIN LinkArticleColorSize l ON l.LinkArticleColorSizeId = k.LinkArticleColorSizeId
    WHERE l.ArticleId = ArticleId;
END //
DELIMITER ;

-- POArticle_MyArticleNumberExists: whether another article than Id already has this own number.
DELIMITER //
CREATE OR REPLACE PROCEDURE POArticle_MyArticleNumberExists(IN Article VARCHAR(40), IN Id BIGINT, OUT `Exists` BOOLEAN)
BEGIN
    SET `Exists` = EXISTS (SELECT 1 FROM Article a WHERE a.MyArticleNumber = Article AND a.ArticleId <> Id);
END //
DELIMITER ;

-- CSLA_Article_Copy: a copy of the article with its texts, variants (with prices and links),
-- suppliers, product groups, ideas and sub-articles; the copy has no own number yet, so it has to be
-- completed and saved before use.
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Article_Copy(IN ArticleId BIGINT, OUT NewArticleId BIGINT)
BEGIN
    DECLARE done BOOLEAN DEFAULT FALSE;
    DECLARE oldLacsId BIGINT;
    DECLARE newLacsId BIGINT;
    DECLARE lacs CURSOR FOR SELECT l.LinkArticleColorSizeId FROM LinkArticleColorSize l WHERE l.ArticleId = ArticleId ORDER BY l.LinkArticleColorSizeId;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET done = TRUE;
    INSERT INTO Article (ArticleNumber, MyArticleNumber, IsBetterment, IsProductionArticle, ShowBetterment, IsActive, CatalogPage, WeightValue, WeightUnitId, SelfDefined1, SelfDefined2, SelfDefined3, SelfDefined4, SelfDefined5, Notice, Warning, StockType, IsStockArticle, PremiumAllowed, DiscountArticle, IsTemp, DutyId, SaleTaxId, PrintPosition, PrintPositionOnlyPrice, IsComposite, UseNoDetailsOnDefault, ImportSourceId, ExternId, UseMarginCalculation, ArticleUserDefindedField30, ArticleUserDefindedField01, ArticleUserDefindedField02, ArticleUserDefindedField03, ArticleUserDefindedField04, ArticleUserDefindedField05, ArticleUserDefindedField06, ArticleUserDefindedField07, ArticleUserDefindedField08, ArticleUserDefindedField09, ArticleUserDefindedField10, ArticleUserDefindedField11, ArticleUserDefindedField12, ArticleUserDefindedField13, ArticleUserDefindedField14, ArticleUserDefindedField15, ArticleUserDefindedField16, ArticleUserDefindedField17, ArticleUserDefindedField18, ArticleUserDefindedField19, ArticleUserDefindedField20, ArticleUserDefindedField21, ArticleUserDefindedField22, ArticleUserDefindedField23, ArticleUserDefindedField24, ArticleUserDefindedField25, ArticleUserDefindedField26, ArticleUserDefindedField27, ArticleUserDefindedField28, ArticleUserDefindedField29, DeliveryDateCalculationDaysAway, DeliveryDateCalculationDaysOff, ArticleSingleCartonHeight, ArticleSingleCartonWidth, ArticleSingleCartonDepth, ArticleCollectingCartonHeight, ArticleCollectingCartonWidth, ArticleCollectingCartonDepth, ArticleSingleCartonWeight, ArticleCollectingCartonWeight, ArticleSinglePackagingUnit, ArticleCountryOfOriginId, BuyingPriceBaseQuantityAmount, BuyingPriceBaseQuantityUnit, PurchaseOrderBaseQuantityAmount, PurchaseOrderBaseQuantityUnit, MinimumPurchaseOrderQuantityAmount, MinimumPurchaseOrderQuantityUnit, SellingPriceBaseQuantityAmount, SellingPriceBaseQuantityUnit, PackageExpenseUnitAmount, PackageExpenseUnitUnit, ArticleCollectingPackagingUnitAmount, ArticleCollectingPackagingUnitUnit, ArticleBaseUnit, IsExpense, IsImported, IsInUse, DateInsert, UpdateTime, FileSystemId, ProductIdentifier)
    SELECT a.ArticleNumber, '', a.IsBetterment, a.IsProductionArticle, a.ShowBetterment, a.IsActive, a.CatalogPage, a.WeightValue, a.WeightUnitId, a.SelfDefined1, a.SelfDefined2, a.SelfDefined3, a.SelfDefined4, a.SelfDefined5, a.Notice, a.Warning, a.StockType, a.IsStockArticle, a.PremiumAllowed, a.DiscountArticle, a.IsTemp, a.DutyId, a.SaleTaxId, a.PrintPosition, a.PrintPositionOnlyPrice, a.IsComposite, a.UseNoDetailsOnDefault, a.ImportSourceId, a.ExternId, a.UseMarginCalculation, a.ArticleUserDefindedField30, a.ArticleUserDefindedField01, a.ArticleUserDefindedField02, a.ArticleUserDefindedField03, a.ArticleUserDefindedField04, a.ArticleUserDefindedField05, a.ArticleUserDefindedField06, a.ArticleUserDefindedField07, a.ArticleUserDefindedField08, a.ArticleUserDefindedField09, a.ArticleUserDefindedField10, a.ArticleUserDefindedField11, a.ArticleUserDefindedField12, a.ArticleUserDefindedField13, a.ArticleUserDefindedField14, a.ArticleUserDefindedField15, a.ArticleUserDefindedField16, a.ArticleUserDefindedField17, a.ArticleUserDefindedField18, a.ArticleUserDefindedField19, a.ArticleUserDefindedField20, a.ArticleUserDefindedField21, a.ArticleUserDefindedField22, a.ArticleUserDefindedField23, a.ArticleUserDefindedField24, a.ArticleUserDefindedField25, a.ArticleUserDefindedField26, a.ArticleUserDefindedField27, a.ArticleUserDefindedField28, a.ArticleUserDefindedField29, a.DeliveryDateCalculationDaysAway, a.DeliveryDateCalculationDaysOff, a.ArticleSingleCartonHeight, a.ArticleSingleCartonWidth, a.ArticleSingleCartonDepth, a.ArticleCollectingCartonHeight, a.ArticleCollectingCartonWidth, a.ArticleCollectingCartonDepth, a.ArticleSingleCartonWeight, a.ArticleCollectingCartonWeight, a.ArticleSinglePackagingUnit, a.ArticleCountryOfOriginId, a.BuyingPriceBaseQuantityAmount, a.BuyingPriceBaseQuantityUnit, a.PurchaseOrderBaseQuantityAmount, a.PurchaseOrderBaseQuantityUnit, a.MinimumPurchaseOrderQuantityAmount, a.MinimumPurchaseOrderQuantityUnit, a.SellingPriceBaseQuantityAmount, a.SellingPriceBaseQuantityUnit, a.PackageExpenseUnitAmount, a.PackageExpenseUnitUnit, a.ArticleCollectingPackagingUnitAmount, a.ArticleCollectingPackagingUnitUnit, a.ArticleBaseUnit, a.IsExpense, a.IsImported, 0, NOW(), NOW(), UUID(), UUID() FROM Article a WHERE a.ArticleId = ArticleId;
    SET NewArticleId = LAST_INSERT_ID();
    INSERT INTO ArticleLanguage (ArticleId, LanguageId, ArticleLanguageTypeId, `Value`, UpdateTime)
    SELECT NewArticleId, l.LanguageId, l.ArticleLanguageTypeId, l.`Value`, NOW() FROM ArticleLanguage l WHERE l.ArticleId = ArticleId;
    INSERT INTO LinkSupplier (SourceId, TargetId, PrimaryReferenceTypeId, ArticleNumber, Notice, IsMain, UpdateTime)
    SELECT s.SourceId, NewArticleId, s.PrimaryReferenceTypeId, s.ArticleNumber, s.Notice, s.IsMain, NOW() FROM LinkSupplier s WHERE s.TargetId = ArticleId AND s.PrimaryReferenceTypeId = 8;
    INSERT INTO Article_ProductGroup (ArticleId, ProductGroupId) SELECT NewArticleId, g.ProductGroupId FROM Article_ProductGroup g WHERE g.ArticleId = ArticleId;
    INSERT INTO LinkSaleTax (SourceId, TargetId, PrimaryReferenceTypeId) SELECT t.SourceId, NewArticleId, 8 FROM LinkSaleTax t WHERE t.TargetId = ArticleId AND t.PrimaryReferenceTypeId = 8;
    INSERT INTO LinkDuty (SourceId, TargetId, PrimaryReferenceTypeId) SELECT d.SourceId, NewArticleId, 8 FROM LinkDuty d WHERE d.TargetId = ArticleId AND d.PrimaryReferenceTypeId = 8;
    INSERT INTO LinkIdea (SourceId, TargetId, PrimaryReferenceTypeId) SELECT i.SourceId, NewArticleId, i.PrimaryReferenceTypeId FROM LinkIdea i WHERE i.TargetId = ArticleId AND i.PrimaryReferenceTypeId = 8;
    INSERT INTO LinkArticleSubArticle (ArticleId, SubArticleId, Quantity, Absolute, Sortnumber, LacsId)
    SELECT NewArticleId, s.SubArticleId, s.Quantity, s.Absolute, s.Sortnumber, s.LacsId FROM LinkArticleSubArticle s WHERE s.ArticleId = ArticleId;
    OPEN lacs;
    copy_lacs: LOOP
        FETCH lacs INTO oldLacsId;
        IF done THEN LEAVE copy_lacs; END IF;
        INSERT INTO LinkArticleColorSize (ColorId, SizeId, ArticleId, Notice, EanCode, UpdateTime, HasBetterment, additionalEk, additionalVk,
            DefaultPurchasingCosts, ColorSizeFreeText1, ColorSizeFreeText2, ColorSizeFreeText3, Enabled)
        SELECT l.ColorId, l.SizeId, NewArticleId, l.Notice, l.EanCode, NOW(), l.HasBetterment, l.additionalEk, l.additionalVk,
            l.DefaultPurchasingCosts, l.ColorSizeFreeText1, l.ColorSizeFreeText2, l.ColorSizeFreeText3, l.Enabled
        FROM LinkArticleColorSize l WHERE l.LinkArticleColorSizeId = oldLacsId;
        SET newLacsId = LAST_INSERT_ID();
        INSERT INTO Relay (TargetId, PrimaryReferenceTypeId, Price, CurrencyId, Quantity, IsSellingRelay, UpdateTime, IsTemp, AllRoundPrice)
        SELECT newLacsId, r.PrimaryReferenceTypeId, r.Price, r.CurrencyId, r.Quantity, r.IsSellingRelay, NOW(), r.IsTemp, r.AllRoundPrice
        FROM Relay r WHERE r.TargetId = oldLacsId AND r.PrimaryReferenceTypeId = 14;
        INSERT INTO LinkArticleColorSizeLinks (LinkArticleColorSizeLinksId, LinkArticleColorSizeId, LinkName, LinkUri)
        SELECT UUID(), newLacsId, k.LinkName, k.LinkUri FROM LinkArticleColorSizeLinks k WHERE k.LinkArticleColorSizeId = oldLacsId;
    END LOOP;
    CLOSE lacs;
END //
DELIMITER ;

-- CSLA_Article_Delete: deletes an article that is not in use, with everything that belongs to it
-- only; an article in use is refused with error 60003.
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Article_Delete(IN ArticleId BIGINT)
BEGIN
    IF EXISTS (SELECT 1 FROM Article a WHERE a.ArticleId = ArticleId AND a.IsInUse)
        OR EXISTS (SELECT 1 FROM LinkArticleColorSize l WHERE l.ArticleId = ArticleId AND l.IsInUse)
        OR EXISTS (SELECT 1 FROM LinkArticleSubArticle s WHERE s.SubArticleId = ArticleId) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '60003: The article is in use and cannot be deleted.';
    END IF;
    DELETE r FROM Relay r INNER JOIN LinkArticleColorSize l ON l.LinkArticleColorSizeId = r.TargetId WHERE l.ArticleId = ArticleId AND r.PrimaryReferenceTypeId = 14;
    DELETE k FROM LinkArticleColorSizeLinks k INNER JOIN LinkArticleColorSize l ON l.LinkArticleColorSizeId = k.LinkArticleColorSizeId WHERE l.ArticleId = ArticleId;
    DELETE m FROM ArticleMinimumAmount m INNER JOIN LinkArticleColorSize l ON l.LinkArticleColorSizeId = m.LinkArticleColorSizeId WHERE l.ArticleId = ArticleId;
    DELETE p FROM StockPrice p INNER JOIN LinkArticleColorSize l ON l.LinkArticleColorSizeId = p.LacsId WHERE l.ArticleId = ArticleId;
    DELETE FROM LinkArticleColorSize WHERE LinkArticleColorSize.ArticleId = ArticleId;
    DELETE FROM ArticleLanguage WHERE ArticleLanguage.ArticleId = ArticleId;
    DELETE FROM LinkSupplier WHERE LinkSupplier.TargetId = ArticleId AND LinkSupplier.PrimaryReferenceTypeId = 8;
    DELETE FROM Article_ProductGroup WHERE Article_ProductGroup.ArticleId = ArticleId;
    DELETE FROM LinkSaleTax WHERE LinkSaleTax.TargetId = ArticleId AND LinkSaleTax.PrimaryReferenceTypeId = 8;
    DELETE FROM LinkDuty WHERE LinkDuty.TargetId = ArticleId AND LinkDuty.PrimaryReferenceTypeId = 8;
    DELETE FROM LinkIdea WHERE LinkIdea.TargetId = ArticleId AND LinkIdea.PrimaryReferenceTypeId = 8;
    DELETE FROM LinkArticleSubArticle WHERE LinkArticleSubArticle.ArticleId = ArticleId;
    DELETE FROM Article_Webshop WHERE Article_Webshop.ArticleId = ArticleId;
    DELETE FROM ArticlePicture WHERE ArticlePicture.ArticleId = ArticleId;
    DELETE FROM Article WHERE Article.ArticleId = ArticleId;
END //
DELIMITER ;

-- CSLA_GenerateArticleNumber: the next counter for own article numbers "<text>.<counter>".
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_GenerateArticleNumber(IN `text` NVARCHAR(50))
BEGIN
    SELECT CAST(COALESCE(MAX(CAST(SUBSTRING(a.MyArticleNumber, CHAR_LENGTH(`text`) + 2) AS UNSIGNED)), 0) + 1 AS INT) AS Counter
    FROM Article a
    WHERE a.MyArticleNumber LIKE CONCAT(REPLACE(REPLACE(`text`, '%', '\\%'), '_', '\\_'), '.%')
      AND SUBSTRING(a.MyArticleNumber, CHAR_LENGTH(`text`) + 2) REGEXP '^[0-9]+$';
END //
DELIMITER ;

-- CSLA_LinkArticleColorSize_SearchArticleNumberOrEAN: the variants whose full own number (own
-- number and selling suffix), full supplier number (supplier number and buying suffix) or EAN is
-- the search text, with the article's name in the language.
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_LinkArticleColorSize_SearchArticleNumberOrEAN(IN searchText VARCHAR(255), IN languageId VARCHAR(15))
BEGIN
    SELECT l.LinkArticleColorSizeId, ArticleTextOf(a.ArticleId, 1, languageId) AS ArticleName, l.ColorId, l.SizeId
    FROM LinkArticleColorSize l
        INNER JOIN Article a ON a.ArticleId = l.ArticleId
        LEFT JOIN LinkSupplier s ON s.TargetId = a.ArticleId AND s.PrimaryReferenceTypeId = 8 AND s.IsMain
    WHERE CONCAT(COALESCE(a.MyArticleNumber, ''), COALESCE(l.additionalVk, '')) = searchText
       OR CONCAT(COALESCE(s.ArticleNumber, ''), COALESCE(l.additionalEk, '')) = searchText
       OR l.EanCode = searchText
    ORDER BY l.LinkArticleColorSizeId;
END //
DELIMITER ;

-- CSLA_TenderPositionView_GetByArticleIdLanguageId: what a tender or indent position takes over
-- from an article (name, main supplier) and the article's variants with their colour and size
-- names in the language.
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_TenderPositionView_GetByArticleIdLanguageId(IN ArticleId BIGINT, IN LanguageId VARCHAR(15))
BEGIN
    SELECT a.ArticleId, ArticleTextOf(a.ArticleId, 1, LanguageId) AS ArticleText1, su.SupplierId, su.Name AS SupplierName,
        a.IsBetterment AS isBetterment, a.UseNoDetailsOnDefault
    FROM Article a
        LEFT JOIN LinkSupplier s ON s.TargetId = a.ArticleId AND s.PrimaryReferenceTypeId = 8 AND s.IsMain
        LEFT JOIN Supplier su ON su.SupplierId = s.SourceId
    WHERE a.ArticleId = ArticleId;

    SELECT l.LinkArticleColorSizeId, l.ColorId, l.SizeId,
        COALESCE(cl.`Language`, LanguageId) AS ColorLanguageId, COALESCE(sl.`Language`, LanguageId) AS SizeLanguageId,
        cl.`Value` AS ColorLanguage, sl.`Value` AS SizeLanguage
    FROM LinkArticleColorSize l
        LEFT JOIN ColorLanguage cl ON cl.ColorId = l.ColorId AND cl.`Language` = LanguageId
        LEFT JOIN SizeLanguage sl ON sl.SizeId = l.SizeId AND sl.`Language` = LanguageId
    WHERE l.ArticleId = ArticleId AND l.Enabled
    ORDER BY l.LinkArticleColorSizeId;
END //
DELIMITER ;

-- CSLA_GetAlternateSupplierListByArticleId: the suppliers of an article as the article reads them.
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_GetAlternateSupplierListByArticleId(IN ArticleId BIGINT)
BEGIN
    SELECT ls.LinkSupplierId, ls.SourceId, ls.TargetId, ls.PrimaryReferenceTypeId, ls.ArticleNumber, ls.Notice, ls.IsMain, ls.UpdateTime, ls.`TIMESTAMP`,
        su.Name AS SupplierName, su.CurrencyId, c.Name AS CurrencyShow
    FROM LinkSupplier ls
        INNER JOIN Supplier su ON su.SupplierId = ls.SourceId
        LEFT JOIN Currency c ON c.CurrencyId = su.CurrencyId
    WHERE ls.TargetId = ArticleId AND ls.PrimaryReferenceTypeId = 8 ORDER BY ls.IsMain DESC, ls.LinkSupplierId;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Prices: price tiers and their future changes, recalculation, stock prices, minimum
-- amounts, special prices and the wanted margins. Procedure names longer than MariaDB's 64
-- characters stand cut to 64 (the Devart replacement calls them so).
-- ---------------------------------------------------------------------------------------------

-- _Relay_GetByOwner: the price tiers of an owner (a variant: type 14).
DELIMITER //
CREATE OR REPLACE PROCEDURE _Relay_GetByOwner(IN OwnerId BIGINT, IN PrimaryReferenceTypeId INT)
BEGIN
    SELECT r.RelayId, r.TargetId, r.PrimaryReferenceTypeId, r.Price, r.CurrencyId, r.Quantity, r.IsSellingRelay, r.UpdateTime, r.IsTemp,
        NULL AS Reserved9, NULL AS Reserved10, r.AllRoundPrice, r.`TIMESTAMP`
    FROM Relay r WHERE r.TargetId = OwnerId AND r.PrimaryReferenceTypeId = PrimaryReferenceTypeId ORDER BY r.IsSellingRelay, r.Quantity;
END //
DELIMITER ;

-- CSLA_Article_CalculateRelaysOnByArticleIdChangeValueIsPercentageIsSellingRelay: raises (or with a
-- negative value lowers) the buying or selling prices of all variants of an article by an amount
-- or by a percentage.
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Article_CalculateRelaysOnByArticleIdChangeValueIsPercentage(IN ArticleId BIGINT,
    IN ChangeValue DECIMAL(19,6), IN IsPercentage BOOLEAN, IN IsSellingRelay BOOLEAN)
BEGIN
    UPDATE Relay r INNER JOIN LinkArticleColorSize l ON l.LinkArticleColorSizeId = r.TargetId
    SET r.Price = IF(IsPercentage, r.Price * (100 + ChangeValue) / 100, r.Price + ChangeValue), r.UpdateTime = NOW()
    WHERE l.ArticleId = ArticleId AND r.PrimaryReferenceTypeId = 14 AND r.IsSellingRelay = IsSellingRelay;
END //
DELIMITER ;

-- CSLA_Article_CalculateSellingRelaysOnBuyingRelaysByArticleIdPercentage: the selling tiers of all
-- variants of an article become their buying tiers raised by the percentage.
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Article_CalculateSellingRelaysOnBuyingRelaysByArticleIdPerc(IN ArticleId BIGINT, IN Percentage INT)
BEGIN
    DELETE r FROM Relay r INNER JOIN LinkArticleColorSize l ON l.LinkArticleColorSizeId = r.TargetId
    WHERE l.ArticleId = ArticleId AND r.PrimaryReferenceTypeId = 14 AND r.IsSellingRelay;
    INSERT INTO Relay (TargetId, PrimaryReferenceTypeId, Price, CurrencyId, Quantity, IsSellingRelay, UpdateTime, IsTemp, AllRoundPrice)
    SELECT r.TargetId, 14, r.Price * (100 + Percentage) / 100, r.CurrencyId, r.Quantity, 1, NOW(), 0, r.AllRoundPrice
    FROM Relay r INNER JOIN LinkArticleColorSize l ON l.LinkArticleColorSizeId = r.TargetId
    WHERE l.ArticleId = ArticleId AND r.PrimaryReferenceTypeId = 14 AND NOT r.IsSellingRelay;
END //
DELIMITER ;

-- CSLA_Article_CalculateBuyingRelaysOnSellingRelaysByArticleIdPercentage: the buying tiers of all
-- variants of an article become their selling tiers less the percentage (the supplier's discount).
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Article_CalculateBuyingRelaysOnSellingRelaysByArticleIdPerc(IN ArticleId BIGINT, IN Percentage INT)
BEGIN
    DELETE r FROM Relay r INNER JOIN LinkArticleColorSize l ON l.LinkArticleColorSizeId = r.TargetId
    WHERE l.ArticleId = ArticleId AND r.PrimaryReferenceTypeId = 14 AND NOT r.IsSellingRelay;
    INSERT INTO Relay (TargetId, PrimaryReferenceTypeId, Price, CurrencyId, Quantity, IsSellingRelay, UpdateTime, IsTemp, AllRoundPrice)
    SELECT r.TargetId, 14, r.Price * (100 - Percentage) / 100, r.CurrencyId, r.Quantity, 0, NOW(), 0, r.AllRoundPrice
    FROM Relay r INNER JOIN LinkArticleColorSize l ON l.LinkArticleColorSizeId = r.TargetId
    WHERE l.ArticleId = ArticleId AND r.PrimaryReferenceTypeId = 14 AND r.IsSellingRelay;
END //
DELIMITER ;

-- Price tier changes that take effect on a date (a new tier when RelayId is 0).
CREATE TABLE IF NOT EXISTS RelayFutureChange (
    RelayFutureChangeId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    RelayId BIGINT NOT NULL DEFAULT 0,
    TargetId BIGINT NOT NULL,
    PrimaryReferenceTypeId INT NOT NULL,
    DateInsert DATETIME NULL,
    DateActivate DATETIME NULL,
    IsDeleted BOOLEAN NOT NULL DEFAULT 0,
    Price DECIMAL(19,6) NOT NULL DEFAULT 0,
    DBCurrencyId BIGINT NOT NULL,
    Quantity INT NOT NULL DEFAULT 0,
    IsSellingRelay BOOLEAN NOT NULL DEFAULT 0,
    AllRoundPrice BOOLEAN NOT NULL DEFAULT 0,
    `TIMESTAMP` BINARY(8) NULL,
    KEY IX_RelayFutureChange_Target (TargetId, PrimaryReferenceTypeId)
);
CREATE OR REPLACE TRIGGER RelayFutureChange_Insert BEFORE INSERT ON RelayFutureChange FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER RelayFutureChange_Update BEFORE UPDATE ON RelayFutureChange FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

-- CSLA_RelayFutureChange_GetByOwner: the currency of the variant's main supplier, then the changes.
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_RelayFutureChange_GetByOwner(IN PrimaryReferenceTypeId INT, IN TargetId BIGINT)
BEGIN
    SELECT COALESCE((SELECT su.CurrencyId FROM LinkArticleColorSize l
        INNER JOIN LinkSupplier s ON s.TargetId = l.ArticleId AND s.PrimaryReferenceTypeId = 8 AND s.IsMain
        INNER JOIN Supplier su ON su.SupplierId = s.SourceId
        WHERE l.LinkArticleColorSizeId = TargetId LIMIT 1), 1) AS CurrencyId;
    SELECT f.RelayFutureChangeId, f.RelayId, f.TargetId, f.PrimaryReferenceTypeId, f.DateInsert, f.DateActivate, f.IsDeleted, f.Price,
        f.DBCurrencyId, f.DBCurrencyId AS CurrencyId, f.Quantity, f.IsSellingRelay, f.AllRoundPrice, f.`TIMESTAMP`
    FROM RelayFutureChange f WHERE f.TargetId = TargetId AND f.PrimaryReferenceTypeId = PrimaryReferenceTypeId ORDER BY f.DateActivate, f.RelayFutureChangeId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_RelayFutureChange_Insert(IN RelayId BIGINT, IN DateActivate DATETIME, IN IsDeleted BOOLEAN, IN TargetId BIGINT,
    IN PrimaryReferenceTypeId INT, IN DBCurrencyId BIGINT, IN IsSellingRelay BOOLEAN, IN Price DECIMAL(19,6), IN Quantity INT, IN AllRoundPrice BOOLEAN,
    OUT NewRelayFutureChangeId BIGINT, OUT NewTimestamp BINARY(8))
BEGIN
    INSERT INTO RelayFutureChange (RelayId, TargetId, PrimaryReferenceTypeId, DateInsert, DateActivate, IsDeleted, Price, DBCurrencyId, Quantity, IsSellingRelay, AllRoundPrice)
    VALUES (RelayId, TargetId, PrimaryReferenceTypeId, NOW(), DateActivate, IsDeleted, Price, DBCurrencyId, Quantity, IsSellingRelay, AllRoundPrice);
    SET NewRelayFutureChangeId = LAST_INSERT_ID();
    SELECT f.`TIMESTAMP` INTO NewTimestamp FROM RelayFutureChange f WHERE f.RelayFutureChangeId = NewRelayFutureChangeId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_RelayFutureChange_Update(IN RelayFutureChangeId BIGINT, IN `Timestamp` BINARY(8), IN DateActivate DATETIME, IN IsDeleted BOOLEAN,
    IN RelayId BIGINT, IN DBCurrencyId BIGINT, IN IsSellingRelay BOOLEAN, IN Price DECIMAL(19,6), IN Quantity INT, IN AllRoundPrice BOOLEAN, OUT NewTimestamp BINARY(8))
BEGIN
    UPDATE RelayFutureChange f SET f.DateActivate = DateActivate, f.IsDeleted = IsDeleted, f.RelayId = RelayId, f.DBCurrencyId = DBCurrencyId,
        f.IsSellingRelay = IsSellingRelay, f.Price = Price, f.Quantity = Quantity, f.AllRoundPrice = AllRoundPrice
    WHERE f.RelayFutureChangeId = RelayFutureChangeId AND f.`TIMESTAMP` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The price change was changed or deleted by another user.';
    END IF;
    SELECT f.`TIMESTAMP` INTO NewTimestamp FROM RelayFutureChange f WHERE f.RelayFutureChangeId = RelayFutureChangeId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_StockPrice_Insert(IN LacsId BIGINT, IN StockPrice DECIMAL(19,6), IN `Date` DATETIME, OUT NewStockPriceId BIGINT, OUT NewTimestamp BINARY(8))
BEGIN
    -- The new price is the variant's one active price.
    UPDATE StockPrice p SET p.IsActive = 0 WHERE p.LacsId = LacsId AND p.IsActive = 1;
    INSERT INTO StockPrice (LacsId, StockPrice, `Date`, IsActive) VALUES (LacsId, StockPrice, COALESCE(`Date`, NOW()), 1);
    SET NewStockPriceId = LAST_INSERT_ID();
    SELECT p.`TIMESTAMP` INTO NewTimestamp FROM StockPrice p WHERE p.StockPriceId = NewStockPriceId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_ArticleMinimumAmount_Insert(IN StorageLocationId INT, IN LinkArticleColorSizeId BIGINT, IN QuantityAmount DECIMAL(19,6),
    IN QuantityUnit NVARCHAR(20), OUT NewArticleMinimumAmountId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    INSERT INTO ArticleMinimumAmount (StorageLocationId, LinkArticleColorSizeId, QuantityAmount, QuantityUnit)
    VALUES (StorageLocationId, LinkArticleColorSizeId, QuantityAmount, QuantityUnit);
    SET NewArticleMinimumAmountId = LAST_INSERT_ID();
    SELECT m.`TIMESTAMP` INTO NewTIMESTAMP FROM ArticleMinimumAmount m WHERE m.ArticleMinimumAmountId = NewArticleMinimumAmountId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_ArticleMinimumAmount_Update(IN ArticleMinimumAmountId BIGINT, IN `TIMESTAMP` BINARY(8), IN StorageLocationId INT,
    IN LinkArticleColorSizeId BIGINT, IN QuantityAmount DECIMAL(19,6), IN QuantityUnit NVARCHAR(20), OUT NewTIMESTAMP BINARY(8))
BEGIN
    UPDATE ArticleMinimumAmount m SET m.StorageLocationId = StorageLocationId, m.LinkArticleColorSizeId = LinkArticleColorSizeId,
        m.QuantityAmount = QuantityAmount, m.QuantityUnit = QuantityUnit
    WHERE m.ArticleMinimumAmountId = ArticleMinimumAmountId AND m.`TIMESTAMP` = `TIMESTAMP`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The minimum amount was changed or deleted by another user.';
    END IF;
    SELECT m.`TIMESTAMP` INTO NewTIMESTAMP FROM ArticleMinimumAmount m WHERE m.ArticleMinimumAmountId = ArticleMinimumAmountId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_ArticleMinimumAmount_delete(IN ArticleMinimumAmountId BIGINT, IN `TIMESTAMP` BINARY(8))
BEGIN
    DELETE FROM ArticleMinimumAmount WHERE ArticleMinimumAmount.ArticleMinimumAmountId = ArticleMinimumAmountId AND ArticleMinimumAmount.`TIMESTAMP` = `TIMESTAMP`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The minimum amount was changed or deleted by another user.';
    END IF;
END //
DELIMITER ;

-- Customer and price group prices of a variant.
CREATE TABLE IF NOT EXISTS SpecialPrice (
    SpecialPriceId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    LacsId BIGINT NOT NULL,
    CustomerId BIGINT NULL,
    Quantity BIGINT NOT NULL DEFAULT 0,
    Price DECIMAL(19,6) NOT NULL DEFAULT 0,
    UpdateTime DATETIME NULL,
    `TIMESTAMP` BINARY(8) NULL,
    IsCompletePrice BOOLEAN NOT NULL DEFAULT 0,
    ValidFrom DATETIME NULL,
    ValidTill DATETIME NULL,
    PriceGroupSignId BIGINT NULL,
    KEY IX_SpecialPrice_Lacs (LacsId)
);
CREATE OR REPLACE TRIGGER SpecialPrice_Insert BEFORE INSERT ON SpecialPrice FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER SpecialPrice_Update BEFORE UPDATE ON SpecialPrice FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

-- The margin wanted from a position's total buying price on (the largest threshold reached).
CREATE TABLE IF NOT EXISTS MarginCalculation (
    MarginCalculationId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PositionTotalBuyingPrice DECIMAL(16,4) NOT NULL DEFAULT 0,
    WantedMargin DECIMAL(16,4) NOT NULL DEFAULT 0,
    `TIMESTAMP` BINARY(8) NULL
);
CREATE OR REPLACE TRIGGER MarginCalculation_Insert BEFORE INSERT ON MarginCalculation FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER MarginCalculation_Update BEFORE UPDATE ON MarginCalculation FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_MarginCalculation_GetList()
BEGIN
    SELECT m.MarginCalculationId, m.PositionTotalBuyingPrice, m.WantedMargin, m.`TIMESTAMP` FROM MarginCalculation m ORDER BY m.PositionTotalBuyingPrice;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_MarginCalculation_Insert(IN PositionTotalBuyingPrice DECIMAL(16,4), IN WantedMargin DECIMAL(16,4),
    OUT MarginCalculationId BIGINT, OUT `TIMESTAMP` BINARY(8))
BEGIN
    INSERT INTO MarginCalculation (PositionTotalBuyingPrice, WantedMargin) VALUES (PositionTotalBuyingPrice, WantedMargin);
    SET MarginCalculationId = LAST_INSERT_ID();
    SELECT m.`TIMESTAMP` INTO `TIMESTAMP` FROM MarginCalculation m WHERE m.MarginCalculationId = MarginCalculationId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_MarginCalculation_Update(IN MarginCalculationId BIGINT, IN `TIMESTAMP` BINARY(8), IN PositionTotalBuyingPrice DECIMAL(16,4),
    IN WantedMargin DECIMAL(16,4), OUT NewTIMESTAMP BINARY(8))
BEGIN
    UPDATE MarginCalculation m SET m.PositionTotalBuyingPrice = PositionTotalBuyingPrice, m.WantedMargin = WantedMargin
    WHERE m.MarginCalculationId = MarginCalculationId AND m.`TIMESTAMP` = `TIMESTAMP`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The margin was changed or deleted by another user.';
    END IF;
    SELECT m.`TIMESTAMP` INTO NewTIMESTAMP FROM MarginCalculation m WHERE m.MarginCalculationId = MarginCalculationId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_MarginCalculation_GetWantedMargin(IN PositionTotalBuyingPrice DECIMAL(16,4), OUT WantedMargin DECIMAL(16,4))
BEGIN
    SET WantedMargin = COALESCE((SELECT m.WantedMargin FROM MarginCalculation m WHERE m.PositionTotalBuyingPrice <= PositionTotalBuyingPrice
        ORDER BY m.PositionTotalBuyingPrice DESC LIMIT 1), 0);
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_MarginCalculation_Delete(IN MarginCalculationId BIGINT, IN `TIMESTAMP` BINARY(8))
BEGIN
    DELETE FROM MarginCalculation WHERE MarginCalculation.MarginCalculationId = MarginCalculationId AND MarginCalculation.`TIMESTAMP` = `TIMESTAMP`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The margin was changed or deleted by another user.';
    END IF;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Sub-articles of composite articles.
-- ---------------------------------------------------------------------------------------------

-- CSLA_Article_GetSubArticleByArticleId: a new sub-article row for a variant and quantity, priced
-- at that quantity.
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Article_GetSubArticleByArticleId(IN LinkArticleColorSizeId BIGINT, IN LanguageId VARCHAR(15), IN Quantity INT)
BEGIN
    SELECT 0 AS LinkArticleSubArticleId, 0 AS ArticleId, a.ArticleId AS SubArticleId, Quantity AS Quantity, FALSE AS Absolute, 0 AS Sortnumber,
        l.LinkArticleColorSizeId AS LacsId, UNHEX('0000000000000000') AS `TIMESTAMP`,
        (SELECT cl.`Value` FROM ColorLanguage cl WHERE cl.ColorId = l.ColorId ORDER BY cl.`Language` = LanguageId DESC LIMIT 1) AS ColorName,
        (SELECT sl.`Value` FROM SizeLanguage sl WHERE sl.SizeId = l.SizeId ORDER BY sl.`Language` = LanguageId DESC LIMIT 1) AS SizeName,
        EXISTS (SELECT 1 FROM LinkArticleSubArticle x WHERE x.ArticleId = a.ArticleId) AS HasSubArticle,
        a.MyArticleNumber AS ArticleNumber,
        (SELECT su.Name FROM LinkSupplier ls INNER JOIN Supplier su ON su.SupplierId = ls.SourceId WHERE ls.TargetId = a.ArticleId AND ls.PrimaryReferenceTypeId = 8 AND ls.IsMain LIMIT 1) AS SupplierName,
        ArticleTextOf(a.ArticleId, 1, LanguageId) AS ArticleText,
        (SELECT t.`Show` FROM SaleTax t WHERE t.SaleTaxId = a.SaleTaxId) AS SaleTax,
        RelayPriceOf(l.LinkArticleColorSizeId, 0, Quantity) AS BuyingPrice, RelayPriceOf(l.LinkArticleColorSizeId, 1, Quantity) AS SellingPrice
    FROM LinkArticleColorSize l INNER JOIN Article a ON a.ArticleId = l.ArticleId
    WHERE l.LinkArticleColorSizeId = LinkArticleColorSizeId;
END //
DELIMITER ;

-- CSLA_Article_PriceToCalculate: the unit buying and selling price of a variant for a quantity.
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Article_PriceToCalculate(IN LinkArticleColorSizeId BIGINT, IN Quantity BIGINT, OUT BuyingPrice DECIMAL(11,4), OUT SellingPrice DECIMAL(11,4))
BEGIN
    SET BuyingPrice = RelayPriceOf(LinkArticleColorSizeId, 0, Quantity);
    SET SellingPrice = RelayPriceOf(LinkArticleColorSizeId, 1, Quantity);
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_LinkArticleSubArticle_Insert(IN ArticleId BIGINT, IN SubArticleId BIGINT, IN Quantity INT, IN Absolute BOOLEAN,
    IN Sortnumber INT, IN LacsId BIGINT, OUT NewLinkArticleSubArticleId BIGINT, OUT NewTimestamp BINARY(8))
BEGIN
    IF ArticleId = SubArticleId THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'An article cannot be its own sub-article.';
    END IF;
    INSERT INTO LinkArticleSubArticle (ArticleId, SubArticleId, Quantity, Absolute, Sortnumber, LacsId)
    VALUES (ArticleId, SubArticleId, Quantity, Absolute, Sortnumber, LacsId);
    SET NewLinkArticleSubArticleId = LAST_INSERT_ID();
    SELECT s.`TIMESTAMP` INTO NewTimestamp FROM LinkArticleSubArticle s WHERE s.LinkArticleSubArticleId = NewLinkArticleSubArticleId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_LinkArticleSubArticle_Update(IN LinkArticleSubArticleId BIGINT, IN `Timestamp` BINARY(8), IN Quantity INT, IN Absolute BOOLEAN,
    IN Sortnumber INT, IN LacsId BIGINT, OUT NewLinkArticleSubArticleId BIGINT, OUT NewTimestamp BINARY(8))
BEGIN
    UPDATE LinkArticleSubArticle s SET s.Quantity = Quantity, s.Absolute = Absolute, s.Sortnumber = Sortnumber, s.LacsId = LacsId
    WHERE s.LinkArticleSubArticleId = LinkArticleSubArticleId AND s.`TIMESTAMP` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The sub-article was changed or deleted by another user.';
    END IF;
    SET NewLinkArticleSubArticleId = LinkArticleSubArticleId;
    SELECT s.`TIMESTAMP` INTO NewTimestamp FROM LinkArticleSubArticle s WHERE s.LinkArticleSubArticleId = LinkArticleSubArticleId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_SubArticle_Delete(IN LinkArticleSubArticleId BIGINT)
BEGIN
    DELETE FROM LinkArticleSubArticle WHERE LinkArticleSubArticle.LinkArticleSubArticleId = LinkArticleSubArticleId;
END //
DELIMITER ;

-- Article combinations: articles configured from a source article (with the colours and sizes
-- they take over).
CREATE TABLE IF NOT EXISTS ArticleCombination (
    ArticleCombinationId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    SourceArticleId BIGINT NOT NULL,
    SourceLinkArticleColorSizeId BIGINT NULL,
    TargetArticleId BIGINT NOT NULL,
    CombinationType INT NOT NULL DEFAULT 0,
    CombinationNumber BIGINT NULL,
    QuantityNumeratorAmount DECIMAL(19,6) NULL,
    QuantityNumeratorUnit NVARCHAR(20) NULL,
    QuantityDenominatorAmount DECIMAL(19,6) NULL,
    QuantityDenominatorUnit NVARCHAR(20) NULL,
    QuantityTypeName VARCHAR(20) NULL,
    ResultRoundDigits INT NOT NULL DEFAULT 0,
    UseSizesFromArticleCombinationId BIGINT NULL,
    UseColorsFromArticleCombinationId BIGINT NULL,
    SortNumber INT NOT NULL DEFAULT 0,
    `TIMESTAMP` BINARY(8) NULL,
    KEY IX_ArticleCombination_Source (SourceArticleId)
);
CREATE OR REPLACE TRIGGER ArticleCombination_Insert BEFORE INSERT ON ArticleCombination FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER ArticleCombination_Update BEFORE UPDATE ON ArticleCombination FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS ArticleCombinationColor (
    ArticleCombinationColorId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ArticleCombinationId BIGINT NOT NULL,
    ColorId BIGINT NOT NULL,
    `TIMESTAMP` BINARY(8) NULL,
    KEY IX_ArticleCombinationColor_Combination (ArticleCombinationId)
);
CREATE OR REPLACE TRIGGER ArticleCombinationColor_Insert BEFORE INSERT ON ArticleCombinationColor FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS ArticleCombinationSize (
    ArticleCombinationSizeId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ArticleCombinationId BIGINT NOT NULL,
    SizeId BIGINT NOT NULL,
    `TIMESTAMP` BINARY(8) NULL,
    KEY IX_ArticleCombinationSize_Combination (ArticleCombinationId)
);
CREATE OR REPLACE TRIGGER ArticleCombinationSize_Insert BEFORE INSERT ON ArticleCombinationSize FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

-- ---------------------------------------------------------------------------------------------
-- Finishing restrictions and automatic inserts.
-- ---------------------------------------------------------------------------------------------

-- The finishings (betterment articles) allowed for an article, each restricted to variants and
-- positions.
CREATE TABLE IF NOT EXISTS LinkForBettermentRestriction (
    LinkForBettermentRestrictionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ArticleId BIGINT NOT NULL,
    BettermentId BIGINT NOT NULL,
    `TIMESTAMP` BINARY(8) NULL,
    KEY IX_LinkForBettermentRestriction_Article (ArticleId)
);
CREATE OR REPLACE TRIGGER LinkForBettermentRestriction_Insert BEFORE INSERT ON LinkForBettermentRestriction FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER LinkForBettermentRestriction_Update BEFORE UPDATE ON LinkForBettermentRestriction FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS LinkForPositionRestriction (
    LinkForPositionRestrictionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    LinkForBettermentRestrictionId BIGINT NOT NULL,
    LacsId BIGINT NOT NULL,
    PositionId BIGINT NOT NULL,
    `TIMESTAMP` BINARY(8) NULL,
    KEY IX_LinkForPositionRestriction_Restriction (LinkForBettermentRestrictionId)
);
CREATE OR REPLACE TRIGGER LinkForPositionRestriction_Insert BEFORE INSERT ON LinkForPositionRestriction FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER LinkForPositionRestriction_Update BEFORE UPDATE ON LinkForPositionRestriction FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_GetLinkForBettermentRestrictionByArticleId(IN ArticleId BIGINT)
BEGIN
    SELECT b.* FROM LinkForBettermentRestriction b WHERE b.ArticleId = ArticleId;
    SELECT p.* FROM LinkForPositionRestriction p INNER JOIN LinkForBettermentRestriction b ON b.LinkForBettermentRestrictionId = p.LinkForBettermentRestrictionId
    WHERE b.ArticleId = ArticleId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_GetLinkForBettermentRestrictionByArticleIdAndBettermendId(IN ArticleId BIGINT, IN BettermendId BIGINT)
BEGIN
    SELECT b.* FROM LinkForBettermentRestriction b WHERE b.ArticleId = ArticleId AND b.BettermentId = BettermendId;
    SELECT p.* FROM LinkForPositionRestriction p INNER JOIN LinkForBettermentRestriction b ON b.LinkForBettermentRestrictionId = p.LinkForBettermentRestrictionId
    WHERE b.ArticleId = ArticleId AND b.BettermentId = BettermendId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_LinkForBettermentRestriction_Insert(IN ArticleId BIGINT, IN BettermentId BIGINT,
    OUT LinkForBettermentRestrictionId BIGINT, OUT `Timestamp` BINARY(8))
BEGIN
    INSERT INTO LinkForBettermentRestriction (ArticleId, BettermentId) VALUES (ArticleId, BettermentId);
    SET LinkForBettermentRestrictionId = LAST_INSERT_ID();
    SELECT b.`TIMESTAMP` INTO `Timestamp` FROM LinkForBettermentRestriction b WHERE b.LinkForBettermentRestrictionId = LinkForBettermentRestrictionId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_LinkForBettermentRestriction_Update(IN LinkForBettermentRestrictionId BIGINT, IN `Timestamp` BINARY(8), IN ArticleId BIGINT,
    IN BettermentId BIGINT, OUT NewTimestamp BINARY(8))
BEGIN
    UPDATE LinkForBettermentRestriction b SET b.ArticleId = ArticleId, b.BettermentId = BettermentId
    WHERE b.LinkForBettermentRestrictionId = LinkForBettermentRestrictionId AND b.`TIMESTAMP` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The finishing restriction was changed or deleted by another user.';
    END IF;
    SELECT b.`TIMESTAMP` INTO NewTimestamp FROM LinkForBettermentRestriction b WHERE b.LinkForBettermentRestrictionId = LinkForBettermentRestrictionId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_LinkForPositionRestriction_Insert(IN LinkForBettermentRestrictionId BIGINT, IN LacsId BIGINT, IN PositionId BIGINT,
    OUT LinkForPositionRestrictionId BIGINT, OUT `Timestamp` BINARY(8))
BEGIN
    INSERT INTO LinkForPositionRestriction (LinkForBettermentRestrictionId, LacsId, PositionId) VALUES (LinkForBettermentRestrictionId, LacsId, PositionId);
    SET LinkForPositionRestrictionId = LAST_INSERT_ID();
    SELECT p.`TIMESTAMP` INTO `Timestamp` FROM LinkForPositionRestriction p WHERE p.LinkForPositionRestrictionId = LinkForPositionRestrictionId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_LinkForPositionRestriction_Update(IN LinkForPositionRestrictionId BIGINT, IN `Timestamp` BINARY(8),
    IN LinkForBettermentRestrictionId BIGINT, IN LacsId BIGINT, IN PositionId BIGINT, OUT NewTimestamp BINARY(8))
BEGIN
    UPDATE LinkForPositionRestriction p SET p.LinkForBettermentRestrictionId = LinkForBettermentRestrictionId, p.LacsId = LacsId, p.PositionId = PositionId
    WHERE p.LinkForPositionRestrictionId = LinkForPositionRestrictionId AND p.`TIMESTAMP` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The position restriction was changed or deleted by another user.';
    END IF;
    SELECT p.`TIMESTAMP` INTO NewTimestamp FROM LinkForPositionRestriction p WHERE p.LinkForPositionRestrictionId = LinkForPositionRestrictionId;
END //
DELIMITER ;

-- Variants added automatically (with a quantity) when a variant is put on a tender or indent.
CREATE TABLE IF NOT EXISTS LinkLacsForAutomaticalInsert (
    LinkLacsForAutomaticalInsertId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    FromLacsId BIGINT NOT NULL,
    ToLacsId BIGINT NOT NULL,
    Quantity INT NOT NULL DEFAULT 1,
    ToArticleId BIGINT NOT NULL,
    `Timestamp` BINARY(8) NULL,
    KEY IX_LinkLacsForAutomaticalInsert_From (FromLacsId)
);
CREATE OR REPLACE TRIGGER LinkLacsForAutomaticalInsert_Insert BEFORE INSERT ON LinkLacsForAutomaticalInsert FOR EACH ROW SET NEW.`Timestamp` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER LinkLacsForAutomaticalInsert_Update BEFORE UPDATE ON LinkLacsForAutomaticalInsert FOR EACH ROW SET NEW.`Timestamp` = NEWROWVERSION();

-- ToType: the kind of the article inserted (its PrimaryReferenceType).
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_LinkLacsForAutomaticalInsert_GetByFromLacsId(IN FromLacsId BIGINT)
BEGIN
    SELECT i.LinkLacsForAutomaticalInsertId, i.FromLacsId, i.ToLacsId, i.Quantity, i.ToArticleId,
        CASE WHEN a.IsBetterment THEN 26 WHEN a.IsComposite THEN 9 WHEN a.IsExpense THEN 42 ELSE 8 END AS ToType, i.`Timestamp`
    FROM LinkLacsForAutomaticalInsert i LEFT JOIN Article a ON a.ArticleId = i.ToArticleId
    WHERE i.FromLacsId = FromLacsId ORDER BY i.LinkLacsForAutomaticalInsertId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_LinkLacsForAutomaticalInsert_Insert(IN FromLacsId BIGINT, IN ToLacsId BIGINT, IN Quantity INT, IN ToArticleId BIGINT,
    OUT LinkLacsForAutomaticalInsertId BIGINT, OUT `Timestamp` BINARY(8))
BEGIN
    INSERT INTO LinkLacsForAutomaticalInsert (FromLacsId, ToLacsId, Quantity, ToArticleId) VALUES (FromLacsId, ToLacsId, Quantity, ToArticleId);
    SET LinkLacsForAutomaticalInsertId = LAST_INSERT_ID();
    SELECT i.`Timestamp` INTO `Timestamp` FROM LinkLacsForAutomaticalInsert i WHERE i.LinkLacsForAutomaticalInsertId = LinkLacsForAutomaticalInsertId;
END //
DELIMITER ;

-- The item sends its row version out only, so the update is not checked against it.
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_LinkLacsForAutomaticalInsert_Update(IN LinkLacsForAutomaticalInsertId BIGINT, IN FromLacsId BIGINT, IN ToLacsId BIGINT,
    IN Quantity INT, IN ToArticleId BIGINT, OUT `Timestamp` BINARY(8))
BEGIN
    UPDATE LinkLacsForAutomaticalInsert i SET i.FromLacsId = FromLacsId, i.ToLacsId = ToLacsId, i.Quantity = Quantity, i.ToArticleId = ToArticleId
    WHERE i.LinkLacsForAutomaticalInsertId = LinkLacsForAutomaticalInsertId;
    SELECT i.`Timestamp` INTO `Timestamp` FROM LinkLacsForAutomaticalInsert i WHERE i.LinkLacsForAutomaticalInsertId = LinkLacsForAutomaticalInsertId;
END //
DELIMITER ;

-- Variants added to every tender and indent automatically.
CREATE TABLE IF NOT EXISTS ArticleAutoAdd (
    AutoAddId CHAR(36) NOT NULL PRIMARY KEY,
    LinkArticleColorSizeId BIGINT NOT NULL,
    QuantityAmount DECIMAL(19,6) NULL,
    QuantityUnit NVARCHAR(20) NULL,
    UseProductSupplier BOOLEAN NOT NULL DEFAULT 0,
    PrintPositionPredefine BOOLEAN NULL,
    PrintPricePredefine BOOLEAN NULL
);

-- A customer's finishing details (finishing type, position, format and colours).
CREATE TABLE IF NOT EXISTS BettermentDetails (
    BettermentDetailsId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CustomerId BIGINT NOT NULL,
    BettermentTypeName NVARCHAR(255) NULL,
    BettermentDetailsNotice TEXT NULL,
    BettermentPosition TEXT NULL,
    SizeId BIGINT NULL,
    IsBase BOOLEAN NOT NULL DEFAULT 1,
    Format TEXT NULL,
    `TIMESTAMP` BINARY(8) NULL,
    KEY IX_BettermentDetails_Customer (CustomerId)
);
CREATE OR REPLACE TRIGGER BettermentDetails_Insert BEFORE INSERT ON BettermentDetails FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER BettermentDetails_Update BEFORE UPDATE ON BettermentDetails FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE TABLE IF NOT EXISTS LinkBettermentDetailsColor (
    LinkBettermentDetailsColorId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    BettermentDetailsId BIGINT NOT NULL,
    ColorId BIGINT NOT NULL,
    `Counter` INT NOT NULL DEFAULT 0,
    Notice TEXT NULL,
    `TIMESTAMP` BINARY(8) NULL,
    KEY IX_LinkBettermentDetailsColor_Details (BettermentDetailsId)
);
CREATE OR REPLACE TRIGGER LinkBettermentDetailsColor_Insert BEFORE INSERT ON LinkBettermentDetailsColor FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER LinkBettermentDetailsColor_Update BEFORE UPDATE ON LinkBettermentDetailsColor FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

-- Names of finishing positions per language.
CREATE TABLE IF NOT EXISTS PositionLanguage (
    PositionId BIGINT NOT NULL,
    `Language` VARCHAR(15) NOT NULL,
    `Value` NVARCHAR(255) NULL,
    `TIMESTAMP` BINARY(8) NULL,
    PRIMARY KEY (PositionId, `Language`)
);
CREATE OR REPLACE TRIGGER PositionLanguage_Insert BEFORE INSERT ON PositionLanguage FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER PositionLanguage_Update BEFORE UPDATE ON PositionLanguage FOR EACH ROW SET NEW.`TIMESTAMP` = NEWROWVERSION();

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_PositionLanguage_Insert(IN PositionId BIGINT, IN LanguageId VARCHAR(15), IN `Value` NVARCHAR(255), OUT NewPositionId BIGINT)
BEGIN
    INSERT INTO PositionLanguage (PositionId, `Language`, `Value`) VALUES (PositionId, LanguageId, `Value`);
    SET NewPositionId = PositionId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_PositionLanguage_Update(IN PositionId BIGINT, IN LanguageId VARCHAR(15), IN `Value` NVARCHAR(255), OUT NewPositionId BIGINT)
BEGIN
    UPDATE PositionLanguage p SET p.`Value` = `Value` WHERE p.PositionId = PositionId AND p.`Language` = LanguageId;
    SET NewPositionId = PositionId;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Webshop export: mappings of product groups to a webshop's own product groups (the
-- mapping table itself is above, with the webshop links); a mapping's items go with it.
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS ProductGroupMappingItems (
    ProductGroupMappingId INT NOT NULL,
    ProductGroupId BIGINT NOT NULL,
    ExternalProductGroup NVARCHAR(255) NULL,
    PRIMARY KEY (ProductGroupMappingId, ProductGroupId),
    FOREIGN KEY (ProductGroupMappingId) REFERENCES ProductGroupMapping (ProductGroupMappingId) ON DELETE CASCADE
);

-- ---------------------------------------------------------------------------------------------
-- Small lookup tables: duties, sales taxes, quantity and weight units, ideas and print
-- groups, written by their editable lists. An update is refused when the row version read is
-- no longer the row's.
-- ---------------------------------------------------------------------------------------------
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Duty_Insert(IN `Show` NVARCHAR(50), IN Description NVARCHAR(255), IN DutyNumber NVARCHAR(50),
    OUT NewDutyId BIGINT, OUT NewTIMESTAMP BINARY(8), IN CustomsTariffRate DECIMAL(5,2), IN MinimumCustomsTariffPrice DECIMAL(16,4),
    IN MaximumCustomsTariffPrice DECIMAL(16,4))
BEGIN
    INSERT INTO Duty (`Show`, Description, DutyNumber, CustomsTariffRate, MinimumCustomsTariffPrice, MaximumCustomsTariffPrice, UpdateTime)
    VALUES (`Show`, Description, DutyNumber, CustomsTariffRate, MinimumCustomsTariffPrice, MaximumCustomsTariffPrice, NOW());
    SET NewDutyId = LAST_INSERT_ID();
    SELECT d.`TIMESTAMP` INTO NewTIMESTAMP FROM Duty d WHERE d.DutyId = NewDutyId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Duty_Update(IN DutyId BIGINT, IN `TIMESTAMP` BINARY(8), IN `Show` NVARCHAR(50), IN Description NVARCHAR(255),
    IN DutyNumber NVARCHAR(50), OUT NewDutyId BIGINT, OUT NewTIMESTAMP BINARY(8), IN CustomsTariffRate DECIMAL(5,2),
    IN MinimumCustomsTariffPrice DECIMAL(16,4), IN MaximumCustomsTariffPrice DECIMAL(16,4))
BEGIN
    UPDATE Duty d SET d.`Show` = `Show`, d.Description = Description, d.DutyNumber = DutyNumber, d.CustomsTariffRate = CustomsTariffRate,
        d.MinimumCustomsTariffPrice = MinimumCustomsTariffPrice, d.MaximumCustomsTariffPrice = MaximumCustomsTariffPrice, d.UpdateTime = NOW()
    WHERE d.DutyId = DutyId AND d.`TIMESTAMP` = `TIMESTAMP`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The duty was changed or deleted by another user.';
    END IF;
    SET NewDutyId = DutyId;
    SELECT d.`TIMESTAMP` INTO NewTIMESTAMP FROM Duty d WHERE d.DutyId = DutyId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_SaleTax_Insert(IN `Show` NVARCHAR(50), IN `Percent` DECIMAL(19,6), OUT NewTimestamp BINARY(8), OUT NewSaleTaxId BIGINT)
BEGIN
    INSERT INTO SaleTax (`Show`, `Percent`, UpdateTime) VALUES (`Show`, `Percent`, NOW());
    SET NewSaleTaxId = LAST_INSERT_ID();
    SELECT s.`TIMESTAMP` INTO NewTimestamp FROM SaleTax s WHERE s.SaleTaxId = NewSaleTaxId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_SaleTax_Update(IN `Timestamp` BINARY(8), IN SaleTaxId BIGINT, IN `Show` NVARCHAR(50), IN `Percent` DECIMAL(19,6),
    OUT NewTimestamp BINARY(8), OUT NewSaleTaxId BIGINT)
BEGIN
    UPDATE SaleTax s SET s.`Show` = `Show`, s.`Percent` = `Percent`, s.UpdateTime = NOW() WHERE s.SaleTaxId = SaleTaxId AND s.`TIMESTAMP` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The sales tax was changed or deleted by another user.';
    END IF;
    SET NewSaleTaxId = SaleTaxId;
    SELECT s.`TIMESTAMP` INTO NewTimestamp FROM SaleTax s WHERE s.SaleTaxId = SaleTaxId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_QuantityUnit_Insert(IN `Show` NVARCHAR(50), OUT NewQuantityUnitId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    INSERT INTO QuantityUnit (`Show`, UpdateTime) VALUES (`Show`, NOW());
    SET NewQuantityUnitId = LAST_INSERT_ID();
    SELECT q.`TIMESTAMP` INTO NewTIMESTAMP FROM QuantityUnit q WHERE q.QuantityUnitId = NewQuantityUnitId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_QuantityUnit_Update(IN QuantityUnitId BIGINT, IN `Timestamp` BINARY(8), IN `Show` NVARCHAR(50),
    OUT NewQuantityUnitId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    UPDATE QuantityUnit q SET q.`Show` = `Show`, q.UpdateTime = NOW() WHERE q.QuantityUnitId = QuantityUnitId AND q.`TIMESTAMP` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The quantity unit was changed or deleted by another user.';
    END IF;
    SET NewQuantityUnitId = QuantityUnitId;
    SELECT q.`TIMESTAMP` INTO NewTIMESTAMP FROM QuantityUnit q WHERE q.QuantityUnitId = QuantityUnitId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_WeightUnit_Insert(IN `Show` NVARCHAR(50), IN Factor DOUBLE, OUT NewWeightUnitId INT, OUT NewTimestamp BINARY(8))
BEGIN
    INSERT INTO WeightUnit (`Show`, Factor, UpdateTime) VALUES (`Show`, Factor, NOW());
    SET NewWeightUnitId = LAST_INSERT_ID();
    SELECT w.`TIMESTAMP` INTO NewTimestamp FROM WeightUnit w WHERE w.WeightUnitId = NewWeightUnitId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_WeightUnit_Update(IN WeightUnitId INT, IN `Timestamp` BINARY(8), IN `Show` NVARCHAR(50), IN Factor DOUBLE,
    OUT NewWeightUnitId INT, OUT NewTimestamp BINARY(8))
BEGIN
    UPDATE WeightUnit w SET w.`Show` = `Show`, w.Factor = Factor, w.UpdateTime = NOW() WHERE w.WeightUnitId = WeightUnitId AND w.`TIMESTAMP` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The weight unit was changed or deleted by another user.';
    END IF;
    SET NewWeightUnitId = WeightUnitId;
    SELECT w.`TIMESTAMP` INTO NewTimestamp FROM WeightUnit w WHERE w.WeightUnitId = WeightUnitId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Idea_Insert(IN `Show` NVARCHAR(50), IN Description NVARCHAR(255), OUT NewIdeaId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    INSERT INTO Idea (`Show`, Description, UpdateTime) VALUES (`Show`, Description, NOW());
    SET NewIdeaId = LAST_INSERT_ID();
    SELECT i.`TIMESTAMP` INTO NewTIMESTAMP FROM Idea i WHERE i.IdeaId = NewIdeaId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Idea_Update(IN IdeaId BIGINT, IN `TIMESTAMP` BINARY(8), IN `Show` NVARCHAR(50), IN Description NVARCHAR(255),
    OUT NewIdeaId BIGINT, OUT NewTIMESTAMP BINARY(8))
BEGIN
    UPDATE Idea i SET i.`Show` = `Show`, i.Description = Description, i.UpdateTime = NOW() WHERE i.IdeaId = IdeaId AND i.`TIMESTAMP` = `TIMESTAMP`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The idea was changed or deleted by another user.';
    END IF;
    SET NewIdeaId = IdeaId;
    SELECT i.`TIMESTAMP` INTO NewTIMESTAMP FROM Idea i WHERE i.IdeaId = IdeaId;
END //
DELIMITER ;

-- An article's ideas are linked (and unlinked) when the article is saved.
DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Idea_Link(IN SourceId BIGINT, IN OwnerId BIGINT, IN PrimaryReferenceTypeId INT)
BEGIN
    INSERT IGNORE INTO LinkIdea (SourceId, TargetId, PrimaryReferenceTypeId) VALUES (SourceId, OwnerId, PrimaryReferenceTypeId);
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_Idea_UnLink(IN SourceId BIGINT, IN OwnerId BIGINT, IN PrimaryReferenceTypeId INT)
BEGIN
    DELETE FROM LinkIdea WHERE LinkIdea.SourceId = SourceId AND LinkIdea.TargetId = OwnerId AND LinkIdea.PrimaryReferenceTypeId = PrimaryReferenceTypeId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_PrintGroup_CreateNew(IN `Show` NVARCHAR(50), IN Description NVARCHAR(255), OUT `Timestamp` BINARY(8), OUT PrintGroupId BIGINT)
BEGIN
    INSERT INTO PrintGroup (`Show`, Description, UpdateTime) VALUES (`Show`, Description, NOW());
    SET PrintGroupId = LAST_INSERT_ID();
    SELECT p.`TIMESTAMP` INTO `Timestamp` FROM PrintGroup p WHERE p.PrintGroupId = PrintGroupId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_PrintGroup_Update(IN PrintGroupId BIGINT, IN `Timestamp` BINARY(8), IN `Show` NVARCHAR(50), IN Description NVARCHAR(255),
    OUT NewTimestamp BINARY(8))
BEGIN
    UPDATE PrintGroup p SET p.`Show` = `Show`, p.Description = Description, p.UpdateTime = NOW() WHERE p.PrintGroupId = PrintGroupId AND p.`TIMESTAMP` = `Timestamp`;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The print group was changed or deleted by another user.';
    END IF;
    SELECT p.`TIMESTAMP` INTO NewTimestamp FROM PrintGroup p WHERE p.PrintGroupId = PrintGroupId;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Turnover data: the turnover rows that invoices write (billing area; created here if
-- missing), read by date range (start inclusive, end exclusive) and by customer.
-- ---------------------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS TurnoverData (
    TurnoverDataId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    DateInsert DATETIME NULL,
    TurnoverSourceTypeId INT NOT NULL,
    TurnoverSourceId BIGINT NOT NULL,
    TurnoverSourceNumber VARCHAR(256) NULL,
    BuyingPrice DECIMAL(16,4) NOT NULL DEFAULT 0,
    SellingPrice DECIMAL(16,4) NOT NULL DEFAULT 0,
    CustomerId BIGINT NOT NULL,
    AgentId BIGINT NULL,
    KEY IX_TurnoverData_DateInsert (DateInsert),
    KEY IX_TurnoverData_CustomerId (CustomerId)
);

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_TurnoverData_GetByDateRange(IN startDate DATETIME, IN endDate DATETIME)
BEGIN
    SELECT t.TurnoverDataId, t.DateInsert, t.TurnoverSourceTypeId, t.TurnoverSourceId, t.TurnoverSourceNumber, t.BuyingPrice, t.SellingPrice, t.CustomerId
    FROM TurnoverData t WHERE t.DateInsert >= startDate AND t.DateInsert < endDate ORDER BY t.DateInsert, t.TurnoverDataId;
END //
DELIMITER ;

DELIMITER //
CREATE OR REPLACE PROCEDURE CSLA_TurnoverData_GetByCustomer(IN CustomerId BIGINT)
BEGIN
    SELECT t.TurnoverDataId, t.DateInsert, t.TurnoverSourceTypeId, t.TurnoverSourceId, t.TurnoverSourceNumber, t.BuyingPrice, t.SellingPrice, t.CustomerId
    FROM TurnoverData t WHERE t.CustomerId = CustomerId ORDER BY t.DateInsert, t.TurnoverDataId;
END //
DELIMITER ;
