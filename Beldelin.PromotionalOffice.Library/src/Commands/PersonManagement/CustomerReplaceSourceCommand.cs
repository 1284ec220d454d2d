/*
 * Runs a database update that switches a named source from one id to another for a set of targets,
 * and returns no data. The constructor stores the target string, source name and both ids.
 * DataPortal_Execute prepares SQLCustomer.ReplaceSource, binds the four values and executes the
 * command. A data portal exception raised during execution is replaced by its innermost exception.
 */
using System;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement.Queries;
using Beldelin.PromotionalOffice.Library.Helpers;
using Csla.Server;

namespace Beldelin.PromotionalOffice.Library.Commands.PersonManagement
{
    [Serializable]
    public class CustomerReplaceSourceCommand : CommandBase<CustomerReplaceSourceCommand>
    {
        /// <summary>
        /// Bound as one string parameter exactly as given, because this class does no splitting or
        /// validation of the ids.
        /// </summary>
        private readonly string targetIdArray;
        private readonly string sourceName;
        private readonly long oldId;
        private readonly long newId;

        public CustomerReplaceSourceCommand(string targetIdArray, string sourceName, long oldId, long newId)
        {
            this.targetIdArray = targetIdArray;
            this.sourceName = sourceName;
            this.oldId = oldId;
            this.newId = newId;
        }

        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    SQLCustomer.ReplaceSource.PrepareSqlCommand(cmd);

                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums._CustomerListView_ReplaceSourceParameter.TargetIdArray), targetIdArray);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums._CustomerListView_ReplaceSourceParameter.SourceName), sourceName);
                    // The old and new ids go to separate parameters, so swapping the constructor
                    // arguments reverses the replacement.
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums._CustomerListView_ReplaceSourceParameter.SourceIdOld), oldId);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums._CustomerListView_ReplaceSourceParameter.SourceIdNew), newId);

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (Csla.Server.DataPortalException ex)
                    {
                        // GetBaseException returns the innermost exception, so the caller sees the
                        // underlying error instead of the portal wrapper.
                        throw ex.GetBaseException();
                    }
                }
            }
        }
    }
}
