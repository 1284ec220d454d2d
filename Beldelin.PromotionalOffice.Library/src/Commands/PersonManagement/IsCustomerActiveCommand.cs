/*
 * Reads one IsActive flag through the CSLA data portal. The constructor stores the id,
 * DataPortal_Execute runs the query and stores the flag, and Result returns that flag once
 * execution has finished; until then it stays false.
 */
using System;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Commands.PersonManagement
{
    [Serializable()]
    internal class IsCustomerActiveCommand : POCommandBase<IsCustomerActiveCommand>
    {
        private readonly long customerId;
        private bool result;

        public bool Result
        {
            get { return result; }
        }

        internal IsCustomerActiveCommand(long customerId)
        {
            this.customerId = customerId;
        }

        protected override void DataPortal_Execute()
        {
            using (var connectionManager = Database.GetConnectionManager())
            {
                using (var command = connectionManager.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;

                    // The stored value is bound to @IndentId, so the row is located by Indent id
                    // and the flag comes from the Customer that this Indent row references through
                    // CustomerId.
                    command.CommandText = "SELECT [Customer].[IsActive] FROM [Indent] INNER JOIN [Customer] ON [Indent].[CustomerId] = [Customer].[CustomerId] WHERE [Indent].[IndentId] = @IndentId";
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("IndentId", customerId);
                    using (var reader = new SafeDataReader(command.ExecuteReader()))
                    {
                        reader.Read();
                        result = reader.GetBoolean("IsActive");
                    }
                }
            }
        }
    }
}
