namespace Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel {
    using System;
    
    
    /// <summary>
    /// This is a child business object.
    /// </summary>
    /// <completionlist cref="PossableSelectionItem"/>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="Chisel generated code.")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId="InsertRecord", Justification="Public API.")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification="Public API.")]
    [global::System.Serializable()]
    public partial class PossableSelectionItem : global::Csla.BusinessBase<PossableSelectionItem> {
        
    }
}
