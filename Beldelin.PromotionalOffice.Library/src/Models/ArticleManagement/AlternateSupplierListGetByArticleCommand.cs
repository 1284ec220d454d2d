/*
 * Loads the alternate supplier list of one article by calling a stored procedure and building the
 * list from its reader. Execute creates the command and checks where it is running: on the client
 * it sends the command through the CSLA data portal; elsewhere it calls DataPortal_Execute
 * directly. In both cases DataPortal_Execute sets the result field, and Execute returns that field
 * from the command instance it ends up holding.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Common;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.DataLayer;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    internal class AlternateSupplierListGetByArticleCommand : POCommandBase<AlternateSupplierListGetByArticleCommand>
    {
        private readonly long articleId;
        private AlternateSupplierList result;


        private AlternateSupplierListGetByArticleCommand(long articleId)
        {
            this.articleId = articleId;
        }

        public static AlternateSupplierList Execute(long articleId)
        {
            var command = new AlternateSupplierListGetByArticleCommand(articleId);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
                try
                {
                    // The data portal returns a command instance, and the result is read from that
                    // instance. The reassignment is therefore needed, or the local command's
                    // result stays null.
                    command = DataPortal.Execute(command);
                }
                catch (DataPortalException ex)
                {
                    // Rethrows the inner business exception so callers see the original error
                    // rather than the data portal wrapper.
                    throw ex.BusinessException;
                }
            else
                command.DataPortal_Execute();
            return command.result;
        }

        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "CSLA_GetAlternateSupplierListByArticleId";
                    

                    cmd.Parameters.Add("ArticleId", SqlType.BigInt).Value = articleId;                 

                    var safeReader = cmd.ExecuteSafeReader();
                    // The safe reader is handed to the list factory while the command and
                    // connection are still open, so the list is fully read before they are
                    // disposed.
                    result = AlternateSupplierList.GetAlternateSupplierList(safeReader);
                }
            }
        }
    }
}
