/*
 * Answers whether any Supplier row already has a given creditor number. The static
 * CreditorNumberExists method puts the number into a command, the data portal runs a COUNT query,
 * and the method returns the Exists flag from the command object that the portal hands back.
 */
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [System.Serializable]
    internal class CreditorNumberCommands : CommandBase<CreditorNumberCommands>
    {
        private CreditorNumberCommands(long creditorNumber)
        {
            CreditorNumber = creditorNumber;
        }

        public static bool CreditorNumberExists(long creditorNumber)
        {
            var cmd = new CreditorNumberCommands(creditorNumber);
            // Exists is read from the object that Execute returns, not from cmd, because the
            // portal yields the executed command as its result.
            return  DataPortal.Execute(cmd).Exists;
        }

        /// <summary>
        /// Registered properties let the number and the result serialize with the command as it
        /// crosses the data portal.
        /// </summary>
        private static PropertyInfo<long> CreditorNumberProperty = RegisterProperty<long>(typeof(CreditorNumberCommands), new PropertyInfo<long>("CreditorNumber"));

        public long CreditorNumber
        {
            get { return ReadProperty(CreditorNumberProperty); }
            set { LoadProperty(CreditorNumberProperty, value); }
        }
        
        private static PropertyInfo<bool> ExistsProperty = RegisterProperty<bool>(typeof(CreditorNumberCommands), new PropertyInfo<bool>("Exists"));

        /// <summary>
        /// The getter is protected, so callers outside the class only see the result through
        /// CreditorNumberExists.
        /// </summary>
        protected bool Exists
        {
            get { return ReadProperty(ExistsProperty); }
            private set { LoadProperty(ExistsProperty, value); }
        }

        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            using (var cmd = ctx.CreateCommand())
            {
                cmd.CommandText = "SELECT COUNT(SupplierId) FROM Supplier WHERE CreditorNumber = @CreditorNumber";

                cmd.Parameters.Add("@CreditorNumber", SqlType.BigInt).Value = CreditorNumber;

                // COUNT returns an int, so a direct cast works; for example, a count of 2 gives
                // true and a count of 0 gives false.
                var count = (int) cmd.ExecuteScalar();
                Exists = count > 0;
            }
        }
    }
}
