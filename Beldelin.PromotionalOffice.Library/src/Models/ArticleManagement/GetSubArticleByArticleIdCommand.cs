/*
 * Loads one sub-article for a link article colour-size id, a language and a quantity.
 * DataPortal_Execute binds the three values to the GetSubArticleByArticleId query and builds a
 * SubArticle from each row it reads. If no row came back it throws; otherwise it calls MakeNew on
 * the object before Result exposes it.
 */
using System;
using Csla;
using Queries = Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries;
using TableEnums = Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common;
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    internal class GetSubArticleByArticleIdCommand : POCommandBase<GetSubArticleByArticleIdCommand>
    {

        private readonly Int64 linkArticleColorSizeId;
        private readonly Language languageId;
        private readonly Quantity quantity;

        private SubArticle result;

        public GetSubArticleByArticleIdCommand(long linkArticleColorSizeId, Language languageId, Quantity quantity)
        {
            this.linkArticleColorSizeId = linkArticleColorSizeId;
            this.languageId = languageId;
            this.quantity = quantity;
        }


        public SubArticle Result
        { get { return result; } }

        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    SQLLinkArticleSubArticle.GetSubArticleByArticleId.PrepareSqlCommand(cmd);
                    cmd.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Article_GetSubArticleByArticleIdParameter.LinkArticleColorSizeId), linkArticleColorSizeId);
                    // The language is sent as its two-letter ISO code, for example "de" for a
                    // German culture, in a VarChar of length 15.
                    cmd.Parameters.Add(Library.Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Article_GetSubArticleByArticleIdParameter.LanguageId), Devart.Data.SqlServer.SqlType.VarChar, 15).Value = languageId.Culture.TwoLetterISOLanguageName;
                    // Convert.ToInt32 throws OverflowException when the amount lies outside the
                    // Int32 range.
                    cmd.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Article_GetSubArticleByArticleIdParameter.Quantity), Convert.ToInt32(quantity.Amount));

                    using (var dr = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                    {
                        // Each row overwrites result, so when there are several rows the last one
                        // wins.
                        while (dr.Read())
                        {
                            result = SubArticle.GetSubArticle(dr);
                        }
                    }

                    // An empty result set ends here, with an InvalidDataException whose message is
                    // "ArticleNotFound".
                    if (result == null)
                    {
                        throw new System.IO.InvalidDataException("ArticleNotFound");
                    }

                    result.MakeNew();
                }
            }
        }
    }
}
