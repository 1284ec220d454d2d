/*
 * Runs one stored-procedure call that recalculates the selling relays of a single article from a
 * percentage, and returns nothing. The static Execute builds the command. When it runs on the
 * client it sends the command through the CSLA data portal; in any other location it calls
 * DataPortal_Execute directly, so the same database code runs in both places.
 */
using System;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Csla;
using SQLRelay = Beldelin.PromotionalOffice.Library.Models.ArticleManagement.SQLRelay;
using TableEnums = Beldelin.PromotionalOffice.Library.TableEnums;
using SQLParams = Beldelin.PromotionalOffice.Library.Helpers.SQLParams;



namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable()]
    internal class CalculateSellingRelaysCommand : POCommandBase<CalculateSellingRelaysCommand>
	{

        private readonly Int64 articleId;
        private readonly Int32 percentage;

        /// <summary>
        /// Private, so callers can only run the command through the static Execute.
        /// </summary>
        private CalculateSellingRelaysCommand(Int64 articleId, Int32 percentage)
		{
            this.articleId = articleId;
            this.percentage = percentage;
		}


        /// <summary>
        /// Prepares the command through SQLRelay.CalculateSellingRelays, binds the article id and
        /// the percentage under the procedure's parameter names, and discards the affected-row
        /// count.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    SQLRelay.CalculateSellingRelays.PrepareSqlCommand(cmd);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_CalculateSellingRelaysOnBuyingRelaysByArticleIdPercentageParameter.ArticleId), articleId);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_CalculateSellingRelaysOnBuyingRelaysByArticleIdPercentageParameter.Percentage), percentage);

                    cmd.ExecuteNonQuery();
                }
            }
        }



        public static void Execute(long articleId, int percentage)
        {
            var calc = new CalculateSellingRelaysCommand(articleId, percentage);

            // On the client the command has to cross the data portal; elsewhere it already runs
            // where the database is reachable, so it is invoked in-process.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    Csla.DataPortal.Execute(calc);
                }
                catch (DataPortalException ex)
                {
                    // Unwraps the portal exception so that callers see the business exception and
                    // not the portal wrapper.
                    throw ex.BusinessException;
                }
            }
            else
            { 
                calc.DataPortal_Execute();
            }
        }



    }
}
