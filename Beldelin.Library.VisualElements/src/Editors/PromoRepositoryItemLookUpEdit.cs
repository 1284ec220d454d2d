/*
 * Repository item behind PromoLookUpEdit. It registers the editor class info in its static
 * constructor, supplies the custom view info and a column collection that translates captions, and
 * translates NullText whenever it is set.
 */
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Controls;
using Beldelin.PromotionalOffice.Library.Translation;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Registrator;
namespace Beldelin.Library.VisualElements.Editors
{
    public class PromoRepositoryItemLookUpEdit : RepositoryItemLookUpEdit
    {
        /// <summary>
        /// Must equal the name given in PromoEditorClassInfo, since both the editor and the
        /// repository item report it as their editor type name.
        /// </summary>
        internal static string EditTypeName = "PromoLookUpEdit";


        static PromoRepositoryItemLookUpEdit()
        {
            PromoRepositoryItemLookUpEdit.RegisterPromoLookUpEdit();
        }

        public PromoRepositoryItemLookUpEdit()
        {

        }

        internal static void RegisterPromoLookUpEdit()
        {
            EditorRegistrationInfo.Default.Editors.Add(new PromoEditorClassInfo());
        }

        public override BaseEditViewInfo CreateViewInfo()
        {
            return new PromoLookUpEditViewInfo(this);
        }

        protected override LookUpColumnInfoCollection CreateColumns()
        {
            return new PromoLookUpColumnInfoCollection();
        }

        public override string EditorTypeName
        {
            get
            {
                return EditTypeName;
            }
        }

        public override string NullText
        {
            get
            {
                return base.NullText;
            }
            set
            {
                // Null is stored as is; any other text is passed through the translator before the
                // base setter sees it.
                base.NullText = value == null ? null : TranslatorClass.GetLanguageString(value);
            }
        }

    }
}
