/*
 * Keeps the suppliers linked to an article: each AlternateSupplier is a child object for one link
 * row, and AlternateSupplierList holds all of them for one article. The list is either created
 * empty or filled from a SafeDataReader, and each row becomes an item through GetAlternateSupplier
 * and Child_Fetch. New items take negative temporary ids from a counter shared by the whole class.
 * On save, Child_Insert and Child_Update receive an open connection and the owning Article. The
 * insert returns the real id and row timestamp through output parameters, and the update checks
 * that timestamp for concurrent changes. The list keeps at most one item marked main and refuses
 * to remove it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Helpers;
using static Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries.SQLLinkSupplier;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.Library.Interfaces;


namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{ 
    [Serializable]
    public class AlternateSupplier : DisposableBusinessBase<AlternateSupplier>
    {
        /// <summary>
        /// Shared by every instance in the process and only ever decremented, so unsaved objects
        /// get distinct ids -1, -2, … that stay apart from one another until the insert replaces
        /// them.
        /// </summary>
        private static long _lastNewId = 0;

        /// <summary>
        /// The setter is private. It is assigned only by CreateUniqueId, Child_Fetch and the
        /// insert's output parameter.
        /// </summary>
        public static readonly PropertyInfo<long> LinkSupplierIdProperty = RegisterProperty<long>(p => p.LinkSupplierId);
        /// <summary>
        /// Gets or sets the link supplier id.
        /// </summary>
        public long LinkSupplierId
        {
            get
            {
                return GetProperty(LinkSupplierIdProperty);
            }
            private set
            {
                SetProperty(LinkSupplierIdProperty, value);
            }
        }



        /// <summary>
        /// Stored in the SourceId column. Setting it runs ValidSupplierSelectedRule, which also
        /// fills SupplierName and the currency fields.
        /// </summary>
        public static readonly PropertyInfo<long> SupplierIdProperty = RegisterProperty<long>(p => p.SupplierId);
        /// <summary>
        /// Gets or sets the source id.
        /// </summary>
        public long SupplierId
        {
            get
            {
                return GetProperty(SupplierIdProperty);
            }
            set
            {
                SetProperty(SupplierIdProperty, value);
            }
        }



        /// <summary>
        /// Filled only by Child_Fetch. The insert sends parent.OwnerId instead, and the update
        /// never writes this column.
        /// </summary>
        public static readonly PropertyInfo<long> TargetIdProperty = RegisterProperty<long>(p => p.TargetId);
        /// <summary>
        /// Gets or sets the target id.
        /// </summary>
        public long TargetId
        {
            get
            {
                return GetProperty(TargetIdProperty);
            }
            set
            {
                SetProperty(TargetIdProperty, value);
            }
        }

        /// <summary>
        /// Like TargetId, this is only read from the database. Inserts take the value from
        /// parent.OwnerReferenceType.
        /// </summary>
        public static readonly PropertyInfo<PrimaryReferenceType> PrimaryReferenceTypeIdProperty = RegisterProperty<PrimaryReferenceType>(p => p.PrimaryReferenceTypeId);
        /// <summary>
        /// Gets the reference type of the target id.
        /// </summary>
        public PrimaryReferenceType PrimaryReferenceTypeId
        {
            get
            {
                return GetProperty(PrimaryReferenceTypeIdProperty);
            }
            private set
            {
                SetProperty(PrimaryReferenceTypeIdProperty, value);
            }
        }

        public static readonly PropertyInfo<string> ArticleNumberProperty = RegisterProperty<string>(p => p.ArticleNumber);
        /// <summary>
        /// Gets or sets the article number.
        /// </summary>
        public string ArticleNumber
        {
            get
            {
                return GetProperty(ArticleNumberProperty);
            }
            set
            {
                SetProperty(ArticleNumberProperty, value);
            }
        }



        public static readonly PropertyInfo<string> NoticeProperty = RegisterProperty<string>(p => p.Notice);

        /// <summary>
        /// Gets or sets the notice.
        /// </summary>
        public string Notice
        {
            get
            {
                return GetProperty(NoticeProperty);
            }
            set
            {
                SetProperty(NoticeProperty, value);
            }
        }


        /// <summary>
        /// The setter is internal so that AlternateSupplierList.SetAsMainSupplier can keep a single
        /// main item.
        /// </summary>
        public static readonly PropertyInfo<bool> IsMainProperty = RegisterProperty<bool>(p => p.IsMain);
        /// <summary>
        /// Gets or sets the is main.
        /// </summary>
        public bool IsMain
        {
            get
            {
                return GetProperty(IsMainProperty);
            }
            internal set
            {
                SetProperty(IsMainProperty, value);
            }
        }


        /// <summary>
        /// SupplierName, CurrencyId and CurrencyShow are display values, filled from joined columns
        /// on fetch or by ValidSupplierSelectedRule. Neither the insert nor the update writes them
        /// back.
        /// </summary>
        public static readonly PropertyInfo<string> SupplierNameProperty = RegisterProperty<string>(p => p.SupplierName);
        /// <summary>
        /// Gets the supplier name.
        /// </summary>
        public string SupplierName
        {
            get
            {
                return GetProperty(SupplierNameProperty);
            }
            private set
            {
                SetProperty(SupplierNameProperty, value);
            }
        }


        /// <summary>
        /// The property is registered as int but exposed as long, so the getter widens the stored
        /// int.
        /// </summary>
        public static readonly PropertyInfo<int> CurrencyIdProperty = RegisterProperty<int>(p => p.CurrencyId);
        /// <summary>
        /// Gets the currency id.
        /// </summary>
        public long CurrencyId
        {
            get
            {
                return GetProperty(CurrencyIdProperty);
            }
            private set
            {
                SetProperty(CurrencyIdProperty, value);
            }
        }

        public static readonly PropertyInfo<string> CurrencyShowProperty = RegisterProperty<string>(p => p.CurrencyShow);
        /// <summary>
        /// Gets the currency display text.
        /// </summary>
        public string CurrencyShow
        {
            get
            {
                return GetProperty(CurrencyShowProperty);
            }
            private set
            {
                SetProperty(CurrencyShowProperty, value);
            }
        }



        /// <summary>
        /// Row version of the link row. It is replaced on fetch, insert and update, and it must
        /// match the database value in the update's WHERE clause.
        /// </summary>
        private byte[] _timestamp = new byte[8];

        /// <summary>
        /// Private so that instances come only from the DataPortal factory methods below.
        /// </summary>
        private AlternateSupplier() { }

        /// <summary>
        /// Generates a new unique id.
        /// </summary>
        private void CreateUniqueId()
        {
            // Interlocked keeps concurrent creations from receiving the same value. For example,
            // starting from 0 the first call yields -1 and the second yields -2.
            this.LinkSupplierId = Interlocked.Decrement(ref _lastNewId);
        }

        /// <summary>
        /// <see cref="BusinessBase{T}.AddBusinessRules"/>
        /// </summary>
        protected override void AddBusinessRules()
        {
            // The required and 40-character checks on ArticleNumber run at priority 0. The
            // supplier lookup on SupplierId runs at priority 1.
            BusinessRules.AddRule(new Csla.Rules.CommonRules.Required(ArticleNumberProperty) { Priority = 0 });
            // The limit of 40 matches the VarChar(40) parameter used for ArticleNumber in
            // Child_Update.
            BusinessRules.AddRule(new POMaxLength(ArticleNumberProperty, 40) { Priority = 0 });
            BusinessRules.AddRule(new ValidSupplierSelectedRule(SupplierIdProperty) { Priority = 1 });
        }

        /// <summary>
        /// Creates a new child object of this type.
        /// </summary>
        protected override void Child_Create()
        {
            // BypassPropertyChecks lets the private id be set without triggering rules.
            // base.Child_Create then runs the rules, so an item built here starts invalid because
            // SupplierId is 0 and ArticleNumber is empty.
            using (BypassPropertyChecks)
            {
                CreateUniqueId();
            }
            base.Child_Create();
        }



        /// <summary>
        /// Reached through DataPortal.CreateChild with a CreateAlternateSupplierCriteria.
        /// SupplierId is set before base.Child_Create so the rule pass looks up that supplier and
        /// fills its name and currency.
        /// </summary>
        private void Child_Create(CreateAlternateSupplierCriteria criteria)
        {
            using (BypassPropertyChecks)
            {
                this.CreateUniqueId();
                this.SupplierId = criteria.SupplierId;
            }
            base.Child_Create();
        }




        /// <summary>
        /// Loads the child from the database.
        /// </summary>
        /// <param name="dr">The datadr.</param>
        private void Child_Fetch(SafeDataReader dr)
        {
            // Columns 257–264 are named by the LinkSupplierColumns enum names. The last three are
            // literal names of joined columns that are not part of the link table.
            using (BypassPropertyChecks)
            {
                this.LinkSupplierId = dr.GetInt64(LinkSupplierColumns.LinkSupplierId.ToString());
                this.SupplierId = dr.GetInt64(LinkSupplierColumns.SourceId.ToString());
                this.TargetId = dr.GetInt64(LinkSupplierColumns.TargetId.ToString());
                this.PrimaryReferenceTypeId = (PrimaryReferenceType)dr.GetInt32(LinkSupplierColumns.PrimaryReferenceTypeId.ToString());
                this.ArticleNumber = dr.GetString(LinkSupplierColumns.ArticleNumber.ToString());
                this.Notice = dr.GetString(LinkSupplierColumns.Notice.ToString());
                this.IsMain = dr.GetBoolean(LinkSupplierColumns.IsMain.ToString());
                // The raw row-version bytes are kept for the concurrency check in Child_Update.
                this._timestamp = (byte[])dr[LinkSupplierColumns.TIMESTAMP.ToString()];

                this.SupplierName = dr.GetString("SupplierName");
                this.CurrencyId = dr.GetInt32("CurrencyId");
                this.CurrencyShow = dr.GetString("CurrencyShow");
            }
            // Marks the object as existing and unchanged, so a later save goes to Child_Update
            // instead of Child_Insert. No rules run here; the display fields come only from the
            // reader.
            MarkOld();
        }


        /// <summary>
        /// Inserts the child into the database.
        /// </summary>
        /// <param name="cn">An open database connection.</param>
        /// <param name="parent">The <see cref="Article"/>.</param>
        internal void Child_Insert(SqlConnection cn, Article parent)
        {
            ExecuteInsert(cn, parent);
        }

        /// <summary>
        /// The parameters must be read after ExecuteNonQuery, because only then do the output
        /// values hold the database id and timestamp.
        /// </summary>
        private void ExecuteInsert(SqlConnection cn, Article parent)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {

                // CreateNew comes from the statically imported SQLLinkSupplier and sets up the
                // command for the insert.
                CreateNew.PrepareSqlCommand(cm);

                AddInsertParameters(cm, parent);

                cm.ExecuteNonQuery();

                _timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_LinkSupplier_InsertParameter.NewTimestamp)].Value;

                // Replaces the negative temporary id with the id the database assigned.
                this.LinkSupplierId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_LinkSupplier_InsertParameter.NewLinkSupplierId)].Value;

            }
        }

        private void AddInsertParameters(SqlCommand cm, Article parent)
        {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkSupplier_InsertParameter.SourceId), SupplierId);
            // The link's target and reference type come from the parent Article's owner, not from
            // this object's TargetId and PrimaryReferenceTypeId.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkSupplier_InsertParameter.TargetId), parent.OwnerId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkSupplier_InsertParameter.PrimaryReferenceTypeId), parent.OwnerReferenceType);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkSupplier_InsertParameter.ArticleNumber), this.ArticleNumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkSupplier_InsertParameter.Notice), this.Notice);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkSupplier_InsertParameter.IsMain), this.IsMain);
            // The temporary id is attached only to create the parameter. Its direction is then set
            // to Output, so the value that counts is the one returned.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkSupplier_InsertParameter.NewLinkSupplierId), LinkSupplierId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_LinkSupplier_InsertParameter.NewLinkSupplierId)].Direction = System.Data.ParameterDirection.Output;

            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkSupplier_InsertParameter.NewTimestamp), _timestamp); 
            cm.Parameters[SQLParams.CreateParamString(CSLA_LinkSupplier_InsertParameter.NewTimestamp)].Direction = System.Data.ParameterDirection.Output; 
            // Typing the output as Timestamp makes it come back as the row-version bytes that the
            // update later compares.
            cm.Parameters[SQLParams.CreateParamString(CSLA_LinkSupplier_InsertParameter.NewTimestamp)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
        }

        
        /// <summary>
        /// Updates the child in the database.
        /// </summary>
        /// <param name="cn">An open database connection.</param>
        /// <param name="parent">The <see cref="Article"/>.</param>
        internal void Child_Update(SqlConnection cn, Article parent)
        {
            // Only SourceId, ArticleNumber, Notice and IsMain are written, plus the update time.
            // TargetId and the reference type stay as they were. The trailing SELECT fetches the
            // row's new timestamp into @NewTimestamp.
            using (BypassPropertyChecks)
            {
                using (var cm = cn.CreateCommand())
                {
                    cm.CommandType = System.Data.CommandType.Text;
                    // The WHERE on TIMESTAMP makes the update affect zero rows when another user
                    // changed the row since it was loaded. A zero affected row count raises a
                    // concurrency error below.
                    cm.CommandText = "\r\n" +
                                     "UPDATE [LinkSupplier]\r\n" +
                                     "SET \r\n" +
                                     "     [SourceId] = @SupplierId\r\n" +
                                     "    ,[ArticleNumber] = @ArticleNumber\r\n" +
                                     "    ,[Notice] = @Notice\r\n" +
                                     "    ,[IsMain] = @IsMain\r\n" +
                                     "    ,[UpdateTime] = GETDATE()\r\n" +
                                     "WHERE  \r\n" +
                                     "        [LinkSupplierId] = @LinkSupplierId\r\n" +
                                     "    AND\r\n" +
                                     "        [TIMESTAMP] = @Timestamp\r\n" +
                                     "        \r\n" +
                                     "SELECT\r\n" +
                                     "    @NewTimestamp = [TIMESTAMP]\r\n" +
                                     "FROM\r\n" +
                                     "    [LinkSupplier]\r\n" +
                                     "WHERE\r\n" +
                                     "    [LinkSupplierId] = @LinkSupplierId";

                    cm.Parameters.Add("LinkSupplierId", Devart.Data.SqlServer.SqlType.BigInt).Value = LinkSupplierId;
                    cm.Parameters.Add("Timestamp", Devart.Data.SqlServer.SqlType.Timestamp).Value = _timestamp;
                    cm.Parameters.Add("ArticleNumber", Devart.Data.SqlServer.SqlType.VarChar, 40).Value = ArticleNumber;
                    cm.Parameters.Add("Notice", Devart.Data.SqlServer.SqlType.VarChar).Value = Notice;
                    cm.Parameters.Add("IsMain", Devart.Data.SqlServer.SqlType.Bit).Value = IsMain;
                    cm.Parameters.Add("SupplierId", Devart.Data.SqlServer.SqlType.BigInt).Value = SupplierId;
                    cm.Parameters.Add("NewTimestamp", Devart.Data.SqlServer.SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;

                    if (cm.ExecuteNonQuery() == 0)
                        throw new System.Data.DBConcurrencyException("LinkSupplier row was changed or deleted since it was loaded.");
                    // Storing the new timestamp lets the next update on this object match the row
                    // again.
                    _timestamp = (byte[])cm.Parameters["NewTimestamp"].Value;
                }
            }
        }

        /// <summary>
        /// Opens its own connection through Database.GetConnectionManager instead of taking one
        /// from the parent. The delete is keyed only by LinkSupplierId, with no timestamp check.
        /// </summary>
        private void Child_DeleteSelf()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmdDelete = ctx.CreateCommand())
                {
                    cmdDelete.CommandText = "DELETE LinkSupplier WHERE LinkSupplierId = @LinkSupplierId";
                    cmdDelete.CommandType = System.Data.CommandType.Text;
                    cmdDelete.Parameters.Add("@LinkSupplierId", Devart.Data.SqlServer.SqlType.BigInt).Value = GetProperty(LinkSupplierIdProperty);
                    cmdDelete.ExecuteNonQuery();
                }
            }
        }



        #region Factory Methods
        /// <summary>
        /// Used by AlternateSupplierList.Add and SetAsMainSupplier; runs the criteria overload of
        /// Child_Create.
        /// </summary>
        internal static AlternateSupplier NewAlternateSupplier(long supplierId)
        {
            return DataPortal.CreateChild<AlternateSupplier>(new CreateAlternateSupplierCriteria(supplierId));
        }

        /// <summary>
        /// Creates an item with no supplier, which starts with the "PleaseSelectSupplier" error.
        /// AddNewCore uses it.
        /// </summary>
        internal static AlternateSupplier NewAlternateSupplier()
        {
            return DataPortal.CreateChild<AlternateSupplier>();
        }

        /// <summary>
        /// Factory method. Loads a <see cref="AlternateSupplier"/> object from the given SafeDataReader.
        /// </summary>
        /// <param name="dr">The SafeDataReader to use.</param>
        /// <returns>A reference to the fetched <see cref="AlternateSupplier"/> object.</returns>
        internal static AlternateSupplier GetAlternateSupplier(SafeDataReader dr)
        {
            // Expects the reader to already be positioned on a row;
            // AlternateSupplierList.Child_Fetch advances it.
            return DataPortal.FetchChild<AlternateSupplier>(dr);
        }

        #endregion



        /// <summary>
        /// Validates SupplierId and, when it is valid, copies the supplier's name and currency onto
        /// the target. A value of 0 or below gives a "PleaseSelectSupplier" error. An id for which
        /// Supplier.GetSupplier returns null gives "SupplierDoesNotExists". Messages are looked up
        /// through the ITranslatorModule service.
        /// </summary>
        public class ValidSupplierSelectedRule : Csla.Rules.BusinessRule
        {
            public ValidSupplierSelectedRule(Csla.Core.IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                // Declares SupplierId as the rule's input, so the rule runs again whenever it
                // changes.
                InputProperties = new List<Csla.Core.IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(Csla.Rules.RuleContext context)
            {
                var target = context.Target as AlternateSupplier;
                if (target == null) return;
                if (target.SupplierId <= 0)
                {
                    string message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("PleaseSelectSupplier");
                    context.AddErrorResult(PrimaryProperty, message);
                }
                else
                {

                    // Each run performs a fresh supplier lookup.
                    var supplier = Supplier.GetSupplier(target.SupplierId);
                    if(supplier == null)
                    {
                        string message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("SupplierDoesNotExists");
                        context.AddErrorResult(PrimaryProperty, message);
                        return;
                    }

                    // The display fields have private setters. Bypassing property checks lets the
                    // rule set them without running further rules.
                    using (target.BypassPropertyChecks)
                    {
                        target.CurrencyId = supplier.CurrencyId;
                        var currency = Currency.GetById(supplier.CurrencyId);
                        target.CurrencyShow = currency.Name;
                        target.SupplierName = supplier.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Carries the supplier id into Child_Create(CreateAlternateSupplierCriteria). It is marked
        /// Serializable so it can pass through the data portal.
        /// </summary>
        [Serializable]
        private class CreateAlternateSupplierCriteria
        {
            private readonly long _supplierId;

            public CreateAlternateSupplierCriteria(long supplierId)
            {
                _supplierId = supplierId;
            }

            public long SupplierId
            {
                get
                {
                    return _supplierId;
                }
            }
        }
    }

    /// <summary>
    /// Editable collection of the supplier links for one article. It enforces one main supplier, no
    /// duplicate supplier ids through Add(long), and no removal of the main item.
    /// </summary>
    [Serializable]
    public class AlternateSupplierList : DisposableBusinessListBase<AlternateSupplierList, AlternateSupplier>
    {
        /// <summary>
        /// Lets bound UI controls edit, add and remove rows.
        /// </summary>
        private AlternateSupplierList()
        {
            AllowEdit = true;
            AllowNew = true;
            AllowRemove = true;
        }


        /// <summary>
        /// Called when bound UI adds a row. The new item has no supplier yet, so it is invalid
        /// until one is chosen.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = AlternateSupplier.NewAlternateSupplier();
            Add(item);
            return item;
        }

        internal static AlternateSupplierList NewAlternateSupplierList()
        {
            return DataPortal.CreateChild<AlternateSupplierList>();
        }

        internal static AlternateSupplierList GetAlternateSupplierList(SafeDataReader dr)
        {
            return DataPortal.FetchChild<AlternateSupplierList>(dr);
        }

        /// <summary>
        /// Turns off ListChanged events while loading so that bound controls are not notified once
        /// per row, then turns them back on. Every remaining reader row becomes an item.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(AlternateSupplier.GetAlternateSupplier(dr));
            }
            RaiseListChangedEvents = true;
        }


        /// <summary>
        /// Returns the first item whose IsMain is true. It throws when no item is main, including
        /// when the list is empty.
        /// </summary>
        public AlternateSupplier GetMainSupplier()
        {
            foreach (AlternateSupplier item in this)
            {
                if (item.IsMain)
                    return item;
            }
            throw new InvalidOperationException("Main Supplier Not Set.");
        }

        /// <summary>
        /// The duplicate check compares SupplierId only. A second add of the same id throws with
        /// the message "SupplierAllreadyInList".
        /// </summary>
        public AlternateSupplier Add(long supplierId)
        {
            if (this.Any(item => item.SupplierId == supplierId))
            {
                throw new InvalidOperationException("SupplierAllreadyInList");
            }
            else
            {
                var item = AlternateSupplier.NewAlternateSupplier(supplierId);
                Add(item);
                return item;
            }
        }

        /// <summary>
        /// If several items share the id, the loop keeps the last match. When there is none, it
        /// throws SupplierNotFoundException or, by default, appends a new item. Example: with A
        /// (main) and B, calling it with B's id sets B main and A not main. Calling it with an
        /// absent C adds C as main and clears A and B.
        /// </summary>
        public void SetAsMainSupplier(long supplierId, bool createNewIfNotExist = true)
        {
            AlternateSupplier supplier = null;
            foreach (var item in this.Where(item => item.SupplierId == supplierId))
            {
                supplier = item;
            }
            if (supplier == null)
            {
                if (!createNewIfNotExist)
                    throw new SupplierNotFoundException("SupplierNotInList");
                supplier = AlternateSupplier.NewAlternateSupplier(supplierId);
                this.Add(supplier);
            }
            supplier.IsMain = true;
            foreach (var alternateSupplier in this)
            {
                if (alternateSupplier.SupplierId != supplier.SupplierId)
                    alternateSupplier.IsMain = false;
            }
        }


        /// <summary>
        /// Removing the main item is silently ignored, with no exception. To remove it, first make
        /// another supplier main through SetAsMainSupplier.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            if (this[index].IsMain)
                return;
            base.RemoveItem(index);
        }


        /// <summary>
        /// Loading is delegated entirely to AlternateSupplierListGetByArticleCommand.
        /// </summary>
        public static AlternateSupplierList GetListByArticleId(long articleId)
        {
            return AlternateSupplierListGetByArticleCommand.Execute(articleId);
        }

        /// <summary>
        /// Linear scan that returns true on the first item with a matching SupplierId.
        /// </summary>
        public bool SupplierExists(long supplierId)
        {
            foreach (var item in this)
            {
                if (item.SupplierId == supplierId)
                    return true;
            }
            return false;
        }
    }
}
