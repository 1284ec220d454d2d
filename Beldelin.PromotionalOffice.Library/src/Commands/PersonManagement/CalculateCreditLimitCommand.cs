/*
 * Asks the database to run a credit limit check for one customer by executing a prepared SQL
 * command with that customer's id as a parameter; nothing is read back. DataPortal_Execute is the
 * entry point and delegates to ExecuteCommand, turning provider SQL errors into the application's
 * DataLayerException.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement.Queries;
using SqlConnection = Devart.Data.SqlServer.SqlConnection;

namespace Beldelin.PromotionalOffice.Library.Commands.PersonManagement
{
    [Serializable]
    internal class CalculateCreditLimitCommand : POCommandBase<CalculateCreditLimitCommand>
    {
        /// <summary>
        /// Set once in the constructor; it is the only value this command adds to the database
        /// call.
        /// </summary>
        private readonly long customerId;

        internal CalculateCreditLimitCommand(long customerId)
        {
            this.customerId = customerId;
        }


        protected override void DataPortal_Execute()
        {
            try
            {
                ExecuteCommand();
            }
            catch (Devart.Data.SqlServer.SqlException e)
            {
                // Only the provider's message text is carried into the new exception.
                throw new DataLayerException(e.Message);
            }
        }

        private void ExecuteCommand()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    // The supplier fills in the command text and type before the customer id
                    // parameter is added.
                    SQLSupplier.CreditlimitCheck.PrepareSqlCommand(cmd);
                    cmd.Parameters.AddWithValue(TableEnums.CSLA_Creditlimit_CheckParameter.CustomerId.CreateParamString(), customerId);

                    try
                    {
                        
                        cmd.ExecuteNonQuery();
                    }
                    catch (Csla.Server.DataPortalException exception)
                    {
                        // A DataPortalException is unwrapped so callers see its innermost cause.
                        throw exception.GetBaseException();
                    }
                }
            }
        }
    }
}
