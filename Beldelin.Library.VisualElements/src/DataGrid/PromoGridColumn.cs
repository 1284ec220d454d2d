/*
 * A grid column whose Caption setter runs every assigned text through TranslatorClass, so captions
 * from the designer or from code show translated. SetCaptionWithoutTranslation stores text
 * unchanged, for captions that are already final.
 */
using System.ComponentModel;
using DevExpress.XtraGrid.Columns;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.Library.VisualElements.DataGrid
{
    public class PromoGridColumn : GridColumn
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Caption
        {
            get
            {
                return base.Caption;
            }
            set
            {
                base.Caption = TranslatorClass.GetLanguageString(value);
            }
        }

        public void SetCaptionWithoutTranslation(string caption)
        {
            base.Caption = caption;
        }
    }
}
