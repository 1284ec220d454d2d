// Replacement for DevExpress written for this project: the repository items (editor settings and
// events) the parts call. An editor gets its item from the editor registration and raises the
// item's events with itself as sender.
using System;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Repository
{
    public enum ExportMode { Default, Value, DisplayText }

    public abstract class RepositoryItem : Component, ISupportInitialize
    {
        private bool readOnly;
        private string nullText = "";

        public abstract string EditorTypeName { get; }

        public ExportMode ExportMode { get; set; }

        public bool AutoHeight { get; set; } = true;

        public string AccessibleDescription { get; set; }

        public string AccessibleName { get; set; }

        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                if (OwnerEdit != null)
                    OwnerEdit.ReadOnly = value;
            }
        }

        /// <summary>Text the editor shows while its value is null.</summary>
        public virtual string NullText
        {
            get { return nullText; }
            set { nullText = value; }
        }

        public event ChangingEventHandler EditValueChanging;

        public event EventHandler EditValueChanged;

        public event ConvertEditValueEventHandler FormatEditValue;

        public event ConvertEditValueEventHandler ParseEditValue;

        /// <summary>The editor that owns this item; null for an item set on a grid column.</summary>
        internal BaseEdit OwnerEdit { get; private set; }

        public virtual BaseEditViewInfo CreateViewInfo()
        {
            return EditorRegistrationInfo.Default.Editors[EditorTypeName].CreateViewInfo(this);
        }

        internal virtual void Attach(BaseEdit edit)
        {
            OwnerEdit = edit;
        }

        /// <summary>
        /// Internal here, and it uses only NullText and ToString; in DevExpress, GetDisplayText is
        /// a public method of the item that formats through the item's DisplayFormat.
        /// </summary>
        internal virtual string GetDisplayText(object value)
        {
            return value == null ? NullText ?? "" : value.ToString();
        }

        internal void RaiseEditValueChanging(object sender, ChangingEventArgs e)
        {
            EditValueChanging?.Invoke(sender, e);
        }

        internal void RaiseEditValueChanged(object sender)
        {
            EditValueChanged?.Invoke(sender, EventArgs.Empty);
        }

        internal void RaiseFormatEditValue(object sender, ConvertEditValueEventArgs e)
        {
            FormatEditValue?.Invoke(sender, e);
        }

        internal void RaiseParseEditValue(object sender, ConvertEditValueEventArgs e)
        {
            ParseEditValue?.Invoke(sender, e);
        }

        // Settings take effect as they are set, so there is nothing to defer to EndInit.
        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public override string EditorTypeName
        {
            get { return "TextEdit"; }
        }

        public MaskProperties Mask { get; } = new MaskProperties();

        /// <summary>Kept as given; the stand-in text box shows no prompt.</summary>
        public string NullValuePrompt { get; set; }

        public bool NullValuePromptShowForEmptyValue { get; set; }

        public event BeforeShowMenuEventHandler BeforeShowMenu;

        internal void RaiseBeforeShowMenu(object sender, BeforeShowMenuEventArgs e)
        {
            BeforeShowMenu?.Invoke(sender, e);
        }

        internal override string GetDisplayText(object value)
        {
            return value == null ? base.GetDisplayText(null) : Mask.Format(value);
        }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        public override string EditorTypeName
        {
            get { return "MemoEdit"; }
        }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit()
        {
            Buttons.Changed += (sender, e) => (OwnerEdit as ButtonEdit)?.RefreshButtons();
        }

        public override string EditorTypeName
        {
            get { return "ButtonEdit"; }
        }

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();

        public event ButtonPressedEventHandler ButtonClick;

        public event ButtonPressedEventHandler ButtonPressed;

        internal virtual ButtonPredefines DefaultButtonKind
        {
            get { return ButtonPredefines.Ellipsis; }
        }

        /// <summary>
        /// Adds the editor's own button. It is called when an editor takes the item, so items made
        /// for grid columns start without buttons.
        /// </summary>
        public virtual void CreateDefaultButton()
        {
            Buttons.Add(new EditorButton(DefaultButtonKind) { IsDefaultButton = true });
        }

        internal override void Attach(BaseEdit edit)
        {
            base.Attach(edit);
            CreateDefaultButton();
        }

        internal void RaiseButtonClick(object sender, ButtonPressedEventArgs e)
        {
            ButtonClick?.Invoke(sender, e);
        }

        internal void RaiseButtonPressed(object sender, ButtonPressedEventArgs e)
        {
            ButtonPressed?.Invoke(sender, e);
        }
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        internal override ButtonPredefines DefaultButtonKind
        {
            get { return ButtonPredefines.Combo; }
        }
    }

    public class RepositoryItemCalcEdit : RepositoryItemPopupBase
    {
        public RepositoryItemCalcEdit()
        {
            Mask.MaskType = MaskType.Numeric;
        }

        public override string EditorTypeName
        {
            get { return "CalcEdit"; }
        }

        /// <summary>Decimal places shown while the mask gives no format of its own.</summary>
        public int Precision { get; set; } = 2;

        internal override string GetDisplayText(object value)
        {
            if (value is decimal && string.IsNullOrEmpty(Mask.EditMask))
                return ((decimal)value).ToString("F" + Precision);
            return base.GetDisplayText(value);
        }
    }

    public class RepositoryItemLookUpEdit : RepositoryItemPopupBase
    {
        private LookUpColumnInfoCollection columns;

        public override string EditorTypeName
        {
            get { return "LookUpEdit"; }
        }

        public LookUpColumnInfoCollection Columns
        {
            get { return columns ?? (columns = CreateColumns()); }
        }

        protected virtual LookUpColumnInfoCollection CreateColumns()
        {
            return new LookUpColumnInfoCollection();
        }
    }

    public class RepositoryItemMemoExEdit : RepositoryItemPopupBase
    {
        public override string EditorTypeName
        {
            get { return "MemoExEdit"; }
        }
    }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        public override string EditorTypeName
        {
            get { return "ComboBoxEdit"; }
        }

        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
    }

    public class ComboBoxItemCollection : DXCollection<object>
    {
    }
}
