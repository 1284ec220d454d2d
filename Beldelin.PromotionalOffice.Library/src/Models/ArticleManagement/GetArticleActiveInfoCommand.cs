/*
 * Looks up active flags for a set of article colour-size links and a set of suppliers in one
 * database round trip. Execute passes both id lists to DataPortal_Execute. That method turns each
 * list into an IN list, runs two SELECT statements in one batch and reads both result sets into a
 * GetArticleActiveInfoCommandResult. Callers then look up single ids on the result, and a lookup
 * returns null for any id that produced no row.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using System.Linq;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    internal class GetArticleActiveInfoCommand : POCommandBase<GetArticleActiveInfoCommand>
    {
        /// <summary>
        /// Both lists are kept by reference, so a caller that changes a list before execution
        /// changes the query.
        /// </summary>
        readonly List<long> _linkArticleColorSizeIdList;
        readonly List<long> _supplierIdList;

        private GetArticleActiveInfoCommand(List<long> linkArticleColorSizeIdList, List<long> supplierIdList)
        {
            _linkArticleColorSizeIdList = linkArticleColorSizeIdList;
            _supplierIdList = supplierIdList;
        }

        /// <summary>
        /// Starts as a fresh, empty result each time the command runs, so an early return still
        /// hands back non-null, empty lists.
        /// </summary>
        GetArticleActiveInfoCommandResult _result;

        protected override void DataPortal_Execute()
        {
            _result = new GetArticleActiveInfoCommandResult();

            // An empty IN () list is not valid SQL, so an empty list on either side skips both
            // queries. For example, three link ids with no supplier ids give two empty result
            // lists.
            if (_linkArticleColorSizeIdList.Count == 0 || _supplierIdList.Count == 0)
                return;

            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // Ids are formatted with the invariant culture and joined with commas, so [12,
                    // 34] becomes "12,34". Because they are longs, only digits and minus signs
                    // reach the SQL text.
                    var linkArticleColorSizeIdQuery = String.Join(",", _linkArticleColorSizeIdList.Select(i => i.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray());
                    var supplierIdQuery = String.Join(",", _supplierIdList.Select(i => i.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray());

                    cmd.CommandType = System.Data.CommandType.Text;
                    // The two SELECTs return their result sets in this order, and the reader loops
                    // below depend on that order.
                    cmd.CommandText = String.Format(@"
SELECT 
	[LinkArticleColorSize].[LinkArticleColorSizeId],
	[Article].[IsActive],
	[LinkArticleColorSize].[Enabled]
FROM 
	[LinkArticleColorSize]
	INNER JOIN [Article] ON [LinkArticleColorSize].[ArticleId] = [Article].[ArticleId]
WHERE
	[LinkArticleColorSize].[LinkArticleColorSizeId] IN ({0})

SELECT
	[Supplier].[SupplierId],
	[Supplier].[IsActive]
FROM 
	[Supplier]
WHERE
	[Supplier].[SupplierId] IN ({1})", linkArticleColorSizeIdQuery, supplierIdQuery);

                    using (var reader = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (reader.Read())
                        {
                            var linkArticleColorSizeId = reader.GetInt64(0);
                            var articleIsActive = reader.GetBoolean(1);
                            var colorSizeIsEnabled = reader.GetBoolean(2);
                            // Ids with no matching row are simply absent. An id repeated in the
                            // input list still yields one row, because IN matches each table row
                            // only once.
                            _result.ArticleResult.Add(new ArticleActiveInfo(linkArticleColorSizeId, articleIsActive, colorSizeIsEnabled));
                        }
                        // This moves the reader from the article result set to the supplier result
                        // set, so it must come after the first loop has read every row.
                        reader.NextResult();
                        while (reader.Read())
                        {
                            var supplierId = reader.GetInt64(0);
                            var supplierIsActive = reader.GetBoolean(1);
                            _result.SupplierResult.Add(new ActiveSupplierInfo(supplierId, supplierIsActive));
                        }
                    }
                }
            }
        }

        public static GetArticleActiveInfoCommandResult Execute(List<long> linkArticleColorSizeIdList, List<long> supplierIdList)
        {
            var command = new GetArticleActiveInfoCommand(linkArticleColorSizeIdList, supplierIdList);
            return DataPortal.Execute(command)._result;
        }
    }

    [Serializable]
    public class GetArticleActiveInfoCommandResult
    {
        internal GetArticleActiveInfoCommandResult()
        {
            ArticleResult = new List<ArticleActiveInfo>();
            SupplierResult = new List<ActiveSupplierInfo>();
        }

        public List<ArticleActiveInfo> ArticleResult { get; private set; }
        public List<ActiveSupplierInfo> SupplierResult { get; private set; }

        /// <summary>
        /// Linear scan that returns the first match, or null when the id was not in the query's
        /// output.
        /// </summary>
        public ArticleActiveInfo GetByLinkArticleColorSizeId(long linkArticleColorSizeId)
        {
            foreach (var item in ArticleResult)
            {
                if (item.LinkArticleColorSizeId == linkArticleColorSizeId)
                    return item;
            }
            return null;
        }

        public ActiveSupplierInfo GetBySupplierId(long supplierId)
        {
            foreach (var item in SupplierResult)
            {
                if (item.SupplierId == supplierId)
                    return item;
            }
            return null;
        }
    }

    /// <summary>
    /// ArticleIsActive comes from the Article row, and ColorSizeIsEnabled comes from the link row
    /// itself, so the two flags can differ for the same link.
    /// </summary>
    [Serializable]
    public class ArticleActiveInfo
    {
        public long LinkArticleColorSizeId { get; private set; }
        public bool ArticleIsActive { get; private set; }
        public bool ColorSizeIsEnabled { get; private set; }

        internal ArticleActiveInfo(long linkArticleColorSizeId, bool articleIsActive, bool colorSizeIsEnabled)
        {
            LinkArticleColorSizeId = linkArticleColorSizeId;
            ArticleIsActive = articleIsActive;
            ColorSizeIsEnabled = colorSizeIsEnabled;
        }
    }

    [Serializable]
    public class ActiveSupplierInfo
    {
        public long SupplierId { get; private set; }
        public bool SupplierIsActive { get; private set; }

        internal ActiveSupplierInfo(long SupplierId, bool supplierIsActive)
        {
            // The parameter has the same name as the property, so "this." is what makes the
            // assignment target the property.
            this.SupplierId = SupplierId;
            SupplierIsActive = supplierIsActive;
        }
    }
}
