using Csla;
using Beldelin.PromotionalOffice.Common;
using System;

namespace Beldelin.PromotionalOffice.Library.DialogModels.OrderPositionChanges
{
    /// <summary>
    /// Stellt eine Liste von ConnectablePositionChild zum speichern von verbundenen
    /// dbo.OrderPosition Datensätzen mit dem dbo.IndentPosition Datensatz
    /// </summary>
    [Serializable]
    public class ConnectablePositionChildList : BusinessBindingListBase<ConnectablePositionChildList, ConnectablePositionChild>
    {

        #region Properties

        /// <summary>
        /// Gibt die Gesamtmenge wieder, welche gerade für alle Positionen zusammen freigegeben ist
        /// </summary>
        public Quantity TotalQuantitySelected
        {
            // Returns null for an empty list; otherwise adds all QuantityToUse values, e.g. 3 + 4
            // gives 7.
            get
            {
                Quantity q = null;
                foreach (var child in this) {
                    if (q == null) {
                        q = child.QuantityToUse;
                    }
                    else {
                        q += child.QuantityToUse;
                    }
                }
                return q;
            }
        } 
        #endregion
    }
}
