/*
 * A dialog whose list box is bound once, at construction, to the stored text blocks and shows each
 * one's Description. The caller reads SelectedTextBaustein after OK, and the cast gives null for
 * any selected item that is not a TextBlockInfo.
 */
using System.Windows.Forms;
using Beldelin.PromotionalOffice.Library.Models.Textbausteine;

namespace Beldelin.Library.VisualElements.Editors
{
    /// <summary>
    /// Dialog listing the stored text blocks by description; OK returns the chosen one.
    /// </summary>
    public class TextBlockSelector : PromoBaseForm
    {
        private DevExpress.XtraEditors.SimpleButton okButton;
        private DevExpress.XtraEditors.SimpleButton cancelButton;
        private ListBox textBlockList;

        public TextBlockSelector()
        {
            InitializeComponent();
            // The list is loaded only here and is not refreshed while the dialog stays open.
            textBlockList.DataSource = TextBlockList.GetList();
        }

        /// <summary>
        /// The selected text block, or null when the list is empty.
        /// </summary>
        public TextBlockInfo SelectedTextBaustein
        {
            get { return textBlockList.SelectedItem as TextBlockInfo; }
        }

        private void InitializeComponent()
        {
            this.okButton = new DevExpress.XtraEditors.SimpleButton();
            this.cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.textBlockList = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(216, 326);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(297, 326);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            // 
            // textBlockList
            // 
            this.textBlockList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBlockList.DisplayMember = "Description";
            this.textBlockList.Location = new System.Drawing.Point(12, 12);
            this.textBlockList.Name = "textBlockList";
            this.textBlockList.Size = new System.Drawing.Size(360, 303);
            this.textBlockList.TabIndex = 0;
            // 
            // TextBlockSelector
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 361);
            this.Controls.Add(this.textBlockList);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Name = "TextBlockSelector";
            this.Text = "GetTextBlock";
            this.ResumeLayout(false);
        }
    }
}
