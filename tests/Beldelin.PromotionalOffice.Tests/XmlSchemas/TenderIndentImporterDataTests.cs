/*
 * Deserializes the sample import file under the import namespace with XmlSerializer, then checks
 * the header values, the two positions and which optional parts come back null.
 */
using System.IO;
using System.Xml.Serialization;
using Beldelin.PromotionalOffice.XmlSchemas;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.XmlSchemas
{
    // The tender/indent import file is read into the XmlSchemas' data classes.
    public class TenderIndentImporterDataTests
    {
        /// <summary>
        /// Passed to XmlSerializer as its default namespace, so the file's elements have to be in
        /// this namespace to be read into the data classes.
        /// </summary>
        private const string ImportNamespace = "uri://Beldelin.PromotionalOffice.Import.Xml.2011.12.14";

        private static TenderIndentImporterData Read()
        {
            // The path is relative to the working directory, so the Data folder with the file must
            // be present where the tests run.
            using (var stream = File.OpenRead(Path.Combine("Data", "TenderIndentImport.xml")))
                return (TenderIndentImporterData)new XmlSerializer(typeof(TenderIndentImporterData), ImportNamespace).Deserialize(stream);
        }

        [Fact]
        public void ImportFileReadsHeaderPositionsAndOptionalParts()
        {
            var data = Read();
            Assert.Equal(10042, data.DebitorNumber);
            Assert.Equal("Indent", data.ImportType);
            Assert.Equal(new[] { "PREPAY" }, data.PaymentModeList);
            Assert.NotNull(data.DeliveryAddress);
            Assert.Null(data.InvoiceAddress);
            Assert.Null(data.AutomaticDeliveryConditionId);

            Assert.Equal(2, data.PositionList.Count);
            var first = data.PositionList[0];
            Assert.Equal("PEN-01", first.MyArticleNumber);
            Assert.Equal(250m, first.Quantity);
            Assert.Equal(1.25m, first.SellingPricePerUnit);
            Assert.Single(first.BettermentList);

            // The second position's Quantity reads as 0m, while its nullable price and earliest
            // delivery date stay null.
            var second = data.PositionList[1];
            Assert.Equal(0m, second.Quantity);
            Assert.Null(second.SellingPricePerUnit);
            Assert.Null(second.EarliestDeliveryDate);
        }
    }
}
