/*
 * Sends an article id and a whole-number percentage to the database command prepared by
 * SQLRelay.CalculateBuyingRelays and runs it without reading any result. A caller builds the
 * command with both values and has it executed. DataPortal_Execute opens a connection, prepares
 * the command, adds the two parameters and executes it. If a data portal exception occurs, the
 * event arguments and the exception are written to a text file and the exception is then thrown
 * again.
 */
using System;
using System.IO;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.SearchModels.Article;
using Beldelin.PromotionalOffice.Common;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using System.Data.SqlClient;
using Beldelin.PromotionalOffice.Common.Security;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    internal class CalculateBuyingRelaysCommand : CommandBase<CalculateBuyingRelaysCommand>
    {
        private long articleId;
        private int percentage;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public CalculateBuyingRelaysCommand(long articleId, int percentage)
        {
            this.articleId = articleId;
            this.percentage = percentage;
        }

        /// <summary>
        /// Writes to test.txt in the current working directory and overwrites it each time. If
        /// writing the file fails, that error replaces the original exception.
        /// </summary>
        protected override void DataPortal_OnDataPortalException(DataPortalEventArgs e, Exception ex)
        {

            using (StreamWriter sw = File.CreateText(@".\test.txt"))
            {
                sw.Write(e.ToString());
                sw.WriteLine(ex);
            }


            throw ex;

        }

        protected override void DataPortal_Execute()
        {
            using (var connectionManager = Database.GetConnectionManager())
            {
                using (var cmd = connectionManager.CreateCommand())
                {
                    // The command text and type are prepared first, and the two parameters are
                    // added afterwards.
                    SQLRelay.CalculateBuyingRelays.PrepareSqlCommand(cmd);

                    // The parameter names come from the procedure's parameter enum through
                    // SQLParams.CreateParamString, so they follow the names listed there.
                    cmd.Parameters.AddWithValue(
                        SQLParams.CreateParamString(
                            CSLA_Article_CalculateBuyingRelaysOnSellingRelaysByArticleIdPercentageParameter.ArticleId),
                        articleId);
                    cmd.Parameters.AddWithValue(
                        SQLParams.CreateParamString(
                            CSLA_Article_CalculateBuyingRelaysOnSellingRelaysByArticleIdPercentageParameter.Percentage),
                        percentage);

                    // No rows, output parameters or return values are read, so the caller learns
                    // only whether the call succeeded or threw an exception.
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
