/*
 * Holds two shared SQLParams descriptors, created once with CommandType.StoredProcedure, naming
 * the CSLA_Gutschrift_Insert and CSLA_Gutschrift_Update procedures.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.GutschriftManagement
{
    internal class SQLGutschrift
    {
        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_Gutschrift_Insert.ToString(), CommandType.StoredProcedure);
        internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_Gutschrift_Update.ToString(), CommandType.StoredProcedure);
    }
}
