// Replacement for DevExpress written for this project: the DevExpress.XtraBars members the parts
// call. PopupMenu is a System.Windows.Forms.ContextMenuStrip showing bar items as menu items; the
// bar manager and its bars keep the settings they are given (no caller docks them on a form).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }

    public enum BarCanDockStyle { All, Left, Top, Right, Bottom, Floating, Standalone }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>
    /// Carries only the clicked item, where the DevExpress arguments also give the Link that was
    /// clicked.
    /// </summary>
    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; }
    }

    public class BarItem : Component
    {
        public virtual string Caption { get; set; } = "";

        public object Tag { get; set; }

        public event ItemClickEventHandler ItemClick;

        internal ToolStripItem CreateMenuItem()
        {
            var menuItem = new ToolStripMenuItem(Caption);
            menuItem.Click += (sender, e) => ItemClick?.Invoke(this, new ItemClickEventArgs(this));
            return menuItem;
        }
    }

    public class BarButtonItem : BarItem
    {
    }

    /// <summary>
    /// Has no links of its own in this stub, so a menu shows it as a plain item with no submenu,
    /// while a DevExpress BarSubItem opens the items added to it.
    /// </summary>
    public class BarSubItem : BarItem
    {
    }

    public class BarOptions
    {
        public bool MultiLine { get; set; }

        public bool UseWholeRow { get; set; }

        public bool AllowQuickCustomization { get; set; } = true;

        public bool DrawDragBorder { get; set; } = true;
    }

    public class Bar
    {
        public string BarName { get; set; }

        public string Text { get; set; }

        public int DockCol { get; set; }

        public BarDockStyle DockStyle { get; set; }

        public BarCanDockStyle CanDockStyle { get; set; }

        public BarOptions OptionsBar { get; } = new BarOptions();
    }

    public class BarManager : Component, ISupportInitialize
    {
        public BarManager(IContainer container)
        {
            container.Add(this);
        }

        public DXCollection<Bar> Bars { get; } = new DXCollection<Bar>();

        public Bar MainMenu { get; set; }

        public Bar StatusBar { get; set; }

        public int MaxItemId { get; set; }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }

    public class PopupMenu : ContextMenuStrip, ISupportInitialize
    {
        public PopupMenu(IContainer container) : base(container)
        {
        }

        public BarManager Manager { get; set; }

        /// <summary>
        /// Returns nothing and adds a new menu item on each call, where DevExpress returns the
        /// BarItemLink it adds.
        /// </summary>
        public void AddItem(BarItem item)
        {
            Items.Add(item.CreateMenuItem());
        }

        public void ClearLinks()
        {
            Items.Clear();
        }

        /// <summary>Shows the menu at a point in screen coordinates.</summary>
        public void ShowPopup(Point point)
        {
            Show(point);
        }

        public void HidePopup()
        {
            Close();
        }

        void ISupportInitialize.BeginInit()
        {
            SuspendLayout();
        }

        void ISupportInitialize.EndInit()
        {
            ResumeLayout();
        }
    }
}
