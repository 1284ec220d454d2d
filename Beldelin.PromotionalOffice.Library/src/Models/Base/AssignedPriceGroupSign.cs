/*
 * Represents one price group sign assigned to an owner, as a CSLA child object held in
 * AssignedPriceGroupSignList. New objects come from the factory methods, which go through the data
 * portal to Child_Create and get a negative placeholder id from a shared static counter. Fetched
 * objects read four columns from a reader that the list has already positioned. On insert the
 * object asks its parent list for the owner, writes a row into an owner-specific table and swaps
 * the placeholder for the identity the database returns.
 */
using System;
using System.IO;
using System.Threading;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Security;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    [Serializable]
    public class AssignedPriceGroupSign : DisposableBusinessBase<AssignedPriceGroupSign>
    {
        private static readonly PropertyInfo<Int64> PrimaryIdProperty = RegisterProperty<Int64>(p => p.PrimaryId);
        public Int64 PrimaryId
        {
            get { return GetProperty(PrimaryIdProperty); }
            set { SetProperty(PrimaryIdProperty, value); }
        }

        private static readonly PropertyInfo<Int64?> PriceGroupSignIdProperty = RegisterProperty<Int64?>(p => p.PriceGroupSignId);
        public Int64? PriceGroupSignId
        {
            get { return GetProperty(PriceGroupSignIdProperty); }
            set { SetProperty(PriceGroupSignIdProperty, value); }
        }
        private static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
        public string Show
        {
            get { return GetProperty(ShowProperty); }
            set { SetProperty(ShowProperty, value); }
        }

        private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }

        /// <summary>
        /// Shared by every instance in the process and only ever decremented, so placeholder ids
        /// run -1, -2, -3 and so on.
        /// </summary>
        private static int lastNewId = 0;

        private AssignedPriceGroupSign()
        {
            //require use of factory method
            CreateUniqueId();
            // Marks the object as a child, so it is saved through its parent list rather than on
            // its own.
            MarkAsChild();

            BusinessRules.CheckRules();
        }

        public static AssignedPriceGroupSign CreateNewObject()
        {
            AssignedPriceGroupSign sign = DataPortal.CreateChild<AssignedPriceGroupSign>();
            // Child_Create has already assigned a placeholder and this call takes another, so
            // counter values are skipped, but the ids stay distinct.
            sign.CreateUniqueId();
            return sign;
        }

        public static AssignedPriceGroupSign CreateNewObject(ShowDescriptionAssignedItem priceGroupItem)
        {
            AssignedPriceGroupSign sign = DataPortal.CreateChild<AssignedPriceGroupSign>(priceGroupItem);
            sign.CreateUniqueId();
            return sign;
        }

        public static AssignedPriceGroupSign CreateNewObject(AssignedPriceGroupSign priceGroupSign)
        {
            var sign = DataPortal.CreateChild<AssignedPriceGroupSign>();
            // Copies only the sign id, Show and Description from the source. The copy gets its own
            // placeholder PrimaryId and stays new, so saving it inserts a separate row.
            sign.FillFrom(priceGroupSign);
            sign.CreateUniqueId();
            return sign;
        }

        internal static AssignedPriceGroupSign FetchItem(SafeDataReader reader)
        {
            return DataPortal.FetchChild<AssignedPriceGroupSign>(reader);
        }

        [RunLocal]
        protected override void Child_Create()
        {
            CreateUniqueId();
            base.Child_Create();
            BusinessRules.CheckRules();
        }

        protected void Child_Create(ShowDescriptionAssignedItem assignedPriceGroupItem)
        {
            using(BypassPropertyChecks)
            {
                // Looks up the assigned item's Id in the price group sign lookup list. That
                // entry's PrimaryId becomes PriceGroupSignId, and its Show and Description are
                // copied as well.
                var showDescriptions = ShowDescriptionList.GetList(ShowDescriptionSourceEnum.PriceGroupSign);
                var priceGroup = showDescriptions.GetItemById(assignedPriceGroupItem.Id);
                PriceGroupSignId = priceGroup.PrimaryId;
                Show = priceGroup.Show;
                Description = priceGroup.Description;
            }
            CreateUniqueId();
            base.Child_Create();
        }

        protected void CreateUniqueId()
        {
            // Interlocked.Decrement reads and decrements in one atomic step, so objects created on
            // different threads get distinct values. LoadProperty stores the value without marking
            // the object dirty or running rules.
            LoadProperty(PrimaryIdProperty, Interlocked.Decrement(ref lastNewId));
        }

        internal void MarkAsNew()
        {
            // Exposes MarkNew inside the assembly, so the next save of the parent list treats this
            // object as a new row to insert.
            MarkNew();
        }

        private void FillFrom(AssignedPriceGroupSign priceGroupSign)
        {
            using(BypassPropertyChecks)
            {
                PriceGroupSignId = priceGroupSign.PriceGroupSignId;
                Show = priceGroupSign.Show;
                Description = priceGroupSign.Description;
            }
            BusinessRules.CheckRules();
        }

        private void FetchData(SafeDataReader reader)
        {
            // Reads columns by position (0 primary id, 1 sign id, 2 Show, 3 Description), so the
            // query that fills the reader must return them in this order.
            using(BypassPropertyChecks)
            {
                PrimaryId = reader.GetInt64(0);
                PriceGroupSignId = (Int64?)reader.GetValue(1);
                Show = reader.GetString(2);
                Description = reader.GetString(3);
            }
        }

        protected void Child_Fetch(SafeDataReader reader)
        {
            FetchData(reader);
            BusinessRules.CheckRules();
        }

        
        protected void Child_Insert()
        {
            // The parent is expected to be the containing list, which supplies the owner. Without
            // it the insert stops with InvalidDataException before any database work.
            var parentList = Parent as IHasOwner;
            if(parentList == null)
            {
                throw new InvalidDataException("ParentIsNotAIHasOwner");
            }
            using(BypassPropertyChecks)
            {
                using(var cm = Database.GetConnectionManager())
                {
                    using(var cmd = cm.Connection.CreateCommand())
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        // The owner type is formatted into both the table name and the owner id
                        // column. For example, an owner type that formats as Person targets
                        // [PersonPriceGroupSign] with column [PersonId]. SCOPE_IDENTITY then
                        // returns the identity generated by this insert.
                        cmd.CommandText = 
                            string.Format(
@"
INSERT INTO [{0}PriceGroupSign]
        (
         [{0}Id],
         [PriceGroupSignId],
         [Show],
         [Description]
        )
VALUES
        (
         @OwnerId,
         @PriceGroupSignId,
         @Show,
         @Description
        )
        
SET @NewPrimaryId = SCOPE_IDENTITY();", parentList.Owner.OwnerType);
                        // A missing sign id is written as DBNull.Value, so the column receives SQL
                        // NULL.
                        cmd.Parameters.Add("PriceGroupSignId", SqlType.BigInt).Value = PriceGroupSignId.HasValue ? (object)PriceGroupSignId.Value : DBNull.Value;
                        cmd.Parameters.Add("Show", SqlType.VarChar, 10).Value = Show;
                        cmd.Parameters.Add("Description", SqlType.VarChar, 50).Value = Description;
                        cmd.Parameters.Add("OwnerId", SqlType.BigInt).Value = parentList.Owner.OwnerId;
                        cmd.Parameters.Add("NewPrimaryId", SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;
                        cmd.ExecuteNonQuery();

                        // Replaces the negative placeholder with the new row's identity, read from
                        // the output parameter.
                        PrimaryId = (Int64)cmd.Parameters["NewPrimaryId"].Value;
                    }
                }
            }
        }
    }
}
