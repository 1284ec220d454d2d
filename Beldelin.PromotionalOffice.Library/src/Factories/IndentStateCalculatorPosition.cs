/*
 * Derives three status values for one indent position (ordering, deliverability and delivery done)
 * from an IndentManagerPositionDataItem, and writes them back to the IndentPosition row. CreateBy
 * runs DataPortal_Fetch, which copies the id and quantities, wraps each manager betterment as a
 * child item and calls the three Calculate methods. CreateBy then marks the object dirty so that a
 * later Save reaches DataPortal_Update. The update writes the states and quantities, runs a stored
 * procedure for the same position and then saves the child betterments. Each calculation compares
 * quantities against the needed amount, IndentQuantity + IndentQuantityCorrection.
 */
using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using Beldelin.PromotionalOffice.DataLayer;
using System.Data.Common;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Factories
{
    /// <summary>
    /// *SAUBER* Berechnung das Status einer Indent-Position
    /// </summary>
    [Serializable]
    public class IndentStateCalculatorPosition : BusinessBase<IndentStateCalculatorPosition>
    {
        /// <summary>
        /// The state and quantity properties are private and are only assigned in DataPortal_Fetch;
        /// outside code affects them only through the save.
        /// </summary>
        private static readonly PropertyInfo<OrderStateEnum> OrderStateProperty = RegisterProperty<OrderStateEnum>(p => p.OrderState);

        private static readonly PropertyInfo<DeliveryStateEnum> DeliveryStateProperty = RegisterProperty<DeliveryStateEnum>(p => p.DeliveryState);

        private static readonly PropertyInfo<DeliveredStateEnum> DeliveredStateProperty = RegisterProperty<DeliveredStateEnum>(p => p.DeliveredState);

        private static readonly PropertyInfo<long> IndentPositionIdProperty = RegisterProperty<long>(p => p.IndentPositionId);

        private static readonly PropertyInfo<Quantity> CustomerQuantityDeliveredProperty = RegisterProperty<Quantity>(p => p.CustomerQuantityDelivered);

        private static readonly PropertyInfo<Quantity> ArticleQuantityOrderedProperty = RegisterProperty<Quantity>(p => p.ArticleQuantityOrdered);

        /// <summary>
        /// Registered as a child, so FieldManager.UpdateChildren in DataPortal_Update saves these
        /// betterment items after the position row.
        /// </summary>
        private static readonly PropertyInfo<IndentStateCalculatorBettermentList> IndentStateCalculatorBettermentsProperty = RegisterProperty<IndentStateCalculatorBettermentList>(p => p.IndentStateCalculatorBetterments, RelationshipTypes.Child);
        private IndentStateCalculatorPosition()
        {
            // Prevent direct creation
        }
        /// <summary>
        /// The numbers do not overlap across the three enums and are cast to int for the
        /// *PositionStateId columns, so renumbering a member changes what is stored.
        /// </summary>
        enum OrderStateEnum
        {
            Error = 1,
            NotNessasary = 2,
            Needed = 3,
            Partial = 4,
            Complete = 5
        };
        enum DeliveryStateEnum
        {
            Error = 1,
            Nothing = 6,
            Partial = 7,
            Complete = 8
        };
        enum DeliveredStateEnum
        {
            Error = 1,
            Nothing = 9,
            Partial = 10,
            Complete = 11
        };
        private OrderStateEnum OrderState
        {
            get { return GetProperty(OrderStateProperty); }
            set { SetProperty(OrderStateProperty, value); }
        }
        private DeliveryStateEnum DeliveryState
        {
            get { return GetProperty(DeliveryStateProperty); }
            set { SetProperty(DeliveryStateProperty, value); }
        }
        private DeliveredStateEnum DeliveredState
        {
            get { return GetProperty(DeliveredStateProperty); }
            set { SetProperty(DeliveredStateProperty, value); }
        }
        private Int64 IndentPositionId
        {
            get { return GetProperty(IndentPositionIdProperty); }
            set { SetProperty(IndentPositionIdProperty, value); }
        }
        private Quantity CustomerQuantityDelivered
        {
            get { return GetProperty(CustomerQuantityDeliveredProperty); }
            set { SetProperty(CustomerQuantityDeliveredProperty, value); }
        }
        private Quantity ArticleQuantityOrdered
        {
            get { return GetProperty(ArticleQuantityOrderedProperty); }
            set { SetProperty(ArticleQuantityOrderedProperty, value); }
        }
        
        private IndentStateCalculatorBettermentList IndentStateCalculatorBetterments
        {
            // The list is created empty on first read; LoadProperty is used, so creating it does
            // not go through SetProperty.
            get {
                if (!FieldManager.FieldExists(IndentStateCalculatorBettermentsProperty))
                {
                    LoadProperty(IndentStateCalculatorBettermentsProperty, IndentStateCalculatorBettermentList.CreateNew());
                }
                return GetProperty(IndentStateCalculatorBettermentsProperty); }
        }
        private void DataPortal_Fetch(IndentManagerPositionDataItem dataItem)
        {
            IndentPositionId = dataItem.IndentPositionId;

            CustomerQuantityDelivered = dataItem.CustomerQuantityDelivered;
            ArticleQuantityOrdered = dataItem.ArticleQuantityOrdered;

            // Every state starts at Error; each Calculate method below then assigns its own state
            // on every path through it.
            OrderState = OrderStateEnum.Error;
            DeliveryState = DeliveryStateEnum.Error;
            DeliveredState = DeliveredStateEnum.Error;

            foreach (var bettermentGroup in dataItem.ManagerBetterments)
            {
                IndentManagerBettermentDataItem bettermentDataItem = bettermentGroup;
                // Every child receives the same needed quantity, IndentQuantity +
                // IndentQuantityCorrection, e.g. 10 + (-2) = 8.
                IndentStateCalculatorBetterments.Add(IndentStateCalculatorBettermentItem.CreateBy(bettermentDataItem, dataItem.IndentQuantity + dataItem.IndentQuantityCorrection));
            }


            // The three calculations read only dataItem and each sets a different property, so
            // their order does not change the result.
            CalculatePositionOrderState(dataItem);
            CalculatePositionDeliveredState(dataItem);
            CalculatePositionDeliverableState(dataItem);
        }

        /// <summary>
        /// Decides OrderState by checking these cases in turn: all of the needed quantity missing,
        /// fully ordered, nothing missing, and otherwise partial; the first case that matches
        /// returns.
        /// </summary>
        private void CalculatePositionOrderState(IndentManagerPositionDataItem dataItem)
        {
            
            Quantity neededQuantity = dataItem.IndentQuantity + dataItem.IndentQuantityCorrection;

            //Berechnung ob die Position beschafft werden muss
            if (dataItem.ArticleQuantityMissing == neededQuantity)
            {
                // Example: with a need of 8 and 8 missing, the result is Needed.
                OrderState = OrderStateEnum.Needed;
                return;
            }

            //Berechnung ob die Position komplett Beschafft worden ist
            if (dataItem.ArticleQuantityOrdered == neededQuantity)
            {
                // Even when the full quantity is ordered, any betterment on the position keeps the
                // state at Partial.
                if (dataItem.ManagerBetterments.Count == 0)
                {
                    OrderState = OrderStateEnum.Complete;
                }
                else
                {
                    OrderState = OrderStateEnum.Partial;
                }
                return;
            }

            //Wenn noch nicht beschafft wurde, wird jetzt geschaut ob die Position nicht beschafft werden muss
            if (dataItem.ArticleQuantityMissing.Amount == 0)
            {
                if (dataItem.ManagerBetterments.Count == 0)
                {
                    // When nothing is missing, there are no betterments and nothing is ordered, a
                    // row linking an order position to this IndentManagerPositionDataId decides
                    // the state: no row gives NotNessasary, a row gives Complete.
                    if (dataItem.ArticleQuantityOrdered.Amount == 0)
                    {
                        GetValueFromTableCommand.GetValueFromTableCommandParameter linkOrderPositionIndentManagementDataParam = new GetValueFromTableCommand.GetValueFromTableCommandParameter("LinkOrderPositionIndentManagementData", "OrderPositionId", "IndentManagerPositionDataId", dataItem.IndentManagerPositionDataId);
                        List<System.Collections.Generic.Dictionary<string, object>> checkValue = GetValueFromTableCommand.Execute(linkOrderPositionIndentManagementDataParam);

                        if (checkValue.Count == 0)
                        {
                            OrderState = OrderStateEnum.NotNessasary;
                        }
                        else
                        {
                            OrderState = OrderStateEnum.Complete;
                        }
                    }
                    else
                    {
                        OrderState = OrderStateEnum.Complete;
                    }
                }
                else
                {
                    // Only non-null BettermentQuantityToOrder amounts are added; e.g. betterments
                    // with 3 and null give 3 and so Partial, while all null or zero gives
                    // Complete.
                    decimal bettermentSum = 0;
                    foreach (IndentManagerBettermentDataItem bettermentDataItem in dataItem.ManagerBetterments)
                    {
                        if (bettermentDataItem.BettermentQuantityToOrder != null)
                        {
                            bettermentSum += bettermentDataItem.BettermentQuantityToOrder.Amount;
                        }
                    }
                    if (bettermentSum == 0)
                    {
                        OrderState = OrderStateEnum.Complete;
                    }
                    else
                    {
                        OrderState = OrderStateEnum.Partial;
                    }
                }
                return;
            }

            
            // Reached when some but not all of the need is missing and the ordered amount differs
            // from the need, e.g. need 8, missing 3, ordered 5.
            OrderState = OrderStateEnum.Partial;
        }

        /// <summary>
        /// Compares what can still go out (packable + deliverable) with what is still owed (need
        /// minus delivered). Example: need 8 and delivered 2 leave 6 owed; packable 4 + deliverable
        /// 2 = 6 gives Complete, 4 gives Partial and 0 gives Nothing.
        /// </summary>
        private void CalculatePositionDeliverableState(IndentManagerPositionDataItem dataItem)
        {
            Quantity needed = dataItem.IndentQuantity + dataItem.IndentQuantityCorrection - dataItem.CustomerQuantityDelivered;
            Quantity possible = dataItem.CustomerQuantityPackable + dataItem.CustomerQuantityDeliverable;

            // Zero is checked first, so a position with nothing owed and nothing possible is
            // Nothing, not Complete.
            if (possible.Amount == 0)
            {
                DeliveryState = DeliveryStateEnum.Nothing;
            }
            else if (possible == needed)
            {
                DeliveryState = DeliveryStateEnum.Complete;
            }
            else if (possible.Amount != 0)
            {
                DeliveryState = DeliveryStateEnum.Partial;
            }
        }
        /// <summary>
        /// Delivery of the full need gives Complete; otherwise any delivered amount gives Partial
        /// and zero gives Nothing. E.g. for a need of 8, delivering 8 gives Complete, 3 gives
        /// Partial and 0 gives Nothing. A need of 0 with 0 delivered counts as Complete because
        /// equality is tested first.
        /// </summary>
        private void CalculatePositionDeliveredState(IndentManagerPositionDataItem dataItem)
        {
            Quantity indentQuantity = dataItem.IndentQuantity + dataItem.IndentQuantityCorrection;

            if (dataItem.CustomerQuantityDelivered == indentQuantity)
            {
                DeliveredState = DeliveredStateEnum.Complete;
                return;
            }

            if (dataItem.CustomerQuantityDelivered.Amount != 0)
            {
                DeliveredState = DeliveredStateEnum.Partial;
            }

            if (dataItem.CustomerQuantityDelivered.Amount == 0)
            {
                DeliveredState = DeliveredStateEnum.Nothing;
            }
        }
        /// <summary>
        /// Runs as one batch, the UPDATE and then the stored procedure for the same
        /// IndentPositionId, so the procedure sees the values just written.
        /// </summary>
        protected override void DataPortal_Update()
        {
            using (var connectionManager = Database.GetConnectionManager())
            {
                using (SqlCommand command = connectionManager.CreateCommand())
                {
                    command.CommandText = @"-- einfach nur updaten
UPDATE 
    [dbo].[IndentPosition]
SET
    [OrderPositionStateId] = @OrderPositionStateId,
    [DeliveryPositionStateId] = @DeliveryPositionStateId,
    [DeliveredPositionStateId] = @DeliveredPositionStateId,
    [DeliveredQuantityAmount] = @CustomerQuantityDeliveredAmount,
    [DeliveredQuantityUnit] = @CustomerQuantityDeliveredUnit,
    [OrderedQuantityAmount] = @ArticleQuantityOrderedAmount,
    [OrderedQuantityUnit] = @ArticleQuantityOrderedUnit
WHERE
    [IndentPosition].[IndentPositionId] = @IndentPositionId

EXECUTE _BerechnetStatusPosition_Update @IndentPositionId";

                    command.CommandType = System.Data.CommandType.Text;

                    command.Parameters.Add("IndentPositionId", SqlType.BigInt).Value = ReadProperty(IndentPositionIdProperty);

                    // The enum values are stored as their int numbers.
                    command.Parameters.Add("OrderPositionStateId", SqlType.Int).Value = (int)ReadProperty(OrderStateProperty);
                    command.Parameters.Add("DeliveryPositionStateId", SqlType.Int).Value = (int)ReadProperty(DeliveryStateProperty);
                    command.Parameters.Add("DeliveredPositionStateId", SqlType.Int).Value = (int)ReadProperty(DeliveredStateProperty);

                    // The private quantity properties are read inside BypassPropertyChecks, which
                    // skips CSLA's property checks on the getters.
                    using (BypassPropertyChecks)
                    {
                        // The prefix must match the SQL, which expects
                        // @CustomerQuantityDeliveredAmount and @CustomerQuantityDeliveredUnit (and
                        // likewise for ArticleQuantityOrdered).
                        QuantitySqlConverter.FillCommand(command, "CustomerQuantityDelivered", CustomerQuantityDelivered);

                        QuantitySqlConverter.FillCommand(command, "ArticleQuantityOrdered", ArticleQuantityOrdered);
                    }

                    command.ExecuteNonQuery();
                }
            }
            // The children are saved after the connection block has closed.
            FieldManager.UpdateChildren();
        }
        public static IndentStateCalculatorPosition CreateBy(IndentManagerPositionDataItem indentManagerPositionDataItem)
        {
            // A fetched object is not new, so after MarkDirty a Save takes the update path rather
            // than the insert path.
            IndentStateCalculatorPosition position = DataPortal.Fetch<IndentStateCalculatorPosition>(indentManagerPositionDataItem);
            position.MarkDirty();
            return position;
        }
    }
}
