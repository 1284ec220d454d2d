/*
 * Read-only indent status taken from a row of the general status table: id, forerunner and
 * successor ids, and a name that is shown through the translator. Besides fetched rows, it can
 * produce locally numbered statuses with negative ids and a fixed no-status entry with id 0.
 */
using System;
using System.Data;
using System.ComponentModel;
using Csla;
using Csla.Data;
using System.Data.SqlClient;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Security;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable()]
    public class IndentStatus : ReadOnlyBase<IndentStatus>
    {
        #region Business Properties

        private Int64 indentStatusId;
        private Int64 forerunnerId;
        private Int64 successorId;
        private string name = string.Empty;
        /// <summary>
        /// Shared by all instances in the process: each NewIndentStatus call lowers it by one, so
        /// new statuses get -1, -2, -3 and so on and never reuse 0 or an earlier value.
        /// </summary>
        private static int lastNewId = 0;

        [System.ComponentModel.DataObjectField(true)]
        public Int64 IndentStatusId
        {
            get { return indentStatusId; }
        }
        public String TranslatedName
        {
            get
            {
                return TranslatorClass.GetLanguageString(name);
            }
        }

        /// <summary>
        /// The identity reported to the base class is the untranslated name, not the id.
        /// </summary>
        protected override object GetIdValue()
        {
            return name;
        }
        #endregion

        #region Factory Methods

        internal static IndentStatus GetIndentStatus(SafeDataReader dr)
        {
            return new IndentStatus(dr);
        }
        #endregion

        #region Constructors
        private IndentStatus() { }

        private IndentStatus(SafeDataReader dr)
        {
            Fetch(dr);
        }
        #endregion

        #region Data Access

        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            // Column names come from the enum member names through ToString.
            indentStatusId = dr.GetInt64(IndentGeneralStatusColumns.IndentGeneralStatusId.ToString());
            forerunnerId = dr.GetInt64(IndentGeneralStatusColumns.ForerunnerId.ToString());
            successorId = dr.GetInt64(IndentGeneralStatusColumns.SuccessorId.ToString());
            name = dr.GetString(IndentGeneralStatusColumns.Name.ToString());
        }

        public static IndentStatus NewIndentStatus()
        {
            var indentStatus = new IndentStatus();
            indentStatus.CreateUniqueId();
            return indentStatus;
        }

        private void CreateUniqueId()
        {
            lastNewId--;
            indentStatusId = lastNewId;
        }

        public static IndentStatus GetNoStatusItem()
        {
            // Fixed entry with id 0 and the name key KeinStatus, which TranslatedName passes to
            // the translator like any other name.
            return new IndentStatus
            {                
                name = "KeinStatus",
                indentStatusId = 0
            };
        }
        #endregion

    }

}
