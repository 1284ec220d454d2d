/*
 * Turns numeric user ids in grid and pivot columns into user names by looking them up in a cached
 * agent list. The class is both the format provider and the custom formatter, so DevExpress calls
 * Format with each cell value. When an id is not in the list, the list is fetched again once and
 * the lookup is retried. The static HandleColumn overloads attach a new instance to a column, then
 * set filtering and sorting to use the shown names and export to use the raw value.
 */
using System;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraPivotGrid;
using Beldelin.PromotionalOffice.Library.Models.Lists;

namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
    public class AgentFormatProvider : IFormatProvider, ICustomFormatter
    {
        private readonly UserListMode _userListMode;
        /// <summary>
        /// Searched by every Format call. It is filled by LoadList in the one-argument constructor,
        /// and replaced by LoadList after any lookup miss.
        /// </summary>
        private AgentList _userList;

        public AgentFormatProvider(UserListMode userListMode)
        {
            _userListMode = userListMode;
            LoadList();
        }

        /// <summary>
        /// Takes the caller's list without fetching. It must not be null, because Format searches
        /// it before any reload.
        /// </summary>
        public AgentFormatProvider(UserListMode userListMode, AgentList userList)
        {
            _userListMode = userListMode;
            _userList = userList;
        }

        private void LoadList()
        {
            // Fetches a fresh list for the mode given at construction. A later miss therefore also
            // swaps a caller-supplied list for a fetched one.
            _userList = AgentList.GetList(_userListMode);
        }

        public object GetFormat(Type formatType)
        {
            // Returns itself for any requested type, so the grid always finds this object as its
            // ICustomFormatter.
            return this;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg == null)
                return string.Empty;

            try
            {
                // The unboxing cast only accepts a boxed long. A boxed int 5 throws
                // InvalidCastException and is shown as "5" by the catch below.
                var userId = (long)arg;

                // An id of 0 is shown as an empty cell, the same as null.
                if (userId == 0)
                    return string.Empty;

                // SingleOrDefault throws InvalidOperationException if two entries share the id.
                // That exception is not caught here.
                AgentInfoItem user = _userList.SingleOrDefault(c => c.UserId == userId);
                if (user == null)
                {
                    // One reload and retry per miss. If the second lookup also misses, the cell is
                    // empty; every later miss on that id repeats the fetch.
                    LoadList();
                    user = _userList.SingleOrDefault(c => c.UserId == userId);
                }

                if (user == null)
                    return string.Empty;

                return user.UserName;
            }
            catch (InvalidCastException)
            {
                // Values that are not longs, such as strings, are shown as their plain text.
                return arg.ToString();
            }
        }

        #region Additional methods

        public static void HandleColumn(GridColumn column, UserListMode userListMode = UserListMode.All)
        {
            // set translator function
            column.DisplayFormat.FormatType = FormatType.Custom;
            // A new provider per call, so each column loads its own list at setup time.
            column.DisplayFormat.Format = new AgentFormatProvider(userListMode);

            // enable filter by display text
            column.FilterMode = DevExpress.XtraGrid.ColumnFilterMode.DisplayText;

            // set cell alignment to "near"
            column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;

            // A text editor is added only when none exists, so that ExportMode can be set. Export
            // then writes the id rather than the name.
            if (column.ColumnEdit == null)
                column.ColumnEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            column.ColumnEdit.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.Value;
            // Sorting uses the resolved names, matching the display-text filter above.
            column.SortMode = DevExpress.XtraGrid.ColumnSortMode.DisplayText;
        }

        public static void HandleColumn(GridColumn column, UserListMode userListMode, AgentList initialAgentList)
        {
            // set translator function
            column.DisplayFormat.FormatType = FormatType.Custom;
            // All columns set up with the same initialAgentList share that one list until a miss
            // replaces it.
            column.DisplayFormat.Format = new AgentFormatProvider(userListMode, initialAgentList);

            // enable filter by display text
            column.FilterMode = DevExpress.XtraGrid.ColumnFilterMode.DisplayText;

            // set cell alignment to "near"
            column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;

            if (column.ColumnEdit == null)
                column.ColumnEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            column.ColumnEdit.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.Value;
            column.SortMode = DevExpress.XtraGrid.ColumnSortMode.DisplayText;
        }

        public static void HandleColumn(PivotGridField column, UserListMode userListMode = UserListMode.All)
        {
            column.CellFormat.FormatType = FormatType.Custom;
            // Cell and value formats get two separate providers, so this overload fetches the list
            // twice.
            column.CellFormat.Format = new AgentFormatProvider(userListMode);
            column.ValueFormat.FormatType = FormatType.Custom;
            column.ValueFormat.Format = new AgentFormatProvider(userListMode);
            column.SortMode = PivotSortMode.DisplayText;

            if (column.FieldEdit == null)
                column.FieldEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            column.FieldEdit.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.Value;
        }

        public static void HandleColumn(PivotGridField column, UserListMode userListMode, AgentList initialAgentList)
        {
            column.CellFormat.FormatType = FormatType.Custom;
            column.CellFormat.Format = new AgentFormatProvider(userListMode, initialAgentList);
            column.ValueFormat.FormatType = FormatType.Custom;
            // Both providers share the caller's list, so nothing is fetched during setup.
            column.ValueFormat.Format = new AgentFormatProvider(userListMode, initialAgentList);
            column.SortMode = PivotSortMode.DisplayText;

            if (column.FieldEdit == null)
                column.FieldEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            column.FieldEdit.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.Value;
        }
        #endregion
    }
}
