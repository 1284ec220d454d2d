using System;

namespace Beldelin.Library.VisualElements.Editors
{
    /// <summary>
    /// Carries which editing button of a MultiPromoLookUpEdit was clicked.
    /// </summary>
    public class PromoLookupButtonClickEventArgs : EventArgs
    {
        private readonly EditingMode mode;

        public PromoLookupButtonClickEventArgs(EditingMode mode)
        {
            this.mode = mode;
        }

        public EditingMode Mode
        {
            get { return mode; }
        }
    }
}
