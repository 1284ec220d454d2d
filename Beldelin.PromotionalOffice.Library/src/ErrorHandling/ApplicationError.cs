/*
 * Records an application error and stores it through a stored procedure. CreateApplicationError
 * builds it via the data portal, where DataPortal_Create runs locally and assigns a new Guid id.
 * The caller then sets Reason, the exception and the reporter details, and saving the new object
 * calls DataPortal_Insert. The insert binary-serializes the exception, passes all fields as
 * parameters and keeps the timestamp the procedure returns. Reason is required, so an error
 * without one cannot be saved.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Csla;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.ErrorHandling
{
	[Serializable()]
	public class ApplicationError : BusinessBase<ApplicationError>
	{
		#region Properties 

	  private static readonly PropertyInfo<string> ReasonProperty = RegisterProperty<string>(p => p.Reason);
    public string Reason
	  {
      get { return GetProperty(ReasonProperty); }
      set { SetProperty(ReasonProperty, value); }
	  }

		/// <summary>
		/// The id has no setter and is assigned only in DataPortal_Create.
		/// </summary>
		private Guid applicationErrorId;	

    [DataObjectField(true, true)]
    public Guid ApplicationErrorId
    {
        get { return applicationErrorId; }
    }

	  private Exception exception;
    public Exception Exception
    {
      get { return exception; }
      set { exception = value; }
    }

    private int companyId;
    public int CompanyId
    {
      get { return companyId; }
      set { companyId = value; }
    }

    private string agentName = string.Empty;
    public string AgentName
    {
      get { return agentName; }
      set { agentName = value; }
    }

    private string responseEMail = string.Empty;
    public string ResponseEMail
    {
      get { return responseEMail; }
      set { responseEMail = value; }
    }

    /// <summary>
    /// Sized for the 8-byte SQL Server timestamp and replaced by the value the insert returns.
    /// </summary>
    private byte[] mTimestamp = new byte[8];

		#endregion 

		#region Business and Validation Rules 

    protected override object GetIdValue()
    {
      return applicationErrorId;
    }

    [RunLocal()]
    protected override void DataPortal_Create()
    {
      applicationErrorId = Guid.NewGuid();
      base.DataPortal_Create();
    }

    private static byte[] SerializeException(Exception exception)
    {
	    byte[] ret;
	    using (MemoryStream buffer = new MemoryStream())
	    {
	      BinaryFormatter formatter = new BinaryFormatter();

	      // The exception type and everything it references must be serializable, or
	      // BinaryFormatter throws and the insert fails.
	      formatter.Serialize(buffer, exception);
	      ret = buffer.ToArray();
	    }
	    return ret;
    }

    protected override void AddBusinessRules()
    {
      BusinessRules.AddRule(new Required(ReasonProperty));
    }

		#endregion 


		#region SQL Methods

    protected override void DataPortal_Insert()
    {
      using (ConnectionManager<SqlConnection> cm = Database.GetManagementConnection())
      {
        using (SqlCommand cmd = cm.Connection.CreateCommand())
        {
          cmd.CommandText = "ApplicationError_Insert";
          cmd.CommandType = CommandType.StoredProcedure;

          cmd.Parameters.AddWithValue("@ApplicationErrorId", applicationErrorId);
          cmd.Parameters.AddWithValue("@CompanyId", companyId);
          // The agent name is sent as the reporter, and Reason is sent as the comment.
          cmd.Parameters.AddWithValue("@Reporter", agentName);
          
          cmd.Parameters.AddWithValue("@BinaryException", SerializeException(exception));

          cmd.Parameters.AddWithValue("@EMail", ResponseEMail);
          cmd.Parameters.AddWithValue("@Comment", Reason);

          // The procedure reports the new row timestamp through this output parameter, which is
          // read back after ExecuteNonQuery.
          SqlParameter paramNewTimestamp = cmd.Parameters.Add("@newTimestamp", SqlType.Timestamp);
          paramNewTimestamp.Direction = ParameterDirection.Output;

          cmd.ExecuteNonQuery();

          mTimestamp = (byte[])paramNewTimestamp.Value;
        }
      }
    }

		#endregion 


    public static ApplicationError CreateApplicationError()
    {
      return DataPortal.Create<ApplicationError>();
    }
	}
}
