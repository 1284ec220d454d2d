// Replacement for DevExpress written for this project: the editor registration (editor type name ->
// editor, repository item and view info types) and the view info and painter types it names.
using System;
using System.Drawing;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Registrator
{
    public enum EditImageIndexes { ButtonEdit }

    public class EditorClassInfo
    {
        private readonly Type editorType;
        private readonly Type propertiesType;
        private readonly Type viewInfoType;

        /// <summary>
        /// The painter, the design-time flag and the image index are taken as registration
        /// arguments only: WinForms draws the stand-in editors.
        /// </summary>
        public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType,
            BaseEditPainter painter, bool designTimeVisible)
        {
            Name = name;
            this.editorType = editorType;
            this.propertiesType = propertiesType;
            this.viewInfoType = viewInfoType;
        }

        public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType,
            BaseEditPainter painter, bool designTimeVisible, EditImageIndexes imageIndex)
            : this(name, editorType, propertiesType, viewInfoType, painter, designTimeVisible)
        {
        }

        public string Name { get; }

        public virtual BaseEdit CreateEditor()
        {
            return (BaseEdit)Activator.CreateInstance(editorType);
        }

        public virtual RepositoryItem CreateRepositoryItem()
        {
            return (RepositoryItem)Activator.CreateInstance(propertiesType);
        }

        public virtual BaseEditViewInfo CreateViewInfo(RepositoryItem item)
        {
            return (BaseEditViewInfo)Activator.CreateInstance(viewInfoType, item);
        }
    }

    public class EditorClassInfoCollection : DXCollection<EditorClassInfo>
    {
        public EditorClassInfo this[string name]
        {
            get { return this.FirstOrDefault(info => info.Name == name); }
        }
    }

    public class EditorRegistrationInfo
    {
        private static readonly EditorRegistrationInfo defaultInfo = new EditorRegistrationInfo();

        /// <summary>
        /// Six editors are registered by default, where DevExpress registers its full set,
        /// including DateEdit, SpinEdit and CheckEdit. Looking up those names in Editors gives null
        /// here.
        /// </summary>
        private EditorRegistrationInfo()
        {
            // The editors of this library; callers add their own under their own names.
            Editors.Add(new EditorClassInfo("TextEdit", typeof(TextEdit), typeof(RepositoryItemTextEdit), typeof(BaseEditViewInfo), null, true));
            Editors.Add(new EditorClassInfo("MemoEdit", typeof(MemoEdit), typeof(RepositoryItemMemoEdit), typeof(BaseEditViewInfo), null, true));
            Editors.Add(new EditorClassInfo("ButtonEdit", typeof(ButtonEdit), typeof(RepositoryItemButtonEdit), typeof(ButtonEditViewInfo), null, true));
            Editors.Add(new EditorClassInfo("CalcEdit", typeof(CalcEdit), typeof(RepositoryItemCalcEdit), typeof(ButtonEditViewInfo), null, true));
            Editors.Add(new EditorClassInfo("LookUpEdit", typeof(LookUpEdit), typeof(RepositoryItemLookUpEdit), typeof(LookUpEditViewInfo), null, true));
            Editors.Add(new EditorClassInfo("MemoExEdit", typeof(MemoExEdit), typeof(RepositoryItemMemoExEdit), typeof(ButtonEditViewInfo), null, true));
        }

        public static EditorRegistrationInfo Default
        {
            get { return defaultInfo; }
        }

        public EditorClassInfoCollection Editors { get; } = new EditorClassInfoCollection();
    }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    public class BaseEditViewInfo
    {
        public BaseEditViewInfo(RepositoryItem item)
        {
            Item = item;
        }

        public RepositoryItem Item { get; }
    }

    public class ButtonEditViewInfo : BaseEditViewInfo
    {
        public ButtonEditViewInfo(RepositoryItem item) : base(item)
        {
        }

        /// <summary>Where the button stands in the editor, in the editor's client coordinates.</summary>
        public EditorButtonObjectInfoArgs ButtonInfoByButton(EditorButton button)
        {
            var edit = Item.OwnerEdit as ButtonEdit;
            return new EditorButtonObjectInfoArgs(button, edit == null ? Rectangle.Empty : edit.GetButtonBounds(button));
        }
    }

    public class LookUpEditViewInfo : ButtonEditViewInfo
    {
        public LookUpEditViewInfo(RepositoryItem item) : base(item)
        {
        }
    }
}

namespace DevExpress.XtraEditors.Drawing
{
    /// <summary>
    /// Empty, so the painters draw nothing in this stub, unlike DevExpress, where the painter draws
    /// the editor.
    /// </summary>
    public class BaseEditPainter
    {
    }

    public class ButtonEditPainter : BaseEditPainter
    {
    }

    public class EditorButtonObjectInfoArgs
    {
        public EditorButtonObjectInfoArgs(EditorButton button, Rectangle bounds)
        {
            Button = button;
            Bounds = bounds;
        }

        public EditorButton Button { get; }

        public Rectangle Bounds { get; }
    }
}
