/*
 * Holds one EndUserAction row as a read-only child object, filled from a reader that the caller
 * has already moved onto a row. Load passes that reader to the child data portal, which calls
 * Child_Fetch to copy the id, Guid and name.
 */
using System;
using System.Text;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Security.Authorization
{
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("Name:{EndUserActionName}, Id:{EndUserActionId}, Guid:{EndUserActionGuid}")]
    public class EndUserActionInfo : ReadOnlyBase<EndUserActionInfo>
    {
        public Int64 EndUserActionId { get; set; }
        public Guid EndUserActionGuid { get; set; }
        public String EndUserActionName { get; set; }

 
        /// <summary>
        /// Expects the current row's columns in the order Int64, Guid, string.
        /// </summary>
        private void Child_Fetch(Csla.Data.SafeDataReader dataReader)
        {
            this.EndUserActionId = dataReader.GetInt64(0);
            this.EndUserActionGuid = dataReader.GetGuid(1);
            this.EndUserActionName = TranslateEndUserActionName(dataReader.GetString(2));
        }

        /// <summary>
        /// When the resource has no entry or an empty one for the tag, the tag is returned with a
        /// trailing asterisk, so a tag "Export" with no entry becomes "Export*".
        /// </summary>
        private static string TranslateEndUserActionName(string endUserActionTag)
        {
            String foundTranslation = EndUserActionResource.ResourceManager.GetString(endUserActionTag);
            return ((String.IsNullOrEmpty(foundTranslation)) ? String.Format("{0}*", endUserActionTag) : foundTranslation);
        }

        public static EndUserActionInfo Load(Csla.Data.SafeDataReader sqlDataReader)
        {
            return DataPortal.FetchChild<EndUserActionInfo>(sqlDataReader);
        }
    }
}
