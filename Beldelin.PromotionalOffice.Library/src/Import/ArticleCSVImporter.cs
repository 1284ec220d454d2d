/*
 * Imports articles from semicolon-separated text whose rows must fit a fixed 108-column layout.
 * CreateImporter reads the file and runs ParseText. ParseText records the text that does not split
 * into 108 columns and builds an ErrorLine for each row. When at least one row passes the strict
 * pattern, it also looks up supplier and article ids and checks units. StartImport loads currency,
 * tax, group, country and duty lists, then walks the strict rows again: it builds or updates one
 * Article per row, creates missing suppliers, taxes, duties, groups and ideas as it goes, saves
 * the article and raises ArticleImportedEvent. Parsing must come first, because ParseMatch reads
 * SupplierList and ArticleNumberList, which only the parse fills.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Lists;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Article = Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Article;

namespace Beldelin.PromotionalOffice.Library.Import
{
    /// <summary>
    /// Keeps every parse result and cache in mutable properties, so one instance serves one file:
    /// ParseText fills the id lookups, and StartImport reads them while adding to them. Only
    /// CreateImporter assigns RegularExpression, so ParseText and StartImport need an instance made
    /// by CreateImporter rather than by new.
    /// </summary>
    public class ArticleCSVImporter
    {
        /// <summary>
        /// Strict row pattern shared by ParseText and StartImport. CheckUnits, CheckArticle and
        /// CheckSuppliers build their own instances from the same pattern text, so all of them
        /// agree on which rows count.
        /// </summary>
        private Regex RegularExpression { get; set; }
        /// <summary>
        /// Text left after GetNonWorkingTextPart strips every run of lines that has the 108-column
        /// shape. An empty string means every line had that shape; anything left is text that does
        /// not split into that many columns.
        /// </summary>
        public string NonWorkingFilePart { get; private set; }
        /// <summary>
        /// Match cursor. ParseText only tests whether a first strict match exists, while
        /// StartImport restarts from the first match and advances it row by row.
        /// </summary>
        private Match Matches { get; set; }
        public bool Finished { get; set; }
        /// <summary>
        /// Rows finished by StartImport. It is never reset there, so it keeps counting from
        /// whatever value it held before the import began.
        /// </summary>
        public int Completed { get; set; }
        /// <summary>
        /// Number of strict-pattern rows found by CheckArticle, duplicates included, so two rows
        /// with the same article number count twice. StartImport reports it as the total beside
        /// Completed.
        /// </summary>
        public int ArticleCount { get; private set; }
        /// <summary>
        /// Currencies searched by ParseSellingRelays and ParseBuyingRelays. StartImport replaces
        /// any value a caller set with a freshly loaded list.
        /// </summary>
        public CurrencyList CurrencyList { get; set; }
        protected POSettings SettingsCache { get; set; }
        /// <summary>
        /// Groups searched by GetOrCreateArticleGroup. The list is reloaded from
        /// ArticleGroupList.GetList after each new group is saved, so later rows can find that
        /// group.
        /// </summary>
        protected ArticleGroupList ArticleGroupListCache { get; set; }
        /// <summary>
        /// Tax rates searched by GetOrCreateSalesTax. Whenever a rate is added, this is replaced by
        /// the list that Save returns.
        /// </summary>
        protected SalesTaxList SalesTaxCacheList { get; set; }
        /// <summary>
        /// Country codes of the IsoCode31662 list type. They are loaded once in StartImport and
        /// passed to ParseCountry for each row.
        /// </summary>
        private CountryCodeList _countryCodeList;
        /// <summary>
        /// Supplier names that had no id when CheckSuppliers ran. StartImport creates these
        /// suppliers but does not remove them from this list, so the list describes the state
        /// before the import.
        /// </summary>
        public List<string> MissingSuppliers { get; private set; }
        /// <summary>
        /// Maps supplier names to ids, with null for names not found. SetSupplierForArticle
        /// replaces a null with the id of the supplier it saves, so each missing supplier is
        /// created once per import.
        /// </summary>
        protected Dictionary<string, long?> SupplierList { get; set; }
        /// <summary>
        /// Maps article numbers to ids as returned by GetArticleIdsCommand for the numbers in the
        /// file. ParseMatch treats a non-null value as an existing article to load.
        /// </summary>
        public Dictionary<string, long?> ArticleNumberList { get; private set; }
        /// <summary>
        /// Raw file text that all parsing works on. Assigning it directly changes no result until
        /// ParseText() is called again.
        /// </summary>
        public string AllText { get; set; }
        /// <summary>
        /// Holds the header line, including its line break, while RemoveHeadLine has it split off;
        /// it is null or empty otherwise. That emptiness is also the guard that stops a second
        /// removal.
        /// </summary>
        protected string HeadlineText { get; set; }
        /// <summary>
        /// When true, a row whose article number already has an id updates that article; when
        /// false, every row creates a new article. CreateImporter sets it to true.
        /// </summary>
        public bool UpdateArticles { get; set; }
        /// <summary>
        /// When true, the existing buying and selling tiers of the first color size are cleared
        /// before the file's tiers are added, so the file replaces them instead of adding to them.
        /// </summary>
        public bool DeleteExistingRelays { get; set; }
        /// <summary>
        /// Duties searched by GetOrCreateDutyNumber. After a duty is added, this is replaced by the
        /// list that Save returns.
        /// </summary>
        public DutyList DutyCacheList { get; set; }

        /// <summary>
        /// Builds the importer and parses the file at once, so the supplier and article id lookups
        /// and the unit check have already run when the caller gets the instance. If no row passes
        /// the strict pattern, those lookups are skipped and ArticleNumberList and SupplierList
        /// stay null.
        /// </summary>
        public static ArticleCSVImporter CreateImporter(string fileName)
        {
            var newArticleImporter = new ArticleCSVImporter();
            // Updating existing articles is the default for file imports; a caller can switch it
            // off before StartImport.
            newArticleImporter.UpdateArticles = true;
            // Strict pattern with one match per row. Fields are read by name, so each
            // ArticleImportCSVFields value must equal a group name here. Match and NextMatch skip
            // rows that break any rule: article and ordering number 2 to 40 characters, supplier 2
            // to 80, type a single digit 1 to 3, tax required as digits such as 19 or 19,5,
            // ImageURL empty, EAN 8 or 13 digits or empty, country at most 2 word characters, duty
            // at most 20. Unit columns take a positive whole number, optionally followed by a
            // space and a unit, so 5 and 5 kg pass but 0, 05 and 5kg do not.
            newArticleImporter.RegularExpression = new Regex(@"^(?<ArticleNumber>[^;\r\n]{2,40});(?<OrderingNumber>[^;\r\n]{2,40});(?<SupplierName>[^;\r\n]{2,80});(?<ArticleName1>[^;]*);(?<ArticleDescription1>[^;]*);(?<WebshopDescription1>[^;]*);(?<ArticleName2>[^;]*);(?<ArticleDescription2>[^;]*);(?<WebshopDescription2>[^;]*);(?<ArticleName3>[^;]*);(?<ArticleDescription3>[^;]*);(?<WebshopDescription3>[^;]*);(?<ArticleName4>[^;]*);(?<ArticleDescription4>[^;]*);(?<WebshopDescription4>[^;]*);(?<ArticleName5>[^;]*);(?<ArticleDescription5>[^;]*);(?<WebshopDescription5>[^;]*);(?<ArticleType>[1-3]);(?<TaxValue>[0-9]+|[0-9]+,[0-9]+);(?<CatalogPage>[0-9]*);(?<Notice>[^;]*);(?<Warning>[^;]*);(?<ImageURL>);(?<BuyingCurrency>[^;\r\n]*);(?<SellingCurrency>[^;\r\n]*);(?<BuyingRelayValue1>\d*);(?<BuyingRelayPrice1>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue1>\d*);(?<SellingRelayPrice1>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue2>\d*);(?<BuyingRelayPrice2>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue2>\d*);(?<SellingRelayPrice2>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue3>\d*);(?<BuyingRelayPrice3>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue3>\d*);(?<SellingRelayPrice3>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue4>\d*);(?<BuyingRelayPrice4>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue4>\d*);(?<SellingRelayPrice4>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue5>\d*);(?<BuyingRelayPrice5>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue5>\d*);(?<SellingRelayPrice5>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue6>\d*);(?<BuyingRelayPrice6>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue6>\d*);(?<SellingRelayPrice6>[0-9]*|[0-9]+,[0-9]+);(?<EANCode>\d{8}|\d{13}|\d{0});(?<ArticleGroup>[^;\r\n]{0,50});(?<PackingUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<BuyingPriceUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<SellingPriceUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<Selfdefined1>[^;]*);(?<Selfdefined2>[^;]*);(?<Selfdefined3>[^;]*);(?<Selfdefined4>[^;]*);(?<Selfdefined5>[^;]*);(?<UseMargincalculation>[0-1]{0,1}|true|True|false|False);(?<Idea>\w*);(?<MinimumPurchaseOrderQuantity>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<IsActive>[0-1]{0,1}|true|True|false|False);(?<StockArticle>[0-1]{0,1}|true|True|false|False);(?<ArticleCountryOfOrigin>[\w]{0,2});(?<DutyNumber>[^;\r\n]{0,20});(?<CanHaveDiscount>[0-1]{0,1}|true|True|false|False);(?<ArticleCollectingCartonDepth>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingCartonHeight>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingCartonWeight>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingCartonWidth>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingPackagingUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<ArticleSingleCartonDepth>\d*);(?<ArticleSingleCartonHeight>\d*);(?<ArticleSingleCartonWeight>\d*);(?<ArticleSingleCartonWidth>\d*);(?<ArticleSinglePackagingUnit>\d*);(?<ArticleUserDefindedField01>[^;]{0,4096});(?<ArticleUserDefindedField02>[^;]{0,4096});(?<ArticleUserDefindedField03>[^;]{0,4096});(?<ArticleUserDefindedField04>[^;]{0,4096});(?<ArticleUserDefindedField05>[^;]{0,4096});(?<ArticleUserDefindedField06>[^;]{0,4096});(?<ArticleUserDefindedField07>[^;]{0,4096});(?<ArticleUserDefindedField08>[^;]{0,4096});(?<ArticleUserDefindedField09>[^;]{0,4096});(?<ArticleUserDefindedField10>[^;]{0,4096});(?<ArticleUserDefindedField11>[^;]{0,4096});(?<ArticleUserDefindedField12>[^;]{0,4096});(?<ArticleUserDefindedField13>[^;]{0,4096});(?<ArticleUserDefindedField14>[^;]{0,4096});(?<ArticleUserDefindedField15>[^;]{0,4096});(?<ArticleUserDefindedField16>[^;]{0,4096});(?<ArticleUserDefindedField17>[^;]{0,4096});(?<ArticleUserDefindedField18>[^;]{0,4096});(?<ArticleUserDefindedField19>[^;]{0,4096});(?<ArticleUserDefindedField20>[^;]{0,4096});(?<ArticleUserDefindedField21>[^;]{0,4096});(?<ArticleUserDefindedField22>[^;]{0,4096});(?<ArticleUserDefindedField23>[^;]{0,4096});(?<ArticleUserDefindedField24>[^;]{0,4096});(?<ArticleUserDefindedField25>[^;]{0,4096});(?<ArticleUserDefindedField26>[^;]{0,4096});(?<ArticleUserDefindedField27>[^;]{0,4096});(?<ArticleUserDefindedField28>[^;]{0,4096});(?<ArticleUserDefindedField29>[^;]{0,4096});(?<ArticleUserDefindedField30>[^;]{0,4096})(?<lineEnd>$|\r\n)", RegexOptions.Multiline);
            // Encoding.Default depends on the platform the code runs on. The whole file is held in
            // memory as a single string.
            var sCSVData = File.ReadAllText(fileName, System.Text.Encoding.Default);
            newArticleImporter.ParseText(sCSVData);
            return newArticleImporter;

        }

        /// <summary>
        /// Replaces AllText and reruns the full parse, including the supplier and article id
        /// lookups.
        /// </summary>
        public void ParseText(string allText)
        {
            AllText = allText;
            ParseText();
        }

        /// <summary>
        /// Re-derives every parse result from AllText. Call it again after RemoveHeadLine,
        /// RestoreHeadLine or any direct change of AllText to bring counts and lookups back in line
        /// with the text.
        /// </summary>
        public void ParseText()
        {
            // Computed before the strict match, so callers can show the rejected text even when no
            // row is usable.
            NonWorkingFilePart = GetNonWorkingTextPart(AllText);
            // Every row with the column count becomes an ErrorLine here, whatever its content,
            // giving callers a row-by-row view that the strict pattern would hide.
            MatchLineList = CreateMatchLineList(AllText);

            Matches = RegularExpression.Match(AllText);
            // The three checks run only if at least one row passes the strict pattern. Otherwise
            // ArticleNumberList, SupplierList, MissingSuppliers, ArticleCount and HasUnitsErrors
            // keep their earlier values, which are null, zero or false on a fresh instance.
            if (Matches.Success)
            {
                // Each check scans the whole text again with its own Regex instance. If one
                // throws, the later ones do not run and their results keep their earlier values.
                CheckSuppliers(AllText);
                CheckArticle(AllText);
                CheckUnits(AllText);
            }
        }

        /// <summary>
        /// Sets HasUnitsErrors when any strict-pattern row reports a unit error through
        /// ErrorLine.HasUnitError. The pattern is rebuilt on every call.
        /// </summary>
        private void CheckUnits(string allText)
        {
            // Reset first so that a repeated parse of corrected text clears a flag left by an
            // earlier run.
            HasUnitsErrors = false;
            var regExp = new Regex(@"^(?<ArticleNumber>[^;\r\n]{2,40});(?<OrderingNumber>[^;\r\n]{2,40});(?<SupplierName>[^;\r\n]{2,80});(?<ArticleName1>[^;]*);(?<ArticleDescription1>[^;]*);(?<WebshopDescription1>[^;]*);(?<ArticleName2>[^;]*);(?<ArticleDescription2>[^;]*);(?<WebshopDescription2>[^;]*);(?<ArticleName3>[^;]*);(?<ArticleDescription3>[^;]*);(?<WebshopDescription3>[^;]*);(?<ArticleName4>[^;]*);(?<ArticleDescription4>[^;]*);(?<WebshopDescription4>[^;]*);(?<ArticleName5>[^;]*);(?<ArticleDescription5>[^;]*);(?<WebshopDescription5>[^;]*);(?<ArticleType>[1-3]);(?<TaxValue>[0-9]+|[0-9]+,[0-9]+);(?<CatalogPage>[0-9]*);(?<Notice>[^;]*);(?<Warning>[^;]*);(?<ImageURL>);(?<BuyingCurrency>[^;\r\n]*);(?<SellingCurrency>[^;\r\n]*);(?<BuyingRelayValue1>\d*);(?<BuyingRelayPrice1>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue1>\d*);(?<SellingRelayPrice1>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue2>\d*);(?<BuyingRelayPrice2>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue2>\d*);(?<SellingRelayPrice2>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue3>\d*);(?<BuyingRelayPrice3>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue3>\d*);(?<SellingRelayPrice3>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue4>\d*);(?<BuyingRelayPrice4>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue4>\d*);(?<SellingRelayPrice4>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue5>\d*);(?<BuyingRelayPrice5>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue5>\d*);(?<SellingRelayPrice5>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue6>\d*);(?<BuyingRelayPrice6>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue6>\d*);(?<SellingRelayPrice6>[0-9]*|[0-9]+,[0-9]+);(?<EANCode>\d{8}|\d{13}|\d{0});(?<ArticleGroup>[^;\r\n]{0,50});(?<PackingUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<BuyingPriceUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<SellingPriceUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<Selfdefined1>[^;]*);(?<Selfdefined2>[^;]*);(?<Selfdefined3>[^;]*);(?<Selfdefined4>[^;]*);(?<Selfdefined5>[^;]*);(?<UseMargincalculation>[0-1]{0,1}|true|True|false|False);(?<Idea>\w*);(?<MinimumPurchaseOrderQuantity>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<IsActive>[0-1]{0,1}|true|True|false|False);(?<StockArticle>[0-1]{0,1}|true|True|false|False);(?<ArticleCountryOfOrigin>[\w]{0,2});(?<DutyNumber>[^;\r\n]{0,20});(?<CanHaveDiscount>[0-1]{0,1}|true|True|false|False);(?<ArticleCollectingCartonDepth>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingCartonHeight>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingCartonWeight>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingCartonWidth>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingPackagingUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<ArticleSingleCartonDepth>\d*);(?<ArticleSingleCartonHeight>\d*);(?<ArticleSingleCartonWeight>\d*);(?<ArticleSingleCartonWidth>\d*);(?<ArticleSinglePackagingUnit>\d*);(?<ArticleUserDefindedField01>[^;]{0,4096});(?<ArticleUserDefindedField02>[^;]{0,4096});(?<ArticleUserDefindedField03>[^;]{0,4096});(?<ArticleUserDefindedField04>[^;]{0,4096});(?<ArticleUserDefindedField05>[^;]{0,4096});(?<ArticleUserDefindedField06>[^;]{0,4096});(?<ArticleUserDefindedField07>[^;]{0,4096});(?<ArticleUserDefindedField08>[^;]{0,4096});(?<ArticleUserDefindedField09>[^;]{0,4096});(?<ArticleUserDefindedField10>[^;]{0,4096});(?<ArticleUserDefindedField11>[^;]{0,4096});(?<ArticleUserDefindedField12>[^;]{0,4096});(?<ArticleUserDefindedField13>[^;]{0,4096});(?<ArticleUserDefindedField14>[^;]{0,4096});(?<ArticleUserDefindedField15>[^;]{0,4096});(?<ArticleUserDefindedField16>[^;]{0,4096});(?<ArticleUserDefindedField17>[^;]{0,4096});(?<ArticleUserDefindedField18>[^;]{0,4096});(?<ArticleUserDefindedField19>[^;]{0,4096});(?<ArticleUserDefindedField20>[^;]{0,4096});(?<ArticleUserDefindedField21>[^;]{0,4096});(?<ArticleUserDefindedField22>[^;]{0,4096});(?<ArticleUserDefindedField23>[^;]{0,4096});(?<ArticleUserDefindedField24>[^;]{0,4096});(?<ArticleUserDefindedField25>[^;]{0,4096});(?<ArticleUserDefindedField26>[^;]{0,4096});(?<ArticleUserDefindedField27>[^;]{0,4096});(?<ArticleUserDefindedField28>[^;]{0,4096});(?<ArticleUserDefindedField29>[^;]{0,4096});(?<ArticleUserDefindedField30>[^;]{0,4096})(?<lineEnd>$|\r\n)", RegexOptions.Multiline);

            var allTextMatch = regExp.Match(allText);
            while (allTextMatch.Success)
            {
                var line = new ErrorLine(allTextMatch);
                if (line.HasUnitError())
                {
                    HasUnitsErrors = true;
                    // One failing row is enough for the flag, so scanning stops there; the flag
                    // does not tell how many rows failed.
                    break;
                }
                allTextMatch = allTextMatch.NextMatch();
            }
        }

        /// <summary>
        /// Result of the last CheckUnits run. When ParseText skips the checks it keeps its earlier
        /// value, which is false on a fresh instance.
        /// </summary>
        public bool HasUnitsErrors { get; set; }

        /// <summary>
        /// Splits off everything up to and including the first CRLF into HeadlineText. Only AllText
        /// changes; parse results stay as they were until ParseText() runs again.
        /// </summary>
        public void RemoveHeadLine()
        {
            // Only one header is removed at a time: while HeadlineText holds text, further calls
            // change nothing.
            if (string.IsNullOrEmpty(HeadlineText))
            {
                // Example: for "H;1\r\nA;2", IndexOf gives 3 and the cut falls at 5, leaving
                // HeadlineText "H;1\r\n" and AllText "A;2". Without any CRLF, IndexOf gives -1, so
                // the cut falls at 1 and only the first character moves. An empty AllText makes
                // Substring throw ArgumentOutOfRangeException.
                var firstLineBreak = AllText.IndexOf("\r\n") + 2;
                HeadlineText = AllText.Substring(0, firstLineBreak);
                AllText = AllText.Substring(firstLineBreak, AllText.Length - firstLineBreak);
            }
        }

        /// <summary>
        /// Puts the stored header back in front of AllText and clears it, so RemoveHeadLine can
        /// work again. It does nothing when no header is stored. As with removal, call ParseText()
        /// afterwards to refresh the results.
        /// </summary>
        public void RestoreHeadLine()
        {
            if (!string.IsNullOrEmpty(HeadlineText))
            {
                AllText = string.Format("{0}{1}", HeadlineText, AllText);
                HeadlineText = null;
            }
        }


        /// <summary>
        /// One ErrorLine per row that has the 108-column shape, whatever its content; set by
        /// ParseText.
        /// </summary>
        public List<ErrorLine> MatchLineList { get; set; }
        /// <summary>
        /// Uses a permissive pattern with the same group names as the strict one, where each column
        /// is any run of non-semicolon text. Every row of 108 columns therefore yields an
        /// ErrorLine, even when the strict pattern would reject it.
        /// </summary>
        private static List<ErrorLine> CreateMatchLineList(string allText)
        {
            var newList = new List<ErrorLine>();

            // ArgumentException covers an invalid pattern and, through its subclass
            // ArgumentNullException, a null text. Both occur before anything is added, so either
            // case returns an empty list.
            try
            {
                // The columns from Idea to ArticleSinglePackagingUnit exclude line breaks while
                // the others allow them. Text columns may therefore run across physical lines, but
                // that middle block must stay on one line.
                var allColumnsRegEx = new Regex(@"^(?<ArticleNumber>[^;]*);(?<OrderingNumber>[^;]*);(?<SupplierName>[^;]*);(?<ArticleName1>[^;]*);(?<ArticleDescription1>[^;]*);(?<WebshopDescription1>[^;]*);(?<ArticleName2>[^;]*);(?<ArticleDescription2>[^;]*);(?<WebshopDescription2>[^;]*);(?<ArticleName3>[^;]*);(?<ArticleDescription3>[^;]*);(?<WebshopDescription3>[^;]*);(?<ArticleName4>[^;]*);(?<ArticleDescription4>[^;]*);(?<WebshopDescription4>[^;]*);(?<ArticleName5>[^;]*);(?<ArticleDescription5>[^;]*);(?<WebshopDescription5>[^;]*);(?<ArticleType>[^;]*);(?<TaxValue>[^;]*);(?<CatalogPage>[^;]*);(?<Notice>[^;]*);(?<Warning>[^;]*);(?<ImageURL>[^;]*);(?<BuyingCurrency>[^;]*);(?<SellingCurrency>[^;]*);(?<BuyingRelayValue1>[^;]*);(?<BuyingRelayPrice1>[^;]*);(?<SellingRelayValue1>[^;]*);(?<SellingRelayPrice1>[^;]*);(?<BuyingRelayValue2>[^;]*);(?<BuyingRelayPrice2>[^;]*);(?<SellingRelayValue2>[^;]*);(?<SellingRelayPrice2>[^;]*);(?<BuyingRelayValue3>[^;]*);(?<BuyingRelayPrice3>[^;]*);(?<SellingRelayValue3>[^;]*);(?<SellingRelayPrice3>[^;]*);(?<BuyingRelayValue4>[^;]*);(?<BuyingRelayPrice4>[^;]*);(?<SellingRelayValue4>[^;]*);(?<SellingRelayPrice4>[^;]*);(?<BuyingRelayValue5>[^;]*);(?<BuyingRelayPrice5>[^;]*);(?<SellingRelayValue5>[^;]*);(?<SellingRelayPrice5>[^;]*);(?<BuyingRelayValue6>[^;]*);(?<BuyingRelayPrice6>[^;]*);(?<SellingRelayValue6>[^;]*);(?<SellingRelayPrice6>[^;]*);(?<EANCode>[^;]*);(?<ArticleGroup>[^;]*);(?<PackingUnit>[^;]*);(?<BuyingPriceUnit>[^;]*);(?<SellingPriceUnit>[^;]*);(?<Selfdefined1>[^;]*);(?<Selfdefined2>[^;]*);(?<Selfdefined3>[^;]*);(?<Selfdefined4>[^;]*);(?<Selfdefined5>[^;]*);(?<UseMargincalculation>[^;]*);(?<Idea>[^;\r\n]*);(?<MinimumPurchaseOrderQuantity>[^;\r\n]*);(?<IsActive>[^;\r\n]*);(?<StockArticle>[^;\r\n]*);(?<ArticleCountryOfOrigin>[^;\r\n]*);(?<DutyNumber>[^;\r\n]*);(?<CanHaveDiscount>[^;\r\n]*);(?<ArticleCollectingCartonDepth>[^;\r\n]*);(?<ArticleCollectingCartonHeight>[^;\r\n]*);(?<ArticleCollectingCartonWeight>[^;\r\n]*);(?<ArticleCollectingCartonWidth>[^;\r\n]*);(?<ArticleCollectingPackagingUnit>[^;\r\n]*);(?<ArticleSingleCartonDepth>[^;\r\n]*);(?<ArticleSingleCartonHeight>[^;\r\n]*);(?<ArticleSingleCartonWeight>[^;\r\n]*);(?<ArticleSingleCartonWidth>[^;\r\n]*);(?<ArticleSinglePackagingUnit>[^;\r\n]*);(?<ArticleUserDefindedField01>[^;]*);(?<ArticleUserDefindedField02>[^;]*);(?<ArticleUserDefindedField03>[^;]*);(?<ArticleUserDefindedField04>[^;]*);(?<ArticleUserDefindedField05>[^;]*);(?<ArticleUserDefindedField06>[^;]*);(?<ArticleUserDefindedField07>[^;]*);(?<ArticleUserDefindedField08>[^;]*);(?<ArticleUserDefindedField09>[^;]*);(?<ArticleUserDefindedField10>[^;]*);(?<ArticleUserDefindedField11>[^;]*);(?<ArticleUserDefindedField12>[^;]*);(?<ArticleUserDefindedField13>[^;]*);(?<ArticleUserDefindedField14>[^;]*);(?<ArticleUserDefindedField15>[^;]*);(?<ArticleUserDefindedField16>[^;]*);(?<ArticleUserDefindedField17>[^;]*);(?<ArticleUserDefindedField18>[^;]*);(?<ArticleUserDefindedField19>[^;]*);(?<ArticleUserDefindedField20>[^;]*);(?<ArticleUserDefindedField21>[^;]*);(?<ArticleUserDefindedField22>[^;]*);(?<ArticleUserDefindedField23>[^;]*);(?<ArticleUserDefindedField24>[^;]*);(?<ArticleUserDefindedField25>[^;]*);(?<ArticleUserDefindedField26>[^;]*);(?<ArticleUserDefindedField27>[^;]*);(?<ArticleUserDefindedField28>[^;]*);(?<ArticleUserDefindedField29>[^;]*);(?<ArticleUserDefindedField30>[^;]*)(?<lineEnd>$|\r\n)", RegexOptions.Multiline);

                var allTextMatch = allColumnsRegEx.Match(allText);
                while (allTextMatch.Success)
                {
                    newList.Add(new ErrorLine(allTextMatch));
                    allTextMatch = allTextMatch.NextMatch();
                }
            }
            catch (ArgumentException)
            {
                // do nothing
            }
            return newList;
        }


        /// <summary>
        /// Counts strict rows into ArticleCount and collects each distinct article number once,
        /// then asks GetArticleIdsCommand for their ids. Example: rows A1, A2, A1 give ArticleCount
        /// 3 and a lookup with 2 keys.
        /// </summary>
        private void CheckArticle(string allText)
        {
            ArticleCount = 0;
            Dictionary<string, long?> articleNumbers = new Dictionary<string, long?>();

            var allSuppliers = new Regex(@"^(?<ArticleNumber>[^;\r\n]{2,40});(?<OrderingNumber>[^;\r\n]{2,40});(?<SupplierName>[^;\r\n]{2,80});(?<ArticleName1>[^;]*);(?<ArticleDescription1>[^;]*);(?<WebshopDescription1>[^;]*);(?<ArticleName2>[^;]*);(?<ArticleDescription2>[^;]*);(?<WebshopDescription2>[^;]*);(?<ArticleName3>[^;]*);(?<ArticleDescription3>[^;]*);(?<WebshopDescription3>[^;]*);(?<ArticleName4>[^;]*);(?<ArticleDescription4>[^;]*);(?<WebshopDescription4>[^;]*);(?<ArticleName5>[^;]*);(?<ArticleDescription5>[^;]*);(?<WebshopDescription5>[^;]*);(?<ArticleType>[1-3]);(?<TaxValue>[0-9]+|[0-9]+,[0-9]+);(?<CatalogPage>[0-9]*);(?<Notice>[^;]*);(?<Warning>[^;]*);(?<ImageURL>);(?<BuyingCurrency>[^;\r\n]*);(?<SellingCurrency>[^;\r\n]*);(?<BuyingRelayValue1>\d*);(?<BuyingRelayPrice1>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue1>\d*);(?<SellingRelayPrice1>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue2>\d*);(?<BuyingRelayPrice2>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue2>\d*);(?<SellingRelayPrice2>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue3>\d*);(?<BuyingRelayPrice3>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue3>\d*);(?<SellingRelayPrice3>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue4>\d*);(?<BuyingRelayPrice4>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue4>\d*);(?<SellingRelayPrice4>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue5>\d*);(?<BuyingRelayPrice5>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue5>\d*);(?<SellingRelayPrice5>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue6>\d*);(?<BuyingRelayPrice6>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue6>\d*);(?<SellingRelayPrice6>[0-9]*|[0-9]+,[0-9]+);(?<EANCode>\d{8}|\d{13}|\d{0});(?<ArticleGroup>[^;\r\n]{0,50});(?<PackingUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<BuyingPriceUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<SellingPriceUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<Selfdefined1>[^;]*);(?<Selfdefined2>[^;]*);(?<Selfdefined3>[^;]*);(?<Selfdefined4>[^;]*);(?<Selfdefined5>[^;]*);(?<UseMargincalculation>[0-1]{0,1}|true|True|false|False);(?<Idea>\w*);(?<MinimumPurchaseOrderQuantity>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<IsActive>[0-1]{0,1}|true|True|false|False);(?<StockArticle>[0-1]{0,1}|true|True|false|False);(?<ArticleCountryOfOrigin>[\w]{0,2});(?<DutyNumber>[^;\r\n]{0,20});(?<CanHaveDiscount>[0-1]{0,1}|true|True|false|False);(?<ArticleCollectingCartonDepth>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingCartonHeight>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingCartonWeight>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingCartonWidth>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingPackagingUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<ArticleSingleCartonDepth>\d*);(?<ArticleSingleCartonHeight>\d*);(?<ArticleSingleCartonWeight>\d*);(?<ArticleSingleCartonWidth>\d*);(?<ArticleSinglePackagingUnit>\d*);(?<ArticleUserDefindedField01>[^;]{0,4096});(?<ArticleUserDefindedField02>[^;]{0,4096});(?<ArticleUserDefindedField03>[^;]{0,4096});(?<ArticleUserDefindedField04>[^;]{0,4096});(?<ArticleUserDefindedField05>[^;]{0,4096});(?<ArticleUserDefindedField06>[^;]{0,4096});(?<ArticleUserDefindedField07>[^;]{0,4096});(?<ArticleUserDefindedField08>[^;]{0,4096});(?<ArticleUserDefindedField09>[^;]{0,4096});(?<ArticleUserDefindedField10>[^;]{0,4096});(?<ArticleUserDefindedField11>[^;]{0,4096});(?<ArticleUserDefindedField12>[^;]{0,4096});(?<ArticleUserDefindedField13>[^;]{0,4096});(?<ArticleUserDefindedField14>[^;]{0,4096});(?<ArticleUserDefindedField15>[^;]{0,4096});(?<ArticleUserDefindedField16>[^;]{0,4096});(?<ArticleUserDefindedField17>[^;]{0,4096});(?<ArticleUserDefindedField18>[^;]{0,4096});(?<ArticleUserDefindedField19>[^;]{0,4096});(?<ArticleUserDefindedField20>[^;]{0,4096});(?<ArticleUserDefindedField21>[^;]{0,4096});(?<ArticleUserDefindedField22>[^;]{0,4096});(?<ArticleUserDefindedField23>[^;]{0,4096});(?<ArticleUserDefindedField24>[^;]{0,4096});(?<ArticleUserDefindedField25>[^;]{0,4096});(?<ArticleUserDefindedField26>[^;]{0,4096});(?<ArticleUserDefindedField27>[^;]{0,4096});(?<ArticleUserDefindedField28>[^;]{0,4096});(?<ArticleUserDefindedField29>[^;]{0,4096});(?<ArticleUserDefindedField30>[^;]{0,4096})(?<lineEnd>$|\r\n)", RegexOptions.Multiline);

            var allTextMatch = allSuppliers.Match(allText);
            while (allTextMatch.Success)
            {
                // Dictionary keys use the default case-sensitive comparison, so "ab1" and "AB1"
                // are looked up as two separate article numbers.
                var articleNumber = allTextMatch.Groups[ArticleImportCSVFields.ArticleNumber.ToString()].Value;
                if (!articleNumbers.ContainsKey(articleNumber))
                    articleNumbers.Add(articleNumber, null);
                ArticleCount++;
                allTextMatch = allTextMatch.NextMatch();
            }
            // Throwing here leaves ArticleNumberList at its earlier value.
            if (articleNumbers.Count == 0)
                throw new InvalidDataException("NoArticlesFound");

            // Replaces the map built above, whose values were all null, with the command's result;
            // ParseMatch reads this returned map.
            ArticleNumberList = GetArticleIdsCommand.Execute(articleNumbers);
        }

        /// <summary>
        /// Collects each distinct supplier name once, resolves the names with GetSupplierIdsCommand
        /// and lists those that came back without an id. Example: rows naming S1, S2, S1 send two
        /// names; if S2 has no id, MissingSuppliers holds just S2.
        /// </summary>
        private void CheckSuppliers(string allText)
        {
            var supplierNames = new Dictionary<string, long?>();

            var allSuppliers = new Regex(@"^(?<ArticleNumber>[^;\r\n]{2,40});(?<OrderingNumber>[^;\r\n]{2,40});(?<SupplierName>[^;\r\n]{2,80});(?<ArticleName1>[^;]*);(?<ArticleDescription1>[^;]*);(?<WebshopDescription1>[^;]*);(?<ArticleName2>[^;]*);(?<ArticleDescription2>[^;]*);(?<WebshopDescription2>[^;]*);(?<ArticleName3>[^;]*);(?<ArticleDescription3>[^;]*);(?<WebshopDescription3>[^;]*);(?<ArticleName4>[^;]*);(?<ArticleDescription4>[^;]*);(?<WebshopDescription4>[^;]*);(?<ArticleName5>[^;]*);(?<ArticleDescription5>[^;]*);(?<WebshopDescription5>[^;]*);(?<ArticleType>[1-3]);(?<TaxValue>[0-9]+|[0-9]+,[0-9]+);(?<CatalogPage>[0-9]*);(?<Notice>[^;]*);(?<Warning>[^;]*);(?<ImageURL>);(?<BuyingCurrency>[^;\r\n]*);(?<SellingCurrency>[^;\r\n]*);(?<BuyingRelayValue1>\d*);(?<BuyingRelayPrice1>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue1>\d*);(?<SellingRelayPrice1>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue2>\d*);(?<BuyingRelayPrice2>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue2>\d*);(?<SellingRelayPrice2>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue3>\d*);(?<BuyingRelayPrice3>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue3>\d*);(?<SellingRelayPrice3>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue4>\d*);(?<BuyingRelayPrice4>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue4>\d*);(?<SellingRelayPrice4>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue5>\d*);(?<BuyingRelayPrice5>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue5>\d*);(?<SellingRelayPrice5>[0-9]*|[0-9]+,[0-9]+);(?<BuyingRelayValue6>\d*);(?<BuyingRelayPrice6>[0-9]*|[0-9]+,[0-9]+);(?<SellingRelayValue6>\d*);(?<SellingRelayPrice6>[0-9]*|[0-9]+,[0-9]+);(?<EANCode>\d{8}|\d{13}|\d{0});(?<ArticleGroup>[^;\r\n]{0,50});(?<PackingUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<BuyingPriceUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<SellingPriceUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<Selfdefined1>[^;]*);(?<Selfdefined2>[^;]*);(?<Selfdefined3>[^;]*);(?<Selfdefined4>[^;]*);(?<Selfdefined5>[^;]*);(?<UseMargincalculation>[0-1]{0,1}|true|True|false|False);(?<Idea>\w*);(?<MinimumPurchaseOrderQuantity>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<IsActive>[0-1]{0,1}|true|True|false|False);(?<StockArticle>[0-1]{0,1}|true|True|false|False);(?<ArticleCountryOfOrigin>[\w]{0,2});(?<DutyNumber>[^;\r\n]{0,20});(?<CanHaveDiscount>[0-1]{0,1}|true|True|false|False);(?<ArticleCollectingCartonDepth>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingCartonHeight>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingCartonWeight>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingCartonWidth>[0-9]*|[0-9]+,[0-9]+);(?<ArticleCollectingPackagingUnit>[1-9]\d*|[1-9]\d* (μm|mm|cm|dm|m|km|mg|g|kg|t)|);(?<ArticleSingleCartonDepth>\d*);(?<ArticleSingleCartonHeight>\d*);(?<ArticleSingleCartonWeight>\d*);(?<ArticleSingleCartonWidth>\d*);(?<ArticleSinglePackagingUnit>\d*);(?<ArticleUserDefindedField01>[^;]{0,4096});(?<ArticleUserDefindedField02>[^;]{0,4096});(?<ArticleUserDefindedField03>[^;]{0,4096});(?<ArticleUserDefindedField04>[^;]{0,4096});(?<ArticleUserDefindedField05>[^;]{0,4096});(?<ArticleUserDefindedField06>[^;]{0,4096});(?<ArticleUserDefindedField07>[^;]{0,4096});(?<ArticleUserDefindedField08>[^;]{0,4096});(?<ArticleUserDefindedField09>[^;]{0,4096});(?<ArticleUserDefindedField10>[^;]{0,4096});(?<ArticleUserDefindedField11>[^;]{0,4096});(?<ArticleUserDefindedField12>[^;]{0,4096});(?<ArticleUserDefindedField13>[^;]{0,4096});(?<ArticleUserDefindedField14>[^;]{0,4096});(?<ArticleUserDefindedField15>[^;]{0,4096});(?<ArticleUserDefindedField16>[^;]{0,4096});(?<ArticleUserDefindedField17>[^;]{0,4096});(?<ArticleUserDefindedField18>[^;]{0,4096});(?<ArticleUserDefindedField19>[^;]{0,4096});(?<ArticleUserDefindedField20>[^;]{0,4096});(?<ArticleUserDefindedField21>[^;]{0,4096});(?<ArticleUserDefindedField22>[^;]{0,4096});(?<ArticleUserDefindedField23>[^;]{0,4096});(?<ArticleUserDefindedField24>[^;]{0,4096});(?<ArticleUserDefindedField25>[^;]{0,4096});(?<ArticleUserDefindedField26>[^;]{0,4096});(?<ArticleUserDefindedField27>[^;]{0,4096});(?<ArticleUserDefindedField28>[^;]{0,4096});(?<ArticleUserDefindedField29>[^;]{0,4096});(?<ArticleUserDefindedField30>[^;]{0,4096})(?<lineEnd>$|\r\n)", RegexOptions.Multiline);

            var allTextMatch = allSuppliers.Match(allText);
            while (allTextMatch.Success)
            {
                // Names are compared exactly and case-sensitively, so spelling variants count as
                // separate suppliers, and each variant without an id is created separately during
                // the import.
                if (!supplierNames.ContainsKey(allTextMatch.Groups[ArticleImportCSVFields.SupplierName.ToString()].Value))
                    supplierNames.Add(allTextMatch.Groups[ArticleImportCSVFields.SupplierName.ToString()].Value, null);
                allTextMatch = allTextMatch.NextMatch();
            }
            if (supplierNames.Count == 0)
                throw new InvalidDataException("NoSuppliersFound");

            SupplierList = GetSupplierIdsCommand.Execute(supplierNames);
            
            // Rebuilt from the fresh lookup on each parse, so names added to the database between
            // two parses drop out of the list.
            MissingSuppliers = new List<string>();
            foreach (var supplier in SupplierList)
            {
                if (!supplier.Value.HasValue)
                    MissingSuppliers.Add(supplier.Key);
            }
        }

        /// <summary>
        /// Removes from the text every run of lines that splits into 107 semicolon-terminated
        /// columns plus a final one. That makes 108 columns, as in the strict pattern, judged by
        /// column count only. The repeat counts 3, 15, 3, 2, 32, 5, 17 and 30 add up to those 107.
        /// What is left are the lines that do not fit.
        /// </summary>
        private static string GetNonWorkingTextPart(string text)
        {
            // Multiline makes the leading anchor match at every line start, so matching runs are
            // removed anywhere in the text, not only at its beginning. The outer star also allows
            // empty matches, which replace nothing.
            var nonWorkingText = Regex.Replace(text, @"^(^(([^;\r\n]*);){3}(([^;]*);){15}(([^;\r\n]*);){3}(([^;]*);){2}(([^;\r\n]*);){32}(([^;]*);){5}(([^;\r\n]*);){17}(([^;]*);){30}([^;\r\n]*)($|\r\n))*", string.Empty, RegexOptions.Multiline);

            return nonWorkingText;
        }


        /// <summary>
        /// Runs the import over every strict row in AllText. It needs a prior parse, because
        /// ParseMatch reads SupplierList and ArticleNumberList. Reference lists are loaded once
        /// here and reloaded only when a row adds an entry. An exception from any row stops the
        /// loop; earlier rows have already been written by their own Save calls.
        /// </summary>
        public void StartImport()
        {
            // Overwrites any CurrencyList the caller set.
            CurrencyList = CurrencyList.GetList();
            SettingsCache = POSettings.GetSettingObject(false);
            ArticleGroupListCache = ArticleGroupList.GetList();
            SalesTaxCacheList = SalesTaxList.GetList();
            _countryCodeList = CountryCodeList.GetList(CountryCodeList.CountryCodeListTypeEnum.IsoCode31662);
            DutyCacheList = DutyList.GetList();

            // Matching restarts from the top of AllText, whatever ParseText left in the cursor.
            Matches = RegularExpression.Match(AllText);
            while (Matches.Success)
            {
                ParseMatch(Matches);
                // Incremented before the event, so handlers see the row just finished. With
                // ArticleCount 40 and Completed starting at 0, the last event reports 40 of 40
                // when every row completes.
                Completed++;
                // This is raised after every row that ParseMatch finished; a failed save throws
                // out of ParseMatch before it.
                ArticleImported(ArticleCount, Completed);
                Matches = Matches.NextMatch();
            }
        }

        /// <summary>
        /// Turns one strict row into a saved Article. It picks the article type and reuses an
        /// existing article only when updates are on and the stored type matches. It then copies
        /// the columns, resolving or creating supplier, tax, group, idea and duty records, and
        /// saves the article.
        /// </summary>
        private void ParseMatch(Match match)
        {
            Article newArticle = null;
            PrimaryReferenceType articleType;
            var myArticleNumber = GetFieldString(match, ArticleImportCSVFields.ArticleNumber);

            // 2 maps to TextiledecoArticle and 3 to StockArticle; every other value, including 1,
            // falls to Article.
            switch (GetFieldInteger(match, ArticleImportCSVFields.ArticleType))
            {
                case 2:
                    articleType = PrimaryReferenceType.TextiledecoArticle;
                    break;
                case 3:
                    articleType = PrimaryReferenceType.StockArticle;
                    break;
                default:
                    articleType = PrimaryReferenceType.Article;
                    break;
            }

            // The indexer throws KeyNotFoundException if the number is absent, so
            // ArticleNumberList must contain every article number of the file.
            var articleId = ArticleNumberList[myArticleNumber];
            // With UpdateArticles off, a number that already exists still gets a brand-new article
            // carrying the same MyArticleNumber.
            if (articleId != null && UpdateArticles)
            {
                newArticle = Article.GetArticle(articleId.Value);
                // A stored article of a different type is not converted; the row creates a new
                // article of the file's type instead.
                if (newArticle.ColorSizeOwnerType != articleType)
                    newArticle = null;
            }

            if (newArticle == null)
            {
                // A new article starts from the type chosen above; properties this method does not
                // set keep what NewArticle gives them.
                newArticle = Article.NewArticle(articleType);
            }

            // ARTIKELBASISINFORMATIONEN
            newArticle.MyArticleNumber = myArticleNumber;

            // ARTIKELNUMMER
            newArticle.ArticleNumber = GetFieldString(match, ArticleImportCSVFields.OrderingNumber);

            // KATALOGPAGE
            var catalogPage = GetFieldInteger(match, ArticleImportCSVFields.CatalogPage);
            // GetFieldInteger returns -1 for an empty column, so an empty catalog page is stored
            // as 0.
            newArticle.CatalogPage = catalogPage != -1 ? catalogPage : 0;

            // NOTICE
            newArticle.Warning = GetFieldString(match, ArticleImportCSVFields.Notice);

            // WARNING
            newArticle.Notice = GetFieldString(match, ArticleImportCSVFields.Warning);

            // Selfdefined
            newArticle.SelfDefined1 = GetFieldString(match, ArticleImportCSVFields.Selfdefined1);

            newArticle.SelfDefined2 = GetFieldString(match, ArticleImportCSVFields.Selfdefined2);

            newArticle.SelfDefined3 = GetFieldString(match, ArticleImportCSVFields.Selfdefined3);

            newArticle.SelfDefined4 = GetFieldString(match, ArticleImportCSVFields.Selfdefined4);

            newArticle.SelfDefined5 = GetFieldString(match, ArticleImportCSVFields.Selfdefined5);

            // UseMarginCalculation
            newArticle.UseMarginCalculation = GetFieldBool(match, ArticleImportCSVFields.UseMargincalculation);

            // SUPPLIER
            SetSupplierForArticle(newArticle, GetFieldString(match, ArticleImportCSVFields.SupplierName));

            // TAXVALUE
            ParseSalesTax(GetFieldDecimal(match, ArticleImportCSVFields.TaxValue), newArticle);

            // ARTIKELTEXTE
            ParseArticleText(match, newArticle, LanguageList.GetOldList());

            // Each quantity is null when its column is empty or Quantity.Parse fails, and a null
            // leaves the matching article value untouched.
            var packingUnit = GetFieldQuantity(match, ArticleImportCSVFields.PackingUnit);
            var buyingPriceUnit = GetFieldQuantity(match, ArticleImportCSVFields.BuyingPriceUnit);
            var sellingPriceUnit = GetFieldQuantity(match, ArticleImportCSVFields.SellingPriceUnit);
            var minimumPurchaseOrderQuantity = GetFieldQuantity(match, ArticleImportCSVFields.MinimumPurchaseOrderQuantity);
            var articleCollectingPackagingUnit = GetFieldQuantity(match, ArticleImportCSVFields.ArticleCollectingPackagingUnit);

            // Runs before any quantity is assigned, and its InvalidDataException leaves
            // StartImport and ends the import at this row. By this point a new supplier or tax
            // rate for the row may already have been saved.
            CheckQuantityFields(packingUnit, buyingPriceUnit, sellingPriceUnit, minimumPurchaseOrderQuantity, articleCollectingPackagingUnit);

            if (packingUnit != null)
            {
                // ChangeArticleBaseUnit runs for each present quantity, in the order packing,
                // buying price, selling price, minimum order, collecting packaging. The check
                // above makes every one of these units share a UnitType, though the units
                // themselves may still differ.
                newArticle.ChangeArticleBaseUnit(packingUnit.Unit);
                newArticle.PurchaseOrderBaseQuantity = packingUnit;
            }

            if (buyingPriceUnit != null)
            {
                newArticle.ChangeArticleBaseUnit(buyingPriceUnit.Unit);
                newArticle.BuyingPriceBaseQuantity = buyingPriceUnit;
            }

            if (sellingPriceUnit != null)
            {
                newArticle.ChangeArticleBaseUnit(sellingPriceUnit.Unit);
                newArticle.SellingPriceBaseQuantity = sellingPriceUnit;
            }

            if (minimumPurchaseOrderQuantity != null)
            {
                newArticle.ChangeArticleBaseUnit(minimumPurchaseOrderQuantity.Unit);
                newArticle.MinimumPurchaseOrderQuantity = minimumPurchaseOrderQuantity;
            }


            if (articleCollectingPackagingUnit != null)
            {
                newArticle.ChangeArticleBaseUnit(articleCollectingPackagingUnit.Unit);
                newArticle.ArticleCollectingPackagingUnit = articleCollectingPackagingUnit;
            }

            // Empty or unrecognised flag columns become false, so an empty IsActive column
            // deactivates an existing article on update.
            newArticle.IsActive = GetFieldBool(match, ArticleImportCSVFields.IsActive);
            newArticle.IsStockArticle = GetFieldBool(match, ArticleImportCSVFields.StockArticle);

            // Only the first color size receives the EAN and the price tiers; one is added when
            // the article has none.
            var articleColorSize = newArticle.ArticleColorSizes.Count == 0 ? newArticle.ArticleColorSizes.AddNew() : newArticle.ArticleColorSizes[0];
            // When no color size can be created, the row ends without saving, yet StartImport
            // still counts it as completed and raises the event.
            if (articleColorSize == null)
            {
                Console.WriteLine("ColorSiseNotCreatable");
                return;
            }

            if (DeleteExistingRelays)
            {
                articleColorSize.BuyingRelays.Clear();
                articleColorSize.SellingRelays.Clear();
            }

            // Selling tiers are written before buying tiers, and each reads its own currency
            // column.
            ParseSellingRelays(match, articleColorSize);
            ParseBuyingRelays(match, articleColorSize);

            // EANCODE
            articleColorSize.EanCode = GetFieldString(match, ArticleImportCSVFields.EANCode);

            // ARTIKELGRUPPE
            ParseArticleGroup(GetFieldString(match, ArticleImportCSVFields.ArticleGroup), newArticle);

            // IDEA
            ParseIdea(GetFieldString(match, ArticleImportCSVFields.Idea), newArticle);

            //CanHaveDiscount
            newArticle.DiscountArticle = GetFieldBool(match, ArticleImportCSVFields.CanHaveDiscount);

            // ARTIKELUSERDEFINIERTEFELDER
            newArticle.ArticleUserDefindedField01 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField01);

            newArticle.ArticleUserDefindedField02 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField02);

            newArticle.ArticleUserDefindedField03 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField03);

            newArticle.ArticleUserDefindedField04 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField04);

            newArticle.ArticleUserDefindedField05 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField05);

            newArticle.ArticleUserDefindedField06 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField06);

            newArticle.ArticleUserDefindedField07 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField07);

            newArticle.ArticleUserDefindedField08 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField08);

            newArticle.ArticleUserDefindedField09 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField09);

            newArticle.ArticleUserDefindedField10 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField10);

            newArticle.ArticleUserDefindedField11 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField11);

            newArticle.ArticleUserDefindedField12 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField12);

            newArticle.ArticleUserDefindedField13 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField13);

            newArticle.ArticleUserDefindedField14 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField14);

            newArticle.ArticleUserDefindedField15 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField15);

            newArticle.ArticleUserDefindedField16 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField16);

            newArticle.ArticleUserDefindedField17 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField17);

            newArticle.ArticleUserDefindedField18 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField18);

            newArticle.ArticleUserDefindedField19 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField19);

            newArticle.ArticleUserDefindedField20 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField20);

            newArticle.ArticleUserDefindedField21 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField21);

            newArticle.ArticleUserDefindedField22 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField22);

            newArticle.ArticleUserDefindedField23 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField23);

            newArticle.ArticleUserDefindedField24 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField24);

            newArticle.ArticleUserDefindedField25 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField25);

            newArticle.ArticleUserDefindedField26 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField26);

            newArticle.ArticleUserDefindedField27 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField27);

            newArticle.ArticleUserDefindedField28 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField28);

            newArticle.ArticleUserDefindedField29 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField29);

            newArticle.ArticleUserDefindedField30 = GetFieldString(match, ArticleImportCSVFields.ArticleUserDefindedField30);

            // Collecting carton sizes are decimals and single carton sizes are whole numbers. An
            // empty or unparsable column writes 0, which overwrites the stored value on update.
            newArticle.ArticleCollectingCartonDepth = GetFieldDecimal(match, ArticleImportCSVFields.ArticleCollectingCartonDepth);
            newArticle.ArticleCollectingCartonHeight = GetFieldDecimal(match, ArticleImportCSVFields.ArticleCollectingCartonHeight);
            newArticle.ArticleCollectingCartonWeight = GetFieldDecimal(match, ArticleImportCSVFields.ArticleCollectingCartonWeight);
            newArticle.ArticleCollectingCartonWidth = GetFieldDecimal(match, ArticleImportCSVFields.ArticleCollectingCartonWidth);
            newArticle.ArticleSingleCartonDepth = GetFieldLong(match, ArticleImportCSVFields.ArticleSingleCartonDepth);
            newArticle.ArticleSingleCartonHeight = GetFieldLong(match, ArticleImportCSVFields.ArticleSingleCartonHeight);
            newArticle.ArticleSingleCartonWeight = GetFieldLong(match, ArticleImportCSVFields.ArticleSingleCartonWeight);
            newArticle.ArticleSingleCartonWidth = GetFieldLong(match, ArticleImportCSVFields.ArticleSingleCartonWidth);
            newArticle.ArticleSinglePackagingUnit = GetFieldLong(match, ArticleImportCSVFields.ArticleSinglePackagingUnit);

            // ARTIKELCOUNTRYOFORIGIN
            var countryId = ParseCountry(GetFieldString(match, ArticleImportCSVFields.ArticleCountryOfOrigin), _countryCodeList);
            // An empty or unknown code leaves the article's current country unchanged.
            if (countryId.HasValue)
                newArticle.ArticleCountryOfOriginId = countryId.Value;

            // DUTYNUMBER
            ParseDutyNumber(GetFieldString(match, ArticleImportCSVFields.DutyNumber), newArticle);

            // An invalid article is still passed to Save. Any exception from Save is written to
            // the console and then leaves StartImport like the unit check's, so the row is not
            // counted as completed and the rest of the file is not imported.
            try
            {
                if (!newArticle.IsValid)
                    Console.WriteLine(newArticle.BrokenRulesCollection.ToString());
                newArticle.Save();
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
                throw;
            }

        }

        /// <summary>
        /// Compares the UnitType of every pair of present quantities and throws
        /// InvalidDataException at the first mismatch; null quantities take part in no comparison.
        /// With all five present, that is ten comparisons. With only packing and selling price
        /// present, just that one pair is compared.
        /// </summary>
        private static void CheckQuantityFields(Quantity packingUnit, Quantity buyingPriceUnit, Quantity sellingPriceUnit, Quantity minimumPurchaseOrderQuantity, Quantity articleCollectingPackagingUnit)
        {
            if (packingUnit != null)
            {
                if(buyingPriceUnit != null && packingUnit.Unit.UnitType != buyingPriceUnit.Unit.UnitType)
                    throw new InvalidDataException("AllQuantitiesHadToBeInTheSameUnit");
                if (sellingPriceUnit != null && packingUnit.Unit.UnitType != sellingPriceUnit.Unit.UnitType)
                    throw new InvalidDataException("AllQuantitiesHadToBeInTheSameUnit");
                if (minimumPurchaseOrderQuantity != null && packingUnit.Unit.UnitType != minimumPurchaseOrderQuantity.Unit.UnitType)
                    throw new InvalidDataException("AllQuantitiesHadToBeInTheSameUnit");
                if (articleCollectingPackagingUnit != null && packingUnit.Unit.UnitType != articleCollectingPackagingUnit.Unit.UnitType)
                    throw new InvalidDataException("AllQuantitiesHadToBeInTheSameUnit");
            }

            if (buyingPriceUnit != null)
            {
                if (sellingPriceUnit != null && buyingPriceUnit.Unit.UnitType != sellingPriceUnit.Unit.UnitType)
                    throw new InvalidDataException("AllQuantitiesHadToBeInTheSameUnit");
                if (minimumPurchaseOrderQuantity != null && buyingPriceUnit.Unit.UnitType != minimumPurchaseOrderQuantity.Unit.UnitType)
                    throw new InvalidDataException("AllQuantitiesHadToBeInTheSameUnit");
                if (articleCollectingPackagingUnit != null && buyingPriceUnit.Unit.UnitType != articleCollectingPackagingUnit.Unit.UnitType)
                    throw new InvalidDataException("AllQuantitiesHadToBeInTheSameUnit");
            }

            if (sellingPriceUnit != null)
            {
                if (minimumPurchaseOrderQuantity != null && sellingPriceUnit.Unit.UnitType != minimumPurchaseOrderQuantity.Unit.UnitType)
                    throw new InvalidDataException("AllQuantitiesHadToBeInTheSameUnit");
                if (articleCollectingPackagingUnit != null && sellingPriceUnit.Unit.UnitType != articleCollectingPackagingUnit.Unit.UnitType)
                    throw new InvalidDataException("AllQuantitiesHadToBeInTheSameUnit");
            }

            if (minimumPurchaseOrderQuantity != null)
                if (articleCollectingPackagingUnit != null && minimumPurchaseOrderQuantity.Unit.UnitType != articleCollectingPackagingUnit.Unit.UnitType)
                    throw new InvalidDataException("AllQuantitiesHadToBeInTheSameUnit");
        }

        /// <summary>
        /// Resolves the selling currency and writes up to six selling tiers. The currency id starts
        /// at 1 and is replaced by any entry whose Name, DialogSign, PrintingSign or ExportSign
        /// equals the column, ignoring case. The last match in list order wins, and an empty or
        /// unknown column keeps 1.
        /// </summary>
        private void ParseSellingRelays(Match match, ArticleColorSize colorSize)
        {
            long currencyId = 1;
            var cur = GetFieldString(match, ArticleImportCSVFields.SellingCurrency);

            if (!string.IsNullOrEmpty(cur))
            {
                foreach (var curEntry in CurrencyList)
                {
                    if (curEntry.Name.ToLower().Equals(cur.ToLower()))
                        currencyId = curEntry.CurrencyId;
                    if (curEntry.DialogSign.ToLower().Equals(cur.ToLower()))
                        currencyId = curEntry.CurrencyId;
                    if (curEntry.PrintingSign.ToLower().Equals(cur.ToLower()))
                        currencyId = curEntry.CurrencyId;
                    if (curEntry.ExportSign.ToLower().Equals(cur.ToLower()))
                        currencyId = curEntry.CurrencyId;
                }
            }



            // A tier is written only for a non-zero price; empty and unparsable prices give 0 and
            // are skipped. The start quantity is at least 1: an empty value gives -1, which
            // becomes 1.
            var price = GetFieldDecimal(match, ArticleImportCSVFields.SellingRelayPrice1);
            int startQuantity;
            Relay newRelay;
            if (price != 0)
            {
                startQuantity = Math.Max(1, GetFieldInteger(match, ArticleImportCSVFields.SellingRelayValue1));
                newRelay = colorSize.SellingRelays.GetOrCreateRelay(startQuantity);
                newRelay.CurrencyId = currencyId;
                newRelay.Price = price;
            }

            price = GetFieldDecimal(match, ArticleImportCSVFields.SellingRelayPrice2);
            startQuantity = Math.Max(1, GetFieldInteger(match, ArticleImportCSVFields.SellingRelayValue2));
            if (price != 0)
            {
                newRelay = colorSize.SellingRelays.GetOrCreateRelay(startQuantity);
                newRelay.CurrencyId = currencyId;
                newRelay.Price = price;
            }

            price = GetFieldDecimal(match, ArticleImportCSVFields.SellingRelayPrice3);
            startQuantity = Math.Max(1, GetFieldInteger(match, ArticleImportCSVFields.SellingRelayValue3));
            if (price != 0)
            {
                newRelay = colorSize.SellingRelays.GetOrCreateRelay(startQuantity);
                newRelay.CurrencyId = currencyId;
                newRelay.Price = price;
            }

            price = GetFieldDecimal(match, ArticleImportCSVFields.SellingRelayPrice4);
            startQuantity = Math.Max(1, GetFieldInteger(match, ArticleImportCSVFields.SellingRelayValue4));
            if (price != 0)
            {
                newRelay = colorSize.SellingRelays.GetOrCreateRelay(startQuantity);
                newRelay.CurrencyId = currencyId;
                newRelay.Price = price;
            }

            price = GetFieldDecimal(match, ArticleImportCSVFields.SellingRelayPrice5);
            startQuantity = Math.Max(1, GetFieldInteger(match, ArticleImportCSVFields.SellingRelayValue5));
            if (price != 0)
            {
                newRelay = colorSize.SellingRelays.GetOrCreateRelay(startQuantity);
                newRelay.CurrencyId = currencyId;
                newRelay.Price = price;
            }

            price = GetFieldDecimal(match, ArticleImportCSVFields.SellingRelayPrice6);
            startQuantity = Math.Max(1, GetFieldInteger(match, ArticleImportCSVFields.SellingRelayValue6));
            if (price != 0)
            {
                newRelay = colorSize.SellingRelays.GetOrCreateRelay(startQuantity);
                newRelay.CurrencyId = currencyId;
                newRelay.Price = price;
            }
        }

        /// <summary>
        /// Mirrors ParseSellingRelays for the buying currency and buying tiers, with the same
        /// currency default of 1 and the same skipping of zero prices.
        /// </summary>
        private void ParseBuyingRelays(Match match, ArticleColorSize colorSize)
        {
            long currencyId = 1;
            var cur = GetFieldString(match, ArticleImportCSVFields.BuyingCurrency);

            if (!string.IsNullOrEmpty(cur))
            {
                foreach (var curEntry in CurrencyList)
                {
                    if (curEntry.Name.ToLower().Equals(cur.ToLower()))
                        currencyId = curEntry.CurrencyId;
                    if (curEntry.DialogSign.ToLower().Equals(cur.ToLower()))
                        currencyId = curEntry.CurrencyId;
                    if (curEntry.PrintingSign.ToLower().Equals(cur.ToLower()))
                        currencyId = curEntry.CurrencyId;
                    if (curEntry.ExportSign.ToLower().Equals(cur.ToLower()))
                        currencyId = curEntry.CurrencyId;
                }
            }



            // Example: prices 3, empty, 2 with values 1, 50, 100 give tiers starting at 1 and 100.
            // The middle tier is skipped because its price reads as 0.
            var price = GetFieldDecimal(match, ArticleImportCSVFields.BuyingRelayPrice1);
            int startQuantity;
            Relay newRelay;
            if (price != 0)
            {
                startQuantity = Math.Max(1, GetFieldInteger(match, ArticleImportCSVFields.BuyingRelayValue1));
                newRelay = colorSize.BuyingRelays.GetOrCreateRelay(startQuantity);
                newRelay.CurrencyId = currencyId;
                newRelay.Price = price;
            }

            price = GetFieldDecimal(match, ArticleImportCSVFields.BuyingRelayPrice2);
            startQuantity = Math.Max(1, GetFieldInteger(match, ArticleImportCSVFields.BuyingRelayValue2));
            if (price != 0)
            {
                newRelay = colorSize.BuyingRelays.GetOrCreateRelay(startQuantity);
                newRelay.CurrencyId = currencyId;
                newRelay.Price = price;
            }

            price = GetFieldDecimal(match, ArticleImportCSVFields.BuyingRelayPrice3);
            startQuantity = Math.Max(1, GetFieldInteger(match, ArticleImportCSVFields.BuyingRelayValue3));
            if (price != 0)
            {
                newRelay = colorSize.BuyingRelays.GetOrCreateRelay(startQuantity);
                newRelay.CurrencyId = currencyId;
                newRelay.Price = price;
            }

            price = GetFieldDecimal(match, ArticleImportCSVFields.BuyingRelayPrice4);
            startQuantity = Math.Max(1, GetFieldInteger(match, ArticleImportCSVFields.BuyingRelayValue4));
            if (price != 0)
            {
                newRelay = colorSize.BuyingRelays.GetOrCreateRelay(startQuantity);
                newRelay.CurrencyId = currencyId;
                newRelay.Price = price;
            }

            price = GetFieldDecimal(match, ArticleImportCSVFields.BuyingRelayPrice5);
            startQuantity = Math.Max(1, GetFieldInteger(match, ArticleImportCSVFields.BuyingRelayValue5));
            if (price != 0)
            {
                newRelay = colorSize.BuyingRelays.GetOrCreateRelay(startQuantity);
                newRelay.CurrencyId = currencyId;
                newRelay.Price = price;
            }

            price = GetFieldDecimal(match, ArticleImportCSVFields.BuyingRelayPrice6);
            startQuantity = Math.Max(1, GetFieldInteger(match, ArticleImportCSVFields.BuyingRelayValue6));
            if (price != 0)
            {
                newRelay = colorSize.BuyingRelays.GetOrCreateRelay(startQuantity);
                newRelay.CurrencyId = currencyId;
                newRelay.Price = price;
            }
        }

        /// <summary>
        /// New articles first get empty InternText, IndentConfirmationText, PackingListInvoiceText,
        /// SupplierText and TenderPositionText entries in every language of
        /// LanguageList.GetOldList(); existing articles keep theirs. The five column triples then
        /// fill ArticleName, ArticleDescription and WebshopDescription for German, English, Dutch,
        /// Spanish and French, in that order. These values are overwritten on update even when a
        /// column is empty.
        /// </summary>
        private static void ParseArticleText(Match match, Article newArticle, IEnumerable<Language> languageList)
        {
            if (newArticle.IsNew)
            {
                foreach (Language language in languageList)
                {
                    newArticle.ArticleTexts.Get(ArticleTextType.InternText, language).Value = string.Empty;
                    newArticle.ArticleTexts.Get(ArticleTextType.IndentConfirmationText, language).Value = string.Empty;
                    newArticle.ArticleTexts.Get(ArticleTextType.PackingListInvoiceText, language).Value = string.Empty;
                    newArticle.ArticleTexts.Get(ArticleTextType.SupplierText, language).Value = string.Empty;
                    newArticle.ArticleTexts.Get(ArticleTextType.TenderPositionText, language).Value = string.Empty;
                }
            }

            // ARTIKELBASISINFORMATIONEN
            newArticle.ArticleTexts.Get(ArticleTextType.ArticleName, Language.German).Value = GetFieldString(match, ArticleImportCSVFields.ArticleName1);
            newArticle.ArticleTexts.Get(ArticleTextType.ArticleDescription, Language.German).Value = GetFieldString(match, ArticleImportCSVFields.ArticleDescription1);
            newArticle.ArticleTexts.Get(ArticleTextType.WebshopDescription, Language.German).Value = GetFieldString(match, ArticleImportCSVFields.WebshopDescription1);

            newArticle.ArticleTexts.Get(ArticleTextType.ArticleName, Language.English).Value = GetFieldString(match, ArticleImportCSVFields.ArticleName2);
            newArticle.ArticleTexts.Get(ArticleTextType.ArticleDescription, Language.English).Value = GetFieldString(match, ArticleImportCSVFields.ArticleDescription2);
            newArticle.ArticleTexts.Get(ArticleTextType.WebshopDescription, Language.English).Value = GetFieldString(match, ArticleImportCSVFields.WebshopDescription2);

            newArticle.ArticleTexts.Get(ArticleTextType.ArticleName, Language.Dutch).Value = GetFieldString(match, ArticleImportCSVFields.ArticleName3);
            newArticle.ArticleTexts.Get(ArticleTextType.ArticleDescription, Language.Dutch).Value = GetFieldString(match, ArticleImportCSVFields.ArticleDescription3);
            newArticle.ArticleTexts.Get(ArticleTextType.WebshopDescription, Language.Dutch).Value = GetFieldString(match, ArticleImportCSVFields.WebshopDescription3);

            newArticle.ArticleTexts.Get(ArticleTextType.ArticleName, Language.Spanish).Value = GetFieldString(match, ArticleImportCSVFields.ArticleName4);
            newArticle.ArticleTexts.Get(ArticleTextType.ArticleDescription, Language.Spanish).Value = GetFieldString(match, ArticleImportCSVFields.ArticleDescription4);
            newArticle.ArticleTexts.Get(ArticleTextType.WebshopDescription, Language.Spanish).Value = GetFieldString(match, ArticleImportCSVFields.WebshopDescription4);

            newArticle.ArticleTexts.Get(ArticleTextType.ArticleName, Language.French).Value = GetFieldString(match, ArticleImportCSVFields.ArticleName5);
            newArticle.ArticleTexts.Get(ArticleTextType.ArticleDescription, Language.French).Value = GetFieldString(match, ArticleImportCSVFields.ArticleDescription5);
            newArticle.ArticleTexts.Get(ArticleTextType.WebshopDescription, Language.French).Value = GetFieldString(match, ArticleImportCSVFields.WebshopDescription5);
        }

        /// <summary>
        /// Returns the country id for a code, or null for an empty code or one that
        /// GetCountryIdByCode rejects with ArgumentOutOfRangeException. Other exceptions pass
        /// through. Being internal, it can be reused by other classes in the assembly.
        /// </summary>
        internal static int? ParseCountry(string countryCode, CountryCodeList countryList)
        {
            if (string.IsNullOrEmpty(countryCode))
                return null;
            try
            {
                return countryList.GetCountryIdByCode(countryCode);
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
        }

        /// <summary>
        /// Raised once per completed row, carrying the total from ArticleCount and the running
        /// Completed count.
        /// </summary>
        public event EventHandler<ArticleImportedEventArgs> ArticleImportedEvent;
        private void OnArticleImported(ArticleImportedEventArgs args)
        {
            // Copied to a local first, so an unsubscribe on another thread between the null test
            // and the call cannot cause a NullReferenceException.
            var handler = ArticleImportedEvent;
            if (handler != null) handler(this, args);
        }

        private void ArticleImported(int count, int progress)
        {
            OnArticleImported(new ArticleImportedEventArgs(this, count, progress));
        }

        /// <summary>
        /// Resolves the supplier id from SupplierList. When the id is null, it creates and saves a
        /// supplier with just its name and stores the new id, so later rows with that name reuse
        /// it. The main supplier is replaced only when its id differs.
        /// </summary>
        private void SetSupplierForArticle(Article newArticle, string suppliername)
        {
            long supplierId;

            // The indexer throws KeyNotFoundException for a name absent from SupplierList.
            long? supID = SupplierList[suppliername];
            if (supID != null)
            {
                supplierId = supID.Value;
            }
            else
            {
                var newSupplier = Supplier.NewSupplier();
                newSupplier.Name = suppliername;
                // The id is taken from the object that Save returns, not from the unsaved
                // instance.
                newSupplier = newSupplier.Save();
                supplierId = newSupplier.SupplierId;
                SupplierList[suppliername] = supplierId;
            }
            if (newArticle.MainSupplier.SupplierId != supplierId)
                newArticle.SetNewMainSupplier(supplierId);
        }

        /// <summary>
        /// Points the article at the tax rate with this percentage, creating the rate if none
        /// exists.
        /// </summary>
        private void ParseSalesTax(decimal salesTaxValue, Article article)
        {
            SalesTax salesTax = GetOrCreateSalesTax(salesTaxValue);
            article.SaleTaxId = salesTax.SaleTaxId;
        }

        /// <summary>
        /// Looks the rate up in the cached list. If absent, it adds an entry with Show "Import",
        /// saves the list, replaces the cache with the list Save returns and searches again, so
        /// later rows find the new rate. Decimal equality ignores trailing zeros, so 19 and 19.00
        /// find the same rate.
        /// </summary>
        private SalesTax GetOrCreateSalesTax(decimal salesTaxValue)
        {
            SalesTax salesTax = GetSalesTax(SalesTaxCacheList, salesTaxValue);
            if (salesTax == null)
            {
                var newSalestax = SalesTaxCacheList.AddNew();
                newSalestax.Show = "Import";
                newSalestax.Percent = salesTaxValue;
                SalesTaxCacheList = SalesTaxCacheList.Save();
                salesTax = GetSalesTax(SalesTaxCacheList, salesTaxValue);
            }
            return salesTax;
        }

        /// <summary>
        /// Linear scan that keeps the last entry with an equal percentage, so among duplicates the
        /// one latest in the list wins; returns null when none matches.
        /// </summary>
        private static SalesTax GetSalesTax(IEnumerable<SalesTax> taxList, decimal salesTaxValue)
        {
            SalesTax returner = null;
            foreach (var taxEntry in taxList)
            {
                if (taxEntry.Percent == salesTaxValue)
                    returner = taxEntry;
            }

            return returner;
        }

        /// <summary>
        /// An empty column leaves the article's duty unchanged; otherwise the duty with exactly
        /// that number is linked, created first if needed.
        /// </summary>
        private void ParseDutyNumber(string dutyNumber, Article article)
        {
            if (string.IsNullOrEmpty(dutyNumber))
                return;
            Duty duty = GetOrCreateDutyNumber(dutyNumber);
            article.DutyId = duty.DutyId;
        }

        /// <summary>
        /// Follows the tax lookup: a new duty gets the number as both Description and DutyNumber
        /// and Show "Import", and the cache becomes the list that Save returns.
        /// </summary>
        private Duty GetOrCreateDutyNumber(string dutyNumber)
        {
            Duty duty = GetDutyNumber(DutyCacheList, dutyNumber);
            if (duty == null)
            {
                var newDuty = DutyCacheList.AddNew();
                newDuty.Show = "Import";
                newDuty.Description = dutyNumber;
                newDuty.DutyNumber = dutyNumber;
                DutyCacheList = DutyCacheList.Save();
                duty = GetDutyNumber(DutyCacheList, dutyNumber);
            }
            return duty;
        }

        /// <summary>
        /// Exact, case-sensitive string comparison; the last match in list order wins.
        /// </summary>
        private static Duty GetDutyNumber(DutyList dutyList, string dutyNumber)
        {
            Duty returner = null;
            foreach (var dutyEntry in dutyList)
            {
                if (dutyEntry.DutyNumber == dutyNumber)
                    returner = dutyEntry;
            }

            return returner;
        }

        /// <summary>
        /// An empty column leaves the groups unchanged. Otherwise the article is linked to the
        /// group once, and groups already linked stay linked, so an import only adds groups.
        /// </summary>
        private void ParseArticleGroup(string articleGroupString, Article article)
        {
            if (string.IsNullOrEmpty(articleGroupString))
                return;
            var newAG = GetOrCreateArticleGroup(articleGroupString);
            bool found = false;
            foreach (var articelArticleGroupRel in article.ArticleGroups)
            {
                if (articelArticleGroupRel.ArticleGroupId == newAG.ArticleGroupId)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
                article.AddArticleGroup(newAG);
        }

        /// <summary>
        /// Cuts the text to 49 characters for Description and 9 for Show, although the strict
        /// pattern allows 50. Example: "Office Pens" gets Description "Office Pens" and Show
        /// "Office Pe". The lookup uses the cut text, so a longer name finds the group created from
        /// its first 49 characters on a later row. After saving, the whole list is reloaded and
        /// searched again.
        /// </summary>
        private ArticleGroup GetOrCreateArticleGroup(string articleGroupString)
        {
            ArticleGroup returner;
            var description = articleGroupString.Substring(0, Math.Min(49, articleGroupString.Length));
            returner = GetArticleGroup(ArticleGroupListCache, description);

            if (returner == null)
            {
                var newArticleGroup = ProductGroupEdit.CreateNew();
                newArticleGroup.Show = articleGroupString.Substring(0, Math.Min(9, articleGroupString.Length));
                newArticleGroup.Description = description;
                newArticleGroup.Save();
                ArticleGroupListCache = ArticleGroupList.GetList();
                returner = GetArticleGroup(ArticleGroupListCache, description);
            }


            return returner;
        }

        /// <summary>
        /// Matches either Description or ShortShowString; the last matching entry wins.
        /// </summary>
        private static ArticleGroup GetArticleGroup(IEnumerable<ArticleGroup> articleGroupList, string description)
        {
            ArticleGroup returner = null;
            foreach (var agEntry in articleGroupList)
            {
                if (agEntry.Description == description)
                    returner = agEntry;
                if (agEntry.ShortShowString == description)
                    returner = agEntry;
            }
            return returner;
        }

        /// <summary>
        /// Same linking rule as for article groups: an empty column does nothing, and an idea
        /// already linked is not added twice. The strict pattern admits only word characters in
        /// this column, so names with spaces never reach this point.
        /// </summary>
        private static void ParseIdea(string ideaString, Article article)
        {
            if (string.IsNullOrEmpty(ideaString))
                return;
            var newIdea = GetOrCreateIdea(ideaString);
            bool found = false;
            foreach (var articelIdea in article.Ideas)
            {
                if (articelIdea.IdeaId == newIdea.IdeaId)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
                article.Ideas.Add(newIdea);
        }

        /// <summary>
        /// Unlike groups, the idea list is fetched anew for every row rather than cached. A new
        /// idea is added at the end of the list with the same 9- and 49-character cuts as groups,
        /// then found again in the list that Save returns. MakeNew is called on the returned idea
        /// whether it was found or just created.
        /// </summary>
        private static Idea GetOrCreateIdea(string ideaString)
        {
            Idea returner;
            var description = ideaString.Substring(0, Math.Min(49, ideaString.Length));
            var ideaList = IdeaList.GetList();
            returner = GetIdea(ideaList, description);

            if (returner == null)
            {
                ideaList.AddNew();
                var newIdea = ideaList[ideaList.Count - 1];
                newIdea.Show = ideaString.Substring(0, Math.Min(9, ideaString.Length));
                newIdea.Description = description;
                ideaList = ideaList.Save();
                returner = GetIdea(ideaList, description);
            }

            returner.MakeNew();
            return returner;
        }

        /// <summary>
        /// Same rule as GetArticleGroup: Description or ShortShowString must equal the cut text,
        /// and the last match wins.
        /// </summary>
        private static Idea GetIdea(IEnumerable<Idea> ideaList, string description)
        {
            Idea returner = null;
            foreach (var ideaEntry in ideaList)
            {
                if (ideaEntry.Description == description)
                    returner = ideaEntry;
                if (ideaEntry.ShortShowString == description)
                    returner = ideaEntry;
            }
            return returner;
        }

        /// <summary>
        /// Returns the column text as matched; the ternary makes an empty column come back as an
        /// empty string, never null.
        /// </summary>
        private static string GetFieldString(Match match, ArticleImportCSVFields field)
        {
            var fieldValue = match.Groups[field.ToString()].Value;
            return string.IsNullOrEmpty(fieldValue) ? string.Empty : fieldValue;
        }

        /// <summary>
        /// Returns -1 for an empty column and for text Convert.ToInt32 rejects, such as a value
        /// beyond the int range. Callers read -1 as no value: catalog page 0, tier start 1, article
        /// type Article.
        /// </summary>
        private static int GetFieldInteger(Match match, ArticleImportCSVFields field)
        {
            var fieldValue = match.Groups[field.ToString()].Value;

            if (string.IsNullOrEmpty(fieldValue))
                return -1;

            try
            {
                return Convert.ToInt32(fieldValue);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns 0 for empty or unconvertible text, so an empty single carton column writes 0.
        /// </summary>
        private static long GetFieldLong(Match match, ArticleImportCSVFields field)
        {
            var fieldValue = match.Groups[field.ToString()].Value;

            if (string.IsNullOrEmpty(fieldValue))
                return 0;

            try
            {
                return Convert.ToInt64(fieldValue);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns null for empty text or when Quantity.Parse throws, which ParseMatch reads as
        /// leaving the value unchanged.
        /// </summary>
        private static Quantity GetFieldQuantity(Match match, ArticleImportCSVFields field)
        {
            var fieldValue = match.Groups[field.ToString()].Value;

            if (string.IsNullOrEmpty(fieldValue))
                return null;

            try
            {
                return Quantity.Parse(fieldValue);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Convert.ToDecimal parses with the current culture, so the comma in a value such as 12,5
        /// acts as a decimal separator only where the culture uses one. Empty or unconvertible text
        /// gives 0, which relay parsing treats as no tier.
        /// </summary>
        private static decimal GetFieldDecimal(Match match, ArticleImportCSVFields field)
        {
            var fieldValue = match.Groups[field.ToString()].Value;

            if (string.IsNullOrEmpty(fieldValue))
                return 0;

            try
            {
                return Convert.ToDecimal(fieldValue);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// "0" and "1" are handled before Convert.ToBoolean, which accepts true and false in any
        /// letter case. Empty or any other text gives false.
        /// </summary>
        private static bool GetFieldBool(Match match, ArticleImportCSVFields field)
        {
            var fieldValue = match.Groups[field.ToString()].Value;

            if (string.IsNullOrEmpty(fieldValue))
                return false;

            if (fieldValue == "0")
                return false;

            if (fieldValue == "1")
                return true;

            try
            {
                return Convert.ToBoolean(fieldValue);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
