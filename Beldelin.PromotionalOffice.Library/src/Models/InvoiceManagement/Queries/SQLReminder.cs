/*
 * Holds one shared SQLParams descriptor for each reminder stored procedure (insert, update, delete
 * and fetch by owner). ReminderItem and ReminderList call PrepareSqlCommand on these to set up a
 * command before they add their own parameters.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement.Queries
{
    internal class SQLReminder
    {
        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_Reminder_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_Reminder_Update.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Delete = SQLParams.Create(StoredProcedures.CSLA_Reminder_Delete.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams GetByOwner = SQLParams.Create(StoredProcedures.CSLA_Reminder_GetByOwner.ToString(), System.Data.CommandType.StoredProcedure);
    }
}
