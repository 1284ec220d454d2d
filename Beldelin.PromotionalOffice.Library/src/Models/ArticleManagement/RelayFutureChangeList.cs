/*
 * Holds the scheduled relay changes for one article-color-size link as a CSLA root list.
 * GetListByLinkArticleColorSizeId fetches it through the data portal with a GetByIdCriteria.
 * DataPortal_Fetch records the link id and runs the by-owner query. Fetch expects a currency id in
 * the first result set and the item rows in the second. Items added through AddNewCore are tied to
 * the recorded link id.
 */
using System;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	[Serializable]
	public class RelayFutureChangeList : PORootListBase<RelayFutureChangeList, RelayFutureChangeItem>
	{
        /// <summary>
        /// Set only in DataPortal_Fetch, so it stays 0 on a list that was not fetched.
        /// </summary>
        private long linkArticleColorSizeId;

		protected override object AddNewCore()
		{
			RelayFutureChangeItem item = RelayFutureChangeItem.NewObject();
			item.TargetId = linkArticleColorSizeId;
			// Overrides NewObject's Article default, so new rows belong to this list's link.
			item.TargetType = PrimaryReferenceType.LinkArticleColorSize;

			this.Add(item);
			return item;
		}

        public long LinkArticleColorSizeId { get { return linkArticleColorSizeId; } }

        public long CurrencyId { get; set; }

		#region Constructors

        protected RelayFutureChangeList() { }

        protected RelayFutureChangeList(SafeDataReader dr)
            : base(dr) { }

        #endregion

		#region Data Portal

        protected void DataPortal_Fetch(GetByIdCriteria criteria)
        {
            linkArticleColorSizeId = criteria.PrimaryId;

            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    SQLRelayFutureChange.GetByOwner.PrepareSqlCommand(cmd);
                    // The enum is assigned directly to an Int parameter, so its underlying value
                    // is what gets sent.
                    cmd.Parameters.Add("@PrimaryReferenceTypeId", Devart.Data.SqlServer.SqlType.Int).Value = PrimaryReferenceType.LinkArticleColorSize;
                    cmd.Parameters.Add("@TargetId", Devart.Data.SqlServer.SqlType.BigInt).Value = criteria.PrimaryId;

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        protected override void Fetch(SafeDataReader dr)
        {
            // Reads one row from the first result set and takes column 0 as the currency.
            // NextResult then moves to the item rows.
            dr.Read();
            CurrencyId = dr.GetInt64(0);

            dr.NextResult();
            while (dr.Read())
            {
                this.Add(RelayFutureChangeItem.GetObject(dr));
            }
        }

		#endregion

        public static RelayFutureChangeList GetListByLinkArticleColorSizeId(long linkArticleColorSizeId)
        {
            try
            {
                return DataPortal.Fetch<RelayFutureChangeList>(new GetByIdCriteria(linkArticleColorSizeId));
            }
            catch (DataPortalException ex)
            {
                // Rethrows the unwrapped BusinessException, so callers see the error raised during
                // the fetch rather than the data portal wrapper.
                throw ex.BusinessException;
            }
        }

        public RelayFutureChangeItem GetItemByRelayId(long relayId)
        {
            // A linear scan that returns the first item with a matching RelayId, or null if none
            // matches.
            foreach (var currentRelayFutureChangeItem in this)
            {
                if (currentRelayFutureChangeItem.RelayId == relayId)
                {
                    return currentRelayFutureChangeItem;
                }
            }

            return null;
        }
    }
}
