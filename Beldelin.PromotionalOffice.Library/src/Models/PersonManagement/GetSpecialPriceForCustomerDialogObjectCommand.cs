/*
 * Loads the special prices that apply to a list of customers into a
 * SpecialPriceForCustomerDialogObject. Execute wraps the id list in the command and either runs
 * DataPortal_Execute in place when it is not on the client, or sends the command through the CSLA
 * data portal and reads the result from the command instance that comes back. DataPortal_Execute
 * opens a connection, runs one SQL query that joins each special price to its article variant, its
 * customer and the article's texts in the user's language, and passes the reader to FetchItems.
 */
using System.Collections.Generic;
using System.Linq;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Common;
using System;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// GetSpecialPriceForCustomerDialogObjectCommand
    /// </summary>
    [Serializable]
    internal class GetSpecialPriceForCustomerDialogObjectCommand : CommandBase<GetSpecialPriceForCustomerDialogObjectCommand>
    {
        #region Business Methods

        /// <summary>
        /// Customer ids to look up; cleared after the query runs.
        /// </summary>
        List<long> _customerIdList;
        /// <summary>
        /// Filled by DataPortal_Execute and handed to the caller by Execute.
        /// </summary>
        SpecialPriceForCustomerDialogObject _result;
        private GetSpecialPriceForCustomerDialogObjectCommand(List<long> customerIdList)
        {
            _customerIdList = customerIdList;
        }
        protected override void DataPortal_Execute()
        {
            _result = new SpecialPriceForCustomerDialogObject();
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    // Each id is formatted with the invariant culture and the ids are joined with
                    // commas, so [5, 12] becomes "5,12"; the text is then pasted in place of
                    // @idList because one parameter cannot hold a whole IN list.
                    var idList = string.Join(",", _customerIdList.Select(i => i.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray());
                    // A price tied to a customer is marked 'Direct', otherwise 'PriceGroupSign';
                    // COALESCE picks the direct customer id first, else every customer holding the
                    // price group sign, so one price row can repeat per such customer, and the
                    // WHERE on Customer drops rows with no matching customer.
                    cmd.CommandText = @"
SELECT 
    [Customer].[DebitorNumber],
    [Customer].[Name],
	[Article].[ArticleId],
	[Article].[MyArticleNumber],
	[Article].[ArticleNumber],
	[LinkArticleColorSize].[ColorId],
	[LinkArticleColorSize].[SizeId],
	CASE WHEN [SpecialPrice].[CustomerId] IS NOT NULL THEN 'Direct' ELSE 
'PriceGroupSign' END,
    [SpecialPrice].[CustomerId] ,
    [SpecialPrice].[PriceGroupSignId] ,
    [SpecialPrice].[Quantity] ,
    [SpecialPrice].[Price] ,
    [SpecialPrice].[IsCompletePrice] ,
    [SpecialPrice].[ValidFrom] ,
    [SpecialPrice].[ValidTill],
    [ArticleName].[Value],
    [ArticleDescription].[Value]
FROM 
	[SpecialPrice] WITH (NOLOCK)
	INNER JOIN [LinkArticleColorSize] WITH (NOLOCK)
		ON [SpecialPrice].[LacsId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
	INNER JOIN [Article] WITH (NOLOCK)
		ON [LinkArticleColorSize].[ArticleId] = [Article].[ArticleId]
	LEFT OUTER JOIN [Customer_PriceGroupSign] 
		ON [SpecialPrice].[PriceGroupSignId] = [Customer_PriceGroupSign].[PriceGroupSignId]
	LEFT OUTER JOIN [Customer]
		ON 
			[Customer].[CustomerId] = COALESCE([SpecialPrice].[CustomerId], [Customer_PriceGroupSign].[CustomerId])
	LEFT OUTER JOIN [ArticleLanguage] as ArticleName
		ON
				[Article].[ArticleId] = [ArticleName].[ArticleId]
			AND
				[ArticleName].[Language] = @Language
			AND
				[ArticleName].[ArticleLanguageTypeId] = 1
	LEFT OUTER JOIN [ArticleLanguage] as ArticleDescription
		ON
				[Article].[ArticleId] = [ArticleDescription].[ArticleId]
			AND
				[ArticleDescription].[Language] = @Language
			AND
				[ArticleDescription].[ArticleLanguageTypeId] = 2
WHERE
	[Customer].[CustomerId] IN (@idList)".Replace("@idList", idList);
                    var languageParameter = cmd.CreateParameter();
                    languageParameter.ParameterName = "@Language";
                    // The two-letter ISO code of the current user's culture, for example "de" for
                    // a German culture, selects both the name and the description texts.
                    languageParameter.Value = PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName;
                    cmd.Parameters.Add(languageParameter);
                    cmd.CommandType = System.Data.CommandType.Text;

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        // FetchItems receives the columns in the SELECT's order, and the CASE
                        // column and both Value columns carry no distinct alias.
                        _result.FetchItems(dr);
                    }

                }
            }
            // The command may travel back through the data portal, so the id list is dropped
            // before it is returned.
            _customerIdList = null;
        }


        public static SpecialPriceForCustomerDialogObject Execute(List<long> customerIdList)
        {
            var cmd = new GetSpecialPriceForCustomerDialogObjectCommand(customerIdList);
            // Off the client, the command runs directly without a data portal round trip.
            if (ApplicationContext.ExecutionLocation != ApplicationContext.ExecutionLocations.Client)
                cmd.DataPortal_Execute();
            else
                try{cmd =  DataPortal.Execute<GetSpecialPriceForCustomerDialogObjectCommand>(cmd);}
                catch(DataPortalException e){ throw e.BusinessException;}
            // On the client path, cmd is by now the instance returned by the data portal, which
            // holds the filled result.
            return cmd._result;
        }

        #endregion
    }
}
