using System;
using System.Collections.Generic;
using Csla;
using Csla.Rules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptSimulationDialog
{
    /// <summary>
    ///  List of all positions used in the StockReceiptSimulationDialog
    /// </summary>
    [Serializable]
    public class StockReceiptSimulationDialogPositionList : DisposableBusinessListBase<StockReceiptSimulationDialogPositionList, StockReceiptSimulationDialogPositionItem>
    {
        /// <summary>Get an item by the indent position identifier.
        /// </summary>
        /// <param name="indentPositionId">Unique identifier for an item in the list.</param>
        public StockReceiptSimulationDialogPositionItem GetItemByIndentPositionId(long indentPositionId)
        {
            // Linear search that returns the first match. If two items share an id, later ones are
            // never returned.
            foreach (StockReceiptSimulationDialogPositionItem item in this)
            {
                if (item.IndentPositionId == indentPositionId)
                {
                    return item;
                }
            }
            
            // Returns null when no item has the id, so callers must check the result.
            return null;
        }
    }
}
