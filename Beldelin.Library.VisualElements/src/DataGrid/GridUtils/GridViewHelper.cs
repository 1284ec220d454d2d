using System;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
    public static class GridViewHelper
    {
        /// <summary>
        /// Liefert das aktuelle angeklickte BusinessObjekt aus einem DevEXpress GridView oder null falls nichts ausgewählt ist.
        /// </summary>
        /// <typeparam name="T">Das ANstelle von T Auszugebenden Typ in den Castet</typeparam>
        /// <param name="gridView">Das DevExpress GridView</param>
        public static T GetClickedRow<T>(GridView gridView)
        {
            if (gridView == null)
                throw new ArgumentNullException("gridView");

            T businessObject = default(T);

            // Uses the current mouse position, so this only makes sense from a mouse event
            // handler. Screen coordinates are converted to grid control coordinates.
            var clientPoint = gridView.GridControl.PointToClient(Control.MousePosition);
            GridHitInfo hitInfo = gridView.CalcHitInfo(clientPoint);
            // Anywhere outside a row yields default(T), which is null for reference types.
            if (hitInfo.InRow)
            {
                // Throws InvalidCastException when the row object is not a T.
                businessObject = (T) gridView.GetRow(hitInfo.RowHandle);
            }

            return businessObject;
        }
    }
}
