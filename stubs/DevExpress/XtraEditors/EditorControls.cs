// Replacement for DevExpress written for this project: the DevExpress.XtraEditors.Controls and
// DevExpress.XtraEditors.Mask members the parts call (editor buttons, event arguments, lookup
// columns, radio items, masks).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// Only a few of the DevExpress values are here; DevExpress also has kinds such as OK, Delete,
    /// Up, Down, DropDown and Search.
    /// </summary>
    public enum ButtonPredefines { Glyph, Ellipsis, Combo, Plus, Close, Left, Right }

    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    public delegate void ConvertEditValueEventHandler(object sender, ConvertEditValueEventArgs e);

    public class ConvertEditValueEventArgs : EventArgs
    {
        public ConvertEditValueEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button)
        {
            Button = button;
        }

        public EditorButton Button { get; }
    }

    public delegate void BeforeShowMenuEventHandler(object sender, BeforeShowMenuEventArgs e);

    public class BeforeShowMenuEventArgs : EventArgs
    {
        public BeforeShowMenuEventArgs(DXPopupMenu menu)
        {
            Menu = menu;
        }

        public DXPopupMenu Menu { get; }
    }

    public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);

    public class ItemCheckEventArgs : EventArgs
    {
        public ItemCheckEventArgs(int index, CheckState state)
        {
            Index = index;
            State = state;
        }

        public int Index { get; }

        public CheckState State { get; }
    }

    /// <summary>
    /// A button of a ButtonEdit; the editor shows it as a Button inside the text box. The image
    /// location and shortcut of the long constructor are not used by the stand-in.
    /// </summary>
    public class EditorButton
    {
        private ButtonPredefines kind;
        private string caption;
        private bool visible;

        public EditorButton() : this(ButtonPredefines.Ellipsis)
        {
        }

        public EditorButton(ButtonPredefines kind) : this(kind, "")
        {
        }

        public EditorButton(ButtonPredefines kind, string caption)
            : this(kind, caption, -1, true, true, false, ImageLocation.MiddleCenter, null, new KeyShortcut(Keys.None))
        {
        }

        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            ImageLocation imageLocation, Image image, KeyShortcut shortcut)
        {
            this.kind = kind;
            this.caption = caption ?? "";
            this.visible = visible;
            Width = width;
            Enabled = enabled;
            IsLeft = isLeft;
            Image = image;
        }

        public ButtonPredefines Kind
        {
            get { return kind; }
            set { kind = value; Collection?.OnButtonChanged(); }
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value ?? ""; Collection?.OnButtonChanged(); }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; Collection?.OnButtonChanged(); }
        }

        public bool IsDefaultButton { get; set; }

        /// <summary>
        /// Width, Enabled, IsLeft and Image are fixed by the constructor and hidden from callers in
        /// this stub. In DevExpress they are public properties that can be set later.
        /// </summary>
        internal int Width { get; }

        internal bool Enabled { get; }

        internal bool IsLeft { get; }

        internal Image Image { get; }

        internal EditorButtonCollection Collection { get; set; }
    }

    public class EditorButtonCollection : DXCollection<EditorButton>
    {
        protected override void InsertItem(int index, EditorButton item)
        {
            item.Collection = this;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Collection = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (EditorButton button in this)
                button.Collection = null;
            base.ClearItems();
        }

        internal void OnButtonChanged()
        {
            OnChanged();
        }
    }

    public class LookUpColumnInfo
    {
        public LookUpColumnInfo(string fieldName, string caption, int width, FormatType formatType, string formatString,
            bool visible, HorzAlignment alignment, ColumnSortOrder sortOrder)
        {
            FieldName = fieldName;
            Caption = caption;
            Width = width;
            FormatType = formatType;
            FormatString = formatString;
            Visible = visible;
            Alignment = alignment;
            SortOrder = sortOrder;
        }

        public LookUpColumnInfo(string fieldName, string caption, int width, FormatType formatType, string formatString,
            bool visible, HorzAlignment alignment)
            : this(fieldName, caption, width, formatType, formatString, visible, alignment, ColumnSortOrder.None)
        {
        }

        public LookUpColumnInfo(string fieldName, string caption, int width)
            : this(fieldName, caption, width, FormatType.None, "", true, HorzAlignment.Default)
        {
        }

        public LookUpColumnInfo(string fieldName, int width, string caption) : this(fieldName, caption, width)
        {
        }

        public LookUpColumnInfo(string fieldName, int width) : this(fieldName, "", width)
        {
        }

        public LookUpColumnInfo(string fieldName) : this(fieldName, 20)
        {
        }

        public LookUpColumnInfo() : this("")
        {
        }

        public string FieldName { get; set; }

        public string Caption { get; set; }

        public int Width { get; set; }

        public FormatType FormatType { get; set; }

        public string FormatString { get; set; }

        public bool Visible { get; set; }

        public HorzAlignment Alignment { get; set; }

        public ColumnSortOrder SortOrder { get; set; }
    }

    /// <summary>
    /// Columns of a lookup editor. Every insert goes through OnInsert, which stores the value it is
    /// given, so an override can replace the column it inserts.
    /// </summary>
    public class LookUpColumnInfoCollection : IEnumerable
    {
        private readonly List<LookUpColumnInfo> columns = new List<LookUpColumnInfo>();

        public int Count
        {
            get { return columns.Count; }
        }

        /// <summary>
        /// Only lookup by position is offered. DevExpress also finds a column by field name and has
        /// Remove, Clear and AddRange, which this stub does not provide.
        /// </summary>
        public LookUpColumnInfo this[int index]
        {
            get { return columns[index]; }
        }

        public virtual LookUpColumnInfo CreateColumn()
        {
            return new LookUpColumnInfo();
        }

        public void Add(LookUpColumnInfo column)
        {
            OnInsert(columns.Count, column);
        }

        protected virtual void OnInsert(int index, object value)
        {
            columns.Insert(index, (LookUpColumnInfo)value);
        }

        public IEnumerator GetEnumerator()
        {
            return columns.GetEnumerator();
        }
    }

    public class RadioGroupItem
    {
        private string description;

        public RadioGroupItem() : this(null, "")
        {
        }

        public RadioGroupItem(object value, string description)
        {
            Value = value;
            this.description = description;
        }

        public object Value { get; set; }

        public virtual string Description
        {
            get { return description; }
            set { description = value; }
        }
    }
}

namespace DevExpress.XtraEditors.Mask
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// Fewer kinds than DevExpress, which also has Simple, Regular and DateTimeAdvancingCaret
    /// masks.
    /// </summary>
    public enum MaskType { None, Numeric, DateTime, RegEx }

    public enum AutoCompleteType { Default, None, Strong, Optimistic }

    /// <summary>
    /// Input mask of a text editor. The stand-in checks a RegEx mask when the editor is left and
    /// formats numbers with a Numeric mask; the other settings are kept as given.
    /// </summary>
    public class MaskProperties
    {
        public MaskType MaskType { get; set; }

        public string EditMask { get; set; } = "";

        public AutoCompleteType AutoComplete { get; set; }

        public bool ShowPlaceHolders { get; set; } = true;

        public bool BeepOnError { get; set; }

        public bool IgnoreMaskBlank { get; set; } = true;

        public char PlaceHolder { get; set; } = '_';

        public bool SaveLiteral { get; set; } = true;

        public bool UseMaskAsDisplayFormat { get; set; }

        /// <summary>
        /// Only the whole finished text is tested, with the mask anchored at both ends, so a mask
        /// of \d{3} accepts "123" but not "1234". DevExpress instead applies a RegEx mask while the
        /// user types and blocks keys that cannot lead to a match.
        /// </summary>
        internal bool IsValid(string text)
        {
            if (MaskType != MaskType.RegEx || string.IsNullOrEmpty(EditMask) || (text.Length == 0 && IgnoreMaskBlank))
                return true;
            return Regex.IsMatch(text, "^(?:" + EditMask + ")$");
        }

        internal string Format(object value)
        {
            var formattable = value as IFormattable;
            if (MaskType == MaskType.Numeric && formattable != null && !string.IsNullOrEmpty(EditMask))
                return formattable.ToString(EditMask, null);
            return value.ToString();
        }
    }
}
