/*
 * Adds one row to ProductGroupMappingItems that links a mapping id to an internal product group id
 * and an external group name. Callers set the three properties, which write straight into the
 * bound parameters, then execute the command over its connection.
 */
using System.CodeDom.Compiler;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.SqlCommands
{
    public class ProductGroupMappingItemInsertCommand : SqlCommand
    {
        private SqlParameter inProductGroupMappingIdParameter;
        private SqlParameter inProductGroupIdParameter;
        private SqlParameter inExternalProductGroupParameter;

        /// <summary>
        /// Leaves Connection unset, so a connection has to be assigned before this command can run.
        /// </summary>
        public ProductGroupMappingItemInsertCommand()
        {
            InitializeComponent();
        }

        public ProductGroupMappingItemInsertCommand(string command, SqlConnection sqlConnection)
            : base(command, sqlConnection)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Here the parameters are built before the connection is assigned; the order has no effect
        /// because InitializeComponent does not touch Connection.
        /// </summary>
        public ProductGroupMappingItemInsertCommand(SqlConnection connection)
        {
            this.InitializeComponent();
            this.Connection = connection;
        }

        public int ProductGroupMappingId
        {
            get { return (int) this.inProductGroupMappingIdParameter.Value; }
            set { this.inProductGroupMappingIdParameter.Value = value; }
        }

        public long ProductGroupId
        {
            get { return (long) this.inProductGroupIdParameter.Value; }
            set { this.inProductGroupIdParameter.Value = value; }
        }

        public string ExternalProductGroup
        {
            get { return (string) this.inExternalProductGroupParameter.Value; }
            set { this.inExternalProductGroupParameter.Value = value; }
        }

        private void InitializeComponent()
        {
            this.inProductGroupIdParameter = new SqlParameter();
            this.inProductGroupMappingIdParameter = new SqlParameter();
            this.inExternalProductGroupParameter = new SqlParameter();
            inProductGroupIdParameter.SqlType = SqlType.BigInt;
            inProductGroupIdParameter.ParameterName = "@ProductGroupId";

            inProductGroupMappingIdParameter.SqlType = SqlType.Int;
            inProductGroupMappingIdParameter.ParameterName = "@ProductGroupMappingId";

            inExternalProductGroupParameter.SqlType = SqlType.VarChar;
            inExternalProductGroupParameter.ParameterName = "@ExternalProductGroup";
            inExternalProductGroupParameter.Size = 255;

            this.Parameters.Add(inProductGroupMappingIdParameter);
            this.Parameters.Add(inProductGroupIdParameter);
            this.Parameters.Add(inExternalProductGroupParameter);
            this.CommandText = "INSERT INTO ProductGroupMappingItems ([ProductGroupMappingId], [ProductGroupId], [ExternalProductGroup]) VALUES(@ProductGroupMappingId,@ProductGroupId, @ExternalProductGroup)";
        }
    }
}
