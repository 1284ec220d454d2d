-- Searches: the views the article and document searches of the Library's SearchModels read,
-- written from the columns the search commands select (the customer, supplier and address views are
-- in 700_misc.sql). Tables of other areas come from the earlier files. Re-runnable.

-- Article search (ArticleSearchDefaultCommand): one row per current article with its main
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

-- Tender search (TenderSearchDefaultCommand, TenderSearchResultItem): the tender with its
-- customer, general status, current event, agent, creator and post address.
CREATE OR REPLACE VIEW TenderListView AS
SELECT t.TenderId, IFNULL(t.TenderNumberPrefix, '') AS TenderNumberPrefix, t.TenderNumber, IFNULL(t.TenderNumberSuffix, '') AS TenderNumberSuffix,
    t.DateInsert, c.Name AS CustomerName, t.SellingPrice, t.AgentId, au.LastName, au.FirstName, t.ProjectId,
    gs.Name AS ActualStatusName, t.TenderGeneralStatusId AS ActualStatusId, e.Name AS UserEventName, t.WishDeliveryDate,
    t.IsClosed, t.TenderSuccessor, t.CreatorId, cu.FirstName AS CreatorFirstName, cu.LastName AS CreatorLastName, t.CustomerId,
    t.UpdateTime, t.IsDeleted, e.ShouldBeCompletedDate AS SollEndDatum, t.BuyingPrice, t.ExpectedIndentValue, t.CustomerText,
    c.AdministrativUserId, t.TenderCategoriesId, t.RejectionReasonId, t.RejectionReasonNotice, t.IndentProbability,
    a.PostAddressEMailValue, a.PostAddressPhoneNumberValue, t.ValidUpTo, t.JobReference,
    CAST(CHAR_LENGTH(IFNULL(t.Warning, '')) AS SIGNED) AS WarningLength, CAST(CHAR_LENGTH(IFNULL(t.Notice, '')) AS SIGNED) AS NoticeLength,
    t.FirstCreatorId AS FirstCreatorUserId, a.PostAddressCountryId, t.TenderAdministrativeUserId, t.NumberRangeId
FROM Tender t
    LEFT OUTER JOIN Customer c ON c.CustomerId = t.CustomerId
    LEFT OUTER JOIN TenderGeneralStatus gs ON gs.TenderGeneralStatusId = t.TenderGeneralStatusId
    LEFT OUTER JOIN TenderAssignedCustomEvent e ON e.TenderAssignedCustomEventId = (SELECT ce.TenderAssignedCustomEventId FROM TenderAssignedCustomEvent ce
        WHERE ce.TenderId = t.TenderId AND ce.IsCurrent = 1 ORDER BY ce.SortNumber LIMIT 1)
    LEFT OUTER JOIN `User` au ON au.UserId = t.AgentId
    LEFT OUTER JOIN `User` cu ON cu.UserId = t.CreatorId
    LEFT OUTER JOIN TenderIndentAddress a ON a.OwnerId = t.TenderId AND a.OwnerType = 5;

-- Invoice search (InvoiceSearchDefaultCommand, InvoiceSearchResultItem): invoices, advance
-- invoices and credit notes, each in the column order its reader reads. The export columns are
-- those MarkAsExportedCommand writes; the reminder count and latest reminder date come from the
-- document's reminders (Reminder, 600_delivery_billing.sql).
ALTER TABLE Invoice ADD COLUMN IF NOT EXISTS ExportMessage TEXT NULL, ADD COLUMN IF NOT EXISTS ExportState VARCHAR(50) NULL;
ALTER TABLE AdvancedInvoice ADD COLUMN IF NOT EXISTS InvoiceNumberPrefix NVARCHAR(30) NULL, ADD COLUMN IF NOT EXISTS InvoiceNumberSuffix NVARCHAR(30) NULL,
    ADD COLUMN IF NOT EXISTS SellingPrice DECIMAL(19,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS SellingPriceWithTax DECIMAL(19,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CreatorId BIGINT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS DateInsert DATETIME NULL,
    ADD COLUMN IF NOT EXISTS hasBeenPrinted BOOLEAN NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS PaymentDueDate DATETIME NULL,
    ADD COLUMN IF NOT EXISTS PaymentModeString TEXT NULL, ADD COLUMN IF NOT EXISTS NumberRangeId CHAR(36) NULL,
    ADD COLUMN IF NOT EXISTS ExportDate DATETIME NULL, ADD COLUMN IF NOT EXISTS ExportMessage TEXT NULL,
    ADD COLUMN IF NOT EXISTS ExportNumber NVARCHAR(50) NULL, ADD COLUMN IF NOT EXISTS ExportState VARCHAR(50) NULL;
ALTER TABLE Gutschrift ADD COLUMN IF NOT EXISTS CreatorId BIGINT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS DateInsert DATETIME NULL,
    ADD COLUMN IF NOT EXISTS hasBeenPrinted BOOLEAN NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NumberRangeId CHAR(36) NULL,
    ADD COLUMN IF NOT EXISTS ExportDate DATETIME NULL, ADD COLUMN IF NOT EXISTS ExportMessage TEXT NULL,
    ADD COLUMN IF NOT EXISTS ExportNumber NVARCHAR(50) NULL, ADD COLUMN IF NOT EXISTS ExportState VARCHAR(50) NULL;

CREATE OR REPLACE VIEW InvoiceListView AS
SELECT i.InvoiceId AS PrimaryId, 11 AS PrimaryReferenceTypeId, IFNULL(i.InvoiceNumberPrefix, '') AS InvoiceNumberPrefix, i.InvoiceNumber,
    IFNULL(i.InvoiceNumberSuffix, '') AS InvoiceNumberSuffix, i.CustomerId, i.DebitorNumber, i.CustomerName, i.CustomerNameAffex, i.SellingPrice,
    i.CreatorId, i.DateInsert, i.IsClosed, i.hasBeenPrinted,
    (SELECT SUM(g.BetragNetto) FROM Gutschrift g WHERE g.PrimaryReferenceTypeId = 11 AND g.TargetId = i.InvoiceId) AS CreditNoteAmount,
    i.SellingPriceWithTax,
    (SELECT SUM(g.BetragBrutto) FROM Gutschrift g WHERE g.PrimaryReferenceTypeId = 11 AND g.TargetId = i.InvoiceId) AS CreditNoteAmountWithTax,
    i.BereitsBezahlt AS AlreadyPaid, i.BuyingPrice, i.IsStorno, i.stornoInvoiceId,
    (SELECT MAX(r.ReminderTime) FROM Reminder r WHERE r.PrimaryReferenceTypeId = 11 AND r.TargetId = i.InvoiceId) AS MaxReminderTime,
    INT32((SELECT COUNT(*) FROM Reminder r WHERE r.PrimaryReferenceTypeId = 11 AND r.TargetId = i.InvoiceId)) AS ReminderCount,
    i.PhoneValue AS CustomerPhoneNumber, i.ExportDate, i.LastPaymentDate, i.PaymentDueDate, i.ExportMessage, i.ExportNumber, i.ExportState,
    a.PostAddressCompanyName, a.PostAddressFirstName, a.PostAddressLastName, i.PaymentModeString,
    CAST(CHAR_LENGTH(IFNULL(i.Warning, '')) AS SIGNED) AS WarningLength, CAST(CHAR_LENGTH(IFNULL(i.Notice, '')) AS SIGNED) AS NoticeLength,
    i.SellingPrice + i.AdvanceInvoiceUsedSellingPriceTotal AS SellingPriceWithAdvancedInvoiceSellingPrice, i.NumberRangeId
FROM Invoice i
    LEFT OUTER JOIN InvoiceAddress a ON a.InvoiceAddressId = (SELECT MIN(x.InvoiceAddressId) FROM InvoiceAddress x WHERE x.InvoiceId = i.InvoiceId);

CREATE OR REPLACE VIEW AdvancedInvoiceListView AS
SELECT i.AdvancedInvoiceId AS PrimaryId, 41 AS PrimaryReferenceTypeId, IFNULL(i.InvoiceNumberPrefix, '') AS InvoiceNumberPrefix, i.InvoiceNumber,
    IFNULL(i.InvoiceNumberSuffix, '') AS InvoiceNumberSuffix, i.CustomerId, c.DebitorNumber, c.Name AS CustomerName, c.NameAffex AS CustomerNameAffex,
    i.SellingPrice, i.CreatorId, i.DateInsert, i.IsClosed, i.hasBeenPrinted, i.SellingPriceWithTax, i.InvoiceBereitsBezahlt AS AlreadyPaid,
    i.IsStorno, i.stornoInvoiceId,
    INT32((SELECT COUNT(*) FROM Reminder r WHERE r.PrimaryReferenceTypeId = 41 AND r.TargetId = i.AdvancedInvoiceId)) AS ReminderCount,
    (SELECT MAX(r.ReminderTime) FROM Reminder r WHERE r.PrimaryReferenceTypeId = 41 AND r.TargetId = i.AdvancedInvoiceId) AS MaxReminderTime,
    a.PostAddressPhoneNumberValue AS CustomerPhoneNumber,
    i.ExportDate, i.LastPaymentDate, i.PaymentDueDate, i.ExportMessage, i.ExportNumber, i.ExportState,
    a.PostAddressCompanyName, a.PostAddressFirstName, a.PostAddressLastName, i.PaymentModeString, i.NumberRangeId,
    CAST(CHAR_LENGTH(IFNULL(i.Warning, '')) AS SIGNED) AS WarningLength, CAST(CHAR_LENGTH(IFNULL(i.Notice, '')) AS SIGNED) AS NoticeLength
FROM AdvancedInvoice i
    LEFT OUTER JOIN Customer c ON c.CustomerId = i.CustomerId
    LEFT OUTER JOIN InvoiceAddress a ON a.InvoiceAddressId = (SELECT MIN(x.InvoiceAddressId) FROM InvoiceAddress x WHERE x.AdvancedInvoiceId = i.AdvancedInvoiceId);

CREATE OR REPLACE VIEW CreditNoteListView AS
SELECT g.GutschriftId AS PrimaryId, 37 AS PrimaryReferenceTypeId, g.GutschriftNumber, g.CustomerId, c.DebitorNumber, c.Name AS CustomerName,
    c.NameAffex AS CustomerNameAffex, g.BetragNetto AS SellingPrice, g.CreatorId, g.DateInsert, g.IsClosed, g.hasBeenPrinted,
    g.BetragBrutto AS SellingPriceWithTax, g.BetragBrutto - g.UnclearedAmount AS AlreadyPaid, g.IsStorno, g.StornoGutschriftId AS stornoInvoiceId,
    (SELECT MAX(r.ReminderTime) FROM Reminder r WHERE r.PrimaryReferenceTypeId = 37 AND r.TargetId = g.GutschriftId) AS MaxReminderTime,
    INT32((SELECT COUNT(*) FROM Reminder r WHERE r.PrimaryReferenceTypeId = 37 AND r.TargetId = g.GutschriftId)) AS ReminderCount,
    a.PostAddressPhoneNumberValue AS CustomerPhoneNumber, g.ExportDate,
    g.LastPaymentDate, g.ExportMessage, g.ExportNumber, g.ExportState, a.PostAddressCompanyName, a.PostAddressFirstName, a.PostAddressLastName,
    g.NumberRangeId, CAST(CHAR_LENGTH(IFNULL(g.Warning, '')) AS SIGNED) AS WarningLength, CAST(CHAR_LENGTH(IFNULL(g.Notice, '')) AS SIGNED) AS NoticeLength
FROM Gutschrift g
    LEFT OUTER JOIN Customer c ON c.CustomerId = g.CustomerId
    LEFT OUTER JOIN InvoiceAddress a ON a.InvoiceAddressId = (SELECT MIN(x.InvoiceAddressId) FROM InvoiceAddress x WHERE x.CreditNoteId = g.GutschriftId);

-- Purchase order search (OrderSearchDefaultCommand, OrderSearchResultItem): the order with its
-- supplier (TargetId of type 3) and the supplier's main phone number and the order's latest state.
CREATE OR REPLACE VIEW OrderListView AS
SELECT o.OrderId, o.PrimaryReferenceTypeId, o.TargetId, o.StorageLocationId, IFNULL(o.OrderNumber, '') AS OrderNumber, o.OrderDate, o.IsComplete,
    o.UpdateTime, s.Name AS SupplierName, s.NameAffex AS SupplierName1, o.SupplierCreditorNumber,
    (SELECT d.`Value` FROM ContactDetail d WHERE d.OwnerId = s.SupplierId AND d.PrimaryReferenceTypeId = 3 AND d.ContactDetailTypeId = 1 ORDER BY d.IsMain DESC, d.ContactDetailId LIMIT 1) AS SupplierPhone,
    o.BuyingPriceTotal, o.hasBeenPrinted, o.WishDeliveryDate, o.isDirectDispatch, o.isChanceled, o.DispatchTargetId, o.DisptachPrimaryReferenceType,
    (SELECT l.OrderStateId FROM LinkOrderOrderState l WHERE l.OrderId = o.OrderId ORDER BY l.DateInsert DESC, l.LinkOrderOrderStateId DESC LIMIT 1) AS OrderStateId,
    o.SupplierDate, o.IncomingDate, o.ClosingDate, o.SendingOutDate, o.IsStockOrder, o.OwnOrderNumber, o.ProformaNumber, o.SupplierInvoiceNumber, o.CurrencyId
FROM `Order` o
    LEFT OUTER JOIN Supplier s ON o.PrimaryReferenceTypeId = 3 AND s.SupplierId = o.TargetId;

CREATE OR REPLACE VIEW PackingListListView AS
SELECT p.PackingListId, p.PackingListNumber, p.DateInsert, p.IsClosed, p.WishDeliveryDate, p.StorageLocationId, p.StorageLocationNameBackup,
    p.PackerName, p.hasBeenPrinted, p.LieferscheinId, p.IndentId, p.IsCanceled
FROM PackingList p;

-- Stock receipt search (StockReceiptSearchCommand, StockReceiptSearchResultItem): the stock
-- receipts; the text search also compares the amount (Quantity).
CREATE OR REPLACE VIEW StockReceiptOverview AS
SELECT r.StockReceiptId, r.QuantityAmount AS Quantity, r.QuantityAmount, r.QuantityUnit, r.Notice, r.DeliveryReceiptNummer, r.`Date`, r.ArticleId,
    r.CopyArticleText1, r.CopyArticleText2, r.SizeId, r.SizeNameBackup, r.ColorId, r.ColorNameBackup, r.PrimaryReferenceTypeId, r.TargetId,
    r.SupplierNameBackup, r.SupplierCreditNumber, r.StorageLocationId, r.StorageLocationNameBackup, r.UpdateTime, r.LinkArticleColorSizeId,
    r.HandleLacs, r.StockReceiptCollectionId, r.IsCanceled
FROM StockReceipt r;

-- Indent search (IndentSearchDefaultCommand, IndentSearchResultItem): the indent with its
-- general status, current event, category, customer and post address; IndentSuccessor set marks a
-- replaced version (only the history filter shows those).
ALTER TABLE Indent ADD COLUMN IF NOT EXISTS NumberRangeId CHAR(36) NULL;
CREATE OR REPLACE VIEW IndentListView AS
SELECT i.IndentId, CONCAT(IFNULL(i.IndentNumberPrefix, ''), i.IndentNumber, IFNULL(i.IndentNumberSuffix, '')) AS IndentNumberFull,
    IFNULL(i.IndentNumberPrefix, '') AS IndentNumberPrefix, i.IndentNumber, IFNULL(i.IndentNumberSuffix, '') AS IndentNumberSuffix, i.DateInsert,
    i.CustomerName, i.SellingPrice, i.AgentId, i.AgentLastName AS LastName, i.AgentFirstName AS FirstName, i.IndentGeneralStatusId,
    gs.Name AS IndentGeneralStatusName, e.Name AS IndentUserEventName, i.WishDeliveryDate, i.IsClosed, i.IndentSuccessor, i.CreatorId,
    i.CreatorFirstName, i.CreatorLastName, i.IndentDeliveryPositionStateId, i.IndentOrderPositionStateId, i.IndentDeliveredPositionStateId,
    i.IndentCalculatedPositionStateId, i.IndentCategoriesId, i.CustomerId, e.ShouldBeCompletedDate AS SollEndDatum, i.BuyingPrice, i.CustomerText,
    i.UpdateTime, i.DispatchTypeShow AS DispatchType, ic.`Value` AS IndentCategories, c.AdministrativUserId, i.CalculatedSellingPrice,
    i.DepositBlocked, i.DepositManualUnblocked, a.PostAddressEMailValue, a.PostAddressPhoneNumberValue, i.JobReference,
    CAST(CHAR_LENGTH(IFNULL(i.Warning, '')) AS SIGNED) AS WarningLength, CAST(CHAR_LENGTH(IFNULL(i.Notice, '')) AS SIGNED) AS NoticeLength,
    i.FirstCreatorUserId, a.PostAddressCountryId, i.IndentAdministrativeUserId, i.NumberRangeId
FROM Indent i
    LEFT OUTER JOIN Customer c ON c.CustomerId = i.CustomerId
    LEFT OUTER JOIN IndentGeneralStatus gs ON gs.IndentGeneralStatusId = i.IndentGeneralStatusId
    LEFT OUTER JOIN IndentCategories ic ON ic.IndentCategoriesId = i.IndentCategoriesId
    LEFT OUTER JOIN IndentAssignedCustomEvent e ON e.IndentAssignedCustomEventId = (SELECT ce.IndentAssignedCustomEventId FROM IndentAssignedCustomEvent ce
        WHERE ce.IndentId = i.IndentId AND ce.IsCurrent = 1 ORDER BY ce.IndentAssignedCustomEventId LIMIT 1)
    LEFT OUTER JOIN TenderIndentAddress a ON a.OwnerId = i.IndentId AND a.OwnerType = 15;
