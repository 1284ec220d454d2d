using System;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Csla;
using Csla.Core;
using Csla.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    /// <summary>
    /// This is a object of <see cref="TenderSign">TenderSign</see> type.
    /// </summary>
    [Serializable]
    public class TenderSign : SignBase<TenderSign>
    {
        #region Properties

        /// <summary>
        /// Gets the tender sign id.
        /// </summary>
        /// <value>The tender sign id.</value>
        public long TenderSignId
        {
            get { return PrimaryId; }
        }

        /// <summary>
        /// Gets or sets the tender id.
        /// </summary>
        /// <value>The tender id.</value>
        public long TenderId
        {
            get { return OwnerId; }
            set { OwnerId = value; }
        }

        #endregion

        #region Authorization

        //This type has no authorization rules
        //If any are needed, Shared Authorize and AddObjectAuthorizationRules() methods
        //needs to be added

        #endregion

        #region Factory Methods

        internal static TenderSign GetTenderSign(SafeDataReader dr)
        {

            // Goes through the CSLA child data portal, which calls Child_Fetch with this reader.
            return DataPortal.FetchChild<TenderSign>(dr);
        }

        /// <summary>
        /// Creates a new child sign from a lookup item through the CSLA child data portal.
        /// </summary>
        public static TenderSign GetTenderSign(ShowDescriptionLookupItem item)
        {
            return DataPortal.CreateChild<TenderSign>(item);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TenderSign"/> class.
        /// </summary>
        private TenderSign()
        {
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Loads a <see cref="TenderSign"/> object from the database.
        /// </summary>
        /// <param name="dr">The data reader providing the data.</param>
        protected void Child_Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        /// <summary>
        /// Loads a <see cref="TenderSign"/> object from the database.
        /// </summary>
        /// <param name="dr">The data reader providing the data.</param>
        private void FetchObject(SafeDataReader dr)
        {
            // Property checks are bypassed so that loading from the reader does not run
            // authorization or business rules.
            using (BypassPropertyChecks)
            {
                PrimaryId = dr.GetInt64("TenderSignId");
                SignId = dr.GetInt64("SignId");
                Show = dr.GetString("Show");
                Description = dr.GetString("Description");
                OwnerId = dr.GetInt64("TenderId");
                // A null UpdateTime stays empty, as the EmptyIsMin setting of the current value
                // decides.
                UpdateTimeInternal = dr.GetSmartDate("UpdateTime", UpdateTimeInternal.EmptyIsMin);
            }
        }

        #endregion
    }
}
