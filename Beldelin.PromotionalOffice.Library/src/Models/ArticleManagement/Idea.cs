/*
 * Idea is a CSLA child business object holding a short Show text, a Description, a long id and a
 * row timestamp. It is created blank with a temporary negative id, or loaded from one
 * SafeDataReader row. The owning list then persists it through Insert, Update and DeleteSelf on a
 * Devart SQL Server connection it passes in. Validation requires Show and limits it to 10
 * characters. A duplicate flag that IdeaList sets from outside feeds a nested rule, which turns it
 * into a translated error on Show. Equality and hashing rest only on IdeaId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Reflection;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.ServiceBus;
using Beldelin.PromotionalOffice.Servicebus.Messages;

#pragma warning disable 618

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary cref="IdeaList">
    /// This is the business object for a idea
    /// </summary>
    [Serializable]
    public class Idea : DisposableBusinessBase<Idea>, ILinkedTable
    {
        private static readonly PropertyInfo<bool> HasDuplicatesProperty = RegisterProperty<bool>(c => c.HasDuplicates);

        /// <summary>
        /// The setter uses LoadProperty so that changing the flag does not mark the idea dirty,
        /// then runs rules for the flag explicitly. Through the Dependency rule this re-checks
        /// Show. The getter is private, so only code inside Idea, including the nested rule, can
        /// read it.
        /// </summary>
        internal bool HasDuplicates
        {
            private get { return GetProperty(HasDuplicatesProperty); }
            set
            {
                LoadProperty(HasDuplicatesProperty, value);
                this.BusinessRules.CheckRules(HasDuplicatesProperty);
            }
        }

        private static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(c => c.Show);
        /// <summary>
        /// Returns or sets the idea 
        /// </summary>
        public string Show
        {
            get { return GetProperty(ShowProperty); }
            set { SetProperty(ShowProperty, value); }
        }

        private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(c => c.Description);
        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }

        /// <summary>
        /// Negative while the idea is unsaved; Insert and Update overwrite it with the value the
        /// database returns in an output parameter.
        /// </summary>
        private static readonly PropertyInfo<long> IdeaIdProperty = RegisterProperty<long>(c => c.IdeaId);
        public long IdeaId
        {
            get { return GetProperty(IdeaIdProperty); }
            private set { SetProperty(IdeaIdProperty, value); }
        }

        /// <summary>
        /// Row version read from column 6 on fetch, sent as input on update, and replaced from the
        /// output parameter after every insert and update.
        /// </summary>
        private byte[] timestamp;

        /// <summary>
        /// Static, so it is shared by every Idea in the process; each blank idea takes the next
        /// lower value, e.g. the first NewIdea() gets -1 and the second -2, keeping unsaved ids
        /// distinct from each other.
        /// </summary>
        private static long _lastNewId;

        private void CreateUniqueId()
        {
            _lastNewId--;
            IdeaId = _lastNewId;
        }

        /// <summary>
        /// Does nothing for clean or new ideas. Otherwise it removes the link to the parent's owner
        /// id and reference type, then calls MarkNew, which in CSLA also marks the idea dirty, so a
        /// later Link is not skipped.
        /// </summary>
        public void UnLink(Devart.Data.SqlServer.SqlConnection cn, IPerson parent)
        {
            if (IsDirty == false) return;
            if (IsNew) return;
            PromoDBLinkHelper.Unlink(cn, SQLIdea.Unlink.CommandText, IdeaId, parent.OwnerId, parent.PrimaryReferenceType);
            MarkNew();
        }

        /// <summary>
        /// Unlike UnLink there is no IsNew check; MarkOld afterwards clears the dirty state so a
        /// repeated call is skipped.
        /// </summary>
        public void Link(Devart.Data.SqlServer.SqlConnection cn, IPerson parent)
        {
            if (IsDirty == false) return;
            PromoDBLinkHelper.Link(cn, SQLIdea.Link.CommandText, IdeaId, parent.OwnerId, parent.PrimaryReferenceType);
            MarkOld();
        }

        public long GetId
        {
            get { return IdeaId; }
        }

        public void SetAsNew()
        {
            MarkNew();
        }

        /// <summary>
        /// Returns Show unchanged; IdeaList.ToString joins these values.
        /// </summary>
        public string ShortShowString
        {
            get { return Show; }
        }

        private void AddCommonRules()
        {
            BusinessRules.AddRule(new Required(ShowProperty));
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 10));
        }

        /// <summary>
        /// The Dependency rule makes every rule check on HasDuplicates re-run the Show rules, so
        /// the duplicate error appears on or clears from Show.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            BusinessRules.AddRule(new NoDuplicatesRule(ShowProperty));
            BusinessRules.AddRule(new Dependency(HasDuplicatesProperty, ShowProperty));
        }

        #region Constructor
        private Idea()
        {
            MarkAsChild();
        }

        /// <summary>
        /// The argument is stored as IdeaId exactly as given, and rules run at once, so an idea
        /// with an empty Show starts out invalid.
        /// </summary>
        internal static Idea NewIdea(long saleTaxId)
        {
            return new Idea(saleTaxId);
        }

        /// <summary>
        /// Gets an existing <see cref="Idea"/> object.
        /// </summary>
        /// <param name="dr">The data record containing all required data fields.</param>
        /// <returns>An instance of <see cref="Idea"/>.</returns>
        internal static Idea GetIdea(SafeDataReader dr)
        {
            // Fetch has already called MarkOld; the idea is returned as an existing, clean child.
            Idea idea = new Idea(dr);
            idea.MarkOld();
            return idea;
        }

        private Idea(long ideaId)
        {
            IdeaId = ideaId;
            BusinessRules.CheckRules();
            MarkAsChild();
        }

        private Idea(SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        }

        /// <summary>
        /// Loads a <see cref="Idea"/> object from the database, based on given criteria.
        /// </summary>
        /// <param name="dr">The data record containing all required data fields.</param>
        private void Fetch(SafeDataReader dr)
        {
            // Value properties
            FetchObject(dr);
            // Rules run after loading so stored data that breaks them, such as a Show longer than
            // 10 characters, shows as invalid immediately.
            MarkOld();
            BusinessRules.CheckRules();
        }

        private void FetchObject(SafeDataReader dr)
        {
            // Inside BypassPropertyChecks the setters store values without running rules or
            // marking the object dirty. Columns 0, 1, 2 and 6 are read; columns 3 to 5 are ignored
            // here.
            using (BypassPropertyChecks)
            {
                IdeaId = dr.GetInt64(0);
                Show = dr.GetString(1);
                Description = dr.GetString(2);
                this.timestamp = (byte[])dr[6];
            }
        }


        /// <summary>
        /// Insert a new <see cref="Idea"/> object in database.
        /// </summary>
        internal void Insert(Devart.Data.SqlServer.SqlConnection cn)
        {
            // Clean ideas are skipped; after the insert, MarkOld makes the next save go through
            // Update.
            if (IsDirty == false) return;
            ExecuteInsert(cn);
            MarkOld();
        }

        /// <summary>
        /// The output parameters are read only after ExecuteNonQuery. The temporary negative IdeaId
        /// becomes the database id, and the new timestamp is kept for the next update.
        /// </summary>
        private void ExecuteInsert(Devart.Data.SqlServer.SqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                SQLIdea.CreateNew.PrepareSqlCommand(cm);
                AddInsertParameters(cm);
                cm.ExecuteNonQuery();
                timestamp = (byte[])(cm.Parameters[CSLA_Idea_InsertParameter.NewTIMESTAMP.CreateParamString()].Value);
                IdeaId = (long)(cm.Parameters[CSLA_Idea_InsertParameter.NewIdeaId.CreateParamString()].Value);
            }
        }

        /// <summary>
        /// NewIdeaId is seeded with the current (negative) id and NewTIMESTAMP with the current
        /// timestamp. Both are switched to output so the command can return the stored values.
        /// </summary>
        private void AddInsertParameters(Devart.Data.SqlServer.SqlCommand cm)
        {
            cm.Parameters.AddWithValue(CSLA_Idea_InsertParameter.Show.CreateParamString(), Show);
            cm.Parameters.AddWithValue(CSLA_Idea_InsertParameter.Description.CreateParamString(), Description);
            cm.Parameters.AddWithValue(CSLA_Idea_InsertParameter.NewIdeaId.CreateParamString(), IdeaId);
            cm.Parameters[CSLA_Idea_InsertParameter.NewIdeaId.CreateParamString()].Direction = ParameterDirection.Output;
            cm.Parameters.AddWithValue(CSLA_Idea_InsertParameter.NewTIMESTAMP.CreateParamString(), timestamp);
            cm.Parameters[CSLA_Idea_InsertParameter.NewTIMESTAMP.CreateParamString()].Direction = ParameterDirection.Output;
            cm.Parameters[CSLA_Idea_InsertParameter.NewTIMESTAMP.CreateParamString()].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
        }

        /// <summary>
        /// Update a/an <see cref="Idea"/> object in database.
        /// </summary>
        internal void Update(Devart.Data.SqlServer.SqlConnection cn)
        {
            if (IsDirty == false) return;
            if (IsDirty)
            {
                ExecuteUpdate(cn);
                MarkOld();
            }
        }

        /// <summary>
        /// Sends the timestamp held since the last fetch or save, then reads back the new timestamp
        /// and id.
        /// </summary>
        private void ExecuteUpdate(Devart.Data.SqlServer.SqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                SQLIdea.Update.PrepareSqlCommand(cm);
                AddUpdateParameters(cm);
                cm.ExecuteNonQuery();


                timestamp = (byte[])(cm.Parameters[CSLA_Idea_UpdateParameter.NewTIMESTAMP.CreateParamString()].Value);
                IdeaId = (long)(cm.Parameters[CSLA_Idea_UpdateParameter.NewIdeaId.CreateParamString()].Value);

            }
        }

        /// <summary>
        /// TIMESTAMP carries the row version the object was loaded or last saved with; NewTIMESTAMP
        /// and NewIdeaId are outputs filled by the command.
        /// </summary>
        private void AddUpdateParameters(Devart.Data.SqlServer.SqlCommand cm)
        {
            cm.Parameters.AddWithValue(CSLA_Idea_UpdateParameter.IdeaId.CreateParamString(), IdeaId);
            cm.Parameters.AddWithValue(CSLA_Idea_UpdateParameter.TIMESTAMP.CreateParamString(), timestamp);
            cm.Parameters.AddWithValue(CSLA_Idea_UpdateParameter.Show.CreateParamString(), Show);
            cm.Parameters.AddWithValue(CSLA_Idea_UpdateParameter.Description.CreateParamString(), Description);
            cm.Parameters.AddWithValue(CSLA_Idea_UpdateParameter.NewIdeaId.CreateParamString(), IdeaId);
            cm.Parameters[CSLA_Idea_UpdateParameter.NewIdeaId.CreateParamString()].Direction = ParameterDirection.Output;
            cm.Parameters.AddWithValue(CSLA_Idea_UpdateParameter.NewTIMESTAMP.CreateParamString(), timestamp);
            cm.Parameters[CSLA_Idea_UpdateParameter.NewTIMESTAMP.CreateParamString()].Direction = ParameterDirection.Output;
            cm.Parameters[CSLA_Idea_UpdateParameter.NewTIMESTAMP.CreateParamString()].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
        }

        /// <summary>
        /// Self deletes the <see cref="Idea"/> object from database.
        /// </summary>
        internal void DeleteSelf(Devart.Data.SqlServer.SqlConnection cn)
        {
            // Ideas that are clean, or new and never stored, are not sent to the database; after
            // the delete, MarkNew treats the idea as unsaved again.
            if (IsDirty == false) return;
            // if we're not dirty then don't update the database
            if (IsNew) return;
            ExecuteDelete(cn);
            MarkNew();
        }

        private void ExecuteDelete(Devart.Data.SqlServer.SqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                SQLIdea.Delete.PrepareSqlCommand(cm);
                // The parameter name is the literal "IdeaId" typed as BigInt, not built through a
                // parameter enum as in insert and update.
                cm.Parameters.Add("IdeaId", Devart.Data.SqlServer.SqlType.BigInt).Value = IdeaId;
                cm.ExecuteNonQuery();
            }
        }
        #endregion

        #region Factory Methods

        [RunLocal]
        public static Idea NewIdea()
        {
            // The private constructor marks the idea as a child; the next negative id is then
            // assigned and rules checked, so a blank Show is reported at once.
            var idea = new Idea();
            idea.CreateUniqueId();
            idea.BusinessRules.CheckRules();
            return idea;
        }

        #endregion

        /// <summary>
        /// Public wrappers around the protected CSLA state methods, called by IdeaList to set
        /// child, new and old state from the list.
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

        #region Override Methods

        /// <summary>
        /// Two distinct instances with the same IdeaId compare equal, so IdeaList.Contains treats
        /// them as the same item.
        /// </summary>
        public bool Equals(Idea other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return other.IdeaId == IdeaId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type must be Idea; an instance of a derived type never equals an Idea.
            if (obj.GetType() != typeof(Idea)) return false;
            return Equals((Idea)obj);
        }

        public override int GetHashCode()
        {
            // The hash follows IdeaId, so it changes when Insert replaces the temporary negative
            // id.
            return IdeaId.GetHashCode();
        }

        #endregion

        /// <summary>
        /// Nested so it can read the private HasDuplicates getter; it only reads the flag and never
        /// counts duplicates itself.
        /// </summary>
        private class NoDuplicatesRule : BusinessRule
        {
            public NoDuplicatesRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                Idea target = context.Target as Idea;
                if (target == null) return;
                if (target.HasDuplicates)
                {
                    // The translator is resolved on every execution from the current rules
                    // context, and the message comes from the key "DuplicateValuesNotAllowed".
                    var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string message = translator.GetLanguageString("DuplicateValuesNotAllowed");
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }

    }
}
