/*
 * Asks the database for a new article number for a given prefix and exposes it as Result.
 * DataPortal_Execute calls a stored procedure with the prefix and reads the first column of the
 * first row. A missing row or a returned zero both end as 1.
 */
using System;
using System.Data;
using Csla;
using TableEnums = Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common;
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    internal class GenerateMyArticleNumberCommand : POCommandBase<GenerateMyArticleNumberCommand>
    {
        private readonly string prefix;
        /// <summary>
        /// Stays 0 until DataPortal_Execute has run.
        /// </summary>
        private int result;

        public GenerateMyArticleNumberCommand(string prefix)
        {
            this.prefix = prefix;
        }

        public int Result
        { get { return result; } }

        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            using (var command = ctx.Connection.CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "CSLA_GenerateArticleNumber";
                command.Parameters.AddWithValue("text", prefix);

                // Only the first row is read; if no row comes back, result keeps its earlier
                // value.
                using (var rdr = command.ExecuteSafeReader())
                {
                    if (rdr.Read())
                    {
                        result = rdr.GetInt32(0);
                    }
                }
            }

            // For example, a procedure that returns no row leaves result at 0, and this step turns
            // it into 1.
            if (result == 0)
            {
                result = result + 1;
            }
        }
    }
}
