/*
 * A radio group item whose Description is stored as a key and translated on every read.
 */
using DevExpress.XtraEditors.Controls;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.Library.VisualElements.Editors
{
    public class TranslationRadioGroupItem : RadioGroupItem
    {
        public TranslationRadioGroupItem() : base()
        {            
        }
        public TranslationRadioGroupItem(object value, string description)
            : base(value, description)
        {
        }
        public override string Description
        {
            get {
                // Unlike the other translated controls, an empty description is passed to the
                // translator as well.
                return TranslatorClass.GetLanguageString(base.Description);
            }
            set
            {
                base.Description = value;
            }
        }
    }
}
