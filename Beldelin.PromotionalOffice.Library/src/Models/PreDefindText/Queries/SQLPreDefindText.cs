/*
 * Holds the four SQL commands used by PreDefindText and PreDefindTextList as static SQLParams,
 * each applied to a command through PrepareSqlCommand. Insert and update call stored procedures
 * named from the StoredProcedures enum. Fetch selects every row of PreDefindTextView with no
 * filter, and delete removes one PredefinedText row by id.
 */
#region

using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.PreDefindText.Queries
{
    internal class SQLPreDefindText
    {
        public SQLPreDefindText()
        {
        }

        internal static SQLParams CreateNew =
            SQLParams.Create(StoredProcedures.CSLA_PredefindText_Insert.ToString(),
                             CommandType.StoredProcedure);
        internal static SQLParams Update =
            SQLParams.Create(StoredProcedures.CSLA_PredefindText_Update.ToString(),
                             CommandType.StoredProcedure);
        internal static SQLParams GetByOwner =
            SQLParams.Create("Select * From PreDefindTextView", CommandType.Text);
        internal static SQLParams Delete =
            SQLParams.Create("DELETE FROM [PredefinedText] WHERE [PredefinedTextId] = @PredefinedTextId", CommandType.Text);
    }
}
