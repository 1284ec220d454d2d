/*
 * View info for the custom lookup editor; it passes the repository item to LookUpEditViewInfo
 * unchanged.
 */
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
namespace Beldelin.Library.VisualElements.Editors
{
    public class PromoLookUpEditViewInfo : LookUpEditViewInfo
    {
        public PromoLookUpEditViewInfo(RepositoryItem item)
            : base(item)
        {

        }
    }
}
