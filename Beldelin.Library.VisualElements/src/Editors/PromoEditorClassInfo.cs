/*
 * Registers and builds the custom lookup editor. The class info ties the name "PromoLookUpEdit" to
 * the editor, repository item and view info types and to a button-edit painter, and its three
 * factory methods each return a new instance.
 */
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors;
namespace Beldelin.Library.VisualElements.Editors
{
    public class PromoEditorClassInfo : EditorClassInfo
    {
        /// <summary>
        /// The constructor is internal; in the shown code it is called from
        /// PromoRepositoryItemLookUpEdit.RegisterPromoLookUpEdit.
        /// </summary>
        internal PromoEditorClassInfo()
            : base("PromoLookUpEdit", typeof(PromoLookUpEdit), typeof(PromoRepositoryItemLookUpEdit), typeof(PromoLookUpEditViewInfo), new ButtonEditPainter(), true)
        {
        }

        public override BaseEditViewInfo CreateViewInfo(RepositoryItem item)
        {
            return new PromoLookUpEditViewInfo(item);
        }

        public override BaseEdit CreateEditor()
        {
            return new PromoLookUpEdit();
        }

        public override RepositoryItem CreateRepositoryItem()
        {
            return new PromoRepositoryItemLookUpEdit();
        }
    }
}
