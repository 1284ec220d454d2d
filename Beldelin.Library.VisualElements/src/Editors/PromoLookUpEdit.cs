/*
 * Lookup editor that can refuse value changes: while ItemSelectionAllowed is false, its
 * EditValueChanging handler cancels every change. It reports the registered editor name and
 * exposes its repository item typed as PromoRepositoryItemLookUpEdit, and its static constructor
 * registers the editor class info before the first instance is used.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Registrator;
namespace Beldelin.Library.VisualElements.Editors
{
    [ToolboxItem(true)]
    public class PromoLookUpEdit : LookUpEdit
    {
        private bool itemSelectionAllowed = true;

        static PromoLookUpEdit()
        {
            PromoRepositoryItemLookUpEdit.RegisterPromoLookUpEdit();
        }

        public PromoLookUpEdit()
        {
            EditValueChanging += new ChangingEventHandler(PromoLookUpEdit_EditValueChanging);
        }

        void PromoLookUpEdit_EditValueChanging(object sender, ChangingEventArgs e)
        {
            // Cancelling leaves the current EditValue in place.
            e.Cancel = !ItemSelectionAllowed;
        }

        public override string EditorTypeName
        {
            get
            {
                return PromoRepositoryItemLookUpEdit.EditTypeName;
            }
        }
        /// <summary>
        /// Designer serialization hook found by name: the property is written only when it differs
        /// from its default of true.
        /// </summary>
        private Boolean ShouldSerializeItemSelectionAllowed()
        {
            return itemSelectionAllowed == false;
        }

        [Browsable(true)]
        public bool ItemSelectionAllowed
        {
            get
            {
                return itemSelectionAllowed;
            }
            set
            {
                itemSelectionAllowed = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        new public PromoRepositoryItemLookUpEdit Properties
        {
            get
            {
                // The as cast yields null if the underlying repository item is of another type.
                return base.Properties as PromoRepositoryItemLookUpEdit;
            }
        }
    }
}
