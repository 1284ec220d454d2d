// Replacement for DevExpress written for this project: the grid views, columns and view
// registration the parts call. A view holds the columns and the rows' state; its GridControl
// (a DataGridView) shows it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.Handler;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.Handler;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedCell, ShowForFocusedRow, ShowOnlyInEditor }

    public abstract class BaseView : Component, ISupportInitialize
    {
        private int updateCount;

        public GridControl GridControl { get; set; }

        public string Name { get; set; }

        internal bool IsUpdating
        {
            get { return updateCount > 0; }
        }

        /// <summary>Changes between BeginUpdate and EndUpdate reach the grid once, at EndUpdate.</summary>
        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            if (updateCount > 0)
                updateCount--;
            Refresh();
        }

        internal void Refresh()
        {
            if (GridControl != null && GridControl.MainView == this)
                GridControl.RefreshData();
        }

        void ISupportInitialize.BeginInit()
        {
            BeginUpdate();
        }

        void ISupportInitialize.EndInit()
        {
            EndUpdate();
        }
    }

    public abstract class ColumnView : BaseView
    {
        private GridColumnCollection columns;

        public GridColumnCollection Columns
        {
            get { return columns ?? (columns = CreateColumnCollection()); }
        }

        protected virtual GridColumnCollection CreateColumnCollection()
        {
            return new GridColumnCollection(this);
        }

        /// <summary>The rows of the data source; only the grid's main view has rows.</summary>
        internal IList DataList
        {
            get
            {
                if (GridControl == null || GridControl.MainView != this)
                    return null;
                return ListBindingHelper.GetList(GridControl.DataSource) as IList;
            }
        }

        public int DataRowCount
        {
            get { return DataList?.Count ?? 0; }
        }

        public object GetRow(int rowHandle)
        {
            IList list = DataList;
            return list != null && rowHandle >= 0 && rowHandle < list.Count ? list[rowHandle] : null;
        }

        /// <summary>
        /// A view without columns gets one column for each property the rows show (the grid calls
        /// this while it builds its rows).
        /// </summary>
        internal void PopulateColumns(IList list)
        {
            foreach (PropertyDescriptor property in ListBindingHelper.GetListItemProperties(list))
            {
                if (!property.IsBrowsable || (property.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(property.PropertyType)))
                    continue;
                GridColumn column = Columns.CreateColumn();
                column.FieldName = property.Name;
                column.Caption = property.DisplayName;
                Columns.Add(column);
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base.ViewInfo
{
    public class BaseViewInfo
    {
        public BaseViewInfo(BaseView view)
        {
            View = view;
        }

        public BaseView View { get; }
    }
}

namespace DevExpress.XtraGrid.Views.Base.Handler
{
    public class BaseViewHandler
    {
        public BaseViewHandler(BaseView view)
        {
            View = view;
        }

        public BaseView View { get; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsDetail
    {
        public bool ShowDetailTabs { get; set; } = true;
    }

    public delegate void MasterRowGetRelationNameEventHandler(object sender, MasterRowGetRelationNameEventArgs e);

    public class MasterRowGetRelationNameEventArgs : EventArgs
    {
        public MasterRowGetRelationNameEventArgs(int rowHandle, int relationIndex, string relationName)
        {
            RowHandle = rowHandle;
            RelationIndex = relationIndex;
            RelationName = relationName;
        }

        public int RowHandle { get; }

        public int RelationIndex { get; }

        public string RelationName { get; set; }
    }

    public class GridView : ColumnView
    {
        private readonly HashSet<int> expandedRows = new HashSet<int>();

        public GridView(GridControl grid)
        {
            GridControl = grid;
        }

        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();

        /// <summary>Asks for the caption shown above a master row's detail rows (with ShowDetailTabs).</summary>
        public event MasterRowGetRelationNameEventHandler MasterRowGetRelationDisplayCaption;

        /// <summary>
        /// Expanding or collapsing here raises no MasterRowExpanding or MasterRowExpanded events,
        /// unlike DevExpress. The state is kept per row handle and goes straight to a grid refresh.
        /// </summary>
        public void SetMasterRowExpanded(int rowHandle, bool expand)
        {
            if (expand ? expandedRows.Add(rowHandle) : expandedRows.Remove(rowHandle))
                Refresh();
        }

        /// <summary>
        /// Internal in this stub, whereas DevExpress makes GetMasterRowExpanded public on GridView.
        /// </summary>
        internal bool GetMasterRowExpanded(int rowHandle)
        {
            return expandedRows.Contains(rowHandle);
        }

        internal string GetRelationDisplayCaption(int rowHandle, int relationIndex, string relationName)
        {
            var e = new MasterRowGetRelationNameEventArgs(rowHandle, relationIndex, relationName);
            MasterRowGetRelationDisplayCaption?.Invoke(this, e);
            return e.RelationName;
        }

        /// <summary>The row under a point given in the grid control's client coordinates.</summary>
        public GridHitInfo CalcHitInfo(Point pt)
        {
            // Only InRow and RowHandle are filled here. DevExpress also reports the column and the
            // kind of element under the point. Rows of detail views and caption rows give InRow
            // false for the main view.
            var hitInfo = new GridHitInfo();
            if (GridControl != null)
            {
                DataGridView.HitTestInfo hit = GridControl.HitTest(pt.X, pt.Y);
                var info = hit.RowIndex < 0 ? null : GridControl.Rows[hit.RowIndex].Tag as GridRowInfo;
                if (info != null && info.View == this)
                {
                    hitInfo.InRow = true;
                    hitInfo.RowHandle = info.RowHandle;
                }
            }
            return hitInfo;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridHitInfo
    {
        public bool InRow { get; internal set; }

        public int RowHandle { get; internal set; } = int.MinValue;
    }

    public class GridViewInfo : BaseViewInfo
    {
        public GridViewInfo(GridView view) : base(view)
        {
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.Handler
{
    public class GridHandler : BaseViewHandler
    {
        public GridHandler(GridView view) : base(view)
        {
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn : Component
    {
        private string caption = "";
        private string fieldName = "";

        public virtual string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                View?.Refresh();
            }
        }

        public string FieldName
        {
            get { return fieldName; }
            set
            {
                fieldName = value;
                View?.Refresh();
            }
        }

        public string Name { get; set; }

        public FormatInfo DisplayFormat { get; } = new FormatInfo();

        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();

        public ColumnFilterMode FilterMode { get; set; }

        public ColumnSortMode SortMode { get; set; }

        /// <summary>The column's editor; the grid shows text cells, its ExportMode steers the exports.</summary>
        public RepositoryItem ColumnEdit { get; set; }

        public ShowButtonModeEnum ShowButtonMode { get; set; }

        public int MinWidth { get; set; }

        internal ColumnView View { get; set; }

        internal string GetCaption()
        {
            return string.IsNullOrEmpty(Caption) ? FieldName : Caption;
        }

        internal PropertyDescriptor GetProperty(object row)
        {
            return row == null ? null : TypeDescriptor.GetProperties(row)[FieldName ?? ""];
        }

        internal string GetDisplayText(object value)
        {
            return DisplayFormat.GetDisplayText(value);
        }

        /// <summary>The value's text for ExportMode.Value (or TextExportMode.Value), else the display text.</summary>
        internal string GetExportText(object row, TextExportMode mode)
        {
            object value = GetProperty(row)?.GetValue(row);
            ExportMode exportMode = ColumnEdit?.ExportMode ?? ExportMode.Default;
            bool asValue = exportMode == ExportMode.Value || (exportMode == ExportMode.Default && mode == TextExportMode.Value);
            return asValue ? Convert.ToString(value, CultureInfo.CurrentCulture) : GetDisplayText(value);
        }
    }

    public class GridColumnCollection : DXCollection<GridColumn>
    {
        private readonly ColumnView view;

        public GridColumnCollection(ColumnView view)
        {
            this.view = view;
        }

        /// <summary>Makes the columns the view creates itself.</summary>
        protected internal virtual GridColumn CreateColumn()
        {
            return new GridColumn();
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            item.View = view;
            base.InsertItem(index, item);
        }

        protected override void OnChanged()
        {
            base.OnChanged();
            view.Refresh();
        }
    }
}

namespace DevExpress.XtraGrid.Registrator
{
    /// <summary>Makes a kind of view, by name; the grid creates its views through these.</summary>
    public class GridInfoRegistrator
    {
        public virtual string ViewName
        {
            get { return "GridView"; }
        }

        public virtual BaseView CreateView(GridControl grid)
        {
            return new GridView(grid);
        }

        public virtual BaseViewInfo CreateViewInfo(BaseView view)
        {
            return new GridViewInfo(view as GridView);
        }

        public virtual BaseViewHandler CreateHandler(BaseView view)
        {
            return new GridHandler(view as GridView);
        }
    }

    public class InfoCollection : DXCollection<GridInfoRegistrator>
    {
        public GridInfoRegistrator this[string viewName]
        {
            get { return this.LastOrDefault(registrator => registrator.ViewName == viewName); }
        }
    }
}
