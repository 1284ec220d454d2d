/*
 * Defines mailing-sign commands, using stored procedures for link, unlink, create and update and
 * inline SQL for delete and list.
 */
using System.Data;
using System.Data.SqlClient;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    class SQLMailingSign
    {
        public SQLMailingSign()
        {
            
        }

        internal static SQLParams Unlink = SQLParams.Create(StoredProcedures.CSLA_MailingSign_UnLink.ToString(), CommandType.StoredProcedure);

        internal static SQLParams Link = SQLParams.Create(StoredProcedures.CSLA_MailingSign_Link.ToString(), CommandType.StoredProcedure);

        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_MailingSign_CreateNew.ToString(), CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_MailingSign_Update.ToString(), CommandType.StoredProcedure);

        /// <summary>
        /// Both the id and the Timestamp must match, so a caller holding an older row version
        /// deletes nothing.
        /// </summary>
        internal static SQLParams Delete
            = SQLParams.Create("DELETE FROM MailingSign WHERE MailingSignId = @MailingSignId AND Timestamp = @Timestamp", CommandType.Text);

        internal static SQLParams GetList
           = SQLParams.Create("SELECT * FROM MailingSign WHERE PrimaryReferenceTypeId = @OwnerReferenceType ORDER BY [Description]", CommandType.Text);
    }
}
