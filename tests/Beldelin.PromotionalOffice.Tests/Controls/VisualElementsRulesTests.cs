/*
 * Pins the rules that the VisualElements controls rest on, one small case per test: unit decimals,
 * format providers, text-block insertion, phone-number parts, lookup and combo items, and the
 * modal-form bookkeeping of PromoBaseForm. Most tests run on WinFormsThread's STA thread in en-US,
 * so decimal text uses a dot. Each test sets a value on a freshly built control or helper and
 * reads back the text, edit value or list it yields. The modal test nests WhenShown callbacks
 * inside a shown dialog and records what it sees in flags, which are asserted after Run.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Beldelin.Library.VisualElements;
using Beldelin.Library.VisualElements.DataGrid.GridUtils;
using Beldelin.Library.VisualElements.DialogControls;
using Beldelin.Library.VisualElements.DialogHelpers;
using Beldelin.Library.VisualElements.Editors;
using Beldelin.PromotionalOffice.Common;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Controls
{
    // The rules the controls of VisualElements rest on: units and their decimals, format providers, text
    // blocks, phone numbers, lookup and combo box items, the modal-form bookkeeping of PromoBaseForm.
    public class VisualElementsRulesTests
    {
        [Fact]
        public void QuantityEditKeepsItsUnitShowsItsDecimalsAndRefusesEmptyText()
        {
            WinFormsThread.Run(() =>
            {
                // Decimals follow the smallest unit of the kind: mg for weights, μm for lengths.
                Assert.Equal(new[] { 0, 3, 6, 9 }, new[] { "mg", "g", "kg", "t" }.Select(u => UnitRepository.GetMaxnumberOfDecimals(UnitRepository.GetUnit(u))));
                // Lengths count down to μm: 1 cm is 10^4 μm, so 4 decimals; 1 m is 10^6 μm, so 6.
                Assert.Equal(new[] { 4, 6 }, new[] { "cm", "m" }.Select(u => UnitRepository.GetMaxnumberOfDecimals(UnitRepository.GetUnit(u))));
                // The default unit allows no decimals.
                Assert.Equal(0, UnitRepository.GetMaxnumberOfDecimals(UnitRepository.GetDefaultUnit()));

                using (var edit = new QuantityEdit())
                {
                    // 350 g is shown with the 3 decimals of grams.
                    edit.EditValue = new Quantity(350m, "g");
                    Assert.Equal("350.000", edit.Text);
                    edit.Text = "2.5";
                    // Validating is normally raised by a focus change, so it is raised by
                    // reflection; "2.5" is parsed into the current unit, giving 2.5 g.
                    WinFormsThread.Raise(edit, "OnValidating", new CancelEventArgs());
                    Assert.Equal(new Quantity(2.5m, "g"), edit.EditValue);
                    Assert.Equal("2.500", edit.Text);
                    // Empty text is refused on validation: the value stays 2.5 g and the text is
                    // restored to "2.500".
                    edit.Text = "";
                    WinFormsThread.Raise(edit, "OnValidating", new CancelEventArgs());
                    Assert.Equal(new Quantity(2.5m, "g"), edit.EditValue);
                    Assert.Equal("2.500", edit.Text);
                }
            });
        }

        [Fact]
        public void FormatProvidersShowDecimalsShortAndOtherValuesAsTheyAre()
        {
            WinFormsThread.Run(() =>
            {
                var quantity = new QuantityAmountFormatProvider();
                // Decimals are shown rounded to two places without trailing zeros (12.500 gives
                // "12.5", 3.456 gives "3.46", 10 gives "10"); the int 7 gives "7" and null gives
                // an empty string.
                Assert.Equal(new[] { "12.5", "3.46", "10", "7", "" },
                    new object[] { 12.500m, 3.456m, 10m, 7, null }.Select(v => quantity.Format(null, v, null)));
                var translate = new TranslateTextFormatProvider();
                // Here the translate provider returns the text unchanged, and null becomes an
                // empty string.
                Assert.Equal(new[] { "Umbrella", "" }, new object[] { "Umbrella", null }.Select(v => translate.Format(null, v, null)));
            });
        }

        [Fact]
        public void TextBlocksAreInsertedWithOneSpaceOnEachSide()
        {
            // A space is added only where none is next to the insertion point: "abcd" at 2 gets
            // both spaces, while "ab cd" at 3 (just after the space) reuses the existing one.
            Assert.Equal("ab X cd", TextBlockMemoEdit.InsertTextBlock("abcd", "X", 2));
            Assert.Equal("ab X cd", TextBlockMemoEdit.InsertTextBlock("ab cd", "X", 3));
            // At the start no leading space is added, and at the end no trailing one.
            Assert.Equal("X ab", TextBlockMemoEdit.InsertTextBlock("ab", "X", 0));
            Assert.Equal("ab X", TextBlockMemoEdit.InsertTextBlock("ab", "X", 2));
            // A position past the end of an empty text still yields just the block.
            Assert.Equal("X", TextBlockMemoEdit.InsertTextBlock("", "X", 5));
        }

        [Fact]
        public void PhoneNumbersAreSplitJoinedAndTheirPrefixCopied()
        {
            WinFormsThread.Run(() =>
            {
                using (var check = new CheckPhoneNumber(0))
                using (var other = new CheckPhoneNumber(0))
                {
                    // The number is split at its dashes and joined again, so four parts round-trip
                    // unchanged.
                    check.SetPhoneNumber("+49-30-1234567-89");
                    other.SetPhoneNumber("030 1234");
                    Assert.Equal("+49-30-1234567-89", check.PhoneNumber);
                    // Text with no dashes comes back behind a "+" and two empty leading parts.
                    Assert.Equal("+--030 1234", other.PhoneNumber);
                }

                using (var source = new PhoneTextEdit { Text = "+49-30-1234567" })
                using (var target = new PhoneTextEdit())
                using (var typed = new PhoneTextEdit { Text = "+1-212-555" })
                {
                    // An empty target gets the source's prefix up to its second dash, with the
                    // caret placed at its end; a target that already holds text keeps it.
                    PhoneTextEdit.SetPhoneNumber(source, target);
                    PhoneTextEdit.SetPhoneNumber(source, typed);
                    Assert.Equal("+49-30-", target.Text);
                    Assert.Equal(target.Text.Length, target.SelectionStart);
                    Assert.Equal("+1-212-555", typed.Text);
                }
            });
        }

        [Fact]
        public void LookupAndComboBoxItemsKeepTheirKeys()
        {
            WinFormsThread.Run(() =>
            {
                using (var lookup = new PromoLookUpEdit { ItemSelectionAllowed = false })
                {
                    // With ItemSelectionAllowed false, setting EditValue is dropped and the value
                    // stays null; once it is allowed, the same value is kept.
                    lookup.EditValue = "de";
                    Assert.Null(lookup.EditValue);
                    lookup.ItemSelectionAllowed = true;
                    lookup.EditValue = "de";
                    Assert.Equal("de", lookup.EditValue);

                    // A plain LookUpColumnInfo added to the columns is stored as a
                    // PromoLookUpColumnInfo with the same field name, caption and width.
                    lookup.Properties.Columns.Add(new LookUpColumnInfo("Name", "Country", 120));
                    var column = Assert.IsType<PromoLookUpColumnInfo>(lookup.Properties.Columns[0]);
                    Assert.Equal(("Name", "Country", 120), (column.FieldName, column.Caption, column.Width));
                    // NullText can be cleared to null and stays null.
                    lookup.Properties.NullText = null;
                    Assert.Null(lookup.Properties.NullText);
                }

                using (var combo = new ComboBoxEdit())
                {
                    combo.Properties.Items.AddRange(new object[] { "Red", "Blue" });
                    combo.EditValue = "Blue";
                    // The second call must not wrap the items again: each Value is still the
                    // original string, not a ComboBoxTranslation.
                    ComboBoxItemTranslator.TranslateComboBox(combo);
                    ComboBoxItemTranslator.TranslateComboBox(combo);
                    Assert.Equal(new[] { "Red", "Blue" }, combo.Properties.Items.Cast<ComboBoxTranslation>().Select(i => i.Value));
                    // EditValue is switched to the wrapped item for "Blue", not the plain string.
                    Assert.Same(combo.Properties.Items[1], combo.EditValue);
                }

                // The constructor argument becomes the Name, and the Tag becomes the Text.
                var button = new PromoSimpleButton("Save") { Tag = "Close" };
                Assert.Equal(("Save", "Close"), (button.Name, button.Text));
            });
        }

        /// <summary>
        /// Gives the test a way to call PromoBaseForm's IsCurrentFormTheModalForm.
        /// </summary>
        private class ProbeForm : PromoBaseForm
        {
            public static bool IsModal(Form form)
            {
                return IsCurrentFormTheModalForm(form);
            }
        }

        [Fact]
        public void PromoBaseFormRecordsTheModalFormAndTheOpenWindowsUntilTheyClose()
        {
            // Each flag starts opposite to its expected value, so an assertion below fails if the
            // callback never ran.
            bool dialogModal = false, mainModal = true, dialogOpen = false, laterShownModal = false;
            WinFormsThread.Run(() =>
            {
                using (var main = new ProbeForm())
                using (var dialog = new GetStringDialog())
                {
                    // The main form is shown without a modal loop before the dialog opens.
                    main.Show();
                    WinFormsThread.WhenShown(f => f == dialog, f =>
                    {
                        // While the dialog is up, it counts as the modal form, the main form does
                        // not, and the dialog is listed among the open windows.
                        dialogModal = ProbeForm.IsModal(dialog);
                        mainModal = ProbeForm.IsModal(main);
                        dialogOpen = OpenWindowsCollection.Windows.Contains(dialog);
                        // While a dialog is open, Show shows a form as a dialog too.
                        using (var later = new PromoBaseForm())
                        {
                            // If later is shown as a dialog, Show does not return until it closes,
                            // so the closing callback is queued first.
                            WinFormsThread.WhenShown(g => g == later, g =>
                            {
                                laterShownModal = g.Modal;
                                g.Close();
                            });
                            later.Show();
                        }
                        // Cancelling ends the outer ShowDialog with DialogResult.Cancel.
                        dialog.CancelButton.PerformClick();
                    });
                    Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
                    // Once the dialog closes, the main form is the modal form again.
                    Assert.True(ProbeForm.IsModal(main));
                    Assert.DoesNotContain(dialog, OpenWindowsCollection.Windows);
                    Assert.Contains(main, OpenWindowsCollection.Windows);
                    main.Close();
                    // OpenWindowsCollection drops each form as it closes.
                    Assert.DoesNotContain(main, OpenWindowsCollection.Windows);
                }
            });
            Assert.True(dialogModal);
            Assert.False(mainModal);
            Assert.True(dialogOpen);
            Assert.True(laterShownModal);
        }

        [Fact]
        public void QuantitiesCompareAndSortAfterConvertingToOneUnit()
        {
            WinFormsThread.Run(() =>
            {
                var kilo = new Quantity(1m, "kg");
                var grams = new Quantity(500m, "g");
                // Both sides are converted to one unit before comparing: 1 kg is 1000 g, which is
                // greater than 500 g.
                Assert.True(kilo > grams);
                Assert.True(kilo.CompareTo(grams) > 0);
                Assert.True(grams.CompareTo(kilo) < 0);
                // OrderBy uses CompareTo and returns the same instances, so the 500 g object comes
                // first.
                Assert.Same(grams, new[] { kilo, grams }.OrderBy(q => q).First());
            });
        }
    }
}
