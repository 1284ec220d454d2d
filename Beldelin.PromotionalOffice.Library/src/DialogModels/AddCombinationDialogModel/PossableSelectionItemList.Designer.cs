namespace Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel {
    using System;
    
    
    /// <summary>
    /// This is a collection of <see cref="PossableSelectionItem"/> objects.
    /// </summary>
    [global::System.Serializable()]
    public partial class PossableSelectionItemList : global::Csla.BusinessBindingListBase<PossableSelectionItemList, PossableSelectionItem> {
        
    }
}
