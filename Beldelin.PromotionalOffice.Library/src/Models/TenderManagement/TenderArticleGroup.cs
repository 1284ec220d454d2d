/*
 * Maps a tender's article-group rows into CSLA child objects, or builds new ones from an existing
 * article group, and exposes the inherited id, owner and timestamp fields under tender-specific
 * names. Loading goes through the data portal's child fetch into FetchObject, which copies each
 * column from the current reader row.
 */
using System;
using System.ComponentModel;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
	[Serializable]
	public class TenderArticleGroup : ArticleGroupBase<TenderArticleGroup>
	{
		#region		Factory Methods

        /// <summary>
        /// Reads only the reader's current row, so the caller must already have advanced it with
        /// Read.
        /// </summary>
        internal static TenderArticleGroup GetTenderArticleGroup(SafeDataReader dr)
		{
            return DataPortal.FetchChild<TenderArticleGroup>(dr);
		}

		public static TenderArticleGroup CreateFromArticleGroup(ArticleGroup articleGroup)
		{
            // Passes the article group to the data portal's child create handler for this type.
            return DataPortal.CreateChild<TenderArticleGroup>(articleGroup);
		}

		private TenderArticleGroup() : base() // prevent direct creation 
		{

		}
		
		#endregion


		#region		Data Access

        protected void Child_Fetch(SafeDataReader dr)
		{
			FetchObject(dr);
		}

        private void FetchObject(SafeDataReader dr)
		{
			// Bypassing property checks lets a stored row load without running the setters' rules
			// on each assignment.
			using (BypassPropertyChecks)
			{
                this.PrimaryId = dr.GetInt64("TenderArticleGroupId");
				this.ArticleGroupId = dr.GetInt64("ArticleGroupId");
				this.Show = dr.GetString("Show");
				this.Description = dr.GetString("Description");
				this.PremiumRate = dr.GetDecimal("PremiumRate");
				// Passing the current EmptyIsMin setting keeps a null database value consistent
				// with how this object already treats an empty date.
				this.UpdateTimeInternal = dr.GetSmartDate("UpdateTime", this.UpdateTimeInternal.EmptyIsMin);
                this.OwnerId = dr.GetInt64("TenderId");
			}
		}
		
		#endregion

        public long TenderArticleGroupId
        {
            get { return PrimaryId; }
        }

        public DateTime UpdateTime
        {
            get { return UpdateTimeInternal.Date; }
        }
        public string UpdateTimeString
        {
            get { return UpdateTimeInternal.Text; }
            // Accepts the date as text, so an empty string gives an empty SmartDate rather than
            // failing.
            set { UpdateTimeInternal = new SmartDate(value); }
        }

        public long TenderId
        {
            get { return OwnerId; }
            set { OwnerId = value; }
        }

    }
}
