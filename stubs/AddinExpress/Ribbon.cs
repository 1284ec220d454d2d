// Plain stand-in for AddinExpress.MSO written for this project: the ribbon controls a module builds.
// Nothing draws them; a stand-in host picks a drop-down item with DoAction.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;

namespace AddinExpress.MSO
{
    public enum ADXRibbons
    {
        msrWordDocument = 1
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }

    public delegate void ADXRibbonOnActionSelected_EventHandler(object sender, IRibbonControl Control, string selectedId, int selectedIndex);

    public abstract class ADXRibbonComponent : Component, IRibbonControl
    {
        protected ADXRibbonComponent(IContainer container)
        {
            container.Add(this);
            Controls = new Collection<ADXRibbonComponent>();
        }

        public string Caption { get; set; }

        public string Id { get; set; }

        public ADXRibbons Ribbons { get; set; }

        public Color ImageTransparentColor { get; set; }

        public Collection<ADXRibbonComponent> Controls { get; private set; }
    }

    public class ADXRibbonTab : ADXRibbonComponent
    {
        public ADXRibbonTab(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonGroup : ADXRibbonComponent
    {
        public ADXRibbonGroup(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonItem
    {
        public string Caption { get; set; }

        public string Id { get; set; }
    }

    public class ADXRibbonDropDown : ADXRibbonComponent
    {
        public ADXRibbonDropDown(IContainer container) : base(container)
        {
            Items = new Collection<ADXRibbonItem>();
        }

        public event ADXRibbonOnActionSelected_EventHandler OnAction;

        public Collection<ADXRibbonItem> Items { get; private set; }

        public int SelectedItemIndex { get; set; }

        /// <summary>
        /// Stand-in host side: the user picks the item at the index.
        /// </summary>
        public void DoAction(int selectedIndex)
        {
            SelectedItemIndex = selectedIndex;
            OnAction?.Invoke(this, this, Items[selectedIndex].Id, selectedIndex);
        }
    }
}
