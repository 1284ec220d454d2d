/*
 * Removes one instance of a user's workstation registration. The command carries the workstation
 * id and the user id, and its execute method runs a SQL batch. The batch deletes the row when only
 * one instance is left and lowers the counter otherwise. The static UnregisterWorkstation builds
 * the command and runs it through the data portal.
 */
using System;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class UnregisterWorkstationCommand : CommandBase<UnregisterWorkstationCommand>
    {
        /// <summary>
        /// These properties are registered by string name, so the names must match the property
        /// names below.
        /// </summary>
        static PropertyInfo<string> WorkstationIdProperty = RegisterProperty<string>(typeof(UnregisterWorkstationCommand), new PropertyInfo<string>("WorkstationId"));
        static PropertyInfo<long> RegisteredUserIdProperty = RegisterProperty<long>(typeof(UnregisterWorkstationCommand), new PropertyInfo<long>("RegisteredUserId"));

        #region Constructors

        public UnregisterWorkstationCommand(string workstationId, long registeredUserId)
        {
            this.WorkstationId = workstationId;
            this.RegisteredUserId = registeredUserId;
        }

        #endregion

        #region Properties

        public string WorkstationId
        {
            get { return ReadProperty(WorkstationIdProperty); }
            set { LoadProperty(WorkstationIdProperty, value); }
        }
        public long RegisteredUserId
        {
            get { return ReadProperty(RegisteredUserIdProperty); }
            set { LoadProperty(RegisteredUserIdProperty, value); }
        }

        #endregion

        protected override void DataPortal_Execute()
        {
            using (var cmgr = Database.GetConnectionManager())
            {
                using (var cmdprocexec = cmgr.CreateCommand())
                {
                    // Example: a row with NumberOfInstances 3 becomes 2, and a row with 1 is
                    // deleted. With no matching row the variable stays NULL and the IF is false.
                    // The UPDATE then matches nothing, so the command ends without error.
                    cmdprocexec.CommandText = @"declare @NumberOfInstances int
SELECT @NumberOfInstances=NumberOfInstances FROM WorkstationRegistration where RegisteredUserId=@RegisteredUserId AND WorkstationHardwareId = @WorkstationHardwareId
if(@NumberOfInstances = 1)
DELETE WorkstationRegistration WHERE RegisteredUserId=@RegisteredUserId AND WorkstationHardwareId = @WorkstationHardwareId
else
UPDATE WorkstationRegistration SET NumberOfInstances = NumberOfInstances-1 WHERE RegisteredUserId=@RegisteredUserId AND WorkstationHardwareId = @WorkstationHardwareId";
                    cmdprocexec.Parameters.Add("@RegisteredUserId", SqlType.BigInt).Value = RegisteredUserId;
                    // The workstation id is sent as an nvarchar limited to 255 characters and is
                    // compared against WorkstationHardwareId in every WHERE clause of the batch.
                    cmdprocexec.Parameters.Add("@WorkStationHardwareId", SqlType.NVarChar, 255).Value = this.WorkstationId;
                    // The number of affected rows is not checked.
                    cmdprocexec.ExecuteNonQuery();
                }
            }
        }

        public static void UnregisterWorkstation(string workStationid, long registeredUserId)
        {
            var unregisterWorkstationCommand = new UnregisterWorkstationCommand(workStationid, registeredUserId);
            DataPortal.Execute(unregisterWorkstationCommand);
        }
    }
}
