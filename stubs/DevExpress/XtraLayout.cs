// Replacement for DevExpress written for this project: LayoutControl on System.Windows.Forms.Panel.
// It places each item's control at the item's location and size (groups add their own location),
// after the item's caption when its text is visible, and draws the captions. Groups are drawn
// without borders.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraLayout
{
    public abstract class BaseLayoutItem : Component, ISupportInitialize
    {
        public string Name { get; set; }

        public virtual string Text { get; set; } = "";

        public bool TextVisible { get; set; } = true;

        /// <summary>Size of the caption; a zero width means the caption's own width.</summary>
        public Size TextSize { get; set; }

        public Point Location { get; set; }

        public Size Size { get; set; }

        public bool AllowHotTrack { get; set; } = true;

        public AppearanceObject AppearanceItemCaption { get; } = new AppearanceObject();

        // Items are placed when the layout control lays out, so there is nothing to defer.
        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        public Control Control { get; set; }

        public int TextToControlDistance { get; set; } = 5;
    }

    public class EmptySpaceItem : BaseLayoutItem
    {
        public EmptySpaceItem()
        {
            TextVisible = false;
        }
    }

    public class LayoutControlGroup : BaseLayoutItem
    {
        public DXCollection<BaseLayoutItem> Items { get; } = new DXCollection<BaseLayoutItem>();

        /// <summary>
        /// Never read: groups draw neither border nor caption here even when this is true, whereas
        /// DevExpress draws the group's frame and caption header in that case.
        /// </summary>
        public bool GroupBordersVisible { get; set; } = true;

        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
    }

    public class LayoutOptionsView
    {
        /// <summary>
        /// Never read: this stub offers no runtime customization, while the DevExpress layout
        /// control lets the user drag items about.
        /// </summary>
        public bool UseDefaultDragAndDropRendering { get; set; } = true;
    }

    public class LayoutControl : Panel, ISupportInitialize
    {
        /// <summary>
        /// Null until Root is set, and until then nothing is placed or drawn; the DevExpress layout
        /// control creates its root group itself.
        /// </summary>
        private LayoutControlGroup root;

        public LayoutOptionsView OptionsView { get; } = new LayoutOptionsView();

        public LayoutControlGroup Root
        {
            get { return root; }
            set
            {
                root = value;
                PerformLayout();
                Invalidate();
            }
        }

        void ISupportInitialize.BeginInit()
        {
            SuspendLayout();
        }

        void ISupportInitialize.EndInit()
        {
            ResumeLayout(true);
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            foreach (KeyValuePair<LayoutControlItem, Rectangle> item in GetControlItems(root, Point.Empty))
            {
                if (item.Key.Control != null)
                {
                    int captionWidth = GetCaptionWidth(item.Key);
                    Rectangle bounds = item.Value;
                    item.Key.Control.Bounds = new Rectangle(bounds.X + captionWidth, bounds.Y,
                        Math.Max(0, bounds.Width - captionWidth), bounds.Height);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (KeyValuePair<LayoutControlItem, Rectangle> item in GetControlItems(root, Point.Empty))
            {
                if (GetCaptionWidth(item.Key) == 0)
                    continue;
                // Of AppearanceItemCaption only the vertical alignment is used; the caption takes
                // the control's Font and ForeColor, where DevExpress applies the appearance's font
                // and colors.
                TextFormatFlags flags = TextFormatFlags.Left | TextFormatFlags.EndEllipsis
                    | (item.Key.AppearanceItemCaption.TextOptions.VAlignment == VertAlignment.Top ? TextFormatFlags.Top : TextFormatFlags.VerticalCenter);
                var bounds = new Rectangle(item.Value.X, item.Value.Y, GetCaptionWidth(item.Key) - item.Key.TextToControlDistance, item.Value.Height);
                TextRenderer.DrawText(e.Graphics, item.Key.Text, Font, bounds, ForeColor, flags);
            }
        }

        private int GetCaptionWidth(LayoutControlItem item)
        {
            if (!item.TextVisible || string.IsNullOrEmpty(item.Text))
                return 0;
            int width = item.TextSize.Width > 0 ? item.TextSize.Width : TextRenderer.MeasureText(item.Text, Font).Width;
            return width + item.TextToControlDistance;
        }

        private static IEnumerable<KeyValuePair<LayoutControlItem, Rectangle>> GetControlItems(LayoutControlGroup group, Point offset)
        {
            if (group == null)
                yield break;
            foreach (BaseLayoutItem item in group.Items)
            {
                var bounds = new Rectangle(new Point(offset.X + item.Location.X, offset.Y + item.Location.Y), item.Size);
                var inner = item as LayoutControlGroup;
                var controlItem = item as LayoutControlItem;
                if (inner != null)
                {
                    foreach (KeyValuePair<LayoutControlItem, Rectangle> innerItem in GetControlItems(inner, bounds.Location))
                        yield return innerItem;
                }
                else if (controlItem != null)
                {
                    yield return new KeyValuePair<LayoutControlItem, Rectangle>(controlItem, bounds);
                }
            }
        }
    }
}
