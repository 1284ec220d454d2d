/*
 * The input handler for PromoGridView. It adds nothing to GridHandler and only narrows the view
 * type.
 */
using DevExpress.XtraGrid.Views.Grid.Handler;

namespace Beldelin.Library.VisualElements.DataGrid
{
    public class PromoGridHandler : GridHandler
    {
        public PromoGridHandler(PromoGridView gridView)
            : base(gridView)
        {

        }


    }
}
