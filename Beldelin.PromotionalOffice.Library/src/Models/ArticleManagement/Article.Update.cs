/*
 * Saves changes to an existing article within one transaction scope. A pending generated article
 * number is drawn first, the article row is written only when its own fields changed, and the
 * children are saved in every case.
 */
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using static Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries.SQLArticle;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Servicebus.Messages;

using TableParameters = Beldelin.PromotionalOffice.Library.TableEnums.CSLA_Article_UpdateParameter;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    partial class Article
    {


        // ReSharper disable once UnusedMember.Local
        [Transactional(TransactionalTypes.TransactionScope)]
        // ReSharper disable once RedundantOverridenMember
        protected override void DataPortal_Update()
        {
            try
            {
                using (var cm = Database.GetConnectionManager())
                {
                    GenerateMyArticleNumber();

                    // IsSelfDirty covers only the article's own fields, so edits limited to
                    // children skip the update command and publish no ArticleUpdatedEvent.
                    if (IsSelfDirty)
                    {
                        ExecuteUpdate(cm.Connection);
                    }

                    UpdateChildren(cm.Connection);
                }
            }
            catch (SqlException e)
            {
                throw new DataLayerException(e.Message);
            }
        }

        private void ExecuteUpdate(SqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                Update.PrepareSqlCommand(cm);
                AddUpdateParameters(cm);

                cm.ExecuteNonQuery();

                // The update returns a new timestamp and article id through output parameters
                // named from the update parameter enum, and both overwrite the values held before
                // the save.
                timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString((TableParameters.NewTimestamp))].Value;
                ArticleId = (long)cm.Parameters[SQLParams.CreateParamString((TableParameters.NewArticleId))].Value;

                var eventMessage = ServiceBusEventFactory.CreateEvent<ArticleUpdatedEvent>();
                eventMessage.ArticleId = ArticleId;
                ServiceBus.ServiceBusHelper.Publish(eventMessage);
            }
        }
    }
}
