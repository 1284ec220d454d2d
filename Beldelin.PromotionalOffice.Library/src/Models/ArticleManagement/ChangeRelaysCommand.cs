/*
 * Changes an article's relays in the database by a value that is read either as a percentage or as
 * an absolute amount, applied to selling or to buying relays depending on a flag. The constructor
 * stores the four values in fields. The fields travel with the serialized object through the CSLA
 * data portal and are bound as procedure parameters in DataPortal_Execute. This command derives
 * directly from CommandBase and has no static Execute helper, so the caller must pass it to the
 * data portal itself.
 */
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using System;
using Csla;
using SQLRelay = Beldelin.PromotionalOffice.Library.Models.ArticleManagement.SQLRelay;
using TableEnums = Beldelin.PromotionalOffice.Library.TableEnums;
using SQLParams = Beldelin.PromotionalOffice.Library.Helpers.SQLParams;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable()]
    class ChangeRelaysCommand : CommandBase<ChangeRelaysCommand>
    {
        private long articleId;
        private decimal changeValue;
        private bool isPercentage;
        private bool isSellingRelay;

        public ChangeRelaysCommand(long articleId, decimal changeValue, bool isPercentage, bool isSellingRelay)
        {
            this.articleId = articleId;
            this.changeValue = changeValue;
            this.isPercentage = isPercentage;
            this.isSellingRelay = isSellingRelay;
        }

        /// <summary>
        /// When a portal call fails, writes the event arguments and the exception text to test.txt
        /// in the current working directory, replacing any earlier content, and then throws the
        /// same exception again.
        /// </summary>
        protected override void DataPortal_OnDataPortalException(DataPortalEventArgs e, Exception ex)
        {
            using (System.IO.StreamWriter sw = System.IO.File.CreateText(".\\test.txt"))
            {
                sw.Write(e.ToString());
                sw.WriteLine(ex.ToString());
            }

            throw ex;
        }

        /// <summary>
        /// Binds the four constructor values as parameters. The procedure does the whole
        /// calculation, and nothing is read back.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    SQLRelay.ChangeRelays.PrepareSqlCommand(cmd);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_CalculateRelaysOnByArticleIdChangeValueIsPercentageIsSellingRelayParameter.ArticleId), articleId);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_CalculateRelaysOnByArticleIdChangeValueIsPercentageIsSellingRelayParameter.ChangeValue), changeValue);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_CalculateRelaysOnByArticleIdChangeValueIsPercentageIsSellingRelayParameter.IsPercentage), isPercentage);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Article_CalculateRelaysOnByArticleIdChangeValueIsPercentageIsSellingRelayParameter.IsSellingRelay), isSellingRelay);

                    cmd.ExecuteNonQuery();
                }
            }
        }



    }


}
