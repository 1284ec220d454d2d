/*
 * Sets the IsActive flag of a list of articles to one value with a single UPDATE statement. The
 * constructor keeps the list and the state only when the list has items. DataPortal_Execute joins
 * the ids into a comma-separated string and runs the SQL built by CreateSqlString inside a
 * transaction scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable()]
    internal class SetArticleIdListStateCommand : POCommandBase<SetArticleIdListStateCommand>
    {

        private readonly List<long> list;
        private readonly bool state;
        private string articleIdString;


        /// <summary>
        /// When the list is empty the fields stay unset, and DataPortal_Execute then returns
        /// without touching the database; a null list throws NullReferenceException at the Count
        /// check.
        /// </summary>
        public SetArticleIdListStateCommand(List<long> articleIdList, bool active)
        {
            if (articleIdList.Count != 0)
            {
                list = new List<long>();
                list = articleIdList;
                state = active;
                articleIdString = string.Empty;
            }
        }

        /// <summary>
        /// CSLA runs the method inside a TransactionScope, so the update is committed or rolled
        /// back as a whole.
        /// </summary>
        [TransactionalAttribute(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Execute()
        {
            if (list == null || list.Count == 0)
            {
                return;
            }

            // For ids 5, 8 and 13 this builds "5,8,13"; a comma is added only between items.
            for (var i = 0; i < list.Count; i++)
            {
                articleIdString += list[i].ToString();
                if (i+1 < list.Count)
                {
                    articleIdString += ",";
                }
            }

            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = CreateSqlString();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        private string CreateSqlString()
        {
            string sqlString = "UPDATE [Article] ";
            sqlString += "SET";
            // The bool is written through its ToString as 'True' or 'False', which SQL Server
            // converts to a bit.
            sqlString += "[IsActive] = '" + state + "' ";
            sqlString += "WHERE ";
            sqlString += "[Article].[ArticleId] IN (" + articleIdString + ");";

            return sqlString;
        }
    }
}
