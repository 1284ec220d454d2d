/*
 * Holds one delivery package as a CSLA child object: its size, weight, content description,
 * purpose, cash-on-delivery amount, tracking data, and a list of package articles that is created
 * only when first read. New packages come from CreateNewObject and get a temporary negative id;
 * stored ones come from FetchObject, which copies one data reader row. When the owning list is
 * saved, Child_Insert, Child_Update or Child_DeleteSelf opens a connection and runs one SQL text
 * command. Each of the three throws unless Parent is a DeliveryPackageCollection. Insert and
 * update then save the article list through FieldManager.UpdateChildren.
 */
using System;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    public class DeliveryPackageItem : DisposableBusinessBase<DeliveryPackageItem>
    {
        #region Constructurs

        public DeliveryPackageItem() { }

        #endregion Constructurs

        #region Business Methods

        /// <summary>
        /// Holds a negative temporary id from Child_Create until Child_Insert replaces it with the
        /// database identity. Child_Update and Child_DeleteSelf use it as the key in their WHERE
        /// clauses.
        /// </summary>
        private static readonly PropertyInfo<long> DeliveryPackageIdProperty =
                    RegisterProperty<long>(p => p.DeliveryPackageId);

        /// <summary>
        /// The three-argument overload gives a friendly name and a default of string.Empty, so an
        /// unset description reads back as empty rather than null. The other string properties
        /// below are registered the same way.
        /// </summary>
        private static readonly PropertyInfo<string> ContentDescriptionProperty =
                    RegisterProperty<string>(p => p.ContentDescription, "ContentDescription", string.Empty);

        /// <summary>
        /// The int and decimal properties have no explicit default, so on a new item they start at
        /// 0 until set or fetched.
        /// </summary>
        private static readonly PropertyInfo<int> WeightProperty =
                    RegisterProperty<int>(p => p.Weight);

        private static readonly PropertyInfo<int> HeightProperty =
                    RegisterProperty<int>(p => p.Height);

        private static readonly PropertyInfo<int> LengthProperty =
                    RegisterProperty<int>(p => p.Length);

        private static readonly PropertyInfo<int> WideProperty =
                    RegisterProperty<int>(p => p.Wide);

        private static readonly PropertyInfo<string> PurposeProperty =
                    RegisterProperty<string>(p => p.Purpose, "Purpose", string.Empty);

        private static readonly PropertyInfo<decimal> CashOnDeliveryAmountProperty =
                    RegisterProperty<decimal>(p => p.CashOnDeliveryAmount);

        private static readonly PropertyInfo<string> TrackingIdProperty =
                    RegisterProperty<string>(p => p.TrackingId, "TrackingId", string.Empty);

        private static readonly PropertyInfo<string> TrackingAdditionProperty =
         RegisterProperty<string>(p => p.TrackingAddition, "TrackingAddition", string.Empty);

        private static readonly PropertyInfo<string> TrackingUrlProperty =
         RegisterProperty<string>(p => p.TrackingUrl, "TrackingUrl", string.Empty);

        /// <summary>
        /// Neither Child_Create nor Child_Fetch loads this field. It exists only after the
        /// DeliveryPackageArticleList getter has been read once.
        /// </summary>
        private static readonly PropertyInfo<DeliveryPackageArticleCollection> DeliveryPackageArticleListProperty =
              RegisterProperty<DeliveryPackageArticleCollection>(p => p.DeliveryPackageArticleList);

        /// <summary>
        /// Static, so every instance in the process shares it. It is never reset, so each new item
        /// gets the next lower value.
        /// </summary>
        private static long lastNewId = 0;

        /// <summary>
        /// Gets or sets the delivery package identifier.
        /// </summary>
        /// <value>The Id of the package.</value>
        public long DeliveryPackageId
        {
            get { return GetProperty(DeliveryPackageIdProperty); }
            set { SetProperty(DeliveryPackageIdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the content description.
        /// </summary>
        /// <value>The content description of the package.</value>
        public string ContentDescription
        {
            get { return GetProperty(ContentDescriptionProperty); }
            set { SetProperty(ContentDescriptionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the weight.
        /// </summary>
        /// <value>The package weight in gram.</value>
        public int Weight
        {
            get { return GetProperty(WeightProperty); }
            set { SetProperty(WeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The package height in mm.</value>
        public int Height
        {
            get { return GetProperty(HeightProperty); }
            set { SetProperty(HeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        /// <value>The length.</value>
        public int Length
        {
            get { return GetProperty(LengthProperty); }
            set { SetProperty(LengthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Wide.
        /// </summary>
        /// <value>The Wide.</value>
        public int Wide
        {
            get { return GetProperty(WideProperty); }
            set { SetProperty(WideProperty, value); }
        }

        /// <summary>
        /// Gets or sets the purpose.
        /// </summary>
        /// <value>The Purpose.</value>
        public string Purpose
        {
            get { return GetProperty(PurposeProperty); }
            set { SetProperty(PurposeProperty, value); }
        }

        /// <summary>
        /// Read-only and created lazily: the FieldExists check makes sure Create runs once per
        /// object, and later reads return the same instance. LoadProperty stores the value without
        /// running rules or marking the object dirty. If this getter is never read, the field does
        /// not exist and UpdateChildren has no article list to save.
        /// </summary>
        public DeliveryPackageArticleCollection DeliveryPackageArticleList
        {
            get
            {
                if (!FieldManager.FieldExists(DeliveryPackageArticleListProperty))
                    LoadProperty(DeliveryPackageArticleListProperty, DeliveryPackageArticleCollection.Create());

                return GetProperty(DeliveryPackageArticleListProperty);
            }
        }

        /// <summary>
        /// Gets or sets the cash on delivery amount.
        /// </summary>
        /// <value>The CashOnDeliveryAmount.</value>
        public decimal CashOnDeliveryAmount
        {
            get { return GetProperty(CashOnDeliveryAmountProperty); }
            set { SetProperty(CashOnDeliveryAmountProperty, value); }
        }

        /// <summary>
        /// Gets or sets the tracking identifier.
        /// </summary>
        /// <value>the tracking identifier of the delivery.</value>
        public string TrackingId
        {
            get { return GetProperty(TrackingIdProperty); }
            set { SetProperty(TrackingIdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the tracking addition.
        /// </summary>
        /// <value>the tracking addition of the delivery.</value>
        public string TrackingAddition
        {
            get { return GetProperty(TrackingAdditionProperty); }
            set { SetProperty(TrackingAdditionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the tracking URL.
        /// </summary>
        /// <value>the tracking URL of the delivery.</value>
        public string TrackingUrl
        {
            get { return GetProperty(TrackingUrlProperty); }
            set { SetProperty(TrackingUrlProperty, value); }
        }

        #endregion Business Methods

        #region Factory Methods

        /// <summary>
        /// base.Child_Create runs first so CSLA can set up the new object before the id is
        /// assigned. Interlocked.Decrement changes the shared counter atomically, so concurrent
        /// creates never get the same id. Starting from 0, the first new package gets -1, the next
        /// -2, and so on.
        /// </summary>
        protected override void Child_Create()
        {
            base.Child_Create();

            LoadProperty(DeliveryPackageIdProperty, System.Threading.Interlocked.Decrement(ref lastNewId));
        }

        /// <summary>
        /// Reads columns by position, so the query that feeds this reader must return them in this
        /// order. Column 0 is the id, 2 to 5 are height, wide, length and weight, 6 and 7 are
        /// description and purpose, 8 is the COD amount and 9 to 11 are the tracking fields. Column
        /// 1 is not read. SafeDataReader turns database nulls into 0 or empty strings rather than
        /// throwing.
        /// </summary>
        protected void Child_Fetch(Csla.Data.SafeDataReader dr)
        {
            LoadProperty(DeliveryPackageIdProperty, dr.GetInt64(0));
            LoadProperty(HeightProperty, dr.GetInt32(2));
            LoadProperty(WideProperty, dr.GetInt32(3));
            LoadProperty(LengthProperty, dr.GetInt32(4));
            LoadProperty(WeightProperty, dr.GetInt32(5));
            LoadProperty(ContentDescriptionProperty, dr.GetString(6));
            LoadProperty(PurposeProperty, dr.GetString(7));
            LoadProperty(CashOnDeliveryAmountProperty, dr.GetDecimal(8));
            LoadProperty(TrackingIdProperty, dr.GetString(9));
            LoadProperty(TrackingAdditionProperty, dr.GetString(10));
            LoadProperty(TrackingUrlProperty, dr.GetString(11));
        }

        protected void Child_Insert()
        {
            // The parent list supplies OwnerId for the LieferscheinId column. Without it the
            // insert cannot be tied to an owner, so the method throws before opening a connection.
            var parent = Parent as DeliveryPackageCollection;
            if (parent == null)
                throw new InvalidOperationException("ParentNotFound");

            #region Database Insert

            using (var ctx = DataLayer.Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // SCOPE_IDENTITY returns the identity value created by this INSERT in the same
                    // scope. It is copied into the output parameter @NewDeliveryPackageId so the
                    // new key comes back without a second query.
                    cmd.CommandText = @"
INSERT INTO [DeliveryPackage]
        ( [LieferscheinId] ,
          [Height] ,
          [Wide] ,
          [Length] ,
          [Weight] ,
          [ContentDescription] ,
          [Purpose] ,
          [CashOnDeliveryAmount] ,
          [TrackingId] ,
          [TrackingAddition] ,
          [TrackingUrl]
        )
VALUES  ( @LieferscheinId , -- LieferscheinId - bigint
          @Height , -- Height - int
          @Wide , -- Wide - int
          @Length , -- Length - int
          @Weight , -- Weight - int
          @ContentDescription , -- ContentDescription - varchar(100)
          @Purpose , -- Purpose - varchar(100)
          @CashOnDeliveryAmount , -- CashOnDeliveryAmount - decimal
          @TrackingId , -- TrackingId - varchar(100)
          @TrackingAddition , -- TrackingAddition - varchar(100)
          @TrackingUrl  -- TrackingUrl - varchar(100)
        )

SET @NewDeliveryPackageId = SCOPE_IDENTITY();";

                    // Links the package row to the owning record through the parent list's
                    // OwnerId. The object's own DeliveryPackageId is not sent, because the
                    // database generates it.
                    cmd.Parameters.Add("LieferscheinId", Devart.Data.SqlServer.SqlType.BigInt).Value = parent.OwnerId;
                    cmd.Parameters.Add("Height", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(HeightProperty);
                    cmd.Parameters.Add("Wide", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(WideProperty);
                    cmd.Parameters.Add("Length", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(LengthProperty);
                    cmd.Parameters.Add("Weight", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(WeightProperty);
                    // The size 100 matches the varchar(100) columns named in the SQL comments.
                    cmd.Parameters.Add("ContentDescription", Devart.Data.SqlServer.SqlType.VarChar, 100).Value = ReadProperty(ContentDescriptionProperty);
                    cmd.Parameters.Add("Purpose", Devart.Data.SqlServer.SqlType.VarChar, 100).Value = ReadProperty(PurposeProperty);
                    cmd.Parameters.Add("CashOnDeliveryAmount", Devart.Data.SqlServer.SqlType.Decimal).Value = ReadProperty(CashOnDeliveryAmountProperty);
                    cmd.Parameters.Add("TrackingId", Devart.Data.SqlServer.SqlType.VarChar, 100).Value = ReadProperty(TrackingIdProperty);
                    cmd.Parameters.Add("TrackingAddition", Devart.Data.SqlServer.SqlType.VarChar, 100).Value = ReadProperty(TrackingAdditionProperty);
                    cmd.Parameters.Add("TrackingUrl", Devart.Data.SqlServer.SqlType.VarChar, 100).Value = ReadProperty(TrackingUrlProperty);

                    // Declared as output, so its Value is only filled once ExecuteNonQuery has
                    // run.
                    var outParam = cmd.Parameters.Add("NewDeliveryPackageId", Devart.Data.SqlServer.SqlType.BigInt);
                    outParam.Direction = System.Data.ParameterDirection.Output;

                    cmd.ExecuteNonQuery();

                    // Replaces the temporary negative id with the real key. This goes through the
                    // public setter, so SetProperty applies.
                    DeliveryPackageId = (Int64)cmd.Parameters["NewDeliveryPackageId"].Value;
                }
            }
            #endregion

            // Runs after the new id has been stored, so the article children are saved only once
            // the package row exists.
            FieldManager.UpdateChildren(this);
        }

        /// <summary>
        /// LieferscheinId is not part of the SET list, so an update never moves a package to
        /// another owner. The parent check is repeated even though the parent is not otherwise used
        /// here.
        /// </summary>
        protected void Child_Update()
        {
            var parent = Parent as DeliveryPackageCollection;
            if (parent == null)
                throw new InvalidOperationException("ParentNotFound");

            #region Database Update

            using (var ctx = DataLayer.Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = @"
UPDATE [dbo].[DeliveryPackage]
   SET [Height] = @Height
      ,[Wide] = @Wide
      ,[Length] = @Length
      ,[Weight] = @Weight
      ,[ContentDescription] = @ContentDescription
      ,[Purpose] = @Purpose
      ,[CashOnDeliveryAmount] = @CashOnDeliveryAmount
      ,[TrackingId] = @TrackingId
      ,[TrackingAddition] = @TrackingAddition
      ,[TrackingUrl] = @TrackingUrl
 WHERE
       [DeliveryPackageId] = @DeliveryPackageId";

                    // The WHERE key. If the id matches no row, ExecuteNonQuery simply affects zero
                    // rows and no error is raised here.
                    cmd.Parameters.Add("DeliveryPackageId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(DeliveryPackageIdProperty);
                    cmd.Parameters.Add("Height", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(HeightProperty);
                    cmd.Parameters.Add("Wide", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(WideProperty);
                    cmd.Parameters.Add("Length", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(LengthProperty);
                    cmd.Parameters.Add("Weight", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(WeightProperty);
                    cmd.Parameters.Add("ContentDescription", Devart.Data.SqlServer.SqlType.VarChar, 100).Value = ReadProperty(ContentDescriptionProperty);
                    cmd.Parameters.Add("Purpose", Devart.Data.SqlServer.SqlType.VarChar, 100).Value = ReadProperty(PurposeProperty);
                    cmd.Parameters.Add("CashOnDeliveryAmount", Devart.Data.SqlServer.SqlType.Decimal).Value = ReadProperty(CashOnDeliveryAmountProperty);
                    cmd.Parameters.Add("TrackingId", Devart.Data.SqlServer.SqlType.VarChar, 100).Value = ReadProperty(TrackingIdProperty);
                    cmd.Parameters.Add("TrackingAddition", Devart.Data.SqlServer.SqlType.VarChar, 100).Value = ReadProperty(TrackingAdditionProperty);
                    cmd.Parameters.Add("TrackingUrl", Devart.Data.SqlServer.SqlType.VarChar, 100).Value = ReadProperty(TrackingUrlProperty);

                    cmd.ExecuteNonQuery();
                }
            }
            #endregion

            // Saves the article list after the package row has been updated. This only happens if
            // the list was read at some point and its field exists.
            FieldManager.UpdateChildren(this);
        }

        protected void Child_DeleteSelf()
        {
            var parent = Parent as DeliveryPackageCollection;
            if (parent == null)
                throw new InvalidOperationException("ParentNotFound");

            #region Database Delete

            using (var ctx = DataLayer.Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // One batch with two statements that use the same id: the package row is
                    // deleted first, then its DeliveryPackageArticle rows. This method does not
                    // call UpdateChildren, so the articles are removed only by this SQL.
                    cmd.CommandText = @"
DELETE FROM [DeliveryPackage] WHERE [DeliveryPackage].[DeliveryPackageId] = @DeliveryPackageId
DELETE FROM [DeliveryPackageArticle] WHERE [DeliveryPackageArticle].[DeliveryPackageId] = @DeliveryPackageId";
                    cmd.Parameters.Add("DeliveryPackageId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(DeliveryPackageIdProperty);

                    cmd.ExecuteNonQuery();
                }
            }
            #endregion


        }

        /// <summary>
        /// CreateChild runs Child_Create on the local data portal, so the returned item is new,
        /// marked as a child and carries the next negative id.
        /// </summary>
        public static DeliveryPackageItem CreateNewObject()
        {
            return DataPortal.CreateChild<DeliveryPackageItem>();
        }

        /// <summary>
        /// The caller must already have moved dr onto a row. The reader is passed on to
        /// Child_Fetch, and the item comes back marked as an existing child.
        /// </summary>
        public static DeliveryPackageItem FetchObject(Csla.Data.SafeDataReader dr)
        {
            return DataPortal.FetchChild<DeliveryPackageItem>(dr);
        }

        #endregion Factory Methods

        /// <summary>
        /// Passes the id change on to the article list. Reading DeliveryPackageArticleList creates
        /// an empty list first if none exists.
        /// </summary>
        internal void ChangeLieferscheinIds(long oldId, long newId)
        {
            DeliveryPackageArticleList.ChangeLieferscheinIds(oldId, newId);
        }
    }
}
