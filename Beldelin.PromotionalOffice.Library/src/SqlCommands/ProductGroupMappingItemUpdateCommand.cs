/*
 * Updates one ProductGroupMappingItems row, setting a new product group id and external group
 * name. The row is located by its mapping id together with its current product group id, so a
 * caller sets DbProductGroupId to the value stored in the database and ProductGroupId to the new
 * value; if DbProductGroupId no longer matches the stored row, nothing is changed.
 */
using System.CodeDom.Compiler;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.SqlCommands
{
    public class ProductGroupMappingItemUpdateCommand : SqlCommand
    {
        private SqlParameter _inOriginialProductGroupId;
        private SqlParameter _inProductGroupIdParameter;
        private SqlParameter _inExternalProductGroupParameter;
        private SqlParameter _inProductGroupMappingIdParameter;

        public ProductGroupMappingItemUpdateCommand(string command, SqlConnection sqlConnection)
            : base(command, sqlConnection)
        {
            this.InitializeComponent();
        }

        public ProductGroupMappingItemUpdateCommand(SqlConnection connection)
        {
            this.Connection = connection;
            this.InitializeComponent();
        }

        public int ProductGroupMappingId
        {
            get { return (int) this._inProductGroupMappingIdParameter.Value; }
            set { this._inProductGroupMappingIdParameter.Value = value; }
        }

        public long DbProductGroupId
        {
            get { return (long) this._inOriginialProductGroupId.Value; }
            set { this._inOriginialProductGroupId.Value = value; }
        }

        public long ProductGroupId
        {
            get { return (long) this._inProductGroupIdParameter.Value; }
            set { this._inProductGroupIdParameter.Value = value; }
        }

        public string ExternalProductGroup
        {
            get { return (string) this._inExternalProductGroupParameter.Value; }
            set { this._inExternalProductGroupParameter.Value = value; }
        }

        private void InitializeComponent()
        {
            this._inProductGroupIdParameter = new SqlParameter();
            this._inExternalProductGroupParameter = new SqlParameter();
            this._inProductGroupMappingIdParameter = new SqlParameter();
            this._inOriginialProductGroupId = new SqlParameter();
            //
            // _InProductGroupIdParameter
            //

            this._inProductGroupIdParameter.ParameterName = "@productGroupId";
            this._inProductGroupIdParameter.SqlType = SqlType.BigInt;

            //
            // _InExternalProductGroupParameter
            //
            this._inExternalProductGroupParameter.ParameterName = "@externalProductGroup";
            this._inExternalProductGroupParameter.SqlType = SqlType.VarChar;
            this._inExternalProductGroupParameter.Size = 255;

                //
                // _inProductGroupMappingIdParameter
                //
            this._inProductGroupMappingIdParameter.ParameterName = "@productGroupMappingId";
            this._inProductGroupMappingIdParameter.SqlType = SqlType.Int;

            this._inOriginialProductGroupId.ParameterName = "@originalValue";
            this._inOriginialProductGroupId.SqlType = SqlType.BigInt;

            this.Parameters.AddRange(new[]
            {
                this._inProductGroupIdParameter,
                this._inExternalProductGroupParameter,
                this._inProductGroupMappingIdParameter,
                this._inOriginialProductGroupId
            });

            //
            //SQL COMMAND ITSELF

            this.CommandText = "UPDATE [dbo].[ProductGroupMappingItems]    SET \t [ProductGroupId] = @productGroupId       \r\n"
                + "                                    ,[ExternalProductGroup] = @externalProductGroup  WHERE \r\n"
                + "                                    [ProductGroupMappingId] = @productGroupMappingId \r\n"
                + "                                    and [ProductGroupId] = @originalValue";
        }
    }
}
