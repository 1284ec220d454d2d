/*
 * Serializable article text kinds with explicit values 1 to 10. No member has the value 0, so a
 * default ArticleTextType value matches no named member.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable()]
    public enum ArticleTextType
    {
        ArticleName = 1,
        ArticleDescription = 2,
        SupplierText = 3,
        InternText = 4,
        TenderPositionText = 5,
        IndentConfirmationText = 6,
        PackingListInvoiceText = 7,
        WebshopDescription = 8,
        Undefined1 = 9,
        Undefined2 = 10
    }
}
