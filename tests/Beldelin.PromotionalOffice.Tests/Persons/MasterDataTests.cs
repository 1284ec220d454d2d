/*
 * Checks that payment modes, delivery terms, dispatch types and currencies are saved and found
 * again by list and by id, and that a customer keeps an assigned payment mode. Other tests show a
 * stale payment mode save being refused, and deleting a payment mode removing its id from selector
 * settings written directly to the database. Each test signs in and uses short unique display
 * values, so no test depends on another.
 */
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Security;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Persons
{
    // Payment modes, delivery terms, dispatch types and currencies are saved and listed; a
    // customer keeps the payment modes assigned to it.
    public class MasterDataTests
    {
        private static string UniqueShow()
        {
            // Eight characters of a unique name, starting at the third, give a short display
            // value.
            return CustomerTests.UniqueName("S").Substring(2, 8);
        }

        [Fact]
        public void PaymentModeDeliveryTermAndDispatchTypeAreSavedListedAndAssigned()
        {
            ClientStart.SignIn();
            var paymentMode = PaymentModeEdit.CreateNew();
            paymentMode.Show = UniqueShow();
            paymentMode.Description = "30 days net";
            paymentMode.PaymentTarget = 30;
            // Marking the mode as assignable to customers is what lists it in the customer list
            // below.
            paymentMode.AssignableToTypeProperty = PrimaryReferenceType.Customer;
            paymentMode = paymentMode.Save();
            var listed = PaymentModeList.GetList(PrimaryReferenceType.Customer).Single(p => p.PaymentModeId == paymentMode.PaymentModeId);
            Assert.Equal("30 days net", listed.Description);

            var customer = Customer.NewCustomer();
            customer.Name = CustomerTests.UniqueName("Paying");
            // The listed item, not the edit object, is the one assigned to the customer.
            customer.AddPaymentMode(listed);
            customer = customer.Save();
            Assert.Equal(paymentMode.PaymentModeId, Assert.Single(Customer.GetCustomer(customer.CustomerId).PaymentModes).PaymentModeId);

            var deliveryTerm = DeliveryTermEdit.CreateNew();
            deliveryTerm.Show = UniqueShow();
            deliveryTerm.Description = "free house";
            deliveryTerm = deliveryTerm.Save();
            // The term is found both through the list's GetItem and through the edit object's
            // GetById.
            Assert.Equal("free house", DeliveryTermList.GetList().GetItem(deliveryTerm.DeliveryTermId).Description);
            Assert.Equal("free house", DeliveryTermEdit.GetById(deliveryTerm.DeliveryTermId).Description);

            var dispatchType = DispatchTypeEdit.CreateNew();
            dispatchType.Show = UniqueShow();
            dispatchType.Description = "parcel";
            dispatchType = dispatchType.Save();
            Assert.Equal("parcel", DispatchTypeEdit.GetDispatchType(dispatchType.DispatchTypeId).Description);
            Assert.Equal("parcel", DispatchType.GetDispatchType(dispatchType.DispatchTypeId).Description);
            // The static Delete removes the stored type, so Exists then reports it missing.
            DispatchTypeEdit.Delete(dispatchType);
            Assert.False(DispatchTypeEdit.Exists(dispatchType.DispatchTypeId));
        }

        // A payment mode saved by another user since it was loaded is refused; the other user's
        // edit stays.
        [Fact]
        public void PaymentModeSavedElsewhereSinceItWasLoadedIsRefused()
        {
            ClientStart.SignIn();
            var paymentMode = PaymentModeEdit.CreateNew();
            paymentMode.Show = UniqueShow();
            paymentMode.Description = "first";
            long id = paymentMode.Save().PaymentModeId;
            // Both copies are loaded after the first save, so they start from the same version.
            var mine = PaymentModeEdit.GetById(id);
            var theirs = PaymentModeEdit.GetById(id);
            theirs.Description = "theirs";
            theirs.Save();

            mine.Description = "mine";
            // The second save of the same version is refused, and the refusal arrives wrapped in
            // the data portal exception.
            Assert.IsType<System.Data.DBConcurrencyException>(Assert.Throws<Csla.DataPortalException>(() => mine.Save()).BusinessException);
            Assert.Equal("theirs", PaymentModeEdit.GetById(id).Description);
        }

        // A deleted payment mode's id leaves a payment mode selector setting as the first and as
        // the last entry of its list, and no other entry goes with it.
        [Fact]
        public void DeletedPaymentModeLeavesTheSelectorSettings()
        {
            ClientStart.SignIn();
            var ids = new long[2];
            for (int i = 0; i < ids.Length; i++)
            {
                var paymentMode = PaymentModeEdit.CreateNew();
                paymentMode.Show = UniqueShow();
                paymentMode.Description = "selected";
                ids[i] = paymentMode.Save().PaymentModeId;
            }
            // The first setting starts with the id to be deleted, followed by the other id.
            object first = NewSelectorSetting(ids[0] + ", " + ids[1]);
            // The last setting ends with the deleted id. Its middle entry is that id with a 1
            // appended, a different number that only looks alike: with ids 41 and 42 the value is
            // "42, 411, 41" and it becomes "42, 411".
            object last = NewSelectorSetting(ids[1] + ", " + ids[0] + "1, " + ids[0]);

            PaymentModeEdit.Delete(PaymentModeEdit.GetById(ids[0]));
            // The scalar result is the stored text; only the remaining id is left here.
            Assert.Equal(ids[1].ToString(), SecurityData.Execute("SELECT SettingsValue FROM GeneralSettings WHERE GeneralsettingsId = @Id", "Id", first));
            Assert.Equal(ids[1] + ", " + ids[0] + "1", SecurityData.Execute("SELECT SettingsValue FROM GeneralSettings WHERE GeneralsettingsId = @Id", "Id", last));
        }

        private static object NewSelectorSetting(string value)
        {
            // Each statement batch adds a GeneralCharacter row of type PaymentModeSelector, then a
            // GeneralSettings row pointing at it. The last SCOPE_IDENTITY returns the new settings
            // row's id, which the test uses to read the row back.
            return SecurityData.Execute("INSERT INTO GeneralCharacter ([Group], [Value], ValueType) VALUES ('Tests', @Name, 'PaymentModeSelector'); " +
                "INSERT INTO GeneralSettings (GeneralCharacterId, SettingsValue) VALUES (SCOPE_IDENTITY(), @Value); SELECT SCOPE_IDENTITY()",
                "Name", CustomerTests.UniqueName("Selector"), "Value", value);
        }

        [Fact]
        public void CurrencyIsAddedToTheListAndFoundById()
        {
            ClientStart.SignIn();
            string name = CustomerTests.UniqueName("Franc");
            var list = CurrencyList.GetList();
            // A new currency is made through the list's IBindingList.AddNew and saved with the
            // whole list.
            var currency = (Currency)((System.ComponentModel.IBindingList)list).AddNew();
            currency.Name = name;
            currency.DialogSign = "CHF";
            currency.PrintingSign = "CHF";
            currency.ExportSign = "CHF";
            currency.SellingFactor = 1.1m;
            list = list.Save();

            // A fresh load of the list finds the currency by its unique name and checks that the
            // factor was stored.
            var saved = CurrencyList.GetList().Single(c => c.Name == name);
            Assert.Equal(1.1m, saved.SellingFactor);
            Assert.Equal(name, Currency.GetById(saved.CurrencyId).Name);
        }
    }
}
