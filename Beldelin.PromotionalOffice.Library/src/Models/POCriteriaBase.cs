using System;

namespace Beldelin.PromotionalOffice.Library.Models
{
    /// <summary>
    /// Base criteria for criteria classes.
    /// </summary>
    [Serializable]
    public class POCriteriaBase
    {
    }
}
