// Replacement for DevExpress written for this project: GridControl on
// System.Windows.Forms.DataGridView. It shows its main view: one grid row per item of DataSource,
// the view's columns, the cells' display text from the columns' DisplayFormat, and below an
// expanded master row the rows of its detail lists (LevelTree). Exports write the grid's text:
// ExportToText as CSV with its separator; the Excel and PDF exports write that text tab-separated,
// not real Excel or PDF files.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraGrid
{
    public enum ColumnFilterMode { Value, DisplayText }

    public enum ColumnSortMode { Default, Value, DisplayText }

    public class GridLevelNode
    {
        public BaseView LevelTemplate { get; set; }

        /// <summary>Name of the master item's property that holds the detail list.</summary>
        public string RelationName { get; set; }

        public DXCollection<GridLevelNode> Nodes { get; } = new DXCollection<GridLevelNode>();
    }

    /// <summary>The grid's navigator settings; the stand-in grid shows no navigator.</summary>
    public class GridControlNavigator : Control
    {
        public DefaultBoolean AllowHtmlTextInToolTip { get; set; }

        public NavigatorButtonsTextLocation TextLocation { get; set; }

        public string ToolTip { get; set; }

        public ToolTipIconType ToolTipIconType { get; set; }

        public string ToolTipTitle { get; set; }
    }

    /// <summary>What a grid row shows: a row of a view (item and row handle), or a detail caption.</summary>
    internal class GridRowInfo
    {
        public GridRowInfo(ColumnView view, int rowHandle, object row)
        {
            View = view;
            RowHandle = rowHandle;
            Row = row;
        }

        public ColumnView View { get; }

        public int RowHandle { get; }

        public object Row { get; }
    }

    /// <summary>
    /// The grid has no sort or filter of its own: the columns' SortMode and FilterMode are kept
    /// as given.
    /// </summary>
    public class GridControl : DataGridView
    {
        private readonly InfoCollection availableViews = new InfoCollection();
        private object dataSource;
        private IBindingList boundList;
        private BaseView mainView;
        private BaseView defaultView;
        private bool refreshing;
        private bool writingValue;

        public GridControl()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AutoGenerateColumns = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            RegisterAvailableViewsCore(availableViews);
            MainView = defaultView = CreateDefaultView();
        }

        [AttributeProvider(typeof(IListSource))]
        public new object DataSource
        {
            get { return dataSource; }
            set
            {
                if (boundList != null)
                    boundList.ListChanged -= OnListChanged;
                dataSource = value;
                boundList = ListBindingHelper.GetList(value) as IBindingList;
                if (boundList != null)
                    boundList.ListChanged += OnListChanged;
                RefreshData();
            }
        }

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                if (mainView == value)
                    return;
                // The view made by CreateDefaultView is dropped once another view takes its place.
                if (mainView != null && mainView == defaultView)
                {
                    defaultView = null;
                    mainView.Dispose();
                }
                mainView = value;
                if (value != null)
                    value.GridControl = this;
                RefreshData();
            }
        }

        public DXCollection<BaseView> ViewCollection { get; } = new DXCollection<BaseView>();

        public GridLevelNode LevelTree { get; } = new GridLevelNode();

        public GridControlNavigator EmbeddedNavigator { get; } = new GridControlNavigator();

        protected virtual void RegisterAvailableViewsCore(InfoCollection collection)
        {
            collection.Add(new GridInfoRegistrator());
        }

        protected virtual BaseView CreateDefaultView()
        {
            return CreateView("GridView");
        }

        public BaseView CreateView(string viewName)
        {
            return availableViews[viewName].CreateView(this);
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (!writingValue)
                RefreshData();
        }

        /// <summary>Builds the grid's columns and rows again from the main view and the data source.</summary>
        internal void RefreshData()
        {
            var view = mainView as ColumnView;
            if (refreshing || view == null || view.IsUpdating)
                return;
            refreshing = true;
            try
            {
                Rows.Clear();
                Columns.Clear();
                IList list = view.DataList;
                if (view.Columns.Count == 0 && list != null)
                    view.PopulateColumns(list);
                int columnCount = view.Columns.Count;
                foreach (GridLevelNode node in LevelTree.Nodes)
                {
                    var detailView = node.LevelTemplate as ColumnView;
                    if (detailView != null)
                        columnCount = Math.Max(columnCount, detailView.Columns.Count);
                }
                // Every column in the view's collection gets a grid column, because this stub has
                // no Visible or VisibleIndex setting. In DevExpress, a column added to Columns in
                // code stays hidden until it is made visible. The exports below also write every
                // column of the collection.
                for (int i = 0; i < columnCount; i++)
                {
                    GridColumn column = i < view.Columns.Count ? view.Columns[i] : null;
                    Columns.Add(new DataGridViewTextBoxColumn
                    {
                        HeaderText = column == null ? "" : column.GetCaption(),
                        Name = column?.Name ?? "",
                        SortMode = DataGridViewColumnSortMode.NotSortable,
                        MinimumWidth = Math.Max(2, column?.MinWidth ?? 0)
                    });
                }
                if (list == null || Columns.Count == 0)
                    return;
                var gridView = view as GridView;
                for (int rowHandle = 0; rowHandle < list.Count; rowHandle++)
                {
                    bool expanded = gridView != null && gridView.GetMasterRowExpanded(rowHandle);
                    AddRow(new GridRowInfo(view, rowHandle, list[rowHandle]), LevelTree.Nodes.Count == 0 ? "" : expanded ? "-" : "+");
                    if (expanded)
                        AddDetailRows(gridView, rowHandle, list[rowHandle]);
                }
            }
            finally
            {
                refreshing = false;
            }
        }

        private void AddRow(GridRowInfo info, string header)
        {
            var row = new DataGridViewRow { Tag = info };
            row.HeaderCell.Value = header;
            for (int i = 0; i < Columns.Count; i++)
            {
                GridColumn column = i < info.View.Columns.Count ? info.View.Columns[i] : null;
                PropertyDescriptor property = column?.GetProperty(info.Row);
                bool checkBox = property != null && property.PropertyType == typeof(bool)
                    && column.DisplayFormat.FormatType == FormatType.None;
                DataGridViewCell cell = checkBox ? new DataGridViewCheckBoxCell() : (DataGridViewCell)new DataGridViewTextBoxCell();
                cell.ValueType = property?.PropertyType ?? typeof(object);
                cell.Value = property?.GetValue(info.Row);
                row.Cells.Add(cell);
            }
            DataGridViewRow added = Rows[Rows.Add(row)];
            for (int i = 0; i < Columns.Count; i++)
            {
                GridColumn column = GetGridColumn(added.Index, i);
                PropertyDescriptor property = column?.GetProperty(info.Row);
                // Text from a custom format cannot be read back into a value.
                added.Cells[i].ReadOnly = property == null || property.IsReadOnly
                    || column.DisplayFormat.FormatType == FormatType.Custom;
            }
        }

        private void AddDetailRows(GridView view, int rowHandle, object row)
        {
            for (int relationIndex = 0; relationIndex < LevelTree.Nodes.Count; relationIndex++)
            {
                GridLevelNode node = LevelTree.Nodes[relationIndex];
                var detailView = node.LevelTemplate as ColumnView;
                var details = TypeDescriptor.GetProperties(row)[node.RelationName ?? ""]?.GetValue(row) as IEnumerable;
                if (detailView == null || details == null)
                    continue;
                // DevExpress shows these captions as tabs above a nested detail view. Here each
                // relation with details gets one read-only row instead, with its caption in the
                // first cell, and the detail items follow as plain grid rows.
                if (view.OptionsDetail.ShowDetailTabs)
                {
                    var captionRow = new DataGridViewRow();
                    captionRow.CreateCells(this, view.GetRelationDisplayCaption(rowHandle, relationIndex, node.RelationName));
                    Rows[Rows.Add(captionRow)].ReadOnly = true;
                }
                int detailHandle = 0;
                foreach (object detail in details)
                {
                    AddRow(new GridRowInfo(detailView, detailHandle++, detail), "");
                    Rows[Rows.Count - 1].DefaultCellStyle.BackColor = SystemColors.Info;
                }
            }
        }

        private GridColumn GetGridColumn(int rowIndex, int columnIndex)
        {
            var info = Rows[rowIndex].Tag as GridRowInfo;
            if (info == null || columnIndex < 0 || columnIndex >= info.View.Columns.Count)
                return null;
            return info.View.Columns[columnIndex];
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            GridColumn column = e.RowIndex < 0 ? null : GetGridColumn(e.RowIndex, e.ColumnIndex);
            if (column != null && Rows[e.RowIndex].Cells[e.ColumnIndex] is DataGridViewTextBoxCell)
            {
                e.Value = column.GetDisplayText(e.Value);
                e.FormattingApplied = true;
                switch (column.AppearanceCell.TextOptions.HAlignment)
                {
                    case HorzAlignment.Near: e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft; break;
                    case HorzAlignment.Center: e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter; break;
                    case HorzAlignment.Far: e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleRight; break;
                }
            }
            base.OnCellFormatting(e);
        }

        /// <summary>An edited cell writes its value into the row's item.</summary>
        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            GridColumn column = refreshing || e.RowIndex < 0 ? null : GetGridColumn(e.RowIndex, e.ColumnIndex);
            if (column != null)
            {
                object row = ((GridRowInfo)Rows[e.RowIndex].Tag).Row;
                writingValue = true;
                try
                {
                    column.GetProperty(row)?.SetValue(row, Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                }
                finally
                {
                    writingValue = false;
                }
            }
            base.OnCellValueChanged(e);
        }

        protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
        {
            // A check box hands its value on when clicked, not only when the cell is left.
            if (IsCurrentCellDirty && CurrentCell is DataGridViewCheckBoxCell)
                CommitEdit(DataGridViewDataErrorContexts.Commit);
            base.OnCurrentCellDirtyStateChanged(e);
        }

        /// <summary>A click on the row header of a master row opens or closes its details.</summary>
        protected override void OnRowHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnRowHeaderMouseClick(e);
            var info = e.RowIndex < 0 ? null : Rows[e.RowIndex].Tag as GridRowInfo;
            var view = mainView as GridView;
            if (info != null && view != null && info.View == view && LevelTree.Nodes.Count > 0)
                BeginInvoke(new Action(() => view.SetMasterRowExpanded(info.RowHandle, !view.GetMasterRowExpanded(info.RowHandle))));
        }

        #region Export

        // The stand-in writes the grid's text for every format: ExportToText writes it with the
        // given separator and encoding; the Excel and PDF exports write it tab-separated in UTF-8
        // under the chosen file name, not as real Excel or PDF files.

        public void ExportToXls(string filePath, XlsExportOptions options)
        {
            ExportText(filePath, "\t", Encoding.UTF8, options.TextExportMode);
        }

        public void ExportToXlsx(string filePath, XlsxExportOptions options)
        {
            ExportText(filePath, "\t", Encoding.UTF8, options.TextExportMode);
        }

        public void ExportToPdf(string filePath)
        {
            ExportText(filePath, "\t", Encoding.UTF8, TextExportMode.Text);
        }

        public void ExportToText(string filePath, TextExportOptions options)
        {
            ExportText(filePath, options.Separator, options.Encoding, TextExportMode.Text);
        }

        /// <summary>A header line with the captions, then one line per row of the main view.</summary>
        private void ExportText(string filePath, string separator, Encoding encoding, TextExportMode mode)
        {
            var view = mainView as ColumnView;
            using (var writer = new StreamWriter(filePath, false, encoding))
            {
                if (view == null)
                    return;
                writer.WriteLine(string.Join(separator, view.Columns.Select(c => Quote(c.GetCaption(), separator))));
                IList list = view.DataList;
                if (list == null)
                    return;
                foreach (object row in list)
                    writer.WriteLine(string.Join(separator, view.Columns.Select(c => Quote(c.GetExportText(row, mode), separator))));
            }
        }

        private static string Quote(string text, string separator)
        {
            if (text.Contains(separator) || text.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0)
                return "\"" + text.Replace("\"", "\"\"") + "\"";
            return text;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (boundList != null)
                    boundList.ListChanged -= OnListChanged;
                EmbeddedNavigator.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
