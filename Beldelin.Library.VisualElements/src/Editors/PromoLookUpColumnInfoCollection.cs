/*
 * Column collection that creates PromoLookUpColumnInfo items and, on every insert, translates the
 * caption of the column passed in and stores a PromoLookUpColumnInfo copy of it instead.
 */
using DevExpress.XtraEditors.Controls;
using Beldelin.PromotionalOffice.Library.Translation;
namespace Beldelin.Library.VisualElements.Editors
{
    public class PromoLookUpColumnInfoCollection : LookUpColumnInfoCollection
    {
        public override LookUpColumnInfo CreateColumn()
        {
            return new PromoLookUpColumnInfo();
        }

        protected override void OnInsert(int index, object value)
        {
            LookUpColumnInfo info = (LookUpColumnInfo)value;
            // The translated caption is written onto the caller's object before the copy is made.
            info.Caption = TranslatorClass.GetLanguageString(info.Caption);

            base.OnInsert(index, new PromoLookUpColumnInfo(info));
        }
    }
}
