/*
 * Lists _Email objects in a grid with an Attachments detail level, and binds the list given to the
 * constructor when the form loads.
 */
namespace Beldelin.PromotionalOffice.Integration.Dialogs
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    using DevExpress.XtraEditors;

    using Beldelin.Library.VisualElements.DataGrid;

    public partial class EditEmailForSaveDialog : XtraForm
    {
        private readonly List<_Email> _emails;

        public EditEmailForSaveDialog()
        {
            InitializeComponent();
        }

        public EditEmailForSaveDialog(List<_Email> emails)
        {
            _emails = emails;

            InitializeComponent();
        }

        private void EditEmailForSaveDialog_Load(object sender, System.EventArgs e)
        {
            // Replaces the design-time typeof(_Email) source set in InitializeComponent; after the
            // parameterless constructor, _emails is null here.
            emailBindingSource.DataSource = _emails;
        }
    }
}
