/*
 * Looks up article ids for a set of article numbers. The caller passes a dictionary keyed by
 * article number and gets it back with values filled in wherever a base article was found. Execute
 * runs the command through the CSLA data portal and rethrows the business exception wrapped in a
 * DataPortalException. DataPortal_Execute queries in batches and writes ids into Result, and
 * numbers with no match keep the value they came in with.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Beldelin.PromotionalOffice.Library.Models.Base;
using System.Linq;
using Csla;
using Devart.Data.SqlServer;
using Microsoft.Practices.ObjectBuilder2;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Import
{
    /// <summary>
    /// GetArticleIdsCommand
    /// </summary>
    [Serializable]
    internal class GetArticleIdsCommand : POCommandBase<GetArticleIdsCommand>
    {
        private GetArticleIdsCommand(Dictionary<string, long?> articleNumberList)
        {
            Result = articleNumberList;
        }

        public static Dictionary<string, long?> Execute(Dictionary<string, long?> articleNumberList)
        {
            try
            {
                GetArticleIdsCommand result = DataPortal.Execute<GetArticleIdsCommand>(new GetArticleIdsCommand(articleNumberList));
                return result.Result;
            }
            catch (DataPortalException ex)
            {
                // Rethrows the inner exception so callers see the business error instead of the
                // portal wrapper.
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Serves as both input and output: it holds the caller's dictionary before execution and
        /// the filled one after it.
        /// </summary>
        public Dictionary<string, long?> Result { get; set; }

        protected override void DataPortal_Execute()
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // SQL Server allows about 2100 parameters per request, so numbers are queried
                    // in groups of 2000; e.g. 4500 numbers are sent in batches at offsets 0, 2000
                    // and 4000.
                    const int batchSize = 2000;
                    // The keys are copied to a list so that batches come from a fixed sequence
                    // while values in Result are replaced below.
                    List<string> articleNumberKeys = Result.Keys.ToList();
                    for (int offset = 0; offset < articleNumberKeys.Count; offset += batchSize)
                    {
                        // Parameters are cleared for each batch, so the names restart at
                        // @ArticleNumber0 every time.
                        cmd.Parameters.Clear();
                        var parameterNames = new List<string>();
                        foreach (string number in articleNumberKeys.Skip(offset).Take(batchSize))
                        {
                            string parameterName = "@ArticleNumber" + parameterNames.Count;
                            cmd.Parameters.AddWithValue(parameterName, number);
                            parameterNames.Add(parameterName);
                        }
                        // The placeholder is replaced by the comma-joined parameter names, e.g.
                        // "@ArticleNumber0,@ArticleNumber1", while the values themselves stay in
                        // parameters.
                        cmd.CommandText = @"
SELECT 
    [MyArticleNumber], 
    [ArticleId],
    [IsActive]
FROM 
    [Article] 
WHERE 
    [IsBase] = 1  AND 
    [MyArticleNumber] IN (ArticleNumberReplaceString)".Replace("ArticleNumberReplaceString", parameterNames.JoinStrings(","));

                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                string articleNumber = dr.GetString(0);
                                long articleId = dr.GetInt64(1);
                                bool isActive = dr.GetBoolean(2);

                                // Rows with id 0, or with a number not in Result, are ignored. An
                                // empty entry takes the first id seen. An entry that already has a
                                // value, from an earlier row or from the caller, is replaced only
                                // by an active article; e.g. inactive 10 then active 12 gives 12,
                                // while active 12 then inactive 10 keeps 12.
                                if (articleId != 0 && Result.ContainsKey(articleNumber))
                                {
                                    if (Result[articleNumber].HasValue)
                                    {
                                        if (isActive)
                                        {
                                            //if there are more than on articles with the same MyArticleNumber, take only active ones
                                            Result[articleNumber] = articleId;
                                        }
                                    }
                                    else
                                    {
                                        Result[articleNumber] = articleId;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
