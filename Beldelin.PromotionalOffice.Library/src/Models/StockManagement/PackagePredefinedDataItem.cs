/*
 * Holds one predefined package as a child business object: a Name plus Height, Length, Wide and
 * Weight values, stored as one row of the PackagePredefinedData table. The parent hands it a data
 * reader to load from, and the CSLA child data portal calls Child_Insert, Child_Update or
 * Child_DeleteSelf to save it. Each of these opens its own command. A name rule compares the item
 * with its siblings in the parent collection and reports a translated error when another item
 * already uses the same name.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Core;
using System.Data.SqlClient;
using Csla.Data;
using Csla.Security;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    public class PackagePredefinedDataItem : DisposableBusinessBase<PackagePredefinedDataItem>
    {
        #region Properties

        /// <summary>
        /// Database key with no public setter. It is filled only by Child_Fetch or by the identity
        /// returned from Child_Insert, so a new item reads 0 until it is saved.
        /// </summary>
        internal static readonly PropertyInfo<long> PrimaryIdProperty = RegisterProperty<long>(p => p.PrimaryId);
        public long PrimaryId
        {
            get { return GetProperty(PrimaryIdProperty); }
        }

        internal static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);
        public string Name
        {
            get{return GetProperty(NameProperty);}
            set { SetProperty(NameProperty,value);}
        }

        internal static readonly PropertyInfo<Int32> HeightProperty = RegisterProperty<Int32>(p => p.Height);
        public Int32 Height
        {
            get { return GetProperty(HeightProperty); }
            set { SetProperty(HeightProperty, value); }
        }

        internal static readonly PropertyInfo<int> LengthProperty = RegisterProperty<Int32>(p => p.Length);
        public Int32 Length
        {
            get { return GetProperty(LengthProperty); }
            set { SetProperty(LengthProperty, value); }
        }

        internal static readonly PropertyInfo<int> WideProperty = RegisterProperty<Int32>(p => p.Wide);
        public Int32 Wide
        {
            get { return GetProperty(WideProperty); }
            set { SetProperty(WideProperty, value); }
        }

        internal static readonly PropertyInfo<int> WeightProperty = RegisterProperty<Int32>(p => p.Weight);
        public Int32 Weight
        {
            get { return GetProperty(WeightProperty); }
            set { SetProperty(WeightProperty, value); }
        }

        #endregion
        #region BusinessRules

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            // Required rejects a missing Name first; the uniqueness rule then compares the value
            // with the sibling items.
            BusinessRules.AddRule(new Required(NameProperty));
            BusinessRules.AddRule(new NameIsUniqueRule(NameProperty));
        }

        private class NameIsUniqueRule : BusinessRule
        {

            #region Constructors

            public NameIsUniqueRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // Listing Name as an input makes CSLA supply its value in the rule context,
                // although Execute reads the name straight from the target item.
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            #endregion

            #region Methods

            /// <summary>
            /// Scans the parent collection and stops at the first other item with exactly the same
            /// Name. An item sharing the target's PrimaryId is taken to be the target itself and
            /// skipped. The comparison is ordinal and case-sensitive, so "Box" and "box" do not
            /// clash. When the item has no parent, or its parent is not a
            /// PackagePredefinedDataCollection, no error is produced.
            /// </summary>
            protected override void Execute(RuleContext context)
            {
                var target = context.Target as PackagePredefinedDataItem;
                if (target == null)
                    return;

                string err;
                var source = target.Parent as PackagePredefinedDataCollection;
                if(source != null)
                {
                    foreach (var item in source)
                    {
                        if (item.PrimaryId == target.PrimaryId || item.Name != target.Name)
                            continue;

                        // The message comes from the translator module under the key
                        // DoubleNameFound, so it follows the current language, and it is attached
                        // to the Name property.
                        err = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DoubleNameFound");
                        context.AddErrorResult(PrimaryProperty, err);
                        return;
                    }
                }
            }

            #endregion
        }
        #endregion // Business Rules
        #region DBAccess
        /// <summary>
        /// Columns are read by position, so the parent's query must return the key, Name, Height,
        /// Length, Wide and Weight in that order, with a bigint first, then text, then four ints.
        /// LoadProperty sets values without running rules or marking the item changed.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            LoadProperty(PrimaryIdProperty, dr.GetInt64(0));
            LoadProperty(NameProperty, dr.GetString(1));
            LoadProperty(HeightProperty, dr.GetInt32(2));
            LoadProperty(LengthProperty, dr.GetInt32(3));
            LoadProperty(WideProperty, dr.GetInt32(4));
            LoadProperty(WeightProperty, dr.GetInt32(5));
        }

        protected void Child_Insert()
        {
            // SCOPE_IDENTITY gives the identity created by this INSERT in the current scope and
            // hands it back through the output parameter.
            const string cmdText = @"
INSERT INTO [PackagePredefinedData]
   ([Name],     [Height],   [Length],
    [Wide],     [Weight])
VALUES
   (@Name,      @Height,    @Length,   
    @Wide,      @Weight)
    
SET @NewPackagePredefinedDataId = SCOPE_IDENTITY();";

            using (var connection = Database.GetConnectionManager())
            using (var command = connection.Connection.CreateCommand())
            {
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = cmdText;

                // Name goes out as varchar with size 75, and the four measurements go out as int.
                command.Parameters.Add("Name", Devart.Data.SqlServer.SqlType.VarChar, 75).Value = ReadProperty(NameProperty);
                command.Parameters.Add("Height", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(HeightProperty);
                command.Parameters.Add("Length", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(LengthProperty);
                command.Parameters.Add("Wide", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(WideProperty);
                command.Parameters.Add("Weight", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(WeightProperty);

                command.Parameters.Add("NewPackagePredefinedDataId", Devart.Data.SqlServer.SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;
                
                command.ExecuteNonQuery();

                // Stores the generated key so that later Child_Update or Child_DeleteSelf calls
                // address the new row.
                LoadProperty(PrimaryIdProperty, command.Parameters["NewPackagePredefinedDataId"].Value);
            }
        }

        /// <summary>
        /// Rewrites every editable column of the row whose key equals PrimaryId; the key itself is
        /// never changed here.
        /// </summary>
        protected void Child_Update()
        {
            const string cmdText = @"
UPDATE [PackagePredefinedData]
SET
    [Name] = @Name,
    [Height] = @Height,
    [Length] = @Length,
    [Wide] = @Wide,
    [Weight] = @Weight
WHERE
    [PackagePredefinedData].[PackagePredefinedDataId] = @PackagePredefinedDataId";

            using (var connection = Database.GetConnectionManager())
            using (var command = connection.Connection.CreateCommand())
            {
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = cmdText;

                command.Parameters.Add("PackagePredefinedDataId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(PrimaryIdProperty);
                command.Parameters.Add("Name", Devart.Data.SqlServer.SqlType.VarChar, 75).Value = ReadProperty(NameProperty);
                command.Parameters.Add("Height", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(HeightProperty);
                command.Parameters.Add("Length", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(LengthProperty);
                command.Parameters.Add("Wide", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(WideProperty);
                command.Parameters.Add("Weight", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(WeightProperty);

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes the row by PrimaryId; the data portal runs this for items the parent collection
        /// has marked as deleted.
        /// </summary>
        protected void Child_DeleteSelf()
        {
            const string cmdText = @"DELETE FROM [PackagePredefinedData] WHERE [PackagePredefinedData].[PackagePredefinedDataId] = @PackagePredefinedDataId";

            using (var connection = Database.GetConnectionManager())
            using (var command = connection.Connection.CreateCommand())
            {
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = cmdText;

                command.Parameters.Add("PackagePredefinedDataId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(PrimaryIdProperty);
                command.ExecuteNonQuery();
            }
        }
        #endregion // DBAccess
        #region Factory Methods
        /// <summary>
        /// The reader must already sit on a row; the data portal creates the item and passes the
        /// reader on to Child_Fetch.
        /// </summary>
        public static PackagePredefinedDataItem FetchItem(SafeDataReader reader)
        {
            return DataPortal.FetchChild<PackagePredefinedDataItem>(reader);
        }

        /// <summary>
        /// Builds a new child through the data portal and marks it as new, so its first save runs
        /// Child_Insert and assigns PrimaryId.
        /// </summary>
        public static PackagePredefinedDataItem CreateNew()
        {
            return DataPortal.CreateChild<PackagePredefinedDataItem>();
        }

        /// <summary>
        /// The data portal creates instances through this parameterless constructor.
        /// </summary>
        public PackagePredefinedDataItem()
        { }

        #endregion
    }   
}
