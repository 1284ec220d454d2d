/*
 * A fixed-size dialog with text fields for the country code, area code and number, laid out by
 * InitializeComponent. The caller fills the fields through SetPhoneNumber, shows the form, and
 * after OK reads PhoneNumber. PhoneNumber rebuilds the number from whatever the fields hold at
 * that moment. The OK and Cancel buttons close the form through their DialogResult, and as accept
 * and cancel buttons they also answer Enter and Escape.
 */
using System.Text.RegularExpressions;

namespace Beldelin.Library.VisualElements.DialogControls
{
    /// <summary>
    /// Dialog to enter a phone number in its parts (country code, area code, number); PhoneNumber
    /// gives them joined as "+country-area-number", the form PhoneTextEdit's mask accepts.
    /// </summary>
    public class CheckPhoneNumber : PromoBaseForm
    {
        private DevExpress.XtraEditors.LabelControl lkzLabel;
        private DevExpress.XtraEditors.LabelControl areaCodeLabel;
        private DevExpress.XtraEditors.LabelControl phoneNumberLabel;
        private DevExpress.XtraEditors.TextEdit lkzEdit;
        private DevExpress.XtraEditors.TextEdit areaCodeEdit;
        private DevExpress.XtraEditors.TextEdit phoneNumberEdit;
        private DevExpress.XtraEditors.SimpleButton okButton;
        private DevExpress.XtraEditors.SimpleButton cancelButton;

        /// <summary>
        /// countryId is the country of the address the number belongs to; the dialog takes the
        /// country code as typed, so it does not use it.
        /// </summary>
        public CheckPhoneNumber(int countryId)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Splits a number written as "+49-30-1234567" (optionally with "-89" after it) into the
        /// fields; any other text goes to the number field as it is.
        /// </summary>
        public void SetPhoneNumber(string phoneNumber)
        {
            // The pattern is anchored only at the start, so text after a match is dropped. For
            // example, "+49-30-1234567-89 x" gives 49, 30 and "1234567-89", and " x" is lost. The
            // number part needs at least two digits, so "+49-30-5" fails and goes whole into the
            // number field. A null input is matched as an empty string, which fails.
            var match = Regex.Match(phoneNumber ?? string.Empty, @"^\+(?<Land>[0-9]{1,3})-(?<AreaCode>[0-9]{1,5})-(?<PhoneNumber>[0-9]{2,}(-[0-9]{1,6}){0,1})");
            if (match.Success)
            {
                lkzEdit.Text = match.Groups["Land"].Value;
                areaCodeEdit.Text = match.Groups["AreaCode"].Value;
                phoneNumberEdit.Text = match.Groups["PhoneNumber"].Value;
            }
            else
            {
                // The country and area fields are left untouched here, so text from an earlier
                // successful call stays in them.
                phoneNumberEdit.Text = phoneNumber;
            }
        }

        public string PhoneNumber
        {
            get
            {
                // A new object is built on every read from the current field texts, with no check
                // of their content here.
                var number = new PhoneNumberClass
                                 {
                                     LKZ = lkzEdit.Text,
                                     AreaCode = areaCodeEdit.Text,
                                     PhoneNumber = phoneNumberEdit.Text
                                 };
                return number.InternationPhoneNumber;
            }
        }

        private void InitializeComponent()
        {
            this.lkzLabel = new DevExpress.XtraEditors.LabelControl();
            this.areaCodeLabel = new DevExpress.XtraEditors.LabelControl();
            this.phoneNumberLabel = new DevExpress.XtraEditors.LabelControl();
            this.lkzEdit = new DevExpress.XtraEditors.TextEdit();
            this.areaCodeEdit = new DevExpress.XtraEditors.TextEdit();
            this.phoneNumberEdit = new DevExpress.XtraEditors.TextEdit();
            this.okButton = new DevExpress.XtraEditors.SimpleButton();
            this.cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // lkzLabel
            // 
            this.lkzLabel.Location = new System.Drawing.Point(12, 15);
            this.lkzLabel.Name = "lkzLabel";
            this.lkzLabel.Text = "Land:";
            // 
            // lkzEdit
            // 
            this.lkzEdit.Location = new System.Drawing.Point(90, 12);
            this.lkzEdit.Name = "lkzEdit";
            this.lkzEdit.Size = new System.Drawing.Size(60, 20);
            this.lkzEdit.TabIndex = 0;
            // 
            // areaCodeLabel
            // 
            this.areaCodeLabel.Location = new System.Drawing.Point(12, 41);
            this.areaCodeLabel.Name = "areaCodeLabel";
            this.areaCodeLabel.Text = "Vorwahl:";
            // 
            // areaCodeEdit
            // 
            this.areaCodeEdit.Location = new System.Drawing.Point(90, 38);
            this.areaCodeEdit.Name = "areaCodeEdit";
            this.areaCodeEdit.Size = new System.Drawing.Size(100, 20);
            this.areaCodeEdit.TabIndex = 1;
            // 
            // phoneNumberLabel
            // 
            this.phoneNumberLabel.Location = new System.Drawing.Point(12, 67);
            this.phoneNumberLabel.Name = "phoneNumberLabel";
            this.phoneNumberLabel.Text = "Nummer:";
            // 
            // phoneNumberEdit
            // 
            this.phoneNumberEdit.Location = new System.Drawing.Point(90, 64);
            this.phoneNumberEdit.Name = "phoneNumberEdit";
            this.phoneNumberEdit.Size = new System.Drawing.Size(180, 20);
            this.phoneNumberEdit.TabIndex = 2;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(114, 100);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(195, 100);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            // 
            // CheckPhoneNumber
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(282, 135);
            this.Controls.Add(this.lkzLabel);
            this.Controls.Add(this.lkzEdit);
            this.Controls.Add(this.areaCodeLabel);
            this.Controls.Add(this.areaCodeEdit);
            this.Controls.Add(this.phoneNumberLabel);
            this.Controls.Add(this.phoneNumberEdit);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CheckPhoneNumber";
            this.Text = "CheckPhoneNumber";
            this.ResumeLayout(false);
        }
    }
}
