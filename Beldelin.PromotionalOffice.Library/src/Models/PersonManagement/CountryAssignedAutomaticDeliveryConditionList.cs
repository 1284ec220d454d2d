/*
 * Editable list of the links between a post-address country, a delivery-address country and an
 * automatic delivery condition, loaded from LinkCountryAutomaticDeliveryCondition. These links are
 * what the country fallback in AutomaticDeliveryConditionList queries.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class CountryAssignedAutomaticDeliveryConditionList : DisposableBusinessListBase<CountryAssignedAutomaticDeliveryConditionList, CountryAssignedAutomaticDeliveryConditionItem>
    {
        #region Constructors
        private CountryAssignedAutomaticDeliveryConditionList()
        {
        }
        #endregion

        #region Custom methods 
        /// <summary>
        /// Creates a new link item through its Create factory and adds it, so the new item is
        /// included in the next Child_Update.
        /// </summary>
        protected override object AddNewCore()
        {
            CountryAssignedAutomaticDeliveryConditionItem item = CountryAssignedAutomaticDeliveryConditionItem.Create();
            Add(item);
            return item;
        }

        private void DataPortal_Fetch()
        {
            using (var manager = Database.GetConnectionManager())
            {
                using (var command = manager.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // Loads every link row without a filter; each row carries its own id, the two
                    // country ids and the condition id.
                    command.CommandText = @"
SELECT 
    [LinkCountryAutomaticDeliveryCondition].[LinkCountryAutomaticDeliveryConditionId],
    [LinkCountryAutomaticDeliveryCondition].[CountryIdPostAddress],
    [LinkCountryAutomaticDeliveryCondition].[CountryIdDeliveryAddress],
    [LinkCountryAutomaticDeliveryCondition].[AutomaticDeliveryConditionId] 
FROM 
    [LinkCountryAutomaticDeliveryCondition]";

                    using (var reader = command.ExecuteSafeReader()) 
                    {
                        while (reader.Read())
                        {
                            this.Add(CountryAssignedAutomaticDeliveryConditionItem.FetchItem(reader));
                        }
                    }
                }
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// Saves the changed children in one transaction scope. Unlike
        /// AutomaticDeliveryConditionList, it publishes no service-bus event.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            Child_Update();
        }
        #endregion

        #region Factory methods
        public static CountryAssignedAutomaticDeliveryConditionList GetList()
        {
            return DataPortal.Fetch<CountryAssignedAutomaticDeliveryConditionList>();
        }
        #endregion
    }
}
