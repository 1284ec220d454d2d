/*
 * Lists the connectable positions of one indent. It keeps each child's
 * QuantityToUseInAllConnections equal to the sum chosen for its order position across the whole
 * list.
 */
using System;
using System.Collections.Generic;

using Beldelin.PromotionalOffice.Common;
using Csla;
using System.ComponentModel;

namespace Beldelin.PromotionalOffice.Library.DialogModels.OrderPositionChanges
{
    /// <summary>
    /// Stellt eine Liste von ConnectablePosition zum speichern von verbundenen
    /// dbo.OrderPosition Datensätzen mit dem dbo.IndentPosition Datensatz
    /// </summary>
    [Serializable]
    public class ConnectablePositionList : BusinessBindingListBase<ConnectablePositionList, ConnectablePosition>
    {
        #region Properties

        private long _indentId;

        /// <summary>
        /// Die Id vom Indent EntityFramework Datensatz. Wird benötigt um beim Speichern der
        /// Liste die Verbindungen ebenfalls zu speichern
        /// </summary>
        internal long IndentId
        {
            get { return _indentId; }
            set { _indentId = value; }
        } 
        #endregion

        private bool _quantityCheckRunning;

        protected override void Child_PropertyChanged(object sender, PropertyChangedEventArgs e) {

            // The flag stops recursion when the assignments below raise change notifications that
            // reach this handler again; the base call still runs on each call.
            if (_quantityCheckRunning == false) {
                _quantityCheckRunning = true;
                // The first pass sums QuantityToUse per OrderPositionId with Quantity.SaveSum, and
                // the second pass writes each sum back. Example: children for id 7 in two
                // positions, with 3 and 2, both receive the combined value.
                var sums = new Dictionary<long, Quantity>();

                foreach (var connectablePosition in this) {
                    foreach (var child in connectablePosition.OrderPositions) {
                        if (!sums.ContainsKey(child.OrderPositionId)) {
                            sums.Add(child.OrderPositionId, child.QuantityToUse);
                        }
                        else {
                            sums[child.OrderPositionId] = Quantity.SaveSum(sums[child.OrderPositionId], child.QuantityToUse);
                        }
                    }
                }

                foreach (var connectablePosition in this) {
                    foreach (var child in connectablePosition.OrderPositions) {
                        // Every key exists, because the first pass visited the same children.
                        child.QuantityToUseInAllConnections = sums[child.OrderPositionId];
                    }
                }
                _quantityCheckRunning = false;
            }

            base.Child_PropertyChanged(sender, e);
        }
    }
}
