/*
 * Copies one article in the database through a prepared command and makes the id of the new copy
 * available. A caller builds the command with the source article id and has it executed.
 * DataPortal_Execute then sends that id in, reads the new id from an output parameter and stores
 * it for NewArticleId. NewArticleId is 0 until an execution has finished. If a data portal
 * exception occurs, the event arguments and the exception are written to a text file before the
 * exception is thrown again.
 */
using System;
using System.IO;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.SearchModels.Article;
using Beldelin.PromotionalOffice.Common;
using Devart.Data.SqlServer;
using System.Data;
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
    public class ArticleCopyCommand : CommandBase<ArticleCopyCommand>
    {
        private long articleId;
        private long newArticleId;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public ArticleCopyCommand(long articleId)
        {
            this.articleId = articleId;
        }

        public long NewArticleId
        {
            get { return newArticleId; }
        }

        public long ArticleId
        {
            get { return articleId; }
        }


        /// <summary>
        /// Writes to test.txt in the current working directory and overwrites it each time. The
        /// write happens before the rethrow, so a failure while writing the file replaces the
        /// original exception.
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
                    Queries.SQLArticle.Copy.PrepareSqlCommand(cmd);

                    cmd.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(CSLA_Article_CopyParameter.ArticleId), articleId);
                    // newArticleId is still 0 at this point. It only seeds the parameter, which
                    // the next line turns into an output parameter filled in by the procedure.
                    cmd.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(CSLA_Article_CopyParameter.NewArticleId), newArticleId);
                    cmd.Parameters[Helpers.SQLParams.CreateParamString(CSLA_Article_CopyParameter.NewArticleId)].Direction = ParameterDirection.Output;

                    try
                    {
                        cmd.ExecuteNonQuery();

                        // The unboxing cast needs the output to come back as a bigint. If the
                        // procedure leaves it NULL, the value is DBNull and the cast throws an
                        // InvalidCastException.
                        newArticleId = (long)cmd.Parameters[Helpers.SQLParams.CreateParamString(CSLA_Article_CopyParameter.NewArticleId)].Value;

                    }
                    catch (Csla.Server.DataPortalException ex)
                    {
                        // Throws the innermost exception instead of the data portal wrapper.
                        throw ex.GetBaseException();
                    }
                }

            }
        }
    }
}
