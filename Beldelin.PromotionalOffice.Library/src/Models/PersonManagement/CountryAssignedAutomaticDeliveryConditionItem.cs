/*
 * Models one row of the LinkCountryAutomaticDeliveryCondition table as an editable CSLA child
 * object: a post-address country, a delivery-address country and an automatic delivery condition,
 * all tied together under a link id. Callers get instances through Create, which gives a new item
 * a fresh link id, or FetchItem, which copies the current reader row in by column position. When
 * the parent saves, CSLA calls Child_Insert for new items, Child_Update for changed ones and
 * Child_DeleteSelf for removed ones. Each of the three sends the link id, and update and delete
 * use it to find the row. AddBusinessRules attaches NotZeroRule to both country ids and
 * NotEmptyGuidRule to the condition id.
 */
using System;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable()]
    public class CountryAssignedAutomaticDeliveryConditionItem : DisposableBusinessBase<CountryAssignedAutomaticDeliveryConditionItem>
    {
        #region Properties

        /// <summary>
        /// Primary key of the link row. Child_Create generates it for new items and Child_Fetch
        /// reads it from column 0. It is the WHERE key for update and delete, so it must not change
        /// after the row is inserted.
        /// </summary>
        private static readonly PropertyInfo<Guid> LinkCountryAutomaticDeliveryConditionIdProperty =
            RegisterProperty<Guid>(p => p.LinkCountryAutomaticDeliveryConditionId);

        public Guid LinkCountryAutomaticDeliveryConditionId
        {
            get { return GetProperty(LinkCountryAutomaticDeliveryConditionIdProperty); }
            set { SetProperty(LinkCountryAutomaticDeliveryConditionIdProperty, value); }
        }

        /// <summary>
        /// Country of the post address. It is checked by the NotZeroRule added in AddBusinessRules
        /// and stays 0 on a freshly created item until a value is set.
        /// </summary>
        private static readonly PropertyInfo<int> CountryIdPostAddressProperty =
            RegisterProperty<int>(p => p.CountryIdPostAddress);

        public int CountryIdPostAddress
        {
            get { return GetProperty(CountryIdPostAddressProperty); }
            set { SetProperty(CountryIdPostAddressProperty, value); }
        }

        private static readonly PropertyInfo<int> CountryIdDeliveryAddressProperty =
            RegisterProperty<int>(p => p.CountryIdDeliveryAddress);

        public int CountryIdDeliveryAddress
        {
            get { return GetProperty(CountryIdDeliveryAddressProperty); }
            set { SetProperty(CountryIdDeliveryAddressProperty, value); }
        }

        private static readonly PropertyInfo<Guid> AutomaticDeliveryConditionIdProperty =
            RegisterProperty<Guid>(p => p.AutomaticDeliveryConditionId);

        public Guid AutomaticDeliveryConditionId
        {
            get { return GetProperty(AutomaticDeliveryConditionIdProperty); }
            set { SetProperty(AutomaticDeliveryConditionIdProperty, value); }
        }

        #endregion

        /// <summary>
        /// Private, so outside code must use Create or FetchItem, which both go through the CSLA
        /// data portal.
        /// </summary>
        private CountryAssignedAutomaticDeliveryConditionItem() { }

        /// <summary>
        /// CSLA checks these rules when a property is set through SetProperty. Values put in with
        /// LoadProperty in Child_Fetch do not trigger them.
        /// </summary>
        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new NotZeroRule(CountryIdDeliveryAddressProperty, "PleaseSelectValidCountry"));
            BusinessRules.AddRule(new NotZeroRule(CountryIdPostAddressProperty, "PleaseSelectValidCountry"));
            BusinessRules.AddRule(new NotEmptyGuidRule(AutomaticDeliveryConditionIdProperty, "PleaseSelectValidCountition"));
        }

        /// <summary>
        /// RunLocal keeps creation on the calling side, since nothing is read from the database.
        /// base.Child_Create runs the rule check while both country ids are still 0.
        /// </summary>
        [RunLocal]
        protected override void Child_Create()
        {
            base.Child_Create();
            
            // LoadProperty stores the generated id without running rules or marking a property
            // change. The item is new, so its first save goes through Child_Insert with this id.
            LoadProperty(LinkCountryAutomaticDeliveryConditionIdProperty, Guid.NewGuid());
        }

        /// <summary>
        /// The reader must already be positioned on a row. The column order is fixed: link id, post
        /// country, delivery country, condition id.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            LoadProperty(LinkCountryAutomaticDeliveryConditionIdProperty, dr.GetGuid(0));
            LoadProperty(CountryIdPostAddressProperty, dr.GetInt32(1));
            LoadProperty(CountryIdDeliveryAddressProperty, dr.GetInt32(2));
            LoadProperty(AutomaticDeliveryConditionIdProperty, dr.GetGuid(3));
        }

        /// <summary>
        /// Called by CSLA for a new item when the parent saves. All four values are written,
        /// including the id made in Child_Create, so that same id later finds the row for update
        /// and delete.
        /// </summary>
        private void Child_Insert()
        {
            using (var cn = Database.GetConnectionManager())
            {
                using (var command = cn.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"
INSERT INTO [dbo].[LinkCountryAutomaticDeliveryCondition]
           ([LinkCountryAutomaticDeliveryConditionId]
           ,[CountryIdPostAddress]
           ,[CountryIdDeliveryAddress]
           ,[AutomaticDeliveryConditionId])
     VALUES
           (@LinkCountryAutomaticDeliveryConditionId
           ,@CountryIdPostAddress
           ,@CountryIdDeliveryAddress
           ,@AutomaticDeliveryConditionId)";

                    // ReadProperty returns the field values directly, without the authorization
                    // checks that GetProperty applies.
                    command.Parameters.Add("LinkCountryAutomaticDeliveryConditionId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = base.ReadProperty<Guid>(LinkCountryAutomaticDeliveryConditionIdProperty);
                    command.Parameters.Add("CountryIdPostAddress", Devart.Data.SqlServer.SqlType.Int).Value = base.ReadProperty<int>(CountryIdPostAddressProperty);
                    command.Parameters.Add("CountryIdDeliveryAddress", Devart.Data.SqlServer.SqlType.Int).Value = base.ReadProperty<int>(CountryIdDeliveryAddressProperty);
                    command.Parameters.Add("AutomaticDeliveryConditionId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = base.ReadProperty<Guid>(AutomaticDeliveryConditionIdProperty);


                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Called for an existing, changed item. It rewrites the three data columns of the row
        /// matched by the link id, and the id itself is never rewritten. If no row matches, zero
        /// rows are affected and nothing here reports it.
        /// </summary>
        private void Child_Update()
        {
            using (var cn = Database.GetConnectionManager())
            {
                using (var command = cn.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"
UPDATE [dbo].[LinkCountryAutomaticDeliveryCondition]
   SET 
       [CountryIdPostAddress] = @CountryIdPostAddress
      ,[CountryIdDeliveryAddress] = @CountryIdDeliveryAddress
      ,[AutomaticDeliveryConditionId] = @AutomaticDeliveryConditionId
 WHERE [LinkCountryAutomaticDeliveryConditionId] = @LinkCountryAutomaticDeliveryConditionId";

                    command.Parameters.Add("LinkCountryAutomaticDeliveryConditionId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = base.ReadProperty<Guid>(LinkCountryAutomaticDeliveryConditionIdProperty);
                    command.Parameters.Add("CountryIdPostAddress", Devart.Data.SqlServer.SqlType.Int).Value = base.ReadProperty<int>(CountryIdPostAddressProperty);
                    command.Parameters.Add("CountryIdDeliveryAddress", Devart.Data.SqlServer.SqlType.Int).Value = base.ReadProperty<int>(CountryIdDeliveryAddressProperty);
                    command.Parameters.Add("AutomaticDeliveryConditionId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = base.ReadProperty<Guid>(AutomaticDeliveryConditionIdProperty);

                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Called for an existing item after it has been removed from its parent list. It deletes
        /// the row keyed by the link id.
        /// </summary>
        private void Child_DeleteSelf()
        {
            using (var cn = Database.GetConnectionManager())
            {
                using (var command = cn.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"
DELETE FROM [LinkCountryAutomaticDeliveryCondition] WHERE [LinkCountryAutomaticDeliveryCondition].[LinkCountryAutomaticDeliveryConditionId] = @LinkCountryAutomaticDeliveryConditionId";
                    command.Parameters.Add("LinkCountryAutomaticDeliveryConditionId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = base.ReadProperty<Guid>(LinkCountryAutomaticDeliveryConditionIdProperty);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// CSLA creates the object, calls Child_Fetch with dr and marks the result as an existing,
        /// unchanged child.
        /// </summary>
        public static CountryAssignedAutomaticDeliveryConditionItem FetchItem(SafeDataReader dr)
        {
            return DataPortal.FetchChild<CountryAssignedAutomaticDeliveryConditionItem>(dr);
        }

        /// <summary>
        /// Through the data portal this runs Child_Create. The returned item is new, has its own
        /// link id and has both country ids at 0 until they are set.
        /// </summary>
        public static CountryAssignedAutomaticDeliveryConditionItem Create()
        {
            return DataPortal.CreateChild<CountryAssignedAutomaticDeliveryConditionItem>();
        }
    }
}
