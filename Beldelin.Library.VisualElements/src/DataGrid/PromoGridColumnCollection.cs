/*
 * Makes the collection create PromoGridColumn instances, so columns added to a PromoGridView
 * translate their captions.
 */
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace Beldelin.Library.VisualElements.DataGrid
{
    public class PromoGridColumnCollection : GridColumnCollection
    {
        public PromoGridColumnCollection(ColumnView view) : base(view)
        {
        }

        protected override GridColumn CreateColumn()
        {
            return new PromoGridColumn();
        }
    }
}
