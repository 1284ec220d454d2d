-- Searches (jobs G1-G3): the views the article, customer/supplier/address and document searches of
-- 004 SearchModels read, written from the columns the search commands select. Tables of other
-- areas come from the earlier files. Re-runnable.

-- G1 Article search (ArticleSearchDefaultCommand): one row per current article with its main
-- supplier; the price and text joins are the command's own (they take the variants of HandleLacs 0).
ALTER TABLE LinkArticleColorSize ADD COLUMN IF NOT EXISTS HandleLacs BIGINT NOT NULL DEFAULT 0;
CREATE OR REPLACE VIEW ArticleListView_Part1 AS
SELECT a.ArticleId, a.ArticleNumber, a.MyArticleNumber, su.Name AS SupplierName, su.SupplierId, su.IsActive AS SupplierIsActiv,
    a.IsBetterment, a.DateInsert AS ArticleDate,
    EXISTS (SELECT 1 FROM LinkArticleSubArticle sa WHERE sa.ArticleId = a.ArticleId) AS HasSubArticle,
    a.IsInUse, a.ImportSourceId, a.IsExpense, a.IsActive, a.StockType, a.IsProductionArticle, a.UpdateTime AS ArticleUpdateDate,
    a.SellingPriceBaseQuantityAmount, a.SellingPriceBaseQuantityUnit, a.ProductIdentifier
FROM Article a
    LEFT OUTER JOIN LinkSupplier s ON s.LinkSupplierId = (SELECT l.LinkSupplierId FROM LinkSupplier l
        WHERE l.TargetId = a.ArticleId AND l.PrimaryReferenceTypeId = 8 ORDER BY l.IsMain DESC, l.LinkSupplierId LIMIT 1)
    LEFT OUTER JOIN Supplier su ON su.SupplierId = s.SourceId
WHERE a.IsTemp = 0;

-- The article texts in one language (ArticleListView_Part2_<language>).
CREATE OR REPLACE VIEW ArticleListView_Part2_de AS SELECT l.ArticleId, l.ArticleLanguageTypeId, l.`Value` FROM ArticleLanguage l WHERE l.LanguageId = 'de';
CREATE OR REPLACE VIEW ArticleListView_Part2_en AS SELECT l.ArticleId, l.ArticleLanguageTypeId, l.`Value` FROM ArticleLanguage l WHERE l.LanguageId = 'en';
CREATE OR REPLACE VIEW ArticleListView_Part2_fr AS SELECT l.ArticleId, l.ArticleLanguageTypeId, l.`Value` FROM ArticleLanguage l WHERE l.LanguageId = 'fr';
CREATE OR REPLACE VIEW ArticleListView_Part2_nl AS SELECT l.ArticleId, l.ArticleLanguageTypeId, l.`Value` FROM ArticleLanguage l WHERE l.LanguageId = 'nl';
