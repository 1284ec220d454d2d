/*
 * A CSLA editable child that is built either from one counter row or new, with a fresh Guid and a
 * counter type. It is written back through its parent NumberRangeItem. An insert first takes
 * NumberRangeId from the parent, while an update writes only LastUsedNumber and UseOtherRangeId.
 * Both paths go through WriteCounter, which binds all five values as parameters and runs the given
 * SQL text. The id, range id and type have private setters and are set only on create, fetch or
 * insert. Used is only ever loaded, never written.
 */
using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.AdminstrationManagement
{
    /// <summary>
    /// NumberRangeCounterItem (editable child object): the counter of one number kind in a number
    /// range. It either keeps its own last used number or shares the counter UseOtherRangeId
    /// points at.
    /// </summary>
    /// <remarks>
    /// This class is an item of <see cref="NumberRangeCounterList"/> collection.
    /// </remarks>
    [Serializable]
    public class NumberRangeCounterItem : BusinessBase<NumberRangeCounterItem>
    {
        #region Static Fields

        private static readonly PropertyInfo<Guid> NumberRangeCounterIdProperty = RegisterProperty<Guid>(p => p.NumberRangeCounterId);
        private static readonly PropertyInfo<Guid> NumberRangeIdProperty = RegisterProperty<Guid>(p => p.NumberRangeId);
        private static readonly PropertyInfo<NumberRangeCounterTypeEnum> CounterTypeProperty = RegisterProperty<NumberRangeCounterTypeEnum>(p => p.CounterType);
        /// <summary>
        /// A null value is read from and written to the database as NULL.
        /// </summary>
        private static readonly PropertyInfo<long?> LastUsedNumberProperty = RegisterProperty<long?>(p => p.LastUsedNumber);
        /// <summary>
        /// Null when the counter keeps its own number. The Guid is stored as given, without
        /// checking that it refers to an existing counter.
        /// </summary>
        private static readonly PropertyInfo<Guid?> UseOtherRangeIdProperty = RegisterProperty<Guid?>(p => p.UseOtherRangeId);
        private static readonly PropertyInfo<bool> UsedProperty = RegisterProperty<bool>(p => p.Used);

        #endregion

        #region Property Definitions

        public Guid NumberRangeCounterId
        {
            get { return GetProperty(NumberRangeCounterIdProperty); }
            private set { SetProperty(NumberRangeCounterIdProperty, value); }
        }

        public Guid NumberRangeId
        {
            get { return GetProperty(NumberRangeIdProperty); }
            private set { SetProperty(NumberRangeIdProperty, value); }
        }

        public NumberRangeCounterTypeEnum CounterType
        {
            get { return GetProperty(CounterTypeProperty); }
            private set { SetProperty(CounterTypeProperty, value); }
        }

        public long? LastUsedNumber
        {
            get { return GetProperty(LastUsedNumberProperty); }
            set { SetProperty(LastUsedNumberProperty, value); }
        }

        public Guid? UseOtherRangeId
        {
            get { return GetProperty(UseOtherRangeIdProperty); }
            set { SetProperty(UseOtherRangeIdProperty, value); }
        }

        /// <summary>
        /// Whether a number of this counter has been handed out; only read from the database.
        /// </summary>
        public bool Used
        {
            get { return GetProperty(UsedProperty); }
            // LoadProperty, unlike SetProperty, runs no rules and does not mark the object
            // changed, so loading Used is not treated as an edit.
            private set { LoadProperty(UsedProperty, value); }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// A new counter gets its id at once, so other counters can point at it before it is saved.
        /// </summary>
        public static NumberRangeCounterItem Create(NumberRangeCounterTypeEnum counterType)
        {
            // The data portal calls Child_Create with counterType. As a child object it is saved
            // only through its parent.
            return DataPortal.CreateChild<NumberRangeCounterItem>(counterType);
        }

        /// <summary>
        /// Loads a counter from the current row of the counter SELECT in NumberRangeList.
        /// </summary>
        public static NumberRangeCounterItem Fetch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<NumberRangeCounterItem>(dr);
        }

        #endregion

        #region DataPortal methods

        private void Child_Create(NumberRangeCounterTypeEnum counterType)
        {
            // BypassPropertyChecks lets the private setters assign values without authorization
            // and rule checks.
            using (BypassPropertyChecks)
            {
                NumberRangeCounterId = Guid.NewGuid();
                CounterType = counterType;
            }
            // The base call runs the business rules once the id and type are in place.
            base.Child_Create();
        }

        private void Child_Fetch(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                // Column order: counter id, range id, counter type, last used number, other range,
                // update time, used.
                NumberRangeCounterId = dr.GetGuid(0);
                NumberRangeId = dr.GetGuid(1);
                // The stored integer is cast without a range check, so an unknown code becomes an
                // enum value with no name.
                CounterType = (NumberRangeCounterTypeEnum)dr.GetInt32(2);
                LastUsedNumber = dr.IsDBNull(3) ? (long?)null : dr.GetInt64(3);
                UseOtherRangeId = dr.IsDBNull(4) ? (Guid?)null : dr.GetGuid(4);
                // Column 5, the update time, is skipped, so Used comes from column 6.
                Used = dr.GetBoolean(6);
            }
        }

        private void Child_Insert(NumberRangeItem parent)
        {
            // This is taken from the parent on each insert, so a counter created before its range
            // was stored still gets the range's id.
            NumberRangeId = parent.NumberRangeId;
            WriteCounter(@"
INSERT INTO [dbo].[NumberRangeCounter]
           ([NumberRangeCounterId], [NumberRangeId], [CounterType], [LastUsedNumber], [UseOtherRangeId])
     VALUES
           (@NumberRangeCounterId, @NumberRangeId, @CounterType, @LastUsedNumber, @UseOtherRangeId)");
        }

        private void Child_Update(NumberRangeItem parent)
        {
            // WriteCounter still adds all five parameters, but only three of them appear in this
            // statement.
            WriteCounter(@"
UPDATE [NumberRangeCounter]
SET
	[LastUsedNumber] = @LastUsedNumber,
	[UseOtherRangeId] = @UseOtherRangeId
WHERE
	[NumberRangeCounterId] = @NumberRangeCounterId");
        }

        private void WriteCounter(string commandText)
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = commandText;
                    // The getters below read the values inside the bypass, so reading them skips
                    // authorization checks.
                    using (BypassPropertyChecks)
                    {
                        cmd.Parameters.Add("@NumberRangeCounterId", SqlType.UniqueIdentifier).Value = NumberRangeCounterId;
                        cmd.Parameters.Add("@NumberRangeId", SqlType.UniqueIdentifier).Value = NumberRangeId;
                        cmd.Parameters.Add("@CounterType", SqlType.Int).Value = (int)CounterType;
                        // The cast to object lets ?? pick DBNull.Value. For example, a null
                        // LastUsedNumber is written as NULL and 42 is written as 42.
                        cmd.Parameters.Add("@LastUsedNumber", SqlType.BigInt).Value = (object)LastUsedNumber ?? DBNull.Value;
                        cmd.Parameters.Add("@UseOtherRangeId", SqlType.UniqueIdentifier).Value = (object)UseOtherRangeId ?? DBNull.Value;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        #endregion
    }
}
