/*
 * Supplies the database command settings for listing, inserting, updating and deleting margin
 * calculations, each naming a stored procedure from the StoredProcedures enum and flagged as a
 * stored procedure call.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.Common.Queries {
    internal class SQLMarginCalculation {
        /// <summary>
        /// Each read of these properties calls SQLParams.Create again rather than returning a
        /// stored value.
        /// </summary>
        internal static Helpers.SQLParams GetList {
            // ToString yields the enum member's name as the procedure name, so renaming a member
            // changes which procedure is called.
            get { return SQLParams.Create(StoredProcedures.CSLA_MarginCalculation_GetList.ToString(), CommandType.StoredProcedure); }
        }

        internal static Helpers.SQLParams Insert {
            get { return SQLParams.Create(StoredProcedures.CSLA_MarginCalculation_Insert.ToString(), CommandType.StoredProcedure); }
        }

        internal static Helpers.SQLParams Update {
            get { return SQLParams.Create(StoredProcedures.CSLA_MarginCalculation_Update.ToString(), CommandType.StoredProcedure); }
        }

        internal static Helpers.SQLParams Delete {
            get { return SQLParams.Create(StoredProcedures.CSLA_MarginCalculation_Delete.ToString(), CommandType.StoredProcedure); }
        }
    }
}
