/*
 * Computes three states for one betterment from its manager data and writes them to the
 * IndentBetterment table: order, delivered to supplier, and delivered from supplier. CreateBy runs
 * Child_Fetch through the data portal, where all states start as Error and are only computed when
 * a to-order quantity exists. Child_Update, run when the owning object saves its children, stores
 * the states as integers.
 */
using System;
using Csla;
using Csla.Core;
using Csla.Data;
using System.ComponentModel.DataAnnotations;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Factories
{
    [Serializable]
    public class IndentStateCalculatorBettermentItem : BusinessBase<IndentStateCalculatorBettermentItem>
    {
		#region Business Properties and Methods


        /// <summary>
        /// These properties are private and only set in Child_Fetch, so the object exposes nothing
        /// beyond what it saves.
        /// </summary>
        private static readonly PropertyInfo<long> IndentBettermentIdProperty = RegisterProperty<long>(
            p => p.IndentBettermentId);

        private long IndentBettermentId
        {
            get { return this.GetProperty<long>(IndentBettermentIdProperty); }
            set { this.SetProperty<long>(IndentBettermentIdProperty, value); }
        }

        private static readonly PropertyInfo<OrderStateEnum> OrderStateProperty = RegisterProperty<OrderStateEnum>(
            p => p.OrderState);

        private OrderStateEnum OrderState
        {
            get { return this.GetProperty<OrderStateEnum>(OrderStateProperty); }
            set { this.SetProperty<OrderStateEnum>(OrderStateProperty, value); }
        }

        private static readonly PropertyInfo<DeliveredToSupplierStateEnum> DeliveredToSupplierStateProperty = RegisterProperty<DeliveredToSupplierStateEnum>(
            p => p.DeliveredToSupplierState);

        private DeliveredToSupplierStateEnum DeliveredToSupplierState
        {
            get { return this.GetProperty<DeliveredToSupplierStateEnum>(DeliveredToSupplierStateProperty); }
            set { this.SetProperty<DeliveredToSupplierStateEnum>(DeliveredToSupplierStateProperty, value); }
        }

        private static readonly PropertyInfo<DeliveredFromSupplierStateEnum> DeliveredFromSupplierStateProperty = RegisterProperty<DeliveredFromSupplierStateEnum>(
            p => p.DeliveredFromSupplierState);

        private DeliveredFromSupplierStateEnum DeliveredFromSupplierState
        {
            get { return this.GetProperty<DeliveredFromSupplierStateEnum>(DeliveredFromSupplierStateProperty); }
            set { this.SetProperty<DeliveredFromSupplierStateEnum>(DeliveredFromSupplierStateProperty, value); }
        }

        private static readonly PropertyInfo<int> SortNumberProperty = RegisterProperty<int>(p => p.SortNumber);
        private int SortNumber
        {
            get { return this.GetProperty<int>(SortNumberProperty); }
            set { this.SetProperty<int>(SortNumberProperty, value); }
        }

        #endregion

        /// <summary>
        /// Private, so creation goes through CreateBy and the data portal.
        /// </summary>
        private IndentStateCalculatorBettermentItem()
        {
            /* require use of factory method */
        }

        /// <summary>
        /// completeQuantity is scaled in Child_Fetch by the betterment's RatioToPosition.
        /// </summary>
        public static IndentStateCalculatorBettermentItem CreateBy(IndentManagerBettermentDataItem indentManagerBettermentDataItem, Quantity completeQuantity)
        {
            return DataPortal.FetchChild<IndentStateCalculatorBettermentItem>(indentManagerBettermentDataItem, completeQuantity);
        }

        #region Data Access

        private void Child_Fetch(IndentManagerBettermentDataItem indentManagerBettermentDataItem, Quantity completeQuantity)
        {
            this.IndentBettermentId = indentManagerBettermentDataItem.IndentBettermentId;
            this.SortNumber = indentManagerBettermentDataItem.IndentBettermentSortNumber;
            this.OrderState = OrderStateEnum.Error;
            this.DeliveredToSupplierState = DeliveredToSupplierStateEnum.Error;
            this.DeliveredFromSupplierState = DeliveredFromSupplierStateEnum.Error;

            // With a null to-order quantity the betterment is untracked, and all three states stay
            // Error. Otherwise, for example, a completeQuantity of 50 with ratio 2 gives 100 as
            // the quantity to compare against.
            if (indentManagerBettermentDataItem.BettermentQuantityToOrder != null)
            {
                var currentQuantity = completeQuantity * indentManagerBettermentDataItem.RatioToPosition;
                this.CalculateOrderState(indentManagerBettermentDataItem, currentQuantity);
                this.CalculateDeliveredToSupplierState(indentManagerBettermentDataItem, currentQuantity);
                this.CalculateDeliveredFromSupplierState(indentManagerBettermentDataItem, currentQuantity);
            }
        }

        private void Child_Update()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = ctx.CreateCommand())
                {
                    cmd.CommandText = @"-- einfach nur updaten
UPDATE 
    [dbo].[IndentBetterment]
SET
    [OrderedState] = @OrderedState,
    [ReceivedState] = @ReceivedState,
    [DeliveredState] = @DeliveredState
WHERE
    [IndentBetterment].[IndentBettermentId]= @IndentBettermentId";

                    cmd.CommandType = System.Data.CommandType.Text;

                    // The parameters map by name rather than order. DeliveredState receives the
                    // delivered-to-supplier state, and ReceivedState receives the
                    // delivered-from-supplier state.
                    cmd.Parameters.Add("IndentBettermentId", SqlType.BigInt).Value = this.ReadProperty<long>(IndentBettermentIdProperty);
                    cmd.Parameters.Add("OrderedState", SqlType.Int).Value = (int)this.ReadProperty<OrderStateEnum>(OrderStateProperty);
                    cmd.Parameters.Add("DeliveredState", SqlType.Int).Value = (int)this.ReadProperty<DeliveredToSupplierStateEnum>(DeliveredToSupplierStateProperty);
                    cmd.Parameters.Add("ReceivedState", SqlType.Int).Value = (int)this.ReadProperty<DeliveredFromSupplierStateEnum>(DeliveredFromSupplierStateProperty);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        #endregion

        private void CalculateDeliveredFromSupplierState(IndentManagerBettermentDataItem indentManagerBettermentDataItem, Quantity completeQuantity)
        {
            // For a current quantity of 100: to-order 100 gives Nothing, a sum of 0 gives
            // Complete, and to-order 30 plus ordered 20 gives Partial. The equality test runs
            // first, so a current quantity of 0 yields Nothing.
            var amount = indentManagerBettermentDataItem.BettermentQuantityToOrder + indentManagerBettermentDataItem.BettermentQuantityOrdered;
            if (amount == completeQuantity)
            {
                this.DeliveredFromSupplierState = DeliveredFromSupplierStateEnum.Nothing;
            }
            else if (amount.Amount == 0)
            {
                this.DeliveredFromSupplierState = DeliveredFromSupplierStateEnum.Complete;
            }
            else
            {
                this.DeliveredFromSupplierState = DeliveredFromSupplierStateEnum.Partial;
            }
        }

        private void CalculateDeliveredToSupplierState(IndentManagerBettermentDataItem indentManagerBettermentDataItem, Quantity completeQuantity)
        {
            // For a current quantity of 100: to-order 100 gives Nothing, and not-delivered and
            // to-order both 0 give Complete. To-order 0 with ordered and not-delivered both 40
            // gives Nothing; the same with not-delivered 10 gives Partial.
            if (indentManagerBettermentDataItem.BettermentQuantityToOrder == completeQuantity)
            {
                this.DeliveredToSupplierState = DeliveredToSupplierStateEnum.Nothing;
            }
            else if (indentManagerBettermentDataItem.BettermentQuantityNotDelivered.Amount == 0 && indentManagerBettermentDataItem.BettermentQuantityToOrder.Amount == 0)
            {
                this.DeliveredToSupplierState = DeliveredToSupplierStateEnum.Complete;
            }
            else if (indentManagerBettermentDataItem.BettermentQuantityNotDelivered == indentManagerBettermentDataItem.BettermentQuantityOrdered && indentManagerBettermentDataItem.BettermentQuantityNotDelivered.Amount != 0)
            {
                this.DeliveredToSupplierState = DeliveredToSupplierStateEnum.Nothing;
            }
            else
            {
                this.DeliveredToSupplierState = DeliveredToSupplierStateEnum.Partial;
            }
        }

        private void CalculateOrderState(IndentManagerBettermentDataItem indentManagerBettermentDataItem, Quantity completeQuantity)
        {
            // Zero is tested before equality, so a current quantity of 0 yields Complete. With a
            // current quantity of 100, to-order 100 gives Needed and 40 gives Partial.
            if (indentManagerBettermentDataItem.BettermentQuantityToOrder.Amount == 0)
            {
                this.OrderState = OrderStateEnum.Complete;
            }
            else if (indentManagerBettermentDataItem.BettermentQuantityToOrder == completeQuantity)
            {
                this.OrderState = OrderStateEnum.Needed;
            }
            else
            {
                this.OrderState = OrderStateEnum.Partial;
            }
        }

        #region calc state enums

        /// <summary>
        /// These numeric values are what Child_Update writes to the database, so changing them
        /// changes the stored data. Error is 1 in all three enums.
        /// </summary>
        private enum OrderStateEnum
        {
            Error = 1,
            Needed = 3,
            Partial = 4,
            Complete = 5,
        }

        private enum DeliveredToSupplierStateEnum
        {
            Error = 1,
            Nothing = 9,
            Partial = 10,
            Complete = 11,
        }

        private enum DeliveredFromSupplierStateEnum
        {
            Error = 1,
            Nothing = 15,
            Partial = 16,
            Complete = 17,
        }

        #endregion
    }
}
