/*
 * Decides whether one more user may hold a login by comparing the licensed user count with the
 * number of active users. The static CheckLicense methods fetch a checker through the CSLA data
 * portal. The fetch counts login-allowed, non-system users in the database, optionally leaving one
 * given user out, and loads the licensed count for the current principal's database. CanAddLicense
 * then compares the two, and CheckLicense throws LicenseExceededException when it returns false.
 */
using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Licensing;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class LicenseChecker : BusinessBase<LicenseChecker>
    {
        public static readonly PropertyInfo<int> LicenseCountsProperty = RegisterProperty<int>(new PropertyInfo<int>("LicenseCounts"));

        public int LicenseCounts
        {
            get { return ReadProperty(LicenseCountsProperty); }
            private set { LoadProperty(LicenseCountsProperty, value); }
        }

        public static readonly PropertyInfo<int> LicensesInUseProperty = RegisterProperty<int>(new PropertyInfo<int>("LicensesInUse"));
        /// <summary>
        /// Set only when a user is passed to the fetch; CanAddLicense reads its LoginAllowed flag.
        /// </summary>
        private User userData;

        public int LicensesInUse
        {
            get { return ReadProperty(LicensesInUseProperty); }
            private set { LoadProperty(LicensesInUseProperty, value); }
        }

        private LicenseChecker()
        {

        }

        public static LicenseChecker GetLicenseChecker()
        {
            return DataPortal.Fetch<LicenseChecker>();
        }

        public static LicenseChecker GetLicenseChecker(User currentUser)
        {
            return DataPortal.Fetch<LicenseChecker>(currentUser);
        }

        /// <summary>
        /// This is the target of the parameterless data portal fetch; it delegates with null, so
        /// every active non-system user is counted.
        /// </summary>
        protected void DataPortal_Fetch()
        {
            DataPortal_Fetch(null);
        }

        protected void DataPortal_Fetch(User currentUser)
        {
            // When a user is given, that user is excluded from the count, so the comparison
            // measures the other active users only.
            if (currentUser != null)
            {
                userData = currentUser;
                LicensesInUse = GetNumberOfActiveUsersFromDd(userData.Id);
            }
            else
            {
                LicensesInUse = GetNumberOfActiveUsersFromDd();
            }

            // The licensed count is loaded after the usage count in both branches.
            LicenseCounts = GetMaxNumberOfUsers();
        }
        private int GetMaxNumberOfUsers()
        {
            // The license is loaded for the database identifier of the logged-in principal, not of
            // any user passed to the fetch.
            Guid databaseIdentifier = PromotionalOfficePrincipalBase.User.DatabaseIdentifier;
            PromotionalOfficeLicense licenseInformation = LicenseManager.LoadLicense(databaseIdentifier);
            return licenseInformation.LicensedUsers;
        }

        private int GetNumberOfActiveUsersFromDd()
        {
            int licensesInUse = 0;
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            using (SqlCommand cmd = cm.CreateCommand())
            {
                // COUNT(*) always returns exactly one row, so a single Read followed by
                // GetInt32(0) is enough.
                cmd.CommandText = "SELECT COUNT(*) FROM [User] WHERE [LoginAllowed] = 1 and [IsSystemAccount] = 0";
                cmd.CommandType = System.Data.CommandType.Text;

                using (var reader = new SafeDataReader(cmd.ExecuteReader()))
                {
                    reader.Read();
                    licensesInUse = reader.GetInt32(0);
                }
            }
            return licensesInUse;
        }

        private int GetNumberOfActiveUsersFromDd(long currentUserId)
        {
            int licensesInUse = 0;
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            using (SqlCommand cmd = cm.CreateCommand())
            {
                // Same count as the overload above, except that the row with the given UserId is
                // left out.
                cmd.CommandText = "SELECT COUNT(*) FROM [User] WHERE [LoginAllowed] = 1 and [IsSystemAccount] = 0 and [UserId] <> @UserId";
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Parameters.Add("UserId", SqlType.BigInt).Value = currentUserId;

                using (var reader = new SafeDataReader(cmd.ExecuteReader()))
                {
                    reader.Read();
                    licensesInUse = reader.GetInt32(0);
                }
            }
            return licensesInUse;
        }

        public bool CanAddLicense()
        {
            // A passed user whose LoginAllowed is false skips the count comparison, and the method
            // returns true.
            if (this.userData != null && !this.userData.LoginAllowed) { return true; }

            // The comparison is strict: with 5 licensed users and 4 in use it returns true, and
            // with 5 in use it returns false.
            return this.LicenseCounts > this.LicensesInUse;
        }

        public static void CheckLicense()
        {
            var checker = LicenseChecker.GetLicenseChecker();
            var flag = checker.CanAddLicense();
            if (!flag)
            {
                throw new LicenseExceededException();
            }
        }

        public static void CheckLicense(User currentUser)
        {
            // The given user is excluded from the usage count before the comparison.
            var checker = LicenseChecker.GetLicenseChecker(currentUser);
            var flag = checker.CanAddLicense();
            if (!flag)
            {
                throw new LicenseExceededException();
            }
        }

    }
}
