// Replacement for DevExpress written for this project: the DevExpress.Utils, DevExpress.Utils.Menu
// and DevExpress.Data members the parts call (formats, appearance, menus, shared enums).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum FormatType { None, Numeric, DateTime, Custom }

    public enum HorzAlignment { Default, Near, Center, Far }

    public enum VertAlignment { Default, Top, Center, Bottom }

    public enum DefaultBoolean { Default, True, False }

    public enum ToolTipIconType { None, Information, Warning, Error, Question }

    /// <summary>
    /// How a value is shown: with FormatType.None as its plain text, otherwise through
    /// string.Format with Format as provider, so an ICustomFormatter provider writes the text.
    /// </summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }

        public IFormatProvider Format { get; set; }

        public string FormatString { get; set; } = "";

        internal string GetDisplayText(object value)
        {
            if (value == null)
                return string.Empty;
            if (FormatType == FormatType.None)
                return value.ToString();
            string format = string.IsNullOrEmpty(FormatString) ? "{0}"
                : FormatString.Contains("{") ? FormatString : "{0:" + FormatString + "}";
            return string.Format(Format, format, value);
        }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }

        public VertAlignment VAlignment { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseTextOptions { get; set; }
    }

    public class AppearanceObject
    {
        public TextOptions TextOptions { get; } = new TextOptions();

        public AppearanceOptions Options { get; } = new AppearanceOptions();

        public LinearGradientMode GradientMode { get; set; }

        public Image Image { get; set; }
    }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key)
        {
            Key = key;
        }

        public Keys Key { get; }
    }

    /// <summary>
    /// Collection base of the stand-in: AddRange as the designer code calls it, and a Changed
    /// notice for the owner after every change.
    /// </summary>
    public class DXCollection<T> : Collection<T>
    {
        internal event EventHandler Changed;

        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items)
                Add(item);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnChanged();
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnChanged();
        }

        protected virtual void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace DevExpress.Utils.Menu
{
    public class DXMenuItem
    {
        public DXMenuItem() : this("")
        {
        }

        public DXMenuItem(string caption)
        {
            Caption = caption;
        }

        public string Caption { get; set; }

        public event EventHandler Click;

        internal void PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The items of an editor's context menu; the editor shows them in a ContextMenuStrip.
    /// </summary>
    public class DXPopupMenu
    {
        public DXCollection<DXMenuItem> Items { get; } = new DXCollection<DXMenuItem>();
    }
}

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
}
