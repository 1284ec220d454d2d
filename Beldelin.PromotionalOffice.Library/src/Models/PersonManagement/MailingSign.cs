/*
 * Editable child object for a mailing sign, with its validation and the insert, update, delete,
 * link and unlink steps that its base class drives. New instances get a temporary id from
 * CreateUniqueId, while loaded ones are filled by FetchObject from a reader row. Each insert and
 * update pair sends parameters and then reads the database id and a new row timestamp back from
 * output parameters. Update and delete send that timestamp. Code outside sets HasDuplicates, and a
 * dependency rule then reruns the check on Show so that duplicates appear as an error on Show.
 * Link and UnLink attach the sign to a person owner or detach it, and switch the object between
 * new and old.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Module.Translator;
using Devart.Data.SqlServer;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class MailingSign : PromoBusinessBase<MailingSign>, ILinkedTable

    {
        #region Business Methods
        /// <summary>
        /// lastNewId is shared and decremented before use, so successive new objects get distinct
        /// ids; starting from 0 they would be -1, then -2. AfterInsert later replaces the id with
        /// the stored one.
        /// </summary>
        protected override void CreateUniqueId()
        {
            lastNewId--;
            MailingSignId = lastNewId;
        }

        private static readonly PropertyInfo<bool> HasDuplicatesProperty = RegisterProperty<bool>(p => p.HasDuplicates);
        /// <summary>
        /// The setter uses LoadProperty, so the object is not marked dirty, and then checks rules.
        /// Through the Dependency rule this reruns NoDuplicatesRule on Show. The getter is private
        /// because only that rule reads the flag.
        /// </summary>
        internal bool HasDuplicates
        {
            private get { return GetProperty(HasDuplicatesProperty); }
            set
            {
                LoadProperty(HasDuplicatesProperty, value);
                BusinessRules.CheckRules(HasDuplicatesProperty);
            }
        }
        private static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
        /// <summary>
        ///     ShortString
        /// </summary>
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

        private static readonly PropertyInfo<long> MailingSignIdProperty = RegisterProperty<long>(p => p.MailingSignId);
        public long MailingSignId
        {
            get { return GetProperty(MailingSignIdProperty); }
            // Uses SetProperty rather than LoadProperty, so outside BypassPropertyChecks an
            // assignment marks the object dirty and runs rules.
            private set { SetProperty(MailingSignIdProperty, value); }
        }

        private static readonly PropertyInfo<int> PrimaryReferenceTypeIdProperty = RegisterProperty<int>(p => p.PrimaryReferenceTypeId);
        public int PrimaryReferenceTypeId
        {
            get { return GetProperty(PrimaryReferenceTypeIdProperty); }
            set { SetProperty(PrimaryReferenceTypeIdProperty, value); }
        }

        /// <summary>
        /// The Dependency rule means that any check of HasDuplicates also checks Show. Without it,
        /// setting the flag would not surface an error on Show.
        /// </summary>
        protected override void AddCustomRules()
        {
            BusinessRules.AddRule(new NoDuplicatesRule(ShowProperty));
            BusinessRules.AddRule(new Dependency(HasDuplicatesProperty, ShowProperty));
        }
        private class NoDuplicatesRule : BusinessRule
        {
            public NoDuplicatesRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo>()
                {
                    PrimaryProperty
                };
            }

            /// <summary>
            /// Adds a translated error to Show only while HasDuplicates is true, and ignores
            /// targets of any other type.
            /// </summary>
            protected override void Execute(RuleContext context)
            {
                MailingSign target = context.Target as MailingSign;
                if (target == null) return;
                if (target.HasDuplicates)
                {
                    string message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateValuesNotAllowed");
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }

        /// <summary>
        /// Show is required with a limit of 10, and Description is required with a limit of 50.
        /// </summary>
        protected override void AddCommonRules()
        {
            BusinessRules.AddRule(new Required(ShowProperty));
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 10));
            BusinessRules.AddRule(new Required(DescriptionProperty));
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 50));
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// CheckRules runs at once, so a blank new sign starts invalid, with Show and Description
        /// both required, until both are filled.
        /// </summary>
        internal static MailingSign NewMailingSign()
        {
            var mailingsign = new MailingSign();
            mailingsign.MarkAsChild();
            mailingsign.BusinessRules.CheckRules();
            return mailingsign;
        }

        internal static MailingSign GetMailingSign(SafeDataReader dr)
        {
            return new MailingSign(dr);
        }

        private MailingSign()
        {
            CreateUniqueId();
        }

        /// <summary>
        /// Keeps the caller's id instead of generating a temporary one, and runs the rules before
        /// marking the object as a child.
        /// </summary>
        protected MailingSign(long mailingSignId)
        {
            MailingSignId = mailingSignId;
            BusinessRules.CheckRules();
            MarkAsChild();
        }

        /// <summary>
        /// Marked as a child before it is filled from the current reader row.
        /// </summary>
        private MailingSign(SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Row timestamp bytes from the last fetch, insert or update. It is null for a new object
        /// until an insert returns one.
        /// </summary>
        private byte[] timestamp;

        /// <summary>
        ///     FetchObject
        /// </summary>
        /// <param name="dr"></param>
        protected override void FetchObject(SafeDataReader dr)
        {
            // BypassPropertyChecks skips authorization and rule checks while the setters run.
            // Columns are read by name, so their order in the result does not matter.
            using (BypassPropertyChecks)
            {
                MailingSignId = dr.GetInt64(MailingSignColumns.MailingSignId.ToString());
                Show = dr.GetString(MailingSignColumns.Show.ToString());
                Description = dr.GetString(MailingSignColumns.Description.ToString());
                timestamp = (byte[])dr[MailingSignColumns.TIMESTAMP.ToString()];
                PrimaryReferenceTypeId = dr.GetInt32(MailingSignColumns.PrimaryReferenceTypeId.ToString());
            }
        }

        protected override void PrepareInsert(SqlCommand cm)
        {
            SQLMailingSign.CreateNew.PrepareSqlCommand(cm);
        }

        /// <summary>
        /// MailingSignId is sent with its temporary value but is an output parameter, so
        /// AfterInsert can read the stored id. Timestamp gets its SQL type set explicitly, because
        /// on a new object it is null and AddWithValue cannot infer a type from null.
        /// </summary>
        protected override void AddInsertParameters(SqlCommand cm)
        {
            cm.Parameters.AddWithValue(CSLA_MailingSign_CreateNewParameter.Show.CreateParamString(), Show);
            cm.Parameters.AddWithValue(CSLA_MailingSign_CreateNewParameter.Description.CreateParamString(), Description);
            cm.Parameters.AddWithValue(CSLA_MailingSign_CreateNewParameter.PrimaryReferenceTypeId.CreateParamString(), PrimaryReferenceTypeId);

            cm.Parameters.AddWithValue(CSLA_MailingSign_CreateNewParameter.MailingSignId.CreateParamString(), MailingSignId);
            cm.Parameters[CSLA_MailingSign_CreateNewParameter.MailingSignId.CreateParamString()].Direction = ParameterDirection.Output;
            cm.Parameters.AddWithValue(CSLA_MailingSign_CreateNewParameter.Timestamp.CreateParamString(), timestamp);
            cm.Parameters[CSLA_MailingSign_CreateNewParameter.Timestamp.CreateParamString()].SqlType = SqlType.Timestamp;
            cm.Parameters[CSLA_MailingSign_CreateNewParameter.Timestamp.CreateParamString()].Direction = ParameterDirection.Output;
        }

        /// <summary>
        /// Takes the database id in place of the temporary one and keeps the new timestamp, which
        /// later updates and deletes send.
        /// </summary>
        protected override void AfterInsert(SqlCommand cm)
        {
            timestamp = (byte[])cm.Parameters[CSLA_MailingSign_CreateNewParameter.Timestamp.CreateParamString()].Value;
            MailingSignId = (long)cm.Parameters[CSLA_MailingSign_CreateNewParameter.MailingSignId.CreateParamString()].Value;
        }

        protected override void PrepareUpdate(SqlCommand cm)
        {
            SQLMailingSign.Update.PrepareSqlCommand(cm);
        }

        /// <summary>
        /// The current id and timestamp go in as inputs. NewMailingSignId and NewTimestamp come
        /// back as outputs, and AfterUpdate takes them over.
        /// </summary>
        protected override void AddUpdateParameters(SqlCommand cm)
        {
            cm.Parameters.AddWithValue(CSLA_MailingSign_UpdateParameter.MailingSignId.CreateParamString(), MailingSignId);
            cm.Parameters.AddWithValue(CSLA_MailingSign_UpdateParameter.Timestamp.CreateParamString(), timestamp);

            cm.Parameters.AddWithValue(CSLA_MailingSign_UpdateParameter.Show.CreateParamString(), Show);
            cm.Parameters.AddWithValue(CSLA_MailingSign_UpdateParameter.Description.CreateParamString(), Description);

            cm.Parameters.AddWithValue(CSLA_MailingSign_UpdateParameter.NewMailingSignId.CreateParamString(), MailingSignId);
            cm.Parameters[CSLA_MailingSign_UpdateParameter.NewMailingSignId.CreateParamString()].Direction = ParameterDirection.Output;

            cm.Parameters.AddWithValue(CSLA_MailingSign_UpdateParameter.NewTimestamp.CreateParamString(), timestamp);
            cm.Parameters[CSLA_MailingSign_UpdateParameter.NewTimestamp.CreateParamString()].SqlType = SqlType.Timestamp;
            cm.Parameters[CSLA_MailingSign_UpdateParameter.NewTimestamp.CreateParamString()].Direction = ParameterDirection.Output;
        }

        /// <summary>
        /// Replaces both values with the returned ones, so the next update or delete sends the
        /// timestamp written by this update.
        /// </summary>
        protected override void AfterUpdate(SqlCommand cm)
        {
            timestamp = (byte[])cm.Parameters[CSLA_MailingSign_UpdateParameter.NewTimestamp.CreateParamString()].Value;
            MailingSignId = (long)cm.Parameters[CSLA_MailingSign_UpdateParameter.NewMailingSignId.CreateParamString()].Value;
        }

        protected override void PrepareDelete(SqlCommand cm)
        {
            SQLMailingSign.Delete.PrepareSqlCommand(cm);
        }

        /// <summary>
        /// Sends the id and the last known timestamp. The parameter names here come from
        /// MailingSignColumns rather than from a parameter enum.
        /// </summary>
        protected override void AddDeleteParameters(SqlCommand cm)
        {
            cm.Parameters.AddWithValue(MailingSignColumns.MailingSignId.CreateParamString(), MailingSignId);
            cm.Parameters.AddWithValue(MailingSignColumns.TIMESTAMP.CreateParamString(), timestamp);
            cm.Parameters[MailingSignColumns.TIMESTAMP.CreateParamString()].SqlType = SqlType.Timestamp;
        }
        #endregion

        #region ILinkedTable Members

        /// <summary>
        /// A clean object, or a new one that has never been linked, is left alone. After unlinking,
        /// MarkNew makes it new and dirty again, so a later Link call goes ahead.
        /// </summary>
        public void UnLink(SqlConnection cn, IPerson parent)
        {
            // MUST only save if dirty
            if (!IsDirty) return;
            if (IsNew) return;

            PromoDBLinkHelper.Unlink(cn, SQLMailingSign.Unlink.CommandText, MailingSignId, parent.OwnerId, parent.PrimaryReferenceType);
            this.MarkNew();
        }

        /// <summary>
        /// Only dirty objects are linked. MarkOld then clears the new and dirty flags, so the next
        /// Link call returns early until the object changes again.
        /// </summary>
        public void Link(SqlConnection cn, IPerson parent)
        {
            // MUST only save if dirty
            if (!IsDirty) return;

            PromoDBLinkHelper.Link(cn, SQLMailingSign.Link.CommandText, MailingSignId, parent.OwnerId, parent.PrimaryReferenceType);
            this.MarkOld();
        }

        /// <summary>
        /// Gives the linking code the current id, which is the temporary negative one until an
        /// insert has run.
        /// </summary>
        public long GetId
        {
            get { return MailingSignId; }
        }
        #endregion

        /// <summary>
        /// Public entry to MarkNew, so the next save treats the object as new.
        /// </summary>
        public void SetAsNew()
        {
            MarkNew();
        }

        /// <summary>
        /// Same value as Show, which the rules cap at 10 characters.
        /// </summary>
        public string ShortShowString
        {
            get { return Show; }
        }
    }
}
