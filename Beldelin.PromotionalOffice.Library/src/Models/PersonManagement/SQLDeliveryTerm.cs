/*
 * Defines delivery-term commands, using stored procedures for insert and update and inline SQL
 * text for delete and the two reads.
 */
using System.Data;
using System.Data.SqlClient;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    class SQLDeliveryTerm
    {
        public SQLDeliveryTerm()
        {
            
        }

        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_DeliveryTerm_Insert.ToString(), CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_DeliveryTerm_Update.ToString(), CommandType.StoredProcedure);

        /// <summary>
        /// Matches on the id alone, with no timestamp compared, so it removes the row whatever its
        /// current version.
        /// </summary>
        internal static SQLParams Delete
            = SQLParams.Create("DELETE [DeliveryTerm] WHERE [DeliveryTerm].[DeliveryTermId] = @DeliveryTermId", CommandType.Text);

        /// <summary>
        /// Returns only rows flagged IsBase = 1, whereas GetById below reads any row by id.
        /// </summary>
        internal static SQLParams GetList
           = SQLParams.Create("SELECT * FROM DeliveryTerm WHERE IsBase = 1", CommandType.Text);

        internal static SQLParams GetById
            = SQLParams.Create("SELECT * FROM DeliveryTerm WHERE DeliveryTermId = @DeliveryTermId", CommandType.Text);
    }
}
