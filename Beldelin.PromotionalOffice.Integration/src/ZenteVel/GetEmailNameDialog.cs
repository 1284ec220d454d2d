/*
 * Prompts for an email name in one text box; EmailName reads and writes that box directly, so a
 * preset value appears prefilled.
 */
namespace ZenteVel
{
    using System.Resources;

    using DevExpress.XtraEditors;

    using Beldelin.PromotionalOffice.Common;
    
    public partial class GetEmailNameDialog : XtraForm
    {
        public GetEmailNameDialog()
        {
            InitializeComponent();
        }

        public string EmailName
        {
            get { return txtEmailName.Text; }
            set { txtEmailName.Text = value; }
        }
    }
}
