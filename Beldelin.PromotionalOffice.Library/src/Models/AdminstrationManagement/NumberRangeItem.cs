/*
 * Represents one number range as a CSLA editable child of NumberRangeList, holding its name,
 * description, update time and a child list of counters. A new range comes from CreateNew, whose
 * Child_Create gives it a fresh id and ten counters. A stored range is built by Fetch from the
 * first result set of the list's query, and its counters are attached afterwards through
 * FetchCounter. When the parent list is saved, CSLA calls Child_Insert, Child_Update or
 * Child_DeleteSelf, and the first two write the range row before saving the counters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Csla;
using Csla.Data;
using Csla.Serialization;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Core;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;


namespace Beldelin.PromotionalOffice.Library.Models.AdminstrationManagement
{
    #region Child Item
    
    /// <summary>
    /// NumberRangeItem (editable child object).
    /// </summary>
    /// <remarks>
    /// This class is an item of <see cref="NumberRangeList"/> collection.
    /// </remarks>
    [Serializable]
    public class NumberRangeItem : BusinessBase<NumberRangeItem>
    {
        #region Static Fields
        
        /// <summary>
        /// Registered properties go through CSLA's field manager, so SetProperty runs the rules
        /// from AddBusinessRules and marks the object dirty, while LoadProperty and
        /// BypassPropertyChecks skip the rule checks.
        /// </summary>
        private static readonly PropertyInfo<System.Guid> NumberRangeIdProperty = RegisterProperty<System.Guid>(p => p.NumberRangeId);
        /// <summary>
        /// Registered as a child relationship, so FieldManager.UpdateChildren saves this list and
        /// its changes count toward the item's IsDirty.
        /// </summary>
        private static readonly PropertyInfo<NumberRangeCounterList> NumberRangeCountersProperty = RegisterProperty<NumberRangeCounterList>(p => p.NumberRangeCounters, RelationshipTypes.Child);
        private static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);
        private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        private static readonly PropertyInfo<SmartDate> UpdateTimeProperty = RegisterProperty<SmartDate>(p => p.UpdateTime);
        
        #endregion
        
        #region Property Definitions
        
        public System.Guid NumberRangeId
        {
            get { return GetProperty(NumberRangeIdProperty); }
            internal set { SetProperty(NumberRangeIdProperty, value); }
        }
        
        public NumberRangeCounterList NumberRangeCounters
        {
            get {  return GetProperty(NumberRangeCountersProperty); }
            private set { SetProperty(NumberRangeCountersProperty, value); }
        }
        
        public string Name
        {
            get {  return GetProperty(NameProperty); }
            set { SetProperty(NameProperty, value); }
        }
        
        public string Description
        {
            get {  return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }
        
        public SmartDate UpdateTime
        {
            get {  return GetProperty(UpdateTimeProperty); }
            set { SetProperty(UpdateTimeProperty, value); }
        }
        
        public bool IsDefault
        {
            // True only for the range whose id equals NumberRangeList.DefaultNumberRangeId; the
            // same id appears literally in the delete SQL below as the range that receives
            // repointed counters.
            get { return NumberRangeId == NumberRangeList.DefaultNumberRangeId; }
        }
      
        #endregion

        #region Factory Methods

        /// <summary>
        /// Factory method.
        /// Loads a <see cref="NumberRangeItem"/> object from the given SafeDataReader.
        /// </summary>
        /// <param name="dr">The SafeDataReader to use.</param>
        /// <returns>A reference to the fetched object.</returns>
        public static NumberRangeItem Fetch(SafeDataReader dr)
        {
            // FetchChild calls Child_Fetch on the reader's current row and returns the item marked
            // old, so a later save updates it instead of inserting it.
            return DataPortal.FetchChild<NumberRangeItem>(dr);
        }
        
        /// <summary>
        /// Attaches one counter read from the second result set of NumberRangeList's fetch, then
        /// MarkOld sets this item's own state back to not new and clean, so loading counters does
        /// not make it look edited.
        /// </summary>
        public void FetchCounter(NumberRangeCounterItem numberRangeCounterItem)
        {            
            NumberRangeCounters.Add(numberRangeCounterItem);
            MarkOld();
        }

        /// <summary>
        /// Loads a <see cref="NumberRangeItem"/> object from the data source.
        /// </summary>
        /// <param name="dr">The SafeDataReader to use.</param>
        private void Child_Fetch(SafeDataReader dr)
        {
			// Value properties
			using (BypassPropertyChecks)
			{
				// Indexes 0 to 3 follow the column order of the first SELECT in
				// NumberRangeList.DataPortal_Fetch (id, name, description, update time), so
				// reordering that query breaks this mapping.
				NumberRangeId = dr.GetGuid(0);
				Name = dr.GetString(1);
				Description = dr.GetString(2);
				UpdateTime = dr.GetSmartDate(3);
			    // The list starts empty here and is filled by FetchCounter once the counter rows
			    // are read.
			    NumberRangeCounters = NumberRangeCounterList.Create();
			}
        }

        #endregion

        #region DataPortal methods

        /// <summary>
        /// Updates the <see cref="NumberRangeItem"/> object in the database.
        /// </summary>
        private void Child_Update()
        {
            // IsSelfDirty covers only this item's own fields, so an item whose counters alone
            // changed skips the UPDATE but still reaches UpdateChildren below.
            if (IsSelfDirty)
            {
		        using (var cm = Database.GetConnectionManager())
		        {
			        using (var cmd = cm.CreateCommand())
			        {
                        cmd.CommandType = System.Data.CommandType.Text;
                        // Only Name and Description are written; UpdateTime is read back from the
                        // stored row through the output parameter, so the object takes the
                        // database's value.
                        cmd.CommandText = @"
UPDATE 
	[NumberRange]
SET 
	[Name] = @Name,
	[Description] = @Description
WHERE 
	[NumberRangeId] = @NumberRangeId

SELECT @NewUpdateTime = [NumberRange].[UpdateTime] FROM [NumberRange] WHERE [NumberRangeId] = @NumberRangeId";

        				// Value properties
				        using (BypassPropertyChecks)
				        {
					        cmd.Parameters.Add("@NumberRangeId", SqlType.UniqueIdentifier).Value = NumberRangeId;
					        cmd.Parameters.Add("@Name", SqlType.VarChar, 255).Value = Name;
					        cmd.Parameters.Add("@Description", SqlType.VarChar, 255).Value = Description;

                            cmd.Parameters.Add("@NewUpdateTime", SqlType.DateTime).Direction = System.Data.ParameterDirection.Output;
			                cmd.ExecuteNonQuery();
			                UpdateTime = new SmartDate((DateTime)cmd.Parameters["@NewUpdateTime"].Value);
				        }
                    }
                }
            }
            // Runs whether or not the row itself changed, saving counters only after the range row
            // has been written.
            FieldManager.UpdateChildren(this);
        }

        /// <summary>
        /// Inserts a new <see cref="NumberRangeItem"/> object in the database.
        /// </summary>
        private void Child_Insert()
        {
            // A newly created item is dirty, so this branch inserts the row; the counter rows
            // carry this NumberRangeId and are saved after it by UpdateChildren.
            if (IsSelfDirty)
            {
		        using (var cm = Database.GetConnectionManager())
		        {
			        using (var cmd = cm.CreateCommand())
			        {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.CommandText = @"
INSERT INTO [dbo].[NumberRange]
           ([NumberRangeId]
           ,[Name]
           ,[Description])
     VALUES
           (@NumberRangeId
           ,@Name
           ,@Description)

SELECT @NewUpdateTime = [NumberRange].[UpdateTime] FROM [NumberRange] WHERE [NumberRangeId] = @NumberRangeId";

        				// Value properties
				        using (BypassPropertyChecks)
				        {
					        cmd.Parameters.Add("@NumberRangeId", SqlType.UniqueIdentifier).Value = NumberRangeId;
					        cmd.Parameters.Add("@Name", SqlType.VarChar, 255).Value = Name;
					        cmd.Parameters.Add("@Description", SqlType.VarChar, 255).Value = Description;

                            cmd.Parameters.Add("@NewUpdateTime", SqlType.DateTime).Direction = System.Data.ParameterDirection.Output;
			                cmd.ExecuteNonQuery();
			                UpdateTime = new SmartDate((DateTime)cmd.Parameters["@NewUpdateTime"].Value);
				        }
                    }
                }
            }
            FieldManager.UpdateChildren(this);
        }

        /// <summary>
        /// Self deletes the <see cref="NumberRangeItem"/> object from database.
        /// </summary>
        private void Child_DeleteSelf()
        {
            if (IsSelfDirty)
            {
				using (var cm = Database.GetConnectionManager())
				{
					using (var cmd = cm.CreateCommand())
					{
            			cmd.CommandType = System.Data.CommandType.Text;
						// Before the row is deleted, every counter whose UseOtherRangeId points at
						// one of this range's counters is repointed to the counter of the same
						// CounterType in the range with the literal id, which equals
						// NumberRangeList.DefaultNumberRangeId. Because of the LEFT OUTER JOIN, a
						// type missing from that range sets UseOtherRangeId to NULL.
						cmd.CommandText = @"
-- Alle benutzen ranges auf default umsetzen
UPDATE [NumberRangeCounter]
SET
	[UseOtherRangeId] = [defaultCounter].[NumberRangeCounterId]
FROM 
	[NumberRangeCounter]
	LEFT OUTER JOIN [NumberRangeCounter] AS defaultCounter 
		ON 
			[NumberRangeCounter].[CounterType] = [defaultCounter].[CounterType]
			AND [defaultCounter].[NumberRangeId] = 'CC8D5DFA-AF3B-43E7-A09C-2B8D73E3F750'
WHERE [NumberRangeCounter].[UseOtherRangeId] IN (SELECT [NumberRangeCounter].[NumberRangeCounterId] FROM [NumberRangeCounter] WHERE [NumberRangeCounter].[NumberRangeId] = @numberRangeId)

DELETE FROM 
	[NumberRange]
WHERE 
	[NumberRangeId] = @NumberRangeId";

				        // Value properties
				        using (BypassPropertyChecks)
				        {
					        cmd.Parameters.Add("@NumberRangeId", SqlType.UniqueIdentifier).Value = NumberRangeId;

			                cmd.ExecuteNonQuery();
				        }
					}
				}
            }
        }
		#endregion

        /// <summary>
        /// RunLocal lets CSLA run creation on the calling side, as nothing here touches the
        /// database; LoadProperty sets the id without running rules.
        /// </summary>
        [RunLocal]
        protected override void Child_Create()
        {
            // GetCounter throws when a type is missing, so every counter type used in the filters
            // must be created here. A new range gets its id at once, as its counters do.
            LoadProperty(NumberRangeIdProperty, Guid.NewGuid());
            // The ten counters are saved by UpdateChildren after Child_Insert has written the
            // range row.
            NumberRangeCounters = NumberRangeCounterList.Create();
            NumberRangeCounters.Add(NumberRangeCounterItem.Create(NumberRangeCounterTypeEnum.CreditNote));
            NumberRangeCounters.Add(NumberRangeCounterItem.Create(NumberRangeCounterTypeEnum.Customer));
            NumberRangeCounters.Add(NumberRangeCounterItem.Create(NumberRangeCounterTypeEnum.DeliveryNote));
            NumberRangeCounters.Add(NumberRangeCounterItem.Create(NumberRangeCounterTypeEnum.Invoice));
            NumberRangeCounters.Add(NumberRangeCounterItem.Create(NumberRangeCounterTypeEnum.Offer));
            NumberRangeCounters.Add(NumberRangeCounterItem.Create(NumberRangeCounterTypeEnum.PackingList));
            NumberRangeCounters.Add(NumberRangeCounterItem.Create(NumberRangeCounterTypeEnum.PurchaseOrder));
            NumberRangeCounters.Add(NumberRangeCounterItem.Create(NumberRangeCounterTypeEnum.SalesOrder));
            NumberRangeCounters.Add(NumberRangeCounterItem.Create(NumberRangeCounterTypeEnum.StorageArea));
            NumberRangeCounters.Add(NumberRangeCounterItem.Create(NumberRangeCounterTypeEnum.Supplier));
        }

        /// <summary>
        /// Scans the counters in order and returns the first of the given type. Example: a fetched
        /// range with no SalesOrder counter row throws IndexOutOfRangeException, which aborts the
        /// GetFilteredList methods that reach it through UseSameNumbers.
        /// </summary>
        public NumberRangeCounterItem GetCounter(NumberRangeCounterTypeEnum counterType)
        {
            foreach (var numberRangeCounter in NumberRangeCounters)
            {
                if (numberRangeCounter.CounterType == counterType)
                {
                    return numberRangeCounter;
                }
            }
            throw new IndexOutOfRangeException(string.Format("CounterType '{0}' not found", counterType));
        }
        
        public static NumberRangeItem CreateNew()
        {
            return DataPortal.CreateChild<NumberRangeItem>();
        }
        
        #region ebene 2
        
		/// <summary>
		/// Name must be 5 to 255 characters and Description at most 255, matching the 255 size of
		/// the VarChar parameters used when saving.
		/// </summary>
		protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new POMinLength(NameProperty, 5) { Priority = 0 });
            BusinessRules.AddRule(new POMaxLength(NameProperty, 255) { Priority = 0 });
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 255) { Priority = 0 });
			base.AddBusinessRules();
		}
		
        #endregion ebene 2
    }
    #endregion
}
