/*
 * Selects the id and name of every ProductGroupMapping row, with no filter and no parameters; the
 * constructors only attach the connection and set this fixed query text.
 */
using System.Data;
using System.CodeDom.Compiler;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.SqlCommands
{
    public class ProductGroupMappingSelectListCommand : SqlCommand
    {

        public ProductGroupMappingSelectListCommand(SqlConnection connection)
        {
            Connection = connection;
            InitializeComponent();
        }

        public ProductGroupMappingSelectListCommand(string command, SqlConnection sqlConnection) : base(command, sqlConnection)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.CommandText = "SELECT [ProductGroupMappingId] ,[Name]  FROM [ProductGroupMapping]";
            CommandType = CommandType.Text;

        }
    }
}
