/*
 * Loads one ProductGroupMapping with its items in a single batch: the first result set holds the
 * mapping's id and name, the second its items' product group ids and external names, both filtered
 * by the same ProductGroupMappingId parameter.
 */
using System.Data;
using System.CodeDom.Compiler;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.SqlCommands
{
    public class ProductGroupMappingSelectCommand : SqlCommand{

        private SqlParameter productGroupMappingIdParameter;

        public ProductGroupMappingSelectCommand(SqlConnection connection)
        {
            Connection = connection;
            InitializeComponent();
        }

        public ProductGroupMappingSelectCommand(string command, SqlConnection sqlConnection) : base(command, sqlConnection)
        {
            InitializeComponent();
        }

        public int ProductGroupMappingId
        {
            get { return (int) productGroupMappingIdParameter.Value; }
            set { productGroupMappingIdParameter.Value = value; }
        }

        private void InitializeComponent()
        {
            productGroupMappingIdParameter = new SqlParameter();
            productGroupMappingIdParameter.SqlType = SqlType.Int;
            productGroupMappingIdParameter.ParameterName = "@ProductGroupMappingId";

            this.Parameters.Add(productGroupMappingIdParameter);

            this.CommandText = "SELECT [ProductGroupMappingId] ,[Name] FROM ProductGroupMapping where ProductGroupMappingId = @ProductGroupMappingId; SELECT [ProductGroupId] ,[ExternalProductGroup] FROM [ProductGroupMappingItems] where ProductGroupMappingId = @ProductGroupMappingId";
            CommandType = CommandType.Text;
        }
    }
}
