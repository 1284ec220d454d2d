/*
 * Holds the insert and update stored-procedure commands for the link between a tender and a
 * general status user event, shared as static fields.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries
{
    class SQLTenderGeneralStatusUserEvent
    {
        public SQLTenderGeneralStatusUserEvent()
        {
        }

        internal static SQLParams CreateNew = SQLParams.Create((StoredProcedures.CSLA_TenderLinkTenderGeneralStatusUserEvent_Insert).ToString(), CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create((StoredProcedures.CSLA_TenderLinkTenderGeneralStatusUserEvent_Update).ToString(), CommandType.StoredProcedure);
    }
}
