/*
 * Child business object that links one role to one end-user action. It lives in a
 * RoleEndUserRelationCollection and is saved through its parent RoleEdit on the parent's
 * connection. Two rules on EndUserActionId check that the action exists in EndUserActionList and
 * that no sibling in the same collection uses it. New items get a negative temporary Id from a
 * shared static counter, so unsaved items stay distinct. The insert then replaces that Id with the
 * database identity. Child_Fetch reads columns by position, in the order of the collection's
 * SELECT.
 */
using System;
using System.Linq;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Security.Authorization;

namespace Beldelin.PromotionalOffice.Library.Security
{
    [Serializable]
    public class RoleEndUserRelation : BusinessBase<RoleEndUserRelation>
    {
        #region Business Methods
        /// <summary>
        /// Rule that adds a translated "InvalidEndUserAction" error when EndUserActionId matches no
        /// entry in EndUserActionList. SingleOrDefault would throw if that list held the same id
        /// twice.
        /// </summary>
        private class ValidEndUserActionRule : Csla.Rules.BusinessRule
        {
            public ValidEndUserActionRule(Csla.Core.IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties =
                    new System.Collections.Generic.List<Csla.Core.IPropertyInfo>
                                  {
                                      PrimaryProperty
                                  };
            }

            protected override void Execute(Csla.Rules.RuleContext context)
            {
                var relation = context.Target as RoleEndUserRelation;
                if (relation == null)
                {
                    return;
                }

                var endUserActions = EndUserActionList.GetList();
                EndUserActionInfo endUserActionInfo = endUserActions.SingleOrDefault(c => c.EndUserActionId.Equals(relation.EndUserActionId));

                if (endUserActionInfo == null)
                {
                    string roleError = Common.DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>().GetLanguageString("InvalidEndUserAction");
                    context.AddErrorResult(PrimaryProperty, roleError);
                }

            }
        }

        /// <summary>
        /// Rule that fails when another item in the parent collection has the same EndUserActionId.
        /// The item itself is skipped because its Id matches. When the item has no parent
        /// collection yet, nothing is checked.
        /// </summary>
        private class NoDuplicateRelationRule : Csla.Rules.BusinessRule
        {
            public NoDuplicateRelationRule(Csla.Core.IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties =
                    new System.Collections.Generic.List<Csla.Core.IPropertyInfo>
                                  {
                                      PrimaryProperty
                                  };
            }

            protected override void Execute(Csla.Rules.RuleContext context)
            {
                var relation = context.Target as RoleEndUserRelation;

                if (relation == null)
                {
                    return;
                }

                var collection = relation.Parent as RoleEndUserRelationCollection;

                if (collection == null)
                {
                    return;
                }

                // Example: items with Ids 5 and -1 both use action 7. Checking item -1 finds item
                // 5, which has action 7 and a different Id, so one error is added and the loop
                // ends.
                foreach (var item in collection)
                {
                    if (item.EndUserActionId.Equals(relation.EndUserActionId))
                    {
                        if (!item.Id.Equals(relation.Id))
                        {
                            string roleError = Common.DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>().GetLanguageString("DuplicateAction");
                            context.AddErrorResult(PrimaryProperty, roleError);
                            return;
                        }
                    }
                }
            }
        }

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();

            // Both rules take EndUserActionId as primary and input property, so both run again
            // whenever that value changes.
            BusinessRules.AddRule(new NoDuplicateRelationRule(EndUserActionIdProperty));
            BusinessRules.AddRule(new ValidEndUserActionRule(EndUserActionIdProperty));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Shared by all instances in the process and decremented atomically. Temporary Ids
        /// therefore count down from -1 and never repeat within the process, even across threads.
        /// </summary>
        private static long _newId;

        private static readonly PropertyInfo<long> IdProperty = RegisterProperty<long>(p => p.Id);
        public long Id
        {
            get { return GetProperty(IdProperty); }
            private set { SetProperty(IdProperty, value); }
        }

        private static readonly PropertyInfo<long> EndUserActionIdProperty = RegisterProperty<long>(p => p.EndUserActionId);
        public long EndUserActionId
        {
            get { return GetProperty(EndUserActionIdProperty); }
            set { SetProperty(EndUserActionIdProperty, value); }
        }
        #endregion

        #region Constructors
        private RoleEndUserRelation()
        {
            /*Prevent direct creation.*/
        }
        #endregion

        #region Factory Methods
        /// <summary>
        /// Goes through the criteria overload of Child_Create, which sets the action id. New()
        /// leaves EndUserActionId at 0.
        /// </summary>
        internal static RoleEndUserRelation New(long endUserActionId)
        {
            return DataPortal.CreateChild<RoleEndUserRelation>(new SingleCriteria<RoleEndUserRelation, long>(endUserActionId));
        }

        internal static RoleEndUserRelation New()
        {
            return DataPortal.CreateChild<RoleEndUserRelation>();
        }

        internal static RoleEndUserRelation Load(Csla.Data.SafeDataReader dataReader)
        {
            return DataPortal.FetchChild<RoleEndUserRelation>(dataReader);
        }

        #endregion
        #region Data Access
        /// <summary>
        /// BypassPropertyChecks lets the private Id be set without authorization or rule checks.
        /// base.Child_Create then runs the rules with the temporary Id already in place.
        /// </summary>
        protected override void Child_Create()
        {
            using (BypassPropertyChecks)
            {
                Id = System.Threading.Interlocked.Decrement(ref _newId);
            }
            base.Child_Create();
        }

        /// <summary>
        /// This overload also assigns a temporary Id before the rules run, so items made by
        /// New(endUserActionId) stay distinct in NoDuplicateRelationRule.
        /// </summary>
        private void Child_Create(SingleCriteria<RoleEndUserRelation, long> criteria)
        {
            using (BypassPropertyChecks)
            {
                Id = System.Threading.Interlocked.Decrement(ref _newId);
                EndUserActionId = criteria.Value;
            }
            base.Child_Create();
        }

        /// <summary>
        /// Called when the parent saves an item that is changed but not new. Only the action id is
        /// written, and the row keeps its role.
        /// </summary>
        private void Child_Update(RoleEdit parent, ConnectionManager<Devart.Data.SqlServer.SqlConnection> con)
        {
            using (BypassPropertyChecks)
            {
                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "UPDATE UserRoles_EndUserActions SET EndUserActionId=@endUserActionId WHERE UserRoles_EndUserActionsId=@id";
                    cmd.Parameters.Add("@endUserActionId", Devart.Data.SqlServer.SqlType.BigInt).Value = EndUserActionId;
                    cmd.Parameters.Add("@id", Devart.Data.SqlServer.SqlType.BigInt).Value = Id;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes the stored row by Id, so Id must hold the database id and not a temporary one.
        /// </summary>
        private void Child_DeleteSelf(RoleEdit parent, ConnectionManager<Devart.Data.SqlServer.SqlConnection> con)
        {
            using (BypassPropertyChecks)
            {
                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM UserRoles_EndUserActions WHERE UserRoles_EndUserActionsId=@id";
                    cmd.Parameters.Add("@id", Devart.Data.SqlServer.SqlType.BigInt).Value = Id;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Inserts the row under the parent's RoleId. The new identity is read back through the
        /// output parameter and replaces the negative temporary Id.
        /// </summary>
        private void Child_Insert(RoleEdit parent, ConnectionManager<Devart.Data.SqlServer.SqlConnection> con)
        {
            using (BypassPropertyChecks)
            {
                using (var cmd = con.CreateCommand())
                {
                    // SCOPE_IDENTITY returns the identity created in this batch's scope, so
                    // identities created by triggers are not picked up.
                    cmd.CommandText = "INSERT INTO UserRoles_EndUserActions(RoleId,EndUserActionId) VALUES(@roleId, @endUserActionId); SET @id = SCOPE_IDENTITY()";
                    cmd.Parameters.Add("@roleId", Devart.Data.SqlServer.SqlType.Int).Value = parent.RoleId;
                    cmd.Parameters.Add("@endUserActionid", Devart.Data.SqlServer.SqlType.BigInt).Value = EndUserActionId;
                    var param = cmd.Parameters.Add("@id", Devart.Data.SqlServer.SqlType.BigInt);
                    param.Direction = System.Data.ParameterDirection.Output;
                    cmd.ExecuteNonQuery();
                    Id = (Int64)param.Value;
                }
            }
        }

        /// <summary>
        /// Column 0 is the row id and column 2 the action id. Column 1 (RoleId) is skipped, which
        /// matches the SELECT in RoleEndUserRelationCollection.
        /// </summary>
        private void Child_Fetch(Csla.Data.SafeDataReader datareader)
        {
            using (BypassPropertyChecks)
            {
                Id = datareader.GetInt64(0);
                EndUserActionId = datareader.GetInt64(2);
            }
        }
        #endregion
    }
}
