/*
 * Read-only description of one customer database as loaded from the management database: company
 * id, login name, disabled flag, server, database name, display name and rights. Only code in this
 * assembly can build one, and ManagementDatabase.GetCustomerDatabase does so for each database
 * row. CreateConnection hands the server and database name to ConnectionStringBuilder and wraps
 * the resulting string in an unopened connection.
 */
using System.Diagnostics;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// Defines Properties about CustomerDatabase
    /// </summary>
    [DebuggerDisplay("CompanyId = {CompanyId} CompanyName = {CompanyLoginName} DatabaseServer=  {DatabaseServer} DatabaseName = {DatabaseName}", Name = "{CompanyName}")]
    public class CustomerDatabase
    {
        private readonly int _companyId;
        private readonly string _companyLoginName;
        private readonly bool _accountDisabled;
        private readonly string _databaseServer;
        private readonly string _databaseName;
        private readonly string _companyName;
        private readonly CompanyRight _companyRights;

        private CustomerDatabase() { }

        /// <summary>
        /// The rights come in as a raw long and are cast straight to CompanyRight, with no check
        /// that the value matches a defined member.
        /// </summary>
        internal CustomerDatabase(int companyId, string companyLoginName, bool accountDisabled, string dbServer, string dbName, string companyName, long companyRights)
        {
            _companyId = companyId;
            _companyLoginName = companyLoginName;
            _accountDisabled = accountDisabled;
            _databaseServer = dbServer;
            _databaseName = dbName;
            _companyName = companyName;
            _companyRights = (CompanyRight)companyRights;
        }

        /// <summary>
        /// the id of the company
        /// </summary>
        public int CompanyId
        {
            get { return _companyId; }
        }

        /// <summary>
        /// the company's login name
        /// </summary>
        public string CompanyLoginName
        {
            get { return _companyLoginName; }
        }

        /// <summary>
        /// is the Account disabled
        /// </summary>
        public bool AccountDisabled
        {
            get { return _accountDisabled; }
        }

        /// <summary>
        /// Database's Server
        /// </summary>
        public string DatabaseServer
        {
            get { return _databaseServer; }
        }

        /// <summary>
        /// The Database's name
        /// </summary>
        public string DatabaseName
        {
            get { return _databaseName; }
        }

        /// <summary>
        /// the actual company name
        /// </summary>
        public string CompanyName
        {
            get { return _companyName; }
        }

        /// <summary>
        /// contains the current company rights
        /// </summary>
        public CompanyRight CompanyRights
        {
            get { return _companyRights; }
        }

        /// <summary>
        /// create sql connection for the database manually.
        /// </summary>
        /// <returns></returns>
        public SqlConnection CreateConnection()
        {
            // The string is rebuilt from this instance's server and database name on every call;
            // nothing is cached here.
            var connectionString = ConnectionStringBuilder.GetConnectionString(this);
            var connection = new Devart.Data.SqlServer.SqlConnection(connectionString);

            // The connection is returned closed, so the caller must open it and owns its disposal.
            return connection;

        }


        public override string ToString()
        {
            // The login name, the disabled flag and the rights are left out of this text, which
            // shows only the name, database, server and id.
            return string.Format("CompanyName: {0} | DatabaseName: {1} | DatabaseServer: {2} | CompanyId: {3}", _companyName, _databaseName, _databaseServer, _companyId);
        }
    }
}
