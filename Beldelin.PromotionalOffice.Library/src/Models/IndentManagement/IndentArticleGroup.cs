using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using System;
using ArticleGroupBase = Beldelin.PromotionalOffice.Library.Models.Base.ArticleGroupBase<Beldelin.PromotionalOffice.Library.Models.IndentManagement.IndentArticleGroup>;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    /// <summary>
    /// A IndentArticleGroup is the CHILD of a Indent and contains all Groups that are used in this Order
    /// </summary>
    [Serializable]
    public class IndentArticleGroup : ArticleGroupBase
    {
        /// <summary>
        /// Gets the indent article group identifier.
        /// </summary>
        public long IndentArticleGroupId => PrimaryId;

        /// <summary>
        /// Zeitpunkt an dem der Datensatz aufgefrischt wurde
        /// </summary>
        public DateTime UpdateTime => UpdateTimeInternal.Date;

        /// <summary>
        /// Zeitpunkt an dem der Datensatz aufgefrischt wurde (Richtiger zeitpunkt)
        /// </summary>
        public string UpdateTimeString
        {
            // Returns the full date and time text, while UpdateTime drops the time of day.
            get { return UpdateTimeInternal.Text; }
            // Setting the text replaces the stored value with a newly parsed SmartDate.
            set { UpdateTimeInternal = new SmartDate(value); }
        }

        /// <summary>
        /// Gets or sets the indent identifier.
        /// </summary>
        public long IndentId { get => OwnerId; set => OwnerId = value; }

        /// <summary>
        /// Expects the reader to be positioned on a row; FetchChild routes to Child_Fetch with this
        /// reader.
        /// </summary>
        internal static IndentArticleGroup GetIndentArticleGroup(SafeDataReader dr)
        {
            return DataPortal.FetchChild<IndentArticleGroup>(dr);
        }

        /// <summary>
        /// The catalogue group is passed on to the data portal as the create criteria for a new
        /// child.
        /// </summary>
        public static IndentArticleGroup CreateFromArticleGroup(ArticleGroup articleGroup)
        {
            return DataPortal.CreateChild<IndentArticleGroup>(articleGroup);
        }

        /// <summary>
        /// Private Constructor
        /// </summary>
        private IndentArticleGroup()
        { }

        protected void Child_Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            // Bypassing property checks loads stored values without running rules or marking the
            // object changed.
            using (BypassPropertyChecks)
            {
                PrimaryId = dr.GetInt64("IndentArticleGroupId");
                ArticleGroupId = dr.GetInt64("ArticleGroupId");
                Show = dr.GetString("Show");
                Description = dr.GetString("Description");
                PremiumRate = dr.GetDecimal("PremiumRate");
                // An empty stored update time is read as the minimum date, keeping the current
                // EmptyIsMin setting.
                UpdateTimeInternal = dr.GetSmartDate("UpdateTime", UpdateTimeInternal.EmptyIsMin);
                // The owning indent id comes from the same row, so IndentId matches the stored
                // record.
                OwnerId = dr.GetInt64("IndentId");
            }
        }
    }
}
