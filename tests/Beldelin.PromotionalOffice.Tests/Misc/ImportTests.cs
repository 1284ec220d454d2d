/*
 * Tests the article CSV importer on temporary files of semicolon-separated rows ending in CRLF,
 * the contact person import command, the XML tender and indent import command, and editing import
 * sources. Row builds one full article line with fixed values in set columns, and Unique adds a
 * random suffix so that names and numbers do not clash between runs. Each test signs in first, and
 * each test that writes a temporary file deletes it in a finally block, even when an assertion
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Import;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using TenderIndentImporterData = Beldelin.PromotionalOffice.XmlSchemas.TenderIndentImporterData;
using TenderIndentImporterPositionData = Beldelin.PromotionalOffice.XmlSchemas.TenderIndentImporterPositionData;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Misc
{
    // The article CSV import (parse, head line, missing suppliers, the part of a file that does
    // not split into the import's columns) and the import sources.
    public class ImportTests
    {
        /// <summary>
        /// Formatted with "N", a GUID gives 32 hex digits with no dashes, and the first 10 of them
        /// are used.
        /// </summary>
        private static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        // One row of the import's 108 columns: article and ordering number, supplier, name, type 1,
        // tax 19, currencies EUR, active, country DE, discount allowed; all else empty.
        private static string Row(string articleNumber, string supplier)
        {
            // The groups add up to the 108 columns: 6 + 12 = 18, + 8 = 26, + 34 = 60, + 8 = 68, +
            // 40 = 108. Counted from one, "pays late" is field 22 and "call first" is field 23.
            var fields = new[] { articleNumber, "O-" + articleNumber, supplier, "Pen", "A pen", "" }
                .Concat(Enumerable.Repeat("", 12))
                .Concat(new[] { "1", "19", "", "pays late", "call first", "", "EUR", "EUR" })
                .Concat(Enumerable.Repeat("", 24 + 2 + 3 + 5))
                .Concat(new[] { "", "", "", "1", "0", "DE", "", "1" })
                .Concat(Enumerable.Repeat("", 4 + 1 + 5 + 30));
            // The row has no line end of its own; callers add "\r\n".
            return string.Join(";", fields);
        }

        [Fact]
        public void ArticleFileIsParsedWithItsMissingSuppliersAndTheLinesThatDoNotFit()
        {
            ClientStart.SignIn();
            var supplier = Supplier.NewSupplier();
            supplier.Name = Unique("O'Neil, Supplier ");
            supplier = supplier.Save();
            string missing = Unique("Missing ");
            string first = Unique("A"), second = Unique("B");
            // The head line has the same 108 fields as a row, named Column1 to Column108.
            string headLine = string.Join(";", Enumerable.Range(1, 108).Select(i => "Column" + i));
            string file = Path.GetTempFileName();
            // The file holds a head line, a row with a stored supplier, the same row twice with an
            // unknown supplier, and a line of only two fields.
            File.WriteAllText(file, headLine + "\r\n" + Row(first, supplier.Name) + "\r\n" + Row(second, missing) + "\r\n" + Row(second, missing) + "\r\nbroken;line\r\n");
            try
            {
                var importer = ArticleCSVImporter.CreateImporter(file);
                // The three full rows are counted, including the repeated one; the head line and
                // the two-field line are not.
                Assert.Equal(3, importer.ArticleCount);
                // The unknown supplier appears once although two rows name it. The stored supplier
                // is found even though its name contains an apostrophe and a comma.
                Assert.Equal(new[] { missing }, importer.MissingSuppliers);
                // The article numbers are unique keys, so the repeated number appears only once;
                // ordering by first letter puts the "A" number before the "B" number.
                Assert.Equal(new[] { first, second }, importer.ArticleNumberList.Keys.OrderBy(k => k[0]));
                // Neither article exists yet, so no number maps to an id.
                Assert.All(importer.ArticleNumberList.Values, id => Assert.Null(id));
                // The line that does not split into the import's columns is kept with its own line
                // end.
                Assert.Equal("broken;line\r\n", importer.NonWorkingFilePart);

                importer.RemoveHeadLine();
                Assert.StartsWith(first, importer.AllText);
                // A second call leaves the text unchanged and removes no data row.
                importer.RemoveHeadLine();
                Assert.StartsWith(first, importer.AllText);
                importer.RestoreHeadLine();
                // Restoring puts the head line back in front, joined by CRLF.
                Assert.StartsWith(headLine + "\r\n" + first, importer.AllText);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // An imported row makes its article and its missing supplier, one progress event a row; the
        // next import of the file finds both and updates the article.
        [Fact]
        public void ArticleIsImportedWithItsNewSupplierAndUpdatedOnTheNextImport()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            string number = Unique("N"), supplier = Unique("New supplier ");
            string file = Path.GetTempFileName();
            // This file has no head line, so its single row is the first line.
            File.WriteAllText(file, Row(number, supplier) + "\r\n");
            try
            {
                var importer = ArticleCSVImporter.CreateImporter(file);
                var progress = new List<int>();
                // Each imported row raises one event with the progress so far; one row gives the
                // list [1].
                importer.ArticleImportedEvent += (sender, e) => progress.Add(e.Progress);
                importer.StartImport();
                Assert.Equal(new[] { 1 }, progress);

                // A fresh importer reads the state left by the import, so it finds the new
                // supplier and the article.
                var again = ArticleCSVImporter.CreateImporter(file);
                Assert.Empty(again.MissingSuppliers);
                // The map's values are nullable; this one holds the id of the article the import
                // made.
                long articleId = again.ArticleNumberList[number].Value;
                var article = Article.GetArticle(articleId);
                // The article is looked up under the first column's value, yet it is stored with
                // the second column's "O-" number.
                Assert.Equal("O-" + number, article.ArticleNumber);
                Assert.Equal(supplier, article.MainSupplier.SupplierName);
                Assert.Equal("call first", article.Notice);
                Assert.Equal("pays late", article.Warning);
                again.StartImport();
                // Importing with updates on keeps the same article, so its id does not change.
                Assert.Equal(articleId, ArticleCSVImporter.CreateImporter(file).ArticleNumberList[number]);

                // Without updating, the row would make a second article of the same number, which
                // the save refuses: the caller learns of it and the row is not counted as done.
                var duplicate = ArticleCSVImporter.CreateImporter(file);
                duplicate.UpdateArticles = false;
                Assert.Throws<Csla.Rules.ValidationException>(() => duplicate.StartImport());
                // Completed stays at 0 because the failing row is not counted.
                Assert.Equal(0, duplicate.Completed);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ContactPersonsAreImportedIntoTheCustomerByNameOrAsNewOnes()
        {
            ClientStart.SignIn();
            var customer = Customer.NewCustomer();
            customer.Name = Unique("Customer ");
            customer.ContactPersons[0].LastName = "Miller";
            customer = customer.Save();

            // Miller already exists on the customer, so this item goes into that person by last
            // name instead of adding a second one.
            var known = new ContactPersonImportItem { Lastname = "Miller", Phone = "+49 30 111", Gender = "female", TargetId = customer.CustomerId, TargetType = PrimaryReferenceType.Customer, ParsedLanguage = Language.German };
            var added = new ContactPersonImportItem { Firstname = "Anna", Lastname = "Smith", Gender = "Male", Email = "anna@example.com", TargetId = customer.CustomerId, TargetType = PrimaryReferenceType.Customer, ParsedLanguage = Language.German };
            ContactPersonImportCommand.Execute(new[] { known, added });

            var persons = ContactPersonList.GetByOwner(PrimaryReferenceType.Customer, customer.CustomerId).Cast<ContactPerson>().ToList();
            // Two persons result: Miller is updated, not doubled, and Smith is added.
            Assert.Equal(2, persons.Count);
            Assert.Equal("+49 30 111", persons.Single(p => p.LastName == "Miller").PhoneNumber);
            var smith = persons.Single(p => p.LastName == "Smith");
            Assert.Equal(GenderType.Male, smith.Gender);
            Assert.Equal("anna@example.com", smith.EMailAddress);
        }

        [Fact]
        public void TenderIndentImportReportsWhatItCannotFindAndCreatesNothing()
        {
            ClientStart.SignIn();
            TenderIndentImporterData data;
            // The XML file is read from the Data folder relative to the working directory and
            // deserialized with the schema namespace the type is registered under.
            using (var stream = File.OpenRead(Path.Combine("Data", "TenderIndentImport.xml")))
                data = (TenderIndentImporterData)new XmlSerializer(typeof(TenderIndentImporterData), "uri://Beldelin.PromotionalOffice.Import.Xml.2011.12.14").Deserialize(stream);
            // No customer has this debitor number and no article the file's numbers; the delivery
            // address stays the customer's.
            data.DebitorNumber = -DateTime.Now.Ticks % 1000000000L;
            data.DeliveryAddress = null;
            // The command returns its messages as a list of strings, with the final outcome last.
            var result = TenderIndentImporterCommand.Execute(data);
            Assert.Contains("Debitornumber not found: " + data.DebitorNumber, result);
            Assert.Equal("CreatedResultIsInvalid", result.Last());

            // "Offer" is neither of the two accepted types, so the next run fails before anything
            // else.
            data.ImportType = "Offer";
            result = TenderIndentImporterCommand.Execute(data);
            Assert.Equal("ImportType not set. Must be 'Tender' or 'Indent'", result.First());
            Assert.Equal("Could not create, see previous error", result.Last());
        }

        // On the installed settings (the default number range), a tender is made for the customer of
        // the debitor number with the article of its own number.
        [Fact]
        public void TenderIsImportedForTheDebitorNumberWithItsArticle()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            var customer = Customer.NewCustomer();
            customer.Name = Unique("Xml customer ");
            customer.ContactPersons[0].LastName = "Weber";
            // Taking the ticks modulo 1,000,000,000 gives a number of at most nine digits.
            customer.DebitorNumber = DateTime.Now.Ticks % 1000000000L;
            customer = customer.Save();
            var article = Articles.ArticleTests.NewSavedArticle(Unique("X"), "Xml pen");
            var data = new TenderIndentImporterData
            {
                DebitorNumber = customer.DebitorNumber, ImportType = "Tender", Categorie = TenderCategoriesList.GetList().First().Show,
                PositionList = new List<TenderIndentImporterPositionData> { new TenderIndentImporterPositionData { MyArticleNumber = article.MyArticleNumber, Quantity = 25, QuantityUnit = "" } }
            };
            // A successful import returns exactly one message.
            Assert.StartsWith("Tender created: ", Assert.Single(TenderIndentImporterCommand.Execute(data)));
        }

        [Fact]
        public void ImportSourceIsAddedRenamedRefusedUnderATakenNameAndRemoved()
        {
            ClientStart.SignIn();
            string name = Unique("Src"), renamed = Unique("Src");
            var sources = EditableImportSources.GetImportSources();
            // The new source comes from the editable list's AddNew, but it is saved on its own.
            var source = (ImportSourceEdit)((System.ComponentModel.IBindingList)sources).AddNew();
            source.Name = name;
            source = source.Save();
            // An id above zero shows that the database assigned one on save.
            Assert.True(source.Id > 0);
            Assert.Equal(source.Identifier, ImportSourceEdit.GetImportSource(name).Identifier);

            var taken = ImportSourceEdit.CreateNew();
            taken.Name = name;
            // A second source with a name already taken fails validation before any save.
            Assert.False(taken.IsValid);

            source.Name = renamed;
            source = source.Save();
            Assert.Equal(renamed, ImportSourceEdit.GetImportSource(source.Id).Name);
            // The provider, used through its module interface, finds the source under its new
            // name.
            Assert.Equal(source.Id, ((Beldelin.PromotionalOffice.Common.ModuleContracts.Import.IImportSource)new ImportSourceProvider().GetImportSource(renamed)).Id);

            // Delete only marks the source, and the following Save removes it.
            source.Delete();
            source.Save();
            Assert.DoesNotContain(EditableImportSources.GetImportSources(), s => s.Name == renamed);
        }

        // A system source (installed with the database, made here by SQL) keeps its name and stays.
        [Fact]
        public void SystemImportSourceIsNeitherRenamedNorRemoved()
        {
            ClientStart.SignIn();
            string name = Unique("System");
            // The row is inserted with SystemSource set to 1 and a fresh GUID as its identifier.
            Stock.ArticleToOrderTests.Execute("INSERT INTO ImportSource (Name, ImportSourceIdentifier, SystemSource) VALUES (@Name, @Identifier, 1)", "@Name", name, "@Identifier", Guid.NewGuid());
            var source = ImportSourceEdit.GetImportSource(name);
            Assert.True(source.IsSystemSource);
            // The name setter itself throws, so a system source cannot be renamed.
            Assert.Throws<NotSupportedException>(() => source.Name = "other");
            source.Delete();
            // The refusal may come wrapped, so the innermost exception is the one checked.
            Exception refused = Assert.ThrowsAny<Exception>(() => source.Save());
            Assert.Equal("CannotDeleteSystemSource", refused.GetBaseException().Message);

            var sources = EditableImportSources.GetImportSources();
            // The list itself refuses to remove the system source.
            Assert.Throws<InvalidOperationException>(() => sources.RemoveAt(sources.IndexOf(sources.Single(s => s.Name == name))));
        }
    }
}
