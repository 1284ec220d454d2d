/*
 * A DevExpress button editor for phone numbers. A regular-expression mask limits input to the form
 * +country-area-number with an optional extension. The ellipsis button opens a CheckPhoneNumber
 * dialog seeded with the current text and CountryId, and writes the result back only on OK. The
 * right-arrow button raises DialClicked with the current text. The static SetPhoneNumber copies
 * the country and area prefix from a filled editor into an empty one.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.Library.VisualElements.DialogControls
{
    public class PhoneTextEdit : ButtonEdit
    {
        #region Constructor

        /// <summary>
        /// Both buttons are created once per control and added in the constructor; the click
        /// handler tells them apart by Kind.
        /// </summary>
        private readonly EditorButton phoneWizardButton = new EditorButton(ButtonPredefines.Ellipsis);
        private readonly EditorButton dialButton = new EditorButton(ButtonPredefines.Right);

        public PhoneTextEdit()
        {
            Properties.Mask.MaskType = MaskType.RegEx;
            // Accepts, for example, +49-30-12345 or +49-30-12345-67: one to three country digits,
            // one to five area digits, at least two number digits and at most one dash-separated
            // extension.
            Properties.Mask.EditMask = @"\+[0-9]{1,3}\-[0-9]{1,5}\-[0-9]{2,}(\-[0-9]{1,}){0,1}";
            Properties.Mask.AutoComplete = AutoCompleteType.Optimistic;
            Properties.Mask.ShowPlaceHolders = true;
            // Clearing first removes the default ButtonEdit button, so only the two buttons added
            // here are shown, in this order.
            Properties.Buttons.Clear();
            Properties.Buttons.Add(phoneWizardButton);
            Properties.Buttons.Add(dialButton);

            Properties.ButtonClick += Properties_ButtonClick;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Passed to the CheckPhoneNumber dialog when the ellipsis button is pressed; it does not
        /// change the mask.
        /// </summary>
        private int countryId;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CountryId
        {
            get
            {
                return countryId;
            }
            set
            {
                countryId = value;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Key under which DialClicked handlers are stored in the control's Events list; all
        /// instances share the key object, but each control keeps its own list.
        /// </summary>
        private static object EventDialClicked = new object(); 
        public event EventHandler<DialClickedEventArgs> DialClicked
        {
            add { Events.AddHandler(EventDialClicked, value); }
            remove { Events.RemoveHandler(EventDialClicked, value); }
        }

        /// <summary>
        /// The ellipsis and right-arrow kinds differ, so one click runs at most one of the two
        /// branches.
        /// </summary>
        private void Properties_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            if (e.Button.Kind == ButtonPredefines.Ellipsis)
            {
                // Text is replaced only when the dialog returns OK, so Cancel leaves the entry
                // untouched.
                using (var check = new CheckPhoneNumber(countryId))
                {
                    check.SetPhoneNumber(Text);
                    if (check.ShowDialog() == DialogResult.OK)
                    {
                        Text = check.PhoneNumber;
                    }
                }
            }
            if (e.Button.Kind == dialButton.Kind)
            {
                this.InvokeDialClicked(new DialClickedEventArgs(Text));
            }
        }

        /// <summary>
        /// Prefills target with the prefix of source, e.g. source +49-30-12345-6 gives target
        /// +49-30- with the caret at the end. Nothing happens when source is empty, target already
        /// has text, or source does not match.
        /// </summary>
        public static void SetPhoneNumber(PhoneTextEdit source, PhoneTextEdit target)
        {
            Guard.IsNotNull(source, "source");
            Guard.IsNotNull(target, "target");
            if (source.Text.Length == 0 || target.Text.Length > 0)
            {
                return;
            }
            // Only the start is anchored, so trailing text after a valid number still matches; the
            // extension here allows one to six digits.
            var regex = new Regex(@"^\+(?<Land>[0-9]{1,3})-(?<AreaCode>[0-9]{1,5})-(?<PhoneNumber>[0-9]{2,}(-[0-9]{1,6}){0,1})");
            var match = regex.Match(source.Text);
            if (match.Success == true)
            {
                target.Text = string.Format("+{0}-{1}-",
                    match.Groups["Land"].Value,
                    match.Groups["AreaCode"].Value);
                // Puts the caret after the prefix so typing continues with the number part.
                target.Select(target.Text.Length, 0);
            }
        }

        /// <summary>
        /// Public, so other code can raise DialClicked too; nothing happens when no handler is
        /// attached.
        /// </summary>
        public void InvokeDialClicked(DialClickedEventArgs e)
        {
            var handler = Events[EventDialClicked] as EventHandler<DialClickedEventArgs>;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
    }
    public class DialClickedEventArgs : EventArgs
    {
        /// <summary>
        /// The Data for the Event (here the phonenumber from the PhonetextEdit)
        /// </summary>
        private readonly string phoneNumber;

        /// <summary>
        /// reated the EventArgs with the Data for the Event (here the phonenumber from the PhonetextEdit)
        /// </summary>
        /// <param name="phoneNumber"></param>
        public DialClickedEventArgs(string phoneNumber)
        {
            this.phoneNumber = phoneNumber;
        }

        /// <summary>
        /// The Data for the Event (here the phonenumber from the PhonetextEdit)
        /// </summary>
        public string PhoneNumber
        {
            get
            {
                return phoneNumber;
            }
        }
    }
}
