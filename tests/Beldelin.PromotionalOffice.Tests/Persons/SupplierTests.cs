/*
 * Tests the Supplier business object against a signed-in client. Each test builds suppliers with
 * unique names from CustomerTests.UniqueName and creditor numbers from UniqueNumber, saves them,
 * and checks what reading them back from the server returns. UniqueNumber and CreateSupplier are
 * internal, so other test classes can reuse them. In the first test a created-event consumer is
 * subscribed to the client bus before the save, and the saved supplier's id is then looked for
 * among the ids it recorded.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Import;
using Beldelin.PromotionalOffice.Library.Models.Commands;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.Tests.Start;
using Rhino.ServiceBus;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Persons
{
    // Suppliers are created, saved, read back by id and creditor number; a creditor number
    // another supplier has makes the supplier invalid; only a supplier given an import source
    // counts as imported; only suppliers without creditor number are deleted.
    public class SupplierTests
    {
        /// <summary>
        /// Records the SupplierId carried by each SupplierCreatedEvent handed to this instance,
        /// keeping duplicates and arrival order.
        /// </summary>
        private class SupplierCreatedConsumer : ConsumerOf<SupplierCreatedEvent>
        {
            public readonly List<long> Created = new List<long>();
            public void Consume(SupplierCreatedEvent message) { Created.Add(message.SupplierId); }
        }

        /// <summary>
        /// Adds the absolute value of a fresh Guid's hash code to 100000000, so the result is at
        /// least 100000000 and varies from call to call; a hash of -42 gives 100000042.
        /// </summary>
        internal static long UniqueNumber()
        {
            return 100000000L + Math.Abs(Guid.NewGuid().GetHashCode());
        }

        /// <summary>
        /// Sets the name, the creditor number and Hamburg as main city, then returns what Save
        /// hands back, whose SupplierId callers use. Passing 0 gives a supplier without creditor
        /// number, as the import and delete tests do.
        /// </summary>
        internal static Supplier CreateSupplier(string name, long creditorNumber)
        {
            var supplier = Supplier.NewSupplier();
            supplier.Name = name;
            supplier.CreditorNumber = creditorNumber;
            supplier.MainPostAddress.City = "Hamburg";
            return supplier.Save();
        }

        [Fact]
        public void SupplierIsSavedAndReadAgainByIdAndCreditorNumber()
        {
            ClientStart.SignIn();
            var consumer = new SupplierCreatedConsumer();
            // The subscription is made before the save so the created event for the new supplier
            // can be recorded.
            ClientStart.Bus.AddInstanceSubscription(consumer);
            string name = CustomerTests.UniqueName("Supplier");
            long number = UniqueNumber();

            var supplier = CreateSupplier(name, number);
            Assert.Contains(supplier.SupplierId, consumer.Created);

            var loaded = Supplier.GetSupplier(supplier.SupplierId);
            Assert.Equal(name, loaded.Name);
            Assert.Equal("Hamburg", loaded.MainPostAddress.City);
            // The supplier was saved without any contact person being added, yet it loads with
            // exactly one.
            Assert.Single(loaded.ContactPersons);
            Assert.Equal(supplier.SupplierId, Supplier.GetSupplierByCreditorNumber(number).SupplierId);

            // Edits the reloaded instance rather than the created one, so the update path of Save
            // is what the next read checks.
            loaded.ArticleInfo = "info";
            loaded.Save();
            Assert.Equal("info", Supplier.GetSupplier(supplier.SupplierId).ArticleInfo);
        }

        [Fact]
        public void AnotherSuppliersCreditorNumberMakesTheSupplierInvalid()
        {
            ClientStart.SignIn();
            long number = UniqueNumber();
            CreateSupplier(CustomerTests.UniqueName("Supplier"), number);

            var second = Supplier.NewSupplier();
            second.Name = CustomerTests.UniqueName("Supplier");
            second.CreditorNumber = number;
            // Checked before any save: the first supplier already holds this number, so the rule
            // fails, and assigning a fresh number makes IsValid true again on the same object.
            Assert.False(second.IsValid);
            second.CreditorNumber = UniqueNumber();
            Assert.True(second.IsValid);
        }

        [Fact]
        public void OnlyASupplierWithAnImportSourceIsImported()
        {
            ClientStart.SignIn();
            // Created with creditor number 0 and no import source, so it reads back as not
            // imported.
            var supplier = CreateSupplier(CustomerTests.UniqueName("Supplier"), 0);
            Assert.False(Supplier.GetSupplier(supplier.SupplierId).IsImported);

            var source = ImportSourceEdit.CreateNew();
            source.Name = CustomerTests.UniqueName("Source");
            // The source is saved first because the command names it by Name, together with the
            // value S-1, for this supplier.
            source = source.Save();
            SetImportSourceCommand.ChangeSupplierImportSource(supplier.SupplierId, source.Name, "S-1");
            Assert.True(Supplier.GetSupplier(supplier.SupplierId).IsImported);
        }

        [Fact]
        public void CopyAndSupplierFromCustomerKeepTheDataAndOnlySuppliersWithoutCreditorNumberAreDeleted()
        {
            ClientStart.SignIn();
            var source = CreateSupplier(CustomerTests.UniqueName("Supplier"), 0);
            var copy = Supplier.Copy(source.SupplierId).Save();
            Assert.NotEqual(source.SupplierId, copy.SupplierId);
            Assert.Equal("Hamburg", Supplier.GetSupplier(copy.SupplierId).MainPostAddress.City);

            var customer = Customer.NewCustomer();
            customer.Name = CustomerTests.UniqueName("Customer");
            customer.MainPostAddress.City = "Bremen";
            customer = customer.Save();
            var fromCustomer = Supplier.CreateFromCustomer(customer.CustomerId).Save();
            Assert.Equal(customer.Name, Supplier.GetSupplier(fromCustomer.SupplierId).Name);
            Assert.Equal("Bremen", Supplier.GetSupplier(fromCustomer.SupplierId).MainPostAddress.City);

            var numbered = CreateSupplier(CustomerTests.UniqueName("Supplier"), UniqueNumber());
            // The copy comes from a supplier with creditor number 0 and the other has a unique
            // number, so a return of 1 from the two ids shows only the one without creditor number
            // was deleted.
            Assert.Equal(1, Supplier.DeleteSupplier(new List<long> { copy.SupplierId, numbered.SupplierId }));
        }
    }
}
