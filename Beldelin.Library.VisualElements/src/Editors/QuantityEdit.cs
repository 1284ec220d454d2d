/*
 * Calculator editor for a Quantity, an amount with a unit. The repository item shows only the
 * amount in the text box, while this control keeps the whole Quantity in its Quantity property so
 * the unit survives editing. Entering the control refreshes the unit button and precision, and
 * leaving it closes both the calculator popup and the unit menu.
 */
using System.ComponentModel;
using Beldelin.PromotionalOffice.Common;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Controls;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Repository;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Drawing;
namespace Beldelin.Library.VisualElements.Editors
{
    public class QuantityEdit 
        :
        CalcEdit
    {
        static QuantityEdit()
        {
            RepositoryItemQuantityEdit.RegisterQuantityEdit();
        }

        public QuantityEdit()
        {
            this.LostFocus += QuantityEdit_LostFocus;
        }

        void QuantityEdit_LostFocus(object sender, System.EventArgs e)
        {
            // Immediate close mode shuts the calculator popup at once when focus moves away.
            this.DoClosePopup(PopupCloseMode.Immediate);
            var properties = this.Properties;
            if (properties != null)
            {
                properties.CloseUnitMenu();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        new public RepositoryItemQuantityEdit Properties
        {
            get { return (RepositoryItemQuantityEdit)base.Properties; }
        }

        public override string EditorTypeName
        {
            get { return  "QuantityEdit"; }
        }

        /// <summary>
        /// Written by the repository item's format and parse handlers; while it is null, parsing
        /// returns without converting.
        /// </summary>
        public Quantity Quantity { get; set; }

        protected override void OnEnter(System.EventArgs e)
        {
            base.OnEnter(e);
            var properties = this.Properties;
            if (properties != null)
            {
                properties.UpdateVisual(Quantity);
            }
        }

    }
}
