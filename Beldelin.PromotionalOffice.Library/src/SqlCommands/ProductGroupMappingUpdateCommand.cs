/*
 * Renames one ProductGroupMapping row: set ProductGroupName and ProductGroupMappingId, then
 * execute, and the UPDATE writes the name to the row with that id. An id with no matching row
 * changes nothing.
 */
using System.CodeDom.Compiler;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.SqlCommands
{
    public class ProductGroupMappingUpdateCommand : SqlCommand
    {
        private SqlParameter inNameParameter;
        private SqlParameter inProductGroupMappingIdParameter;

        public ProductGroupMappingUpdateCommand(SqlConnection connection)
        {
            Connection = connection;
            InitializeComponent();
        }

        public ProductGroupMappingUpdateCommand(string command, SqlConnection sqlConnection)
            : base(command, sqlConnection)
        {
            // The text passed here is replaced by the fixed UPDATE in InitializeComponent; only
            // the connection from this call is kept.
            InitializeComponent();
        }

        public string ProductGroupName
        {
            get { return (string) inNameParameter.Value; }
            set { inNameParameter.Value = value; }
        }

        public int ProductGroupMappingId
        {
            get { return (int) inProductGroupMappingIdParameter.Value; }
            set { inProductGroupMappingIdParameter.Value = value; }
        }

        private void InitializeComponent()
        {
            inNameParameter = new SqlParameter();
            inProductGroupMappingIdParameter = new SqlParameter();

            inNameParameter.ParameterName = "@Name";
            inNameParameter.SqlType = SqlType.VarChar;
            inNameParameter.Size = 255;

            inProductGroupMappingIdParameter.ParameterName = "@ProductGroupMappingId";
            inProductGroupMappingIdParameter.SqlType = SqlType.Int;
            this.Parameters.Add(inNameParameter);
            this.Parameters.Add(inProductGroupMappingIdParameter);

            this.CommandText = "UPDATE [dbo].[ProductGroupMapping] SET [Name] = @Name WHERE ProductGroupMappingId = @ProductGroupMappingId";

        }
}
}
