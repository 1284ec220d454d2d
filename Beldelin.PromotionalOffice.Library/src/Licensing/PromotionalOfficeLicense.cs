namespace Beldelin.PromotionalOffice.Library.Licensing
{
using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://licensing.example/Licensing/2011/12/20")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://licensing.example/Licensing/2011/12/20", IsNullable=false)]
    public class PromotionalOfficeLicense
    {
        private string companyNameField;

        private int licensedUsersField;

        private System.DateTime validUntilField;
        public void Save(System.IO.Stream memoryStream)
        {
            Beldelin.PromotionalOffice.Common.Guard.IsNotNull(memoryStream, "memoryStream");
            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(PromotionalOfficeLicense));

            xmlSerializer.Serialize(memoryStream, this);
        }

        internal static PromotionalOfficeLicense Load(System.Xml.XmlDocument document)
        {
            Beldelin.PromotionalOffice.Common.Guard.IsNotNull(document, "document");

            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();

            PromotionalOfficeLicense license;
            try
            {
                document.Save(memoryStream);

                memoryStream.Position = 0;

                XmlSerializer XmlSerializer = new XmlSerializer(typeof(PromotionalOfficeLicense));
                license = (PromotionalOfficeLicense)XmlSerializer.Deserialize(memoryStream);
            }
            finally
            {
                memoryStream.Dispose();
            }

            return Beldelin.PromotionalOffice.Common.Guard.IsNotNull(license);
        }

        internal static PromotionalOfficeLicense Load(byte[] binaryLicense)
        {
            System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.Load(binaryLicense);

            return Load(xmlDocument);
        }

        [XmlIgnore]
        public bool ValidSignature { get; internal set; }

        public string CompanyName
        {
            get
            {
                return this.companyNameField;
            }
            set
            {
                this.companyNameField = value;
            }
        }

        public int LicensedUsers
        {
            get
            {
                return this.licensedUsersField;
            }
            set
            {
                this.licensedUsersField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime ValidUntil
        {
            get
            {
                return this.validUntilField;
            }
            set
            {
                this.validUntilField = value;
            }
        }
    }
}
