using NHibernate;
using NHibernate.Cfg;
using NHibernate.Validator.Constraints;
using Beldelin.PromotionalOffice.Common.Connection;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;

namespace Beldelin.PromotionalOffice.DataLayer.ManagementRepository
{
    [GeneratedCode("NHibernateModelGenerator", "1.0.0.0")]
    public class PromotionalOfficeDatabase
    {
        /// <summary>
        /// Identifier for PromotionalOfficeDatabase.
        /// </summary>
        public virtual long PromotionalOfficeDatabaseId { get; set; }

        /// <summary>
        /// CompanyName for PromotionalOfficeDatabase.
        /// </summary>
        [NotNull]
        [Length(Max = 255)]
        public virtual string CompanyName { get; set; }

        /// <summary>
        /// CompanyAccountDisabled for PromotionalOfficeDatabase.
        /// </summary>
        public virtual bool CompanyAccountDisabled { get; set; }

        /// <summary>
        /// DatabaseServer for PromotionalOfficeDatabase.
        /// </summary>
        [Length(Max = 255)]
        [NotNull]
        public virtual string DatabaseServer { get; set; }

        /// <summary>
        /// DatabaseName for PromotionalOfficeDatabase.
        /// </summary>
        [NotNull]
        [Length(Max = 255)]
        public virtual string DatabaseName { get; set; }

        /// <summary>
        /// DatabaseIdentifier for PromotionalOfficeDatabase.
        /// </summary>
        public virtual Guid DatabaseIdentifier { get; set; }

        /// <summary>
        /// Rightsmanagement for PromotionalOfficeDatabase.
        /// </summary>
        public virtual long? Rightsmanagement { get; set; }

        /// <summary>
        /// RealCompanyName for PromotionalOfficeDatabase.
        /// </summary>
        public virtual string RealCompanyName { get; set; }

        /// <summary>
        /// PromotionalOfficeDatabase's BeldelinPartner.
        /// </summary>
        public virtual IList<BeldelinPartner> BeldelinPartners
        {
            get
            {
                return _beldelinPartners;
            }
            set
            {
                _beldelinPartners = value;
            }
        }

        /// <summary>
        /// Returns the mapping XML for this NHibernate model.
        /// </summary>
        /// <returns>An XDocument containing the mapping for this class.</returns>
        internal static XDocument MappingXml
        {
            get
            {
                var doc = XDocument.Parse("<?xml version='1.0' encoding='utf-8' ?>" +
                @"<hibernate-mapping xmlns='urn:nhibernate-mapping-2.2'
                   assembly='" + typeof(PromotionalOfficeDatabase).Assembly.GetName().Name + @"'
                   namespace='Beldelin.PromotionalOffice.DataLayer.ManagementRepository'
                   >
  <class name='PromotionalOfficeDatabase'
         table='`PromotionalOfficeDatabase`'
         >
    <id name='PromotionalOfficeDatabaseId'
        column='`PromotionalOfficeDatabaseId`'
        >
      <generator class='identity'>
      </generator>
    </id>
    <property name='CompanyName'
              column='`CompanyName`'
              />
    <property name='CompanyAccountDisabled'
              column='`CompanyAccountDisabled`'
              />
    <property name='DatabaseServer'
              column='`DatabaseServer`'
              />
    <property name='DatabaseName'
              column='`DatabaseName`'
              />
    <property name='DatabaseIdentifier'
              column='`DatabaseIdentifier`'
              />
    <property name='Rightsmanagement'
              column='`Rightsmanagement`'
              />
    <property name='RealCompanyName'
              column='`RealCompanyName`'
              />
    <bag name='BeldelinPartners'
          table='`BeldelinPartner_PromotionalOfficeDatabase`'
         " +
         @">
      <key column='`PromotionalOfficeDatabaseId`' />
      <many-to-many column='`BeldelinPartnerId`' class='BeldelinPartner' />
    </bag>
  </class>
</hibernate-mapping>");
                return doc;
            }
        }

        private IList<BeldelinPartner> _beldelinPartners = new List<BeldelinPartner>();
    }

    [GeneratedCode("NHibernateModelGenerator", "1.0.0.0")]
    public class BeldelinPartner
    {
        /// <summary>
        /// Identifier for BeldelinPartner.
        /// </summary>
        public virtual long BeldelinPartnerId { get; set; }

        /// <summary>
        /// PartnerName for BeldelinPartner.
        /// </summary>
        [Length(Max = 100)]
        [NotNull]
        public virtual string PartnerName { get; set; }

        /// <summary>
        /// PartnerUid for BeldelinPartner.
        /// </summary>
        public virtual Guid PartnerUid { get; set; }

        /// <summary>
        /// Password for BeldelinPartner.
        /// </summary>
        [NotNullNotEmpty]
        [Length(Max = 50)]
        public virtual string Password { get; set; }

        /// <summary>
        /// BeldelinPartner's PromotionalOfficeDatabase.
        /// </summary>
        public virtual IList<PromotionalOfficeDatabase> PromotionalOfficeDatabases
        {
            get
            {
                return _promotionalOfficeDatabases;
            }
            set
            {
                _promotionalOfficeDatabases = value;
            }
        }

        /// <summary>
        /// Returns the mapping XML for this NHibernate model.
        /// </summary>
        /// <returns>An XDocument containing the mapping for this class.</returns>
        internal static XDocument MappingXml
        {
            get
            {
                var doc = XDocument.Parse("<?xml version='1.0' encoding='utf-8' ?>" +
                @"<hibernate-mapping xmlns='urn:nhibernate-mapping-2.2'
                   assembly='" + typeof(BeldelinPartner).Assembly.GetName().Name + @"'
                   namespace='Beldelin.PromotionalOffice.DataLayer.ManagementRepository'
                   >
  <class name='BeldelinPartner'
         table='`BeldelinPartner`'
         >
    <id name='BeldelinPartnerId'
        column='`BeldelinPartnerId`'
        >
      <generator class='identity'>
      </generator>
    </id>
    <property name='PartnerName'
              column='`PartnerName`'
              />
    <property name='PartnerUid'
              column='`PartnerUID`'
              />
    <property name='Password'
              column='`Password`'
              />
    <bag name='PromotionalOfficeDatabases'
          table='`BeldelinPartner_PromotionalOfficeDatabase`'
          inverse='true'
        " +
        @">
      <key column='`BeldelinPartnerId`' />
      <many-to-many column='`PromotionalOfficeDatabaseId`' class='PromotionalOfficeDatabase' />
    </bag>
  </class>
</hibernate-mapping>");
                return doc;
            }
        }

        private IList<PromotionalOfficeDatabase> _promotionalOfficeDatabases = new List<PromotionalOfficeDatabase>();
    }

    public static class ConfigurationHelper
    {
        public static Configuration CreateConfiguration()
        {
            var configuration = new Configuration()
                .SetProperty("dialect", "NHibernate.Dialect.MySQL57Dialect")
                .SetProperty("connection.driver_class", "NHibernate.Driver.MySqlConnector.MySqlConnectorDriver, NHibernate.Driver.MySqlConnector")
                .SetProperty("proxyfactory.factory_class", "NHibernate.Bytecode.StaticProxyFactoryFactory, NHibernate")
                .SetProperty("connection.connection_string_name", DatabaseConnectionStringHelper.GetConnectionStringName());
            ApplyConfiguration(configuration);
            return configuration;
        }

        public static void ApplyConfiguration(Configuration configuration)
        {
            configuration.AddXml(ModelMappingXml.ToString());
            configuration.AddXml(PromotionalOfficeDatabase.MappingXml.ToString());
            configuration.AddXml(BeldelinPartner.MappingXml.ToString());
            configuration.AddAssembly(typeof(ConfigurationHelper).Assembly);
        }

        /// <summary>
        /// Returns the mapping XML for namespace.
        /// </summary>
        /// <returns>An XDocument containing the mapping for namespace.</returns>
        public static XDocument ModelMappingXml
        {
            get
            {
                var doc = XDocument.Parse("<?xml version='1.0' encoding='utf-8' ?>" +
                @"<hibernate-mapping xmlns='urn:nhibernate-mapping-2.2'
                   assembly='" + typeof(ConfigurationHelper).Assembly.GetName().Name + @"'
                   namespace='Beldelin.PromotionalOffice.DataLayer.ManagementRepository'
                   >
</hibernate-mapping>");
                return doc;
            }
        }
    }
}
