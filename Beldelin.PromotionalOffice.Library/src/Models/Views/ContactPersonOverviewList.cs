/*
 * Holds read-only contact person rows and the list that a search fills. Search picks a command
 * class from the runtime type of the argument and runs it through the CSLA data portal. That
 * command's CreateFromSearch call executes a SqlCommand and turns each reader row into an item
 * through GetItem and FetchObject. The list is writable only while it is being filled, and it is
 * locked before it is returned. The CanGetObject and CanSearch checks return true unconditionally,
 * so their SecurityException branches are not reached as the code stands.
 */
using System;
using System.Data;
using System.Security;

using Csla;
using Csla.Data;

using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.Views
{
    [Serializable]
    public class ContactPersonOverviewItem : ReadOnlyBase<ContactPersonOverviewItem>
    {
        private long primaryId;
        private string emailAddress = string.Empty;
        private string firstName = string.Empty;
        private string lastName = String.Empty;
        private PODate birthday;
        private string phoneNumber = string.Empty;
        /// <summary>
        /// Customer is only a starting value, because FetchObject always overwrites it from the
        /// row.
        /// </summary>
        private PrimaryReferenceType ownerType = PrimaryReferenceType.Customer;
        private long ownerId;
        private string ownerName = string.Empty;

        public long PrimaryId => primaryId;

        /// <summary>
        /// This is the same field as PrimaryId, exposed under a second name.
        /// </summary>
        public long ContactPersonId => primaryId;

        public PODate Birthday => birthday;

        public string EmailAddress => emailAddress;

        public string FirstName => firstName;

        public string LastName => lastName;

        public string PhoneNumber => phoneNumber;

        public PrimaryReferenceType OwnerType => ownerType;

        public long OwnerId => ownerId;

        public string OwnerName => ownerName;

        /// <summary>
        /// The base class uses this key as the object's identity, so two rows with the same
        /// ContactPersonId count as the same item.
        /// </summary>
        protected override object GetIdValue()
        {
            return primaryId;
        }

        public static bool CanGetObject()
        {
            return true;
        }

        private ContactPersonOverviewItem()
        {
        }

        /// <summary>
        /// This reads only the row the reader is positioned on, so the caller must have called
        /// Read() first and must not advance the reader until this returns.
        /// </summary>
        internal static ContactPersonOverviewItem GetItem(SafeDataReader rd)
        {
            if (!CanGetObject()) throw new SecurityException("User not authorized to view a ContactPersonOverviewItem");

            ContactPersonOverviewItem item = new ContactPersonOverviewItem();
            item.FetchObject(rd);
            return item;
        }

        /// <summary>
        /// Columns are located by the ToString() of ContactPersonListViewColumns members, so each
        /// member name must match a column alias in the result set exactly. For example,
        /// ContactPersonId looks up the column "ContactPersonId". Renaming an enum member without
        /// changing the query breaks the lookup.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            primaryId = dr.GetInt64(ContactPersonListViewColumns.ContactPersonId.ToString());
            birthday = dr.GetPODate(ContactPersonListViewColumns.Birthday.ToString());
            emailAddress = dr.GetString(ContactPersonListViewColumns.EMailValue.ToString());
            firstName = dr.GetString(ContactPersonListViewColumns.FirstName.ToString());
            lastName = dr.GetString(ContactPersonListViewColumns.LastName.ToString());
            phoneNumber = dr.GetString(ContactPersonListViewColumns.PhonenumberValue.ToString());
            // The enum cast does not check the value, so an integer with no matching
            // PrimaryReferenceType member is stored as it is.
            ownerType = (PrimaryReferenceType)dr.GetInt32(ContactPersonListViewColumns.OwnerTypeId.ToString());
            ownerId = dr.GetInt64(ContactPersonListViewColumns.OwnerId.ToString());
            ownerName = dr.GetString(ContactPersonListViewColumns.OwnerName.ToString());
        }
    }

    /// <summary>
    /// Read-only collection of ContactPersonOverviewItem. Instances are made only through NewObject
    /// or CreateFromSearch.
    /// </summary>
    [Serializable]
    public class ContactPersonOverviewList : ReadOnlyListBase<ContactPersonOverviewList, ContactPersonOverviewItem>
    {
        public static bool CanGetObject()
        {
            return true;
        }

        public static bool CanSearch()
        {
            return true;
        }

        private ContactPersonOverviewList()
        {
            // require use of factory methods
        }

        /// <summary>
        /// Returns a list with no rows. No reader is involved.
        /// </summary>
        internal static ContactPersonOverviewList NewObject()
        {
            return new ContactPersonOverviewList();
        }

        /// <summary>
        /// This must run where the command has a usable connection, normally inside a search
        /// command's DataPortal_Execute. It reads every row before returning, and the using block
        /// disposes the reader even if an item fails to load.
        /// </summary>
        internal static ContactPersonOverviewList CreateFromSearch(SqlCommand cm)
        {
            // Read-only mode is lifted so that Add is allowed. Change notifications are switched
            // off so that no ListChanged event fires for each added row.
            var contactPersonOverviewList = new ContactPersonOverviewList { IsReadOnly = false, RaiseListChangedEvents = false };

            using (SafeDataReader dataReader = new SafeDataReader(cm.ExecuteReader()))
            {
                while (dataReader.Read())
                {
                    contactPersonOverviewList.Add(ContactPersonOverviewItem.GetItem(dataReader));
                }
            }
            // Notifications are turned back on before the list is locked, so that callers get a
            // list that reports changes but rejects further Add calls.
            contactPersonOverviewList.RaiseListChangedEvents = true;
            contactPersonOverviewList.IsReadOnly = true;
            return contactPersonOverviewList;
        }

        public static ContactPersonOverviewList Search(ContactPersonSearchBaseArgument myArgument)
        {
            if (!CanSearch()) throw new SecurityException("User not authorized to Search ContactPerson");

            ContactPersonSearchBaseCommand searchCommand = null;

            // Only ContactPersonSearchDashboardArgument is mapped to a command, and any other
            // subclass reaches the NotImplementedException below. A null argument fails the type
            // test and then throws a NullReferenceException from GetType().
            if (myArgument is ContactPersonSearchDashboardArgument)
            {
                searchCommand = new ContactPersonSearchDashboardCommand(myArgument as ContactPersonSearchDashboardArgument);
            }

            if (searchCommand == null)
            {
                throw new NotImplementedException("No Search Defined for " + myArgument.GetType());
            }

            // The command runs through the CSLA data portal, which may execute it remotely. Result
            // is read from the returned instance, not from searchCommand.
            ContactPersonSearchBaseCommand cmdResult = DataPortal.Execute(searchCommand);

            // This reads Result from the instance the portal returned, which is where
            // DataPortal_Execute stored the list.
            return cmdResult.Result;
        }
    }
}
