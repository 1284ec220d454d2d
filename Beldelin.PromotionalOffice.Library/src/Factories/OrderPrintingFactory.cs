/*
 * Builds the list of orders to print by merging orders that share an order target and post address
 * into combined printouts. GetPrintList loads each order and then repeatedly runs a merge pass
 * over the previous pass's result until the count stops changing. Each pass places orders whose
 * dispatch target differs from their order target first, and orders that dispatch to themselves
 * afterwards, so that the latter can be folded into an order already in the result. A merge
 * changes the receiving order: positions are added, order numbers are joined with a slash, buying
 * price totals are summed and the later wish delivery date is kept. Orders that are not merged are
 * marked PrintOnly.
 */
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Factories
{
    public class OrderPrintingFactory
    {
        /// <summary>
        /// The three lists hold the state of one pass: the result built so far, the pass input, and
        /// the self-dispatching orders whose placement is deferred.
        /// </summary>
        private List<Order> resultOrders = new List<Order>();
        private List<Order> parseOrders = new List<Order>();
        private List<Order> parseLaterOrders = new List<Order>();

        /// <summary>
        /// The private constructor means instances exist only inside GetPrintList.
        /// </summary>
        private OrderPrintingFactory()
        {
        }

        public static List<Order> GetPrintList(IEnumerable<long> orderIds)
        {
            var factory = new OrderPrintingFactory();

            foreach (var orderId in orderIds)
            {
                var order = Order.GetByPrimaryId(orderId);

                factory.resultOrders.Add(order);
            }

            // i holds the result count of the latest pass. Input of 5 orders might give 3 after
            // the first pass (0 differs from 3, so another pass runs) and 3 again after the second
            // (equal, so it stops). A non-empty input always runs at least two passes, and an
            // empty input stops after one.
            var i = 0;
            int previousCount;
            do
            {
                // The previous result becomes this pass's input, and fresh lists are used for the
                // output and the deferred orders.
                factory.parseOrders = factory.resultOrders;
                factory.resultOrders = new List<Order>();
                factory.parseLaterOrders = new List<Order>();
                previousCount = i;
                i = CreatePrintList(factory);
            }
            while (previousCount != i);

            return factory.resultOrders.ToList();
        }

        private static int CreatePrintList(OrderPrintingFactory factory)
        {
            foreach (var source in factory.parseOrders)
            {
                // Orders that dispatch to their own target are held back so that they are placed
                // after the others and can be merged into them.
                if (source.TargetId == source.DispatchTargetId &&
                    source.PrimaryReferenceType == source.DispatchPrimaryReferenceType)
                {
                    factory.parseLaterOrders.Add(source);
                    continue;
                }

                factory.AddItem(source);
            }

            foreach (var source in factory.parseLaterOrders)
            {
                factory.AddItem(source);
            }

            // The result count is returned so the caller can tell whether the pass merged
            // anything.
            return factory.resultOrders.Count;
        }

        private void AddItem(Order source)
        {
            var isAdded = false;

            // Result orders are tried in list order, and the first one that accepts the merge
            // absorbs the source.
            foreach (var target in this.resultOrders)
            {
                isAdded = TryToCombine(source, target);

                if (isAdded)
                {
                    break;
                }
            }

            if (isAdded != true)
            {
                // Orders that no existing result order absorbs go into the result marked
                // PrintOnly, and later orders can still merge into them.
                source.PrintOnly = true;
                this.resultOrders.Add(source);
            }
        }

        /// <summary>
        /// Order target and post address must match. A matching dispatch target and dispatch
        /// address leads to an append merge, a source that dispatches to itself leads to an insert
        /// merge, and every other case, including null input, returns false.
        /// </summary>
        private static bool TryToCombine(Order source, Order target)
        {
            if (source == null || target == null)
            {
                return false;
            }

            if (source.TargetId != target.TargetId || source.PrimaryReferenceType != target.PrimaryReferenceType)
            {
                return false;
            }

            if (source.Address.PostAddress.MainDataEquals(target.Address.PostAddress) != true)
            {

                return false;
            }

            if (source.DispatchTargetId == target.DispatchTargetId && source.DispatchPrimaryReferenceType == target.DispatchPrimaryReferenceType &&
                source.Address.DispatchAddress.MainDataEquals(target.Address.DispatchAddress))
            {
                CombineOrdersWithSameOrderTargetAndDispatchTarget(source, target);

                return true;
            }

            if (source.TargetId == source.DispatchTargetId && source.PrimaryReferenceType == source.DispatchPrimaryReferenceType)
            {
                var isValidCombination = CombineOrdersWithDirectDispatchToThemself(source, target);

                return isValidCombination;
            }

            return false;
        }

        /// <summary>
        /// All checks that can return false run before the target is modified, so a false result
        /// leaves the target unchanged. Mismatched targets throw, because TryToCombine is expected
        /// to have checked them already.
        /// </summary>
        private static bool CombineOrdersWithDirectDispatchToThemself(Order source, Order target)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException(nameof(source));
            }

            if (target == null)
            {
                throw new System.ArgumentNullException(nameof(target));
            }

            if (source.TargetId != target.TargetId || source.PrimaryReferenceType != target.PrimaryReferenceType)
            {
                throw new System.InvalidOperationException("Bestellziel nicht identisch");
            }

            if (source.TargetId != source.DispatchTargetId || source.PrimaryReferenceType != source.DispatchPrimaryReferenceType)
            {
                throw new System.InvalidOperationException("Ungültige zusammenstellung");
            }

            //Jede Position muss bei jeder Reservierung eine gleiche Position aufweisen
            foreach (var position in source.OrderPositions)
            {
                //Gibt es überhaupt eine Reservierung zu dieser position?
                if (position.OrderPositionReservations.Count == 0)
                {
                    //Keine Reservierung, keine Dispo für diese Position benötigt -> nicht kombinierbar
                    return false;
                }

                //In der ersten Reservierung dieser Position die Position des Dispositums holen
                var dispositumPosition = target.OrderPositions.GetItemByIndentPositionId(position.OrderPositionReservations[0].IndentPositionId);

                if (dispositumPosition == null)
                {
                    //Entspechende Position gibt es im Dispositum nicht
                    return false;
                }
            }

            //Sourcetarget vergleichen, falls ungleich target umbauen damit drauf muiss, sonst source da rauf
            if (source.SourceTargetId != target.SourceTargetId || source.SourcePrimaryReferenceType != target.SourcePrimaryReferenceType)
            {
                //Falls positionen nicht vom stockmaster sind, position bekommt stockmaster als source, sonst entfernen, damit stockmaster source wird
                if (target.SourcePrimaryReferenceType != PrimaryReferenceType.StockMasterData &&
                    target.SourceName != target.Address.PostAddress.CompanyName)
                {
                    // The old source name is copied onto each target position before the target's
                    // source is reset, so the positions keep showing where they came from.
                    foreach (var position in target.OrderPositions)
                    {
                        position.SourceName = target.SourceName;
                    }

                    target.SourcePrimaryReferenceType = PrimaryReferenceType.StockMasterData;
                    target.SourceTargetId = 0;
                    target.SourceName = string.Empty;
                }
                else
                {
                    // Otherwise the target's source is reset to stock master data without copying
                    // the name onto the positions.
                    target.SourcePrimaryReferenceType = PrimaryReferenceType.StockMasterData;
                    target.SourceTargetId = 0;
                    target.SourceName = string.Empty;
                }
            }

            //Positionen der zuquellenden eizufügen
            foreach (var position in source.OrderPositions)
            {
                //Position zur bestellten Position der Reservierung holen
                var dispositumPosition = target.OrderPositions.GetItemByIndentPositionId(position.OrderPositionReservations[0].IndentPositionId);
                //Auf welche der Positionen zeigt die Indentposition? -> An der gleichen Stelle die source einfügen
                var dispositumPositionIndex = target.OrderPositions.IndexOf(dispositumPosition);
                // Inserting at the matching position's index places the source position just
                // before it; with target positions [A, B] and a match on B, the result is [A, S,
                // B]. This relies on the check loop above having confirmed that a first
                // reservation and a match exist.
                target.OrderPositions.Insert(dispositumPositionIndex, position);
            }

            //Ordernummer anpassen
            target.OrderNumber = $"{target.OrderNumber}/{source.OrderNumber}";
            // The combined printout carries the sum of both totals, and the later of the two wish
            // delivery dates is kept below.
            target.BuyingPriceTotal += source.BuyingPriceTotal;

            if (source.WishDeliveryDate > target.WishDeliveryDate)
            {
                target.WishDeliveryDate = source.WishDeliveryDate;
            }

            return true;
        }

        /// <summary>
        /// Appends all source positions to the target. It throws on mismatched order or dispatch
        /// targets, which TryToCombine checks before calling it.
        /// </summary>
        private static void CombineOrdersWithSameOrderTargetAndDispatchTarget(Order source, Order target)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException(nameof(source));
            }

            if (target == null)
            {
                throw new System.ArgumentNullException(nameof(target));
            }

            if (source.TargetId != target.TargetId || source.PrimaryReferenceType != target.PrimaryReferenceType)
            {
                throw new System.InvalidOperationException("Bestellziel nicht identisch");
            }

            if (source.DispatchTargetId != target.DispatchTargetId || source.DispatchPrimaryReferenceType != target.DispatchPrimaryReferenceType)
            {
                throw new System.InvalidOperationException("Lieferziel nicht identisch");
            }

            //Sourcetarget vergleichen, falls ungleich target umbauen damit drauf muiss, sonst source da rauf
            if (source.SourceTargetId != target.SourceTargetId || source.SourcePrimaryReferenceType != target.SourcePrimaryReferenceType)
            {
                //Falls positionen nicht vom stockmaster sind, position bekommt stockmaster als source, sonst entfernen, damit stockmaster source wird
                if (target.SourcePrimaryReferenceType != PrimaryReferenceType.StockMasterData &&
                    target.SourceName != target.Address.PostAddress.CompanyName)
                {
                    // Unlike the self-dispatch merge, the target's source is changed only in this
                    // case; otherwise it stays as it was.
                    foreach (var position in target.OrderPositions)
                    {
                        position.SourceName = target.SourceName;
                    }

                    target.SourcePrimaryReferenceType = PrimaryReferenceType.StockMasterData;
                    target.SourceTargetId = 0;
                    target.SourceName = string.Empty;
                }
            }

            foreach (var position in source.OrderPositions)
            {
                target.OrderPositions.Add(position);

                // The last entry is the position just appended, and it receives the source order's
                // name when that name differs from both the target's company name and the target's
                // source name.
                if (source.SourceName != target.Address.PostAddress.CompanyName && target.SourceName != source.SourceName)
                {
                    target.OrderPositions[target.OrderPositions.Count - 1].SourceName = source.SourceName;
                }
            }

            // Example: order numbers 1001 and 1002 become "1001/1002".
            target.OrderNumber = $"{target.OrderNumber}/{source.OrderNumber}";
            target.BuyingPriceTotal += source.BuyingPriceTotal;

            if (source.WishDeliveryDate > target.WishDeliveryDate)
            {
                target.WishDeliveryDate = source.WishDeliveryDate;
            }
        }
    }
}
