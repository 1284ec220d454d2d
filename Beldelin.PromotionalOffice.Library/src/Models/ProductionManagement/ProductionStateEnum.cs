/*
 * Serializable production states in declared order, from ProductionUnsaved (0) to
 * ProductionFinished (3).
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.ProductionManagement
{
    [Serializable]
    public enum ProductionStateEnum
    {
        ProductionUnsaved,
        ProductionCreated,
        ProductionRunning,
        ProductionFinished
    }
    
}
