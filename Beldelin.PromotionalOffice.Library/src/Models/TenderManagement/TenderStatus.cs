using System;
using Beldelin.PromotionalOffice.Library.Translation;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Csla;
using Csla.Serialization;
using Csla.Data;
using System.Data.SqlClient;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    /// <summary>
    /// This is a read-only object with <see cref="TenderStatus">TenderStatus</see> type.
    /// </summary>
    [Serializable]
    public class TenderStatus : ReadOnlyBase<TenderStatus>
    {
        #region Identity

        private long tenderStatusId;

        /// <summary>
        /// Gets the tender status id.
        /// </summary>
        /// <value>The tender status id.</value>
        [System.ComponentModel.DataObjectField(true)]
        public long TenderStatusId
        {
            get { return tenderStatusId; }
        }

        #endregion

        #region Business Methods

        private string name = string.Empty;

        /// <summary>
        /// Gets the translated name.
        /// </summary>
        /// <value>The translated name.</value>
        public string TranslatedName
        {
            // Name holds a language key that is translated on every read.
            get { return TranslatorClass.GetLanguageString(name); }
        }

        #endregion

        #region Key & ToString()

        /// <summary>
        /// Returns the IdValue.
        /// </summary>
        /// <returns>IdValue</returns>
        protected override object GetIdValue()
        {
            // Identity is the untranslated name, not the id, so two statuses with equal names
            // count as equal.
            return name;
        }

        #endregion

        #region Factory Methods

        internal static TenderStatus GetTenderStatus(SafeDataReader dr)
        {
            return new TenderStatus(dr);
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TenderStatus"/> class.
        /// </summary>
        private TenderStatus()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenderStatus"/> class.
        /// </summary>
        /// <param name="dr">The dr.</param>
        private TenderStatus(SafeDataReader dr)
        {
            Fetch(dr);
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Loads a <see cref="TenderStatus"/> object from the database.
        /// </summary>
        /// <param name="dr">The data reader providing the data.</param>
        private void Fetch(SafeDataReader dr)
        {
            // Value properties
            FetchObject(dr);
        }

        /// <summary>
        /// Loads a <see cref="TenderStatus"/> object from the database.
        /// </summary>
        /// <param name="dr">The data reader providing the data.</param>
        private void FetchObject(SafeDataReader dr)
        {
            tenderStatusId = dr.GetInt64(TenderGeneralStatusColumns.TenderGeneralStatusId.ToString());
            name = dr.GetString(TenderGeneralStatusColumns.Name.ToString());
        }

        #endregion
        public static TenderStatus NewTenderStatus()
        {
            var result = new TenderStatus();
            result.CreateUniqueId();
            return result;
        }

        /// <summary>
        /// Counter shared by all instances and counting down from 0, so temporary ids are -1, -2,
        /// and so on. It is not thread-safe.
        /// </summary>
        private static int lastNewId;

        /// <summary>
        /// Assigns a new temporary negative id.
        /// </summary>
        private void CreateUniqueId()
        {
            lastNewId--;
            tenderStatusId = lastNewId;
        }

        /// <summary>
        /// Placeholder entry with id 0, which stands for no status.
        /// </summary>
        public static TenderStatus GetNoStatusItem()
        {
            var result = new TenderStatus
                {
                    name = "KeinStatus",
                    tenderStatusId = 0
                };
            return result;
        }
    }
}
