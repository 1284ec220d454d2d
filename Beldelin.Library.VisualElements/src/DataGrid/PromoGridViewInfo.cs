/*
 * Layout info for PromoGridView, built by PromoGridInfoRegistrator. It adds nothing to
 * GridViewInfo.
 */
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace Beldelin.Library.VisualElements.DataGrid
{
    public class PromoGridViewInfo : GridViewInfo
    {
        public PromoGridViewInfo(PromoGridView gridView)
            : base(gridView)
        {

        }
    }
}
