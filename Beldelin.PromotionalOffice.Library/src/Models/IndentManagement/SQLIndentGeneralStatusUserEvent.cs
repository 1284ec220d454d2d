/*
 * Holds the insert and update stored-procedure descriptors for the indent general-status
 * user-event link, each built once from its enum member name; instances carry no state.
 */
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    internal class SQLIndentGeneralStatusUserEvent
    {
        public SQLIndentGeneralStatusUserEvent()
        {
        }

        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_IndentLinkIndentGeneralStatusUserEvent_Insert.ToString(), CommandType.StoredProcedure);
        internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_IndentLinkIndentGeneralStatusUserEvent_Update.ToString(), CommandType.StoredProcedure);
    }
}
