using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.GutschriftManagement
{
    /// <summary>
    /// Liste der Zahlungsarten die bei einer Gutschrift verwendet wird
    /// </summary>
    [Serializable]
    public class CreditNotePaymentModeList : AssignedPaymentModeList<CreditNotePaymentModeList, CreditNotePaymentMode>
    {
    }
}
