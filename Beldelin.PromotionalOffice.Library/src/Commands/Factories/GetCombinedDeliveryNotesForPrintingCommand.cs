/*
 * Collects delivery notes by id and merges them into combined notes for printing. Notes whose post
 * and dispatch reference type and target id are the same are dropped as virtual. Notes sharing the
 * other four values are merged into one: positions move to the first such note and numbers are
 * joined with a slash. The merge pass repeats until the number of notes stops changing, and the
 * final list is copied into Result.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [Serializable]
    internal class GetCombinedDeliveryNotesForPrintingCommand : POCommandBase<GetCombinedDeliveryNotesForPrintingCommand>
    {
        /// <summary>
        /// Notes are loaded in this order, so the first id of each group becomes the target that
        /// receives the others.
        /// </summary>
        private readonly IList<long> lieferscheinIds;
        private List<Lieferschein> result;

        public GetCombinedDeliveryNotesForPrintingCommand(IList<long> lieferscheinIds)
        {
            this.lieferscheinIds = lieferscheinIds;
        }

        public List<Lieferschein> Result
        {
            get
            {
                return result;
            }
        }

        protected override void DataPortal_Execute()
        {
            // Holds the working lists shared between the passes below.
            var object4Print = new DeliveryNotesForPrintingObject();

            foreach (var lieferscheinId in lieferscheinIds)
            {
                // Loaded with the server-side getter because this code already runs inside the
                // data portal.
                var lieferschein = Lieferschein.GetByPrimaryIdOnServer(lieferscheinId);
                object4Print.resultLieferscheine.Add(lieferschein);
            }

            //wiederholt aufrufen, bis sich die Anzahl nicht mehr ändert
            int oldCount, count = 0;
            // Example: notes A, B and C, where B is virtual and C matches A. Pass one yields A
            // with C's positions and number "A/C", count 1 against old count 0; pass two finds
            // nothing more to merge, count stays 1 and the loop ends. If every note is virtual,
            // the first pass already returns 0 and the result is empty.
            do
            {
                //Liste ersetzen, damit nichts doppelt angelegt wird
                object4Print.parseOrders = object4Print.resultLieferscheine;
                object4Print.resultLieferscheine = new List<Lieferschein>();

                oldCount = count;
                count = CreatePrintList(object4Print);
            } while (oldCount != count);

            //lokale Resultset in eine Writable Collection kopieren
            result = new List<Lieferschein>();
            foreach (var lieferschein in object4Print.resultLieferscheine)
            {
                result.Add(lieferschein);
            }
        }

        /// <summary>
        /// Returns the number of notes left after one merge pass, which the caller uses as its stop
        /// condition.
        /// </summary>
        private static int CreatePrintList(DeliveryNotesForPrintingObject printingObject)
        {
            foreach (Lieferschein order in printingObject.parseOrders)
            {
                //Virtuelle Aufträge (die Verwendung als Lieferschein finden) weg filtern
                if (order.PostTargetId != order.DispatchTargetId || order.PostPrimaryReferenceType != order.DispatchPrimaryReferenceType)
                {
                    printingObject.AddItem(order);
                }
            }
            return printingObject.resultLieferscheine.Count;
        }

        /// <summary>
        /// Working state for one command run: parseOrders is the input of a pass,
        /// resultLieferscheine its output.
        /// </summary>
        internal class DeliveryNotesForPrintingObject
        {
            internal List<Lieferschein> resultLieferscheine = new List<Lieferschein>();
            internal List<Lieferschein> parseOrders = new List<Lieferschein>();

            /// <summary>
            /// The first matching target takes the source; when none matches, the source itself
            /// becomes a new target.
            /// </summary>
            internal void AddItem(Lieferschein source)
            {
                bool found = false;

                foreach (Lieferschein target in resultLieferscheine)
                {
                    found = TryToCombine(source, target);

                    if (found)
                    {
                        break;
                    }
                }

                if (found == false)
                {
                    // Wenn keine entsprechende Quelle gefunden wurde muss eine neue Quelle hinzugefügt werden
                    source.PrintOnly = true;
                    resultLieferscheine.Add(source);
                }
            }

            /// <summary>
            /// Matches on all four values, post and dispatch target id and reference type; null on
            /// either side counts as no match.
            /// </summary>
            private static bool TryToCombine(Lieferschein source, Lieferschein target)
            {
                if (source == null || target == null)
                {
                    return false;
                }

                if (source.PostTargetId == target.PostTargetId && source.PostPrimaryReferenceType == target.PostPrimaryReferenceType &&
                    source.DispatchTargetId == target.DispatchTargetId && source.DispatchPrimaryReferenceType == target.DispatchPrimaryReferenceType)
                {
                    CombineLieferscheineWithSameTargetAndSource(source, target);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The checks repeat the match rule, so a call with notes of different targets throws
            /// before anything is changed.
            /// </summary>
            private static void CombineLieferscheineWithSameTargetAndSource(Lieferschein source, Lieferschein target)
            {
                if (source == null)
                {
                    throw new ArgumentNullException("source");
                }

                if (target == null)
                {
                    throw new ArgumentNullException("target");
                }

                if (source.DispatchTargetId != target.DispatchTargetId || source.DispatchPrimaryReferenceType != target.DispatchPrimaryReferenceType)
                {
                    throw new InvalidOperationException("Ziel nicht identisch");
                }

                if (source.PostTargetId != target.PostTargetId || source.PostPrimaryReferenceType != target.PostPrimaryReferenceType)
                {
                    throw new InvalidOperationException("Quelle nicht identisch");
                }

                //all LieferscheinPositions
                foreach (LieferscheinPosition lieferscheinPosition in source.LieferscheinPositions)
                {
                    // The target gets every position of the source; the source itself is not put
                    // into the result list.
                    target.LieferscheinPositions.Add(lieferscheinPosition);
                }

                // Example: target "1001" merged with "1005" becomes "1001/1005", and a third merge
                // appends "/1010".
                target.LieferscheinNumberString = string.Format("{0}/{1}", target.LieferscheinNumberString, source.LieferscheinNumberString);
            }
        }
    }
}
