using System;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog {
    /// <summary>
    /// Liste der Aufträge, auf denen
    /// ein Artikel/FarbeGoessenverbindung vorkommt.
    /// </summary>
    [Serializable]
    public class ArticleInfoDialogAdditionalInfoIndentList : DisposableBusinessListBase<ArticleInfoDialogAdditionalInfoIndentList, ArticleInfoDialogAdditionalInfoIndentItem> { }
}
