/*
 * A grid view that translates master-detail relation captions, creates its columns as
 * PromoGridColumn, and can expand every master row in one call. The constructor subscribes the
 * caption handler, and Dispose removes it when disposing.
 */
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.Library.VisualElements.DataGrid
{
    /// <summary>
    /// Custome GridView 
    /// </summary>
    public class PromoGridView : GridView
    {
        #region Constructors
        public PromoGridView()
            : this(null)
        {
        }

        /// <summary>
        /// Both constructors end here, so the caption handler is attached whether or not a control
        /// is given.
        /// </summary>
        public PromoGridView(GridControl control)
            : base(control)
        {
            MasterRowGetRelationDisplayCaption
                += PromoGridView_MasterRowGetRelationDisplayCaption;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Translate displaying details
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        void PromoGridView_MasterRowGetRelationDisplayCaption(object sender,
                MasterRowGetRelationNameEventArgs e)
        {
            // Replaces the shown relation caption with its translation. The text passed in is the
            // translation key.
            e.RelationName = TranslatorClass.GetLanguageString(e.RelationName);
        }

        protected override GridColumnCollection CreateColumnCollection()
        {
            // Every column this view creates goes through this collection and so becomes a
            // PromoGridColumn.
            return new PromoGridColumnCollection(this);
        }

        /// <summary>
        /// Handle Unsubscribe
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The handler is detached only on explicit disposal, before the base class releases
            // the view.
            if (disposing)
            {
                MasterRowGetRelationDisplayCaption
                    -= PromoGridView_MasterRowGetRelationDisplayCaption;
            }

            base.Dispose(disposing);
        }
        #endregion
        #region Extend Methodes

        /// <summary>
        /// Expand all currently Enabled gridRows
        /// </summary>
        public void ExpandAllRows()
        {
            // BeginUpdate batches redraws. The finally block ensures EndUpdate runs even if an
            // expansion throws, so the view is not left locked.
            BeginUpdate();
            try
            {
                // Data row handles run from 0 to DataRowCount - 1. Group rows have negative
                // handles, so this loop does not touch them.
                int count = DataRowCount;
                for (int i = 0; i < count; i++)
                {
                    SetMasterRowExpanded(i, true);
                }
            }           
            finally
            {
                EndUpdate();
            }
        }
        #endregion
    }
}
