/*
 * Editable role with a name, a Guid, a system flag and a lazily loaded child collection of allowed
 * end user actions, persisted to the Roles table through the CSLA data portal. New creates a role
 * with a temporary negative id; Get loads one by name together with its action relations; Load
 * builds one from the current row of a reader that a list fetch has already positioned. Saving
 * runs DataPortal_Insert or DataPortal_Update, each in a transaction scope. Each writes the role
 * row first and then its children over the same connection manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Csla.Data;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Module.Translator;
using System.Data;
using Beldelin.PromotionalOffice.Library.Security.Authorization;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;

namespace Beldelin.PromotionalOffice.Library.Security
{
    [Serializable]
    public class RoleEdit : BusinessBase<RoleEdit>
    {
        /// <summary>
        /// Shared counter for temporary ids of unsaved roles: each DataPortal_Create decrements it
        /// atomically, so new roles get -1, -2, -3 and so on, distinct from one another, until an
        /// insert replaces the id with the one the database assigns.
        /// </summary>
        private static int _newId;

        #region Business Methods

        private static PropertyInfo<int> RoleIdProperty = RegisterProperty<int>(p => p.RoleId);
        /// <summary>
        /// Gets the role id.
        /// </summary>
        /// <value>The id of the role.</value>
        public int RoleId
        {
            get { return GetProperty(RoleIdProperty); }
            private set { SetProperty(RoleIdProperty, value); }
        }

        private static PropertyInfo<string> RoleNameProperty = RegisterProperty<string>(p => p.RoleName);
        /// <summary>
        /// Gets or sets the name of the role.
        /// </summary>
        /// <value>The name of the role.</value>
        public string RoleName
        {
            get { return GetProperty(RoleNameProperty); }
            set { SetProperty(RoleNameProperty, value); }
        }

        private static PropertyInfo<bool> IsSystemRoleProperty = RegisterProperty<bool>(p => p.IsSystemRole);
        /// <summary>
        /// Determines if this is an System Role
        /// </summary>
        /// <value>The system role.</value>
        public bool IsSystemRole
        {
            get { return GetProperty(IsSystemRoleProperty); }
            private set { SetProperty(IsSystemRoleProperty, value); }
        }

        private static PropertyInfo<Guid> UniqueIdentifierProperty = RegisterProperty<Guid>(p => p.UniqueIdentifier);
        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        /// <value>The unique identifier.</value>
        public Guid UniqueIdentifier
        {
            get { return GetProperty(UniqueIdentifierProperty); }
            private set { SetProperty(UniqueIdentifierProperty, value); }
        }

        /// <summary>
        /// All rules apply to RoleName: it is required, is limited through POMinLength and
        /// POMaxLength with 4 and 255, and must not already be used by another role.
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            BusinessRules.AddRule(new Required(RoleNameProperty));
            BusinessRules.AddRule(new POMinLength(RoleNameProperty, 4));
            BusinessRules.AddRule(new POMaxLength(RoleNameProperty, 255));
            BusinessRules.AddRule(new NoDuplicateRule(RoleNameProperty));
        }

        #region BusinessRules

        /// <summary>
        /// Flags RoleName when another role already uses the same name, comparing against the whole
        /// list from Roles.GetList each time the rule runs.
        /// </summary>
        private class NoDuplicateRule : Csla.Rules.BusinessRule
        {
            public NoDuplicateRule(Csla.Core.IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<Csla.Core.IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(Csla.Rules.RuleContext context)
            {
                var role = context.Target as RoleEdit;
                if (role == null)
                    return;

                var allRoles = Roles.GetList();

                // Names compare case-insensitively with the invariant culture, so "Sales" and
                // "SALES" count as the same name.
                var duplicates = allRoles.SingleOrDefault(c => c.RoleName.Equals(role.RoleName, StringComparison.InvariantCultureIgnoreCase));

                // A match with this role's own RoleId is the role itself and is not an error.
                // Example: editing role 5 named Sales finds Sales with id 5 and passes, while
                // renaming it to Admin when Admin has id 2 adds the error. A new role has a
                // negative id, so any name match fails it.
                if (duplicates == null || duplicates.RoleId.Equals(role.RoleId)) return;

                // The error text is the string the translator module returns for the key
                // DuplicateRolename.
                string translation = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateRolename");
                context.AddErrorResult(PrimaryProperty, translation);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Registered as a child relationship, so CSLA counts it in the role's dirty and valid
        /// state and saves it through FieldManager.UpdateChildren.
        /// </summary>
        private static PropertyInfo<RoleEndUserRelationCollection> AllowedEndUserActionsProperty = RegisterProperty<RoleEndUserRelationCollection>(p => p.AllowedEndUserActions, RelationshipTypes.Child);
        public RoleEndUserRelationCollection AllowedEndUserActions
        {
            get 
            {

                // Loaded on first access only: a new role gets an empty collection, while an
                // existing role loads its relations by passing itself to
                // RoleEndUserRelationCollection.Load. Get by name fills the field up front, so
                // this branch is skipped in that case.
                if (!FieldManager.FieldExists(AllowedEndUserActionsProperty))
                {
                    if (IsNew)
                        LoadProperty(AllowedEndUserActionsProperty, RoleEndUserRelationCollection.CreateNew());
                    else
                        LoadProperty(AllowedEndUserActionsProperty, RoleEndUserRelationCollection.Load(this));
                }
                
                return GetProperty(AllowedEndUserActionsProperty);
            }
        }


        #region Factory Methods

        // Constructor should be private to enforce use of factory methods
        private RoleEdit() { }

        /// <summary>
        /// Creates a new <seealso cref="RoleEdit"/> object.
        /// </summary>
        /// <returns>The created <seealso cref="RoleEdit"/>.</returns>
        public static RoleEdit New()
        {
            // DataPortal_Create assigns the temporary id and Guid and then checks rules, so a
            // fresh role is invalid until it has a name.
            return DataPortal.Create<RoleEdit>();
        }

        /// <summary>
        /// Retrieves a <see cref="RoleEdit"/> object by its name.
        /// </summary>
        /// <param name="roleName">The role name.</param>
        /// <returns>The retrieved <seealso cref="RoleEdit"/>.</returns>
        public static RoleEdit Get(string roleName)
        {
            Guard.IsNotNull(roleName, "roleName");
            return DataPortal.Fetch<RoleEdit>(new SingleCriteria<RoleEdit, string>(roleName));
        }

  
        #endregion

        #region Factory Methods Helpers
        internal static RoleEdit Load(SafeDataReader safeDataReader)
        {
            Guard.IsNotNull(safeDataReader, "safeDataReader");
            // Wrapping the reader in criteria makes the data portal pick the reader-based
            // DataPortal_Fetch overload; the caller keeps ownership of the reader.
            return DataPortal.Fetch<RoleEdit>(new SingleCriteria<RoleEdit, SafeDataReader>(safeDataReader));
        }
        #endregion



        #region Data Access

        /// <summary>
        /// Called when [create].
        /// </summary>
        protected override void DataPortal_Create()
        {
            // BypassPropertyChecks lets the private setters run without rule checks;
            // base.DataPortal_Create then runs the rules once on the finished state.
            using (BypassPropertyChecks)
            {
                RoleId = System.Threading.Interlocked.Decrement(ref _newId);
                UniqueIdentifier = Guid.NewGuid();
                IsSystemRole = false;
            }
            base.DataPortal_Create();
        }

        /// <summary>
        /// Called when [delete self].
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // Only the role row is deleted here; the child collection is then reset to an
                    // empty one so the object no longer holds the old relations.
                    cmd.CommandText = "DELETE FROM Roles WHERE RoleId = @roleId";
                    cmd.Parameters.Add("@roleId", SqlType.Int).Value = this.RoleId;

                    cmd.ExecuteNonQuery();
                    LoadProperty(AllowedEndUserActionsProperty, RoleEndUserRelationCollection.CreateNew());
                }
            }
        }

        /// <summary>
        /// Retrieves the specified role and loads it into the Csla object attributes.
        /// </summary>
        /// <param name="reader">The data containing the role to load in to this object.</param>
        private void DataPortal_Fetch(SingleCriteria<RoleEdit, SafeDataReader> reader)
        {
            using (BypassPropertyChecks)
            {
                // Reads by ordinal from the row the caller already advanced to and never calls
                // Read, so a list fetch can keep looping; action relations are not read here and
                // load lazily later.
                this.RoleId = reader.Value.GetInt32(0);
                this.RoleName = reader.Value.GetString(1);
                this.UniqueIdentifier = reader.Value.GetGuid(2);
                this.IsSystemRole = reader.Value.GetBoolean(3);
            }
        }

        /// <summary>
        /// Retrieves the specified role and loads it into the Csla object attributes.
        /// </summary>
        /// <param name="criteria">The criteria by which to load the object.</param>
        private void DataPortal_Fetch(SingleCriteria<RoleEdit, string> criteria)
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // One batch runs three statements: find the role id by name, select that role,
                    // then select its action relations. For an unknown name, @rid stays null, the
                    // role select returns no row, and Read fails with "Role not found."
                    cmd.CommandText = "DECLARE @rid int; SELECT DISTINCT @rid=RoleId FROM Roles WHERE RoleName = @roleName;" +
                        "SELECT DISTINCT RoleId, RoleName, RoleGuid, IsSystemRole FROM Roles where RoleId=@rid; " +
                        "SELECT UserRoles_EndUserActionsId, RoleId, EndUserActionId FROM UserRoles_EndUserActions WHERE RoleId=@rid";
                    cmd.Parameters.Add("@roleName", SqlType.NVarChar, 255).Value = criteria.Value;
                    using (SafeDataReader reader = cmd.ExecuteSafeReader(System.Data.CommandBehavior.SingleRow))
                    {
                        if (!reader.Read())
                            throw new InvalidOperationException("Role not found.");

                        using (BypassPropertyChecks)
                        {
                            this.RoleId = reader.GetInt32(0);
                            this.RoleName = reader.GetString(1);
                            this.UniqueIdentifier = reader.GetGuid(2);
                            this.IsSystemRole = reader.GetBoolean(3);


                            // Load the child editable objects based on this object's id
                            reader.NextResult();
                            LoadProperty(AllowedEndUserActionsProperty, RoleEndUserRelationCollection.Load(reader));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts this instance.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // IsSystemRole is written as 0, so roles inserted here are never system roles;
                    // SCOPE_IDENTITY returns the identity this INSERT generated through the output
                    // parameter.
                    cmd.CommandText = "INSERT INTO Roles(RoleName, RoleGuid, IsSystemRole) VALUES(@roleName, @roleGuid, 0);SET @roleId=SCOPE_IDENTITY()";
                    cmd.Parameters.Add("@roleName", SqlType.NVarChar, 255).Value = this.RoleName;
                    cmd.Parameters.Add("@roleGuid", SqlType.UniqueIdentifier).Value = this.UniqueIdentifier;
                    cmd.Parameters.Add("@roleId", SqlType.Int).Direction = ParameterDirection.Output;

                    cmd.ExecuteNonQuery();
                    // Replaces the temporary negative id before the children are saved, so their
                    // rows can refer to the real RoleId.
                    this.RoleId = (int)cmd.Parameters["@roleId"].Value;
                }

                // Children are saved over the same connection manager inside the same transaction
                // scope, so an exception there rolls back the role row too.
                FieldManager.UpdateChildren(this, ctx);
            }
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // Only the name is updated; the Guid and system flag stay as stored.
                    cmd.CommandText = "UPDATE Roles SET RoleName=@roleName WHERE RoleId = @roleId";
                    cmd.Parameters.Add("@roleName", SqlType.NVarChar, 255).Value = this.RoleName;
                    cmd.Parameters.Add("@roleId", SqlType.BigInt).Value = this.RoleId;

                    cmd.ExecuteNonQuery();
                }

                FieldManager.UpdateChildren(this, ctx);
            }
        }

        /// <summary>
        /// Reading AllowedEndUserActions loads the collection first if needed. An id already
        /// present throws with the key EndUserActionAlreadyInList; otherwise a new relation is
        /// appended and saved with the role.
        /// </summary>
        public void AddAllowedEndUserAction(long endUserActionId)
        {
            var roleEndUserRelation = AllowedEndUserActions.GetEndUserAction(endUserActionId);
            if (roleEndUserRelation != null) throw new InvalidOperationException("EndUserActionAlreadyInList");

            AllowedEndUserActions.Add(RoleEndUserRelation.New(endUserActionId));
        }

        #endregion

    }
}
