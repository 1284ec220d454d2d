/*
 * Wraps a parameterized DELETE that removes the ProductGroupMapping row with the given id; a
 * caller builds it over a connection, sets ProductGroupMappingId and then executes it.
 */
using System.CodeDom.Compiler;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.SqlCommands
{
    public class ProductGroupMappingDeleteCommand : SqlCommand
    {
        private SqlParameter inProductGroupMappingIdParameter;

        public ProductGroupMappingDeleteCommand(SqlConnection connection)
        {
            Connection = connection;
            InitializeComponent();
        }

        public ProductGroupMappingDeleteCommand(string command, SqlConnection sqlConnection)
            : base(command, sqlConnection)
        {
            // InitializeComponent overwrites CommandText, so the text passed here is replaced by
            // the fixed DELETE; only the connection is kept.
            InitializeComponent();
        }

        public int ProductGroupMappingId
        {
            get { return (int) inProductGroupMappingIdParameter.Value; }
            set { inProductGroupMappingIdParameter.Value = value; }
        }

        private void InitializeComponent()
        {
            inProductGroupMappingIdParameter = new SqlParameter();

            inProductGroupMappingIdParameter.ParameterName = "@ProductGroupMappingId";
            inProductGroupMappingIdParameter.SqlType = SqlType.Int;
            this.Parameters.Add(inProductGroupMappingIdParameter);

            this.CommandText = "DELETE FROM ProductGroupMapping where ProductGroupMappingId = @ProductGroupMappingId";

        }
}
}
