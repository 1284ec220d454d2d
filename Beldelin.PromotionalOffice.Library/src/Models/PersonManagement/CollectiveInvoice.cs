/*
 * Editable CSLA child object for one collective invoice row, holding Show, Description, an id and
 * the row timestamp. New objects get a temporary negative id from a static counter. Fetched
 * objects load from a SafeDataReader and are marked old. Insert, Update and DeleteSelf run
 * prepared commands on a connection the caller supplies, and read the generated id and timestamp
 * back from output parameters. Link and UnLink only switch the new/old state. The containing list
 * sets HasDuplicates, and NoDuplicatesRule then reports the duplicate on Show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Transactions;
using Csla;
using Csla.Core;
using Csla.Rules;
using System.Linq.Expressions;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Interfaces;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;


namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{ 
    [Serializable]
    public class CollectiveInvoice : DisposableBusinessBase<CollectiveInvoice>, ILinkedTable
    {
        #region Business Methods
        #region Properties
        /// <summary>
        /// Flag set from outside by the containing list after it counts Show values, not by user
        /// edits.
        /// </summary>
        private static readonly PropertyInfo<bool> HasDuplicatesProperty =
           RegisterProperty<bool>(p => p.HasDuplicates);
        /// <summary>
        /// The getter is private, so only this class, including its nested rule, can read the flag.
        /// </summary>
        internal bool HasDuplicates
        {
            private get { return GetProperty(HasDuplicatesProperty); }
            set
            {
                // LoadProperty stores the value without running rules, so rules are checked
                // explicitly. The Dependency rule makes that check also re-run the rules on Show,
                // where the error appears.
                LoadProperty(HasDuplicatesProperty, value);
                BusinessRules.CheckRules(HasDuplicatesProperty);
            }
        }

        private static readonly PropertyInfo<string> ShowProperty = 
            RegisterProperty<string>(p => p.Show);
        /// <summary>
        /// Required, at most 10 characters, and subject to the duplicate rule.
        /// </summary>
        public string Show
        {
            get { return GetProperty(ShowProperty); }
            set { SetProperty(ShowProperty, value); }
        }

        private static readonly PropertyInfo<string> DescriptionProperty = 
            RegisterProperty<string>(p => p.Description);
        /// <summary>
        /// Required, at most 80 characters.
        /// </summary>
        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }

        private static readonly PropertyInfo<int> CollectiveInvoiceIdProperty = 
            RegisterProperty<int>(p => p.CollectiveInvoiceId);
        /// <summary>
        /// Negative while unsaved. Insert replaces it with the value returned by the database.
        /// </summary>
        public int CollectiveInvoiceId
        {
            get { return GetProperty(CollectiveInvoiceIdProperty); }
            set { SetProperty(CollectiveInvoiceIdProperty, value); }
        }

        #endregion

        #region Miscellaneous

        /// <summary>
        /// Static, so one counter is shared by every instance in the process and is never reset.
        /// The first new object gets -1, the next -2, and so on.
        /// </summary>
        private static int _lastNewId;

        private void CreateUniqueId()
        {
            _lastNewId--;
            CollectiveInvoiceId = _lastNewId;
        }

        /// <summary>
        /// Row version read on fetch and replaced from the output parameter after each insert or
        /// update. Updates send it back.
        /// </summary>
        private byte[] timestamp;

        /// <summary>
        /// Only the state changes here: a dirty object that is already saved is marked new. Clean
        /// or already-new objects are left as they are.
        /// </summary>
        public void UnLink(Devart.Data.SqlServer.SqlConnection cn, IPerson parent)
        {
            if (!IsDirty) { return; }
            if (IsNew) { return; }
            MarkNew();
        }

        /// <summary>
        /// A dirty object is marked old. A clean one keeps its state.
        /// </summary>
        public void Link(Devart.Data.SqlServer.SqlConnection cn, IPerson parent)
        {
            if (!IsDirty) { return; }
            MarkOld();
        }
        #region Interface implementation

        /// <summary>
        /// Widens the int id to long for the ILinkedTable comparisons in the base list.
        /// </summary>
        public long GetId
        {
            get
            {
                return CollectiveInvoiceId;
            }
        }

        /// <summary>
        /// Write-only setter, used for example to give pseudo entries fixed ids.
        /// </summary>
        public int SetId
        {
            set
            {
                CollectiveInvoiceId = value;
            }
        }

        public void SetAsNew()
        {
            MarkNew();
        }

        #endregion

        /// <summary>
        /// Text the base list joins into ShortOverview.
        /// </summary>
        public string ShortShowString
        {
            get
            {
                return Show;
            }
        }
        #endregion

        #region Validation Rules
        private void AddCommonRules()
        {
            BusinessRules.AddRule(new Required(ShowProperty));
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 10));
            BusinessRules.AddRule(new Required(DescriptionProperty));
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 80));
        }

        /// <summary>
        /// Adds the field rules, then the duplicate check on Show. The Dependency rule ties the
        /// Show rules to changes of HasDuplicates.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            BusinessRules.AddRule(new NoDuplicatesRule(ShowProperty));
            BusinessRules.AddRule(new Csla.Rules.CommonRules.Dependency(HasDuplicatesProperty, ShowProperty));
        }

        /// <summary>
        /// Checks if this show has a duplicated entry in the containing list.
        /// </summary>
        private class NoDuplicatesRule : BusinessRule
        {
            /// <summary>
            /// Declaring Show as input makes its value available in the rule context.
            /// </summary>
            public NoDuplicatesRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            /// <summary>
            /// Reads the flag computed by the list instead of scanning siblings, so the result is
            /// only as current as the list's last duplicate check.
            /// </summary>
            protected override void Execute(RuleContext context)
            {
                var collectiveInvoice = context.Target as CollectiveInvoice;
                // Any other target type produces no result.
                if (collectiveInvoice == null) return;
                if (collectiveInvoice.HasDuplicates)
                {
                    var message=DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>().GetLanguageString("DuplicateValuesNotAllowed");
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }
        #endregion

        #region Factory Methods
        /// <summary>
        /// Marks the object as a child and runs all rules at once. A fresh object is therefore
        /// invalid until Show and Description are filled, because both are required.
        /// </summary>
        private CollectiveInvoice()
        { /* require use of factory method */
            MarkAsChild();
            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Keeps the given id and does not touch the static counter.
        /// </summary>
        internal static CollectiveInvoice NewCollectiveInvoice(int colinvId)
        {
            return new CollectiveInvoice(colinvId);
        }

        [Csla.RunLocal]
        public static CollectiveInvoice NewCollectiveInvoice()
        {
            var output= new CollectiveInvoice();
            output.CreateUniqueId();
            return output;
        }
        /// <summary>
        /// Reads the reader's current row only. The caller advances the reader.
        /// </summary>
        internal static CollectiveInvoice GetCollectiveInvoice(Csla.Data.SafeDataReader dr)
        {
            return new CollectiveInvoice(dr);
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The id goes through SetProperty, so rules run for it. All rules are checked before the
        /// object is marked as a child.
        /// </summary>
        private CollectiveInvoice(int collectiveInvoiceId)
        {
            // set values to properties
            CollectiveInvoiceId = collectiveInvoiceId;
            BusinessRules.CheckRules();
            // mark as child object
            MarkAsChild();
        }

        private CollectiveInvoice(Csla.Data.SafeDataReader dr)
        {
            // mark as child object
            MarkAsChild();
            // Fetch marks the object old, so loading does not count as an unsaved change.
            Fetch(dr);
        } 
        #endregion
        #endregion

        #region Data Access

        #region Get and Fetch
        /// <summary>
        /// Values are loaded first, then the object is marked old, then rules run on the loaded
        /// values.
        /// </summary>
        private void Fetch(Csla.Data.SafeDataReader dr)
        {
            // populate business object properties
            FetchObject(dr);

            // mark object as old, since it is retrieved from database.
            MarkOld();
            BusinessRules.CheckRules();
        }

        void FetchObject(Csla.Data.SafeDataReader dr)
        {
            // Setters skip rule and authorization checks while loading. Column names come from the
            // enum names via ToString.
            using (BypassPropertyChecks)
            {
                CollectiveInvoiceId = dr.GetInt32(CollectiveInvoiceColumns.CollectiveInvoiceId.ToString());
                Show = dr.GetString(CollectiveInvoiceColumns.Show.ToString());
                Description = dr.GetString(CollectiveInvoiceColumns.Description.ToString());
                timestamp = (byte[])dr[CollectiveInvoiceColumns.TIMESTAMP.ToString()];
            }
        } 
        #endregion

        #region Insert and Update

        internal void Insert(Devart.Data.SqlServer.SqlConnection cn)
        {
            // Clean objects are skipped. After the insert the object is marked old, so its next
            // save takes the update path.
            if (!IsDirty) { return; }
            ExecuteInsert(cn);
            MarkOld();
        }
        private void ExecuteInsert(Devart.Data.SqlServer.SqlConnection cn)
        {
            using (Devart.Data.SqlServer.SqlCommand cm = cn.CreateCommand())
            {
                SQLCollectiveInvoice.CreateNew.PrepareSqlCommand(cm);
                AddInsertParameters(cm);
                cm.ExecuteNonQuery();
                // The output values are read after execution. The returned id replaces the
                // negative temporary id.
                timestamp= (byte[]) cm.Parameters[SQLParams.CreateParamString(CSLA_CollectiveInvoice_InsertParameter.NewTIMESTAMP)].Value;
                CollectiveInvoiceId = (int)cm.Parameters[SQLParams.CreateParamString(CSLA_CollectiveInvoice_InsertParameter.NewCollectiveInvoiceId)].Value; 
            }
        }
        /// <summary>
        /// Show and Description are inputs. The id and timestamp are added with their current
        /// values but set to Output, and the timestamp parameter is typed as an SQL timestamp so
        /// the row version can be returned.
        /// </summary>
        private void AddInsertParameters(Devart.Data.SqlServer.SqlCommand cm)
        {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_CollectiveInvoice_InsertParameter.Show), Show);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_CollectiveInvoice_InsertParameter.Description), Description);
            
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_CollectiveInvoice_InsertParameter.NewCollectiveInvoiceId), CollectiveInvoiceId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_CollectiveInvoice_InsertParameter.NewCollectiveInvoiceId)].Direction = System.Data.ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_CollectiveInvoice_InsertParameter.NewTIMESTAMP),timestamp);
            cm.Parameters[SQLParams.CreateParamString(CSLA_CollectiveInvoice_InsertParameter.NewTIMESTAMP)].Direction = System.Data.ParameterDirection.Output;
            cm.Parameters[SQLParams.CreateParamString(CSLA_CollectiveInvoice_InsertParameter.NewTIMESTAMP)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
        }

        /// <summary>
        /// Writes only when dirty, then marks the object old so it counts as saved.
        /// </summary>
        internal void Update(Devart.Data.SqlServer.SqlConnection cn)
        {
            // if we're not dirty then don't update the database
            if (!IsDirty) { return; }
            if (IsDirty)
            {
                ExecuteUpdate(cn);
                MarkOld();
            }
        }
        private void ExecuteUpdate(Devart.Data.SqlServer.SqlConnection cn)
        {
            using (Devart.Data.SqlServer.SqlCommand cm = cn.CreateCommand())
            {
                SQLCollectiveInvoice.Update.PrepareSqlCommand(cm);
                AddUpdateParameters(cm);
                cm.ExecuteNonQuery();
                // The new row version and id are read back after execution, so the next update
                // sends the current timestamp.
                timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_CollectiveInvoice_UpdateParameter.NewTIMESTAMP)].Value;
                CollectiveInvoiceId = (int)cm.Parameters[SQLParams.CreateParamString(CSLA_CollectiveInvoice_UpdateParameter.NewCollectiveInvoiceId)].Value;
            }
        }
        /// <summary>
        /// The current id and stored timestamp go in as inputs next to the edited fields. Separate
        /// output parameters receive the new id and timestamp.
        /// </summary>
        private void AddUpdateParameters(Devart.Data.SqlServer.SqlCommand cm)
        {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_CollectiveInvoice_UpdateParameter.CollectiveInvoiceId), CollectiveInvoiceId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_CollectiveInvoice_UpdateParameter.TIMESTAMP), timestamp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_CollectiveInvoice_UpdateParameter.Show), Show);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_CollectiveInvoice_UpdateParameter.Description), Description);

            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_CollectiveInvoice_UpdateParameter.NewCollectiveInvoiceId), CollectiveInvoiceId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_CollectiveInvoice_UpdateParameter.NewCollectiveInvoiceId)].Direction = System.Data.ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_CollectiveInvoice_UpdateParameter.NewTIMESTAMP), timestamp);
            cm.Parameters[SQLParams.CreateParamString(CSLA_CollectiveInvoice_UpdateParameter.NewTIMESTAMP)].Direction = System.Data.ParameterDirection.Output;
            cm.Parameters[SQLParams.CreateParamString(CSLA_CollectiveInvoice_UpdateParameter.NewTIMESTAMP)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
        }

        #endregion

        #region Delete

        /// <summary>
        /// Runs only for a dirty object that is already saved. Afterwards it is marked new, so a
        /// later save would take the insert path.
        /// </summary>
        internal void DeleteSelf(Devart.Data.SqlServer.SqlConnection cn)
        {
            // if we're not dirty then don't update the database
            if (!IsDirty) { return; }
            // if we're new then don't update the database
            if (IsNew) { return; }
             ExecuteDelete(cn);
             MarkNew();
        }

        private void ExecuteDelete(Devart.Data.SqlServer.SqlConnection cn)
        {
            using (Devart.Data.SqlServer.SqlCommand cm = cn.CreateCommand())
            {
                SQLCollectiveInvoice.Delete.PrepareSqlCommand(cm);
                // The parameter name is built from the column enum, while insert and update use
                // their parameter enums.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CollectiveInvoiceColumns.CollectiveInvoiceId), CollectiveInvoiceId);
                cm.ExecuteNonQuery();
            }
        }

        #endregion

        #endregion

        #region Some Workaroundstuff
        #region Hack for saving new object within another object
        /// <summary>
        /// Public and internal wrappers that let other code set the protected CSLA states (old,
        /// new, child) directly.
        /// </summary>
        public void MakeOld()
        {
            MarkOld();
        }
        public void MakeNew()
        {
            MarkNew();
        }
        internal void MakeChild()
        {
            MarkAsChild();
        } 
        #endregion
        #endregion

    }
}
