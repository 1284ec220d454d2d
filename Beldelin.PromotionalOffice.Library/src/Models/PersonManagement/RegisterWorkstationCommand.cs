/*
 * Records that a user runs the application on a workstation, as a CSLA command.
 * RegisterWorkstation builds the command from both values and runs it through the data portal,
 * which calls DataPortal_Execute. That method runs one SQL batch. The batch inserts a row with an
 * instance count of 1 the first time a user and hardware id pair appears, and raises the count on
 * every later call. Failures come back wrapped in DataPortalException and are unwrapped before
 * they reach the caller.
 */
using System;
using Csla;
using Csla.Serialization;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class RegisterWorkstationCommand : CommandBase<RegisterWorkstationCommand>
    {
        #region Property Infos

        /// <summary>
        /// Registered property infos give both values CSLA-managed storage, so they are carried
        /// with the command through the data portal.
        /// </summary>
        private static PropertyInfo<string> WorkstationIdProperty = RegisterProperty<string>(typeof (RegisterWorkstationCommand), new PropertyInfo<string>("WorkstationId"));
        private static PropertyInfo<long> RegisteredUserIdProperty = RegisterProperty<long>(typeof(RegisterWorkstationCommand), new PropertyInfo<long>("RegisteredUserId"));

        #endregion

        #region Constructor

        /// <summary>
        /// Non-public parameterless constructor for CSLA to create and deserialize the command;
        /// callers go through RegisterWorkstation.
        /// </summary>
        private RegisterWorkstationCommand()
        { }

        private RegisterWorkstationCommand(string workstationId,  long registeredUserId)
        {
            WorkstationId = workstationId;
            RegisteredUserId = registeredUserId;
        }

        #endregion

        #region Properties

        public string WorkstationId
        {
            get { return ReadProperty(WorkstationIdProperty); }
            // LoadProperty stores the value without CSLA authorization or business rule checks.
            set { LoadProperty(WorkstationIdProperty, value); }
        }

        public long RegisteredUserId
        {
            get { return ReadProperty(RegisteredUserIdProperty); }
            set { LoadProperty(RegisteredUserIdProperty, value); }
        }

        #endregion

        #region Logic

        protected override void DataPortal_Execute()
        {
            using (var connectionManager = Database.GetConnectionManager())
            {
                using (var command = connectionManager.CreateCommand())
                {
                    // Example: the first call for user 5 on hardware "ABC" inserts a row with
                    // NumberOfInstances 1 and the current server time, and a second call finds
                    // that row and raises the count to 2. RegisteredAt is written only on insert.
                    command.CommandText = @"IF NOT EXISTS (SELECT * from WorkstationRegistration WHERE RegisteredUserId = @RegisteredUserId AND WorkstationHardwareid = @WorkStationHardwareId)
INSERT INTO WorkstationRegistration (RegisteredUserId, WorkstationHardwareid, RegisteredAt, NumberOfInstances) values(@RegisteredUserId,@WorkStationHardwareId, GETDATE(), 1)
ELSE UPDATE WorkstationRegistration SET NumberOfInstances = WorkstationRegistration.NumberOfInstances+1 WHERE RegisteredUserId = @RegisteredUserId and WorkstationHardwareId = @WorkStationHardwareId";
                    command.Parameters.Add("@RegisteredUserId", Devart.Data.SqlServer.SqlType.BigInt).Value = RegisteredUserId;
                    command.Parameters.Add("@WorkStationHardwareId", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = WorkstationId;
                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (Devart.Data.SqlServer.SqlException ex)
                    {
                        // A unique key violation on this statement reaches the caller as
                        // DuplicateWorkstationRegistrationException; other failures keep their cause.
                        if (ex.Number != 2627 && ex.Number != 2601)
                            throw;
                        throw new DuplicateWorkstationRegistrationException();
                    }
                }
            }
        }

        public static void RegisterWorkstation(string workStationid, long registeredUserId)
        {
            var cmd = new RegisterWorkstationCommand(workStationid, registeredUserId);
            try
            { 
                DataPortal.Execute(cmd);
            }
            catch (DataPortalException ex)
            {
                // BusinessException holds the exception thrown inside DataPortal_Execute, such as
                // DuplicateWorkstationRegistrationException, so callers receive it directly. When
                // it is null, the portal exception is rethrown unchanged.
                if (ex.BusinessException != null)
                    throw ex.BusinessException;
                throw;
            }
        }

        #endregion
    }
}
