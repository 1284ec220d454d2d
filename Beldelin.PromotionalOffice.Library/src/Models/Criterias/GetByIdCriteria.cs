using System;
namespace Beldelin.PromotionalOffice.Library.Models.Criterias
{
    /// <summary>
    /// Objekt, welches zum Abfragen von Objekten eingesetzt werden kann
    /// </summary>
    [Serializable]
    public class GetByIdCriteria : POCriteriaBase
    {
        private long primaryId;
        /// <summary>
        /// Holds one key of type long. For the list fetches in this code it carries the article id,
        /// not a row id.
        /// </summary>
        public GetByIdCriteria(long primaryId)
        {
            this.PrimaryId = primaryId;
        }

        /// <summary>
        /// Holt oder setzt den Primary Key des abzufragenden Objektes
        /// </summary>
        public long PrimaryId
        {
            get { return primaryId; }
            set { primaryId = value; }
        }
    }
}
