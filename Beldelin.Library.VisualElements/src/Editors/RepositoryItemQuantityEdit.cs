/*
 * Repository item for QuantityEdit that turns a Quantity edit value into its decimal amount for
 * display and back again, keeping the unit from the editor's stored Quantity. After each change it
 * relabels the second button with the unit name and sets Precision and a fixed-point mask from the
 * unit's allowed decimals. A glyph button opens a popup menu listing the units of the same unit
 * type, and picking one sets EditValue to the converted Quantity, which runs the same relabelling.
 * HandleColumn attaches a configured instance to a grid or tree list column.
 */
using System.ComponentModel;
using System.Drawing;
using Beldelin.PromotionalOffice.Common;
using DevExpress.Utils;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Controls;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.ViewInfo;
using System.Globalization;
using DevExpress.XtraEditors.Repository;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Drawing;
namespace Beldelin.Library.VisualElements.Editors
{
    public class RepositoryItemQuantityEdit : RepositoryItemCalcEdit
    {
        internal const string MyQuantityEditName = "QuantityEdit";

        static RepositoryItemQuantityEdit()
        {
            RegisterQuantityEdit();
        }

        /// <summary>
        /// InitializeComponent must run first because the popup menu it creates is used by
        /// CloseUnitMenu, which UpdateVisual calls.
        /// </summary>
        public RepositoryItemQuantityEdit()
        {
            InitializeComponent();

            ParseEditValue += OnParseEditValue;
            FormatEditValue += OnFormatEditValue;
            EditValueChanged += OnEditValueChanged;
            EditValueChanging += OnEditValueChanging;
        }

        /// <summary>
        /// Null and empty text are rejected, so clearing the editor keeps the previous value
        /// instead of losing the Quantity.
        /// </summary>
        private void OnEditValueChanging(object sender, ChangingEventArgs changingEventArgs)
        {
            if (changingEventArgs.NewValue == null)
            {
                changingEventArgs.Cancel = true;
            }

            if (changingEventArgs.NewValue is string && string.IsNullOrEmpty((string)changingEventArgs.NewValue))
            {
                changingEventArgs.Cancel = true;
            }
        }

        /// <summary>
        /// Only a Quantity value refreshes the visuals; a plain number leaves the button caption
        /// and mask as they are.
        /// </summary>
        private void OnEditValueChanged(object sender, System.EventArgs eventArgs)
        {
            var quantityEdit = sender as QuantityEdit;
            if (quantityEdit != null)
            {
                var quantity = quantityEdit.EditValue as Quantity;
                if (quantity == null)
                {
                    return;
                }
                UpdateVisual(quantity);
            }
        }

        /// <summary>
        /// Display direction: a Quantity of 12.5 kg shows as 12.5 in the text box, and the whole
        /// Quantity is kept on the editor so the unit can be restored when parsing.
        /// </summary>
        private void OnFormatEditValue(object sender, ConvertEditValueEventArgs convertEditValueEventArgs)
        {
            var quantityEdit = sender as QuantityEdit;
            if (quantityEdit != null && convertEditValueEventArgs.Value is Quantity)
            {
                var quantity = convertEditValueEventArgs.Value as Quantity;
                convertEditValueEventArgs.Value = quantity.Amount;
                quantityEdit.Quantity = quantity;
                UpdateVisual(quantityEdit.Quantity);
                convertEditValueEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// Input direction: without a stored Quantity there is no unit to attach, so the value is
        /// left to the default parsing.
        /// </summary>
        private void OnParseEditValue(object sender, ConvertEditValueEventArgs convertEditValueEventArgs)
        {
            var quantityEdit = sender as QuantityEdit;
            if (quantityEdit != null)
            {
                if (quantityEdit.Quantity == null)
                {
                    return;
                }

                // With a stored Quantity in litres, a decimal 3 becomes a new Quantity of 3
                // litres. Value is then a Quantity, so the last branch below also matches and
                // stores that same object again.
                if (convertEditValueEventArgs.Value is decimal)
                {
                    convertEditValueEventArgs.Handled = true;
                    quantityEdit.Quantity = new Quantity((decimal)convertEditValueEventArgs.Value, quantityEdit.Quantity.Unit);
                    convertEditValueEventArgs.Value = quantityEdit.Quantity;
                }

                if (convertEditValueEventArgs.Value is string)
                {
                    convertEditValueEventArgs.Handled = true;
                    // Strings are parsed with the current culture, so the decimal separator
                    // matches the user's locale. Text that is not a number throws here.
                    quantityEdit.Quantity = new Quantity(decimal.Parse((string)convertEditValueEventArgs.Value, CultureInfo.CurrentCulture), quantityEdit.Quantity.Unit);
                    convertEditValueEventArgs.Value = quantityEdit.Quantity;
                }

                // Handles a Quantity assigned directly, which replaces the stored one, including
                // its unit.
                if (convertEditValueEventArgs.Value is Quantity)
                {
                    convertEditValueEventArgs.Handled = true;
                    quantityEdit.Quantity = convertEditValueEventArgs.Value as Quantity;
                    convertEditValueEventArgs.Value = quantityEdit.Quantity;
                }

            }
        }

        /// <summary>
        /// Null is ignored, so callers may pass an editor's Quantity before one has been set.
        /// </summary>
        internal void UpdateVisual(Quantity quantity)
        {
            if (quantity == null)
            {
                return;
            }
            CloseUnitMenu();

            // The unit caption goes on the second button only when exactly two buttons exist; with
            // any other count the caption is left unchanged.
            if (Buttons.Count == 2)
            {
                Buttons[1].Caption = quantity.Unit.Name;
            }

            int decimals = CalcMaxNumberOfDecimals(quantity);
            if (this.Precision != decimals)
            {
                this.Precision = decimals;
            }

            // With 3 allowed decimals the mask becomes "f3", a fixed-point numeric mask with three
            // digits after the separator.
            this.Mask.EditMask = "f" + decimals;
        }

        private int CalcMaxNumberOfDecimals(Quantity quantity)
        {
            return UnitRepository.GetMaxnumberOfDecimals(quantity.Unit);
        }

        [Browsable(false)]
        public override string EditorTypeName
        {
            get
            {
                return MyQuantityEditName;
            }
        }

        /// <summary>
        /// Maps the name "QuantityEdit" to this repository item, QuantityEdit, and the button-edit
        /// view info and painter; both static constructors call it.
        /// </summary>
        public static void RegisterQuantityEdit()
        {
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(MyQuantityEditName, typeof(QuantityEdit),
                typeof(RepositoryItemQuantityEdit), typeof(ButtonEditViewInfo), new ButtonEditPainter(), true,
                EditImageIndexes.ButtonEdit));
        }

        /// <summary>
        /// After the base default button, adds a glyph button captioned "TT" that UpdateVisual
        /// later relabels with the unit name, and subscribes to ButtonPressed so that glyph buttons
        /// open the unit menu.
        /// </summary>
        public override void CreateDefaultButton()
        {
            base.CreateDefaultButton();
            EditorButton button = new EditorButton()
            {
                IsDefaultButton = true,
                Kind = ButtonPredefines.Glyph,
                Caption = "TT"
            };
            Buttons.Add(button);
            ButtonPressed += OnButtonPressed;
        }

        /// <summary>
        /// Only glyph buttons react; other kinds keep their default behaviour.
        /// </summary>
        private void OnButtonPressed(object sender, ButtonPressedEventArgs buttonPressedEventArgs)
        {
            if (buttonPressedEventArgs.Button.Kind == ButtonPredefines.Glyph)
            {
                QuantityEdit quantityEdit = sender as QuantityEdit;
                if (quantityEdit != null)
                {
                    ButtonEditViewInfo butEditInfo = quantityEdit.GetViewInfo() as ButtonEditViewInfo;
                    if (butEditInfo != null)
                    {
                        EditorButtonObjectInfoArgs buttonInfo = butEditInfo.ButtonInfoByButton(buttonPressedEventArgs.Button);
                        // The bottom-left corner of the pressed button, converted to screen
                        // coordinates, places the menu just below that button.
                        Point pt = new Point(buttonInfo.Bounds.Left, buttonInfo.Bounds.Bottom);
                        pt = quantityEdit.PointToScreen(pt);
                        ShowPopupForUnit(pt, quantityEdit);
                    }
                }
            }
        }

        /// <summary>
        /// Read-only editors and values that are not a Quantity show no menu.
        /// </summary>
        void ShowPopupForUnit(Point pt, QuantityEdit editor)
        {
            if (ReadOnly)
            {
                return;
            }
            Quantity quantity = editor.EditValue as Quantity;

            if (quantity == null)
            {
                return;
            }

            // Only units sharing the current unit's UnitType are offered; the menu is rebuilt from
            // scratch on each opening.
            List<Unit> unitList = UnitRepository.GetUnitList(quantity.Unit.UnitType);
            _popupMenu1.ClearLinks();
            foreach (Unit unit in unitList)
            {
                BarButtonItem button = new BarButtonItem();
                button.Caption = unit.Name;
                button.Tag = unit;
                button.ItemClick += (sender, e) =>
                {
                    // The lambda captures the Quantity read when the menu opened; setting
                    // EditValue raises EditValueChanged, which relabels the button for the new
                    // unit.
                    editor.EditValue = quantity.ConvertUnit(button.Tag as Unit); ;
                };

                _popupMenu1.AddItem(button);
            }

            _popupMenu1.ShowPopup(pt);
        }

        /// <summary>
        /// Gives a grid column its own repository item with a plus button and a "TT" glyph button.
        /// In the grid the buttons appear only while a cell is being edited, and the column is at
        /// least 70 pixels wide.
        /// </summary>
        public static void HandleColumn(GridColumn column)
        {
            RepositoryItemQuantityEdit quantityEdit = new RepositoryItemQuantityEdit();
            quantityEdit.Buttons.AddRange(new[]
                    {
                        new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Plus, "", -1, true,
                            true, false,
                            DevExpress.XtraEditors.ImageLocation.MiddleCenter, null,
                            new KeyShortcut(Keys.None)),
                        new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "TT", -1, true,
                            true, false,
                            DevExpress.XtraEditors.ImageLocation.MiddleCenter, null,
                            new KeyShortcut(Keys.None))
                    });
            column.ColumnEdit = quantityEdit;
            column.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowOnlyInEditor;
            column.MinWidth = 70;
        }

        /// <summary>
        /// Same set-up for a tree list column, without the show-button mode setting.
        /// </summary>
        public static void HandleColumn(TreeListColumn column)
        {
            RepositoryItemQuantityEdit quantityEdit = new RepositoryItemQuantityEdit();
            quantityEdit.Buttons.AddRange(new[]
                    {
                        new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Plus, "", -1, true,
                            true, false,
                            DevExpress.XtraEditors.ImageLocation.MiddleCenter, null,
                            new KeyShortcut(Keys.None)),
                        new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "TT", -1, true,
                            true, false,
                            DevExpress.XtraEditors.ImageLocation.MiddleCenter, null,
                            new KeyShortcut(Keys.None))
                    });
            column.ColumnEdit = quantityEdit;
            column.MinWidth = 70;
        }

        #region smtype

        /// <summary>
        /// Component fields created by InitializeComponent; the popup menu uses the bar manager as
        /// its Manager.
        /// </summary>
        private DevExpress.XtraBars.BarManager _barManager1;
        private DevExpress.XtraBars.Bar _bar1;
        private DevExpress.XtraBars.Bar _bar2;
        private DevExpress.XtraBars.Bar _bar3;
        private DevExpress.XtraBars.PopupMenu _popupMenu1;
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._popupMenu1 = new DevExpress.XtraBars.PopupMenu(this.components);
            this._barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this._bar1 = new DevExpress.XtraBars.Bar();
            this._bar2 = new DevExpress.XtraBars.Bar();
            this._bar3 = new DevExpress.XtraBars.Bar();
            ((System.ComponentModel.ISupportInitialize)(this._popupMenu1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            // 
            // popupMenu1
            // 
            this._popupMenu1.Manager = this._barManager1;
            this._popupMenu1.Name = "popupMenu1";
            // 
            // barManager1
            // 
            this._barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this._bar1,
            this._bar2,
            this._bar3});
            this._barManager1.MainMenu = this._bar2;
            this._barManager1.MaxItemId = 0;
            this._barManager1.StatusBar = this._bar3;
            // 
            // bar1
            // 
            this._bar1.BarName = "Tools";
            this._bar1.DockCol = 0;
            this._bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this._bar1.Text = "Tools";
            // 
            // bar2
            // 
            this._bar2.BarName = "Main menu";
            this._bar2.DockCol = 0;
            this._bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this._bar2.OptionsBar.MultiLine = true;
            this._bar2.OptionsBar.UseWholeRow = true;
            this._bar2.Text = "Main menu";
            // 
            // bar3
            // 
            this._bar3.BarName = "Status bar";
            this._bar3.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this._bar3.DockCol = 0;
            this._bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this._bar3.OptionsBar.AllowQuickCustomization = false;
            this._bar3.OptionsBar.DrawDragBorder = false;
            this._bar3.OptionsBar.UseWholeRow = true;
            this._bar3.Text = "Status bar";
            ((System.ComponentModel.ISupportInitialize)(this._popupMenu1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// Disposing the container also disposes the popup menu and bar manager that were created
        /// with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
                this.components = null;
            }
            base.Dispose(disposing);
        }

        #endregion smtype

        /// <summary>
        /// Called at the start of each visual update and when a QuantityEdit loses focus, so an
        /// open unit list is closed.
        /// </summary>
        public void CloseUnitMenu()
        {
            _popupMenu1.HidePopup();
        }
    }
}
