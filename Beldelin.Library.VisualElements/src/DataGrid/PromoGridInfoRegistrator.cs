/*
 * Tells a grid control how to build the view registered as "PromoGridView": the view itself, its
 * layout info and its input handler. PromoGridControl adds it while registering views. The info
 * and handler factories expect a PromoGridView.
 */
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.Handler;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace Beldelin.Library.VisualElements.DataGrid
{
    public class PromoGridInfoRegistrator : GridInfoRegistrator
    {
        public override string ViewName
        {
            // Must match the name PromoGridControl passes to CreateView for its default view.
            get { return "PromoGridView"; }
        }

        public override BaseView CreateView(GridControl grid)
        {
            return new PromoGridView(grid);
        }

        public override BaseViewInfo CreateViewInfo(BaseView view)
        {
            return new PromoGridViewInfo(view as PromoGridView);
        }

        public override BaseViewHandler CreateHandler(BaseView view)
        {
            return new PromoGridHandler(view as PromoGridView);
        }
    }
}
