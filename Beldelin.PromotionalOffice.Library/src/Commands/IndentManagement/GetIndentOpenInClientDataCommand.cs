/*
 * Looks up the first and last name of the user recorded against an indent in IndentOpenInClient
 * and returns them as an IndentOpenInClientData, or null when no row matches. Execute builds the
 * command and then either routes it through the CSLA data portal when running on the client, or
 * runs the query in place otherwise.
 */
namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
    using System;
    using Helpers;
    using Models;
    using Models.Base;
    using Models.IndentManagement;
    using Csla;
    using Devart.Data.SqlServer;
    using DataLayer;
    using Csla.Data;

    /// <summary>
    /// Gets the data of the user who has an indent open in the client.
    /// </summary>
    [Serializable]
    public class GetIndentOpenInClientDataCommand : POCommandBase<GetIndentOpenInClientDataCommand>
    {
        #region Fields
        private readonly Int64 _indentId;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GetIndentOpenInClientDataCommand"/> class.
        /// </summary>
        /// <param name="indentId">The indent id.</param>
        private GetIndentOpenInClientDataCommand(Int64 indentId)
        {
            this._indentId = indentId;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Executes the specified indent id.
        /// </summary>
        /// <param name="indentId">The indent id.</param>
        /// <returns></returns>
        public static IndentOpenInClientData Execute(Int64 indentId)
        {
            GetIndentOpenInClientDataCommand command = new GetIndentOpenInClientDataCommand(indentId);

            if (Csla.ApplicationContext.LogicalExecutionLocation == Csla.ApplicationContext.LogicalExecutionLocations.Client)
            {
                // The data portal hands back a different command instance carrying the result,
                // which is why command is reassigned before the property is read.
                command = Csla.DataPortal.Execute(command);
            }
            else
            {
                command.DataPortal_Execute();
            }

            return command.IndentOpenInClientData;
        }

        private IndentOpenInClientData IndentOpenInClientData
        {
            get; 
            set;
        }

        protected override void DataPortal_Execute()
        {
            // There is no ORDER BY, and only the first row read is used. If several users are
            // stored for one indent, which name is returned depends on the order the database
            // delivers.
            string sql = @"
SELECT 
	[User].[FirstName],
	[User].[LastName]
FROM 
	[IndentOpenInClient] 
	INNER JOIN [User] ON [IndentOpenInClient].[UserId] = [User].[UserId]
WHERE [IndentOpenInClient].[IndentId] = @IndentId";

            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {    
                using (SqlCommand cmd = cm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = sql;
                    cmd.Parameters.Add("IndentId", SqlType.BigInt).Value = this._indentId;

                    try
                    {
                        using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
                        {
                            if (dr.Read())
                            {
                                this.IndentOpenInClientData = IndentOpenInClientData.Create(dr.GetString(0), dr.GetString(1));
                            }
                        }
                    }
                    catch (Csla.DataPortalException e)
                    {
                        throw e.GetBaseException();
                    }
                }
            }
        }

        #endregion
    }
}
