/*
 * Searches article numbers or EAN codes for a text and collects the matches as SearchArticle
 * entries. DataPortal_Execute binds the search text and the current user's language. It reads four
 * columns from each row into a new SearchArticle and adds it to the list, which the property
 * exposes afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using TableEnums = Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable()]
    internal class SearchArticleNumberOrEANCommand : POCommandBase<SearchArticleNumberOrEANCommand>
    {

        private readonly string searchText;
        /// <summary>
        /// Null until DataPortal_Execute runs; after that it is a new list, which is empty when
        /// nothing matches.
        /// </summary>
        private List<SearchArticle> linkArticleColorSizeIdList;

        public SearchArticleNumberOrEANCommand(string searchText)
        {
            this.searchText = searchText;
        }


        public List<SearchArticle> LinkArticleColorSizeIdList
        {
            get { return linkArticleColorSizeIdList; }
        }

        protected override void DataPortal_Execute()
        {
            // Created anew on every execution, so results from an earlier run are not carried
            // over.
            linkArticleColorSizeIdList = new List<SearchArticle>();
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    Library.Models.ArticleManagement.Queries.SQLLinkArticleColorSize.SearchArticleNumberOrEAN.PrepareSqlCommand(cmd);
                    cmd.Parameters.Add("searchText", Devart.Data.SqlServer.SqlType.VarChar).Value = this.searchText;
                    // The language comes from the signed-in principal rather than from a
                    // constructor argument, and is sent as a two-letter ISO code.
                    cmd.Parameters.Add("languageId", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName;

                    using (var dr = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            var act = new SearchArticle();
                            // Relies on column order: Int64 values at positions 0, 2 and 3 and a
                            // string at position 1. SafeDataReader returns 0 or an empty string
                            // where the value is NULL.
                            act.Set(dr.GetInt64(0), dr.GetString(1), dr.GetInt64(2), dr.GetInt64(3));
                            linkArticleColorSizeIdList.Add(act);
                        }
                    }
                }
            }



        }

    }
}
