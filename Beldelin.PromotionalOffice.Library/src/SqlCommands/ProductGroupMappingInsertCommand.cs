/*
 * Inserts one ProductGroupMapping row with the given name and hands back its generated key through
 * an output parameter. Set ProductGroupName, execute, then read ProductGroupMappingId, which the
 * batch fills from SCOPE_IDENTITY() right after the insert.
 */
using System.Data;
using System.CodeDom.Compiler;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.SqlCommands
{
    public class ProductGroupMappingInsertCommand : SqlCommand
    {
        private SqlParameter inNameParameter;
        private SqlParameter outProductGroupMappingIdParameter;

        public ProductGroupMappingInsertCommand(SqlConnection connection)
        {
            Connection = connection;
            InitializeComponent();
        }

        public ProductGroupMappingInsertCommand(string command, SqlConnection sqlConnection)
            : base(command, sqlConnection)
        {
            InitializeComponent();
        }

        public string ProductGroupName
        {
            get { return (string) inNameParameter.Value; }
            set { inNameParameter.Value = value; }
        }

        public int ProductGroupMappingId
        {
            // Read-only, because @NewId is an output parameter assigned by the second statement of
            // the batch, so it holds the new id only after the command has run.
            get { return (int) outProductGroupMappingIdParameter.Value; }
        }


        private void InitializeComponent()
        {
            inNameParameter = new SqlParameter();
            outProductGroupMappingIdParameter = new SqlParameter();

            inNameParameter.ParameterName = "@Name";
            inNameParameter.SqlType = SqlType.VarChar;
            inNameParameter.Size = 255;

            outProductGroupMappingIdParameter.ParameterName = "@NewId";
            outProductGroupMappingIdParameter.SqlType = SqlType.Int;
            outProductGroupMappingIdParameter.Direction = ParameterDirection.Output;
            this.Parameters.Add(inNameParameter);
            this.Parameters.Add(outProductGroupMappingIdParameter);

            this.CommandText = "INSERT INTO ProductGroupMapping ([Name]) VALUES (@Name); SET @NewId = SCOPE_IDENTITY()";
        }


    }
}
