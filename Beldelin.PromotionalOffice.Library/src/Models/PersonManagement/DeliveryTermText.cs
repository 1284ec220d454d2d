/*
 * Holds one language's Show and Description text for a delivery term as a CSLA editable child
 * object, and stores it as a row of DeliveryTermTranslation. Instances come only through the data
 * portal: CreateNew builds a new item with a negative temporary id, and Load fills one from the
 * reader's current row. The parent saves the item through Child_Insert, Child_Update or
 * Child_DeleteSelf on the parent's connection manager. Insert replaces the temporary id with the
 * database identity, which update and delete then use as their key. Validation requires a language
 * and both texts, limits their lengths, and rejects a language already taken by another item in
 * the owning DeliveryTermTextCollection.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Security.Principal;
using Csla;
using Csla.Data;
using Csla.Security;
using System.ComponentModel;
using Csla.Rules.CommonRules;
using Csla.Rules;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Translation;

using Guard = Beldelin.PromotionalOffice.Common.Guard;
using Beldelin.PromotionalOffice.Module.Translator;
#endregion

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class DeliveryTermText : BusinessBase<DeliveryTermText>, ILocalizationItem
    {
        /// <summary>
        /// Counter shared by all instances and decremented atomically in Child_Create. Starting
        /// from 0, the first new item gets -1 and the second gets -2, so unsaved items have
        /// distinct ids.
        /// </summary>
        private static long _nextId;

        /// <summary>
        /// Private so that instances are built only by the data portal through CreateNew or Load.
        /// </summary>
        private DeliveryTermText()
        {
        }

        #region Propertys

        /// <summary>
        /// Set only in three places: Child_Create (negative temporary value), Child_Fetch (column
        /// 0) and Child_Insert (SCOPE_IDENTITY).
        /// </summary>
        public static readonly PropertyInfo<long> DeliveryTermTextIdProperty = RegisterProperty<long>(p => p.DeliveryTermTextId);
        public long DeliveryTermTextId
        {
            get { return GetProperty(DeliveryTermTextIdProperty); }
            private set { SetProperty(DeliveryTermTextIdProperty, value); }
        }

        public static readonly PropertyInfo<Language> LanguageProperty = RegisterProperty<Language>(p => p.Language);
        public Language Language
        {
            get { return GetProperty(LanguageProperty); }
            set { SetProperty(LanguageProperty, value); }
        }

        /// <summary>
        /// The second argument is the CSLA friendly name, which rule messages use for this
        /// property.
        /// </summary>
        public static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show, DefaultTranslationTags.Show);
        public string Show
        {
            get { return GetProperty(ShowProperty); }
            set { SetProperty(ShowProperty, value); }
        }

        public static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description, DefaultTranslationTags.Description);
        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }
        #endregion

        /// <summary>
        /// A plain auto-property outside CSLA's field manager, so setting it neither marks the
        /// object dirty nor is written by the shown data methods.
        /// </summary>
        public bool IsDefault { get; internal set; }

        #region Validation


        /// <summary>
        /// All rules share priority 1, so they run as one group whenever the property they check
        /// changes.
        /// </summary>
        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new LanguageRequiredRule(LanguageProperty) { Priority = 1 });
            BusinessRules.AddRule(new Required(ShowProperty) { Priority = 1 });
            BusinessRules.AddRule(new Required(DescriptionProperty) { Priority = 1 });
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 10) { Priority = 1 });
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 200) { Priority = 1 });

            // Attached to Language, so the duplicate check runs again each time the language is
            // changed.
            BusinessRules.AddRule(new CheckSingleLanguageRule(LanguageProperty) { Priority = 1 });
            base.AddBusinessRules();
        }



        /// <summary>
        /// GetText returns the first item in the collection with the given language, and this rule
        /// flags the target if that item is not the target itself. With items A(de) then B(de),
        /// GetText(de) returns A, so only B gets the error. An item with no collection parent
        /// passes.
        /// </summary>
        private class CheckSingleLanguageRule : BusinessRule
        {
            public CheckSingleLanguageRule(Csla.Core.IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // Declares Language as the rule's input so CSLA links the rule to that property.
                InputProperties = new List<Csla.Core.IPropertyInfo>() { primaryProperty };
            }

            protected override void Execute(RuleContext context)
            {

                var delText = context.Target as Csla.Core.IParent;
                if (delText == null)
                {
                    context.AddErrorResult(PrimaryProperty, "context.Target is not IParent");
                    return;
                }

                var textCollection = delText.Parent as DeliveryTermTextCollection;
                if (textCollection != null)
                {
                    // Reads the language by property name through reflection rather than from the
                    // rule's input values.
                    Language lang = (Language)Utilities.CallByName(context.Target, PrimaryProperty.Name, Csla.CallType.Get);
                    if (!ReferenceEquals(textCollection.GetText(lang), context.Target))
                    {
                        // The message text comes from the translator module under the key
                        // DuplicateLanguage.
                        string message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateLanguage");
                        context.AddErrorResult(PrimaryProperty, message);
                    }
                }
            }
        }
        # endregion
        #region Methods

        /// <summary>
        /// Marked serializable so it can cross the data portal. It checks arguments before any
        /// object exists.
        /// </summary>
        [Serializable]
        private class CreateDeliveryTermTextCriteria
        {
            private readonly Language _language;
            private readonly string _show;
            private readonly string _description;

            private CreateDeliveryTermTextCriteria(){}

            public CreateDeliveryTermTextCriteria(Language language, string show, string description)
            {
                Guard.IsNotNull(language, "language");
                Guard.IsNotNull(show, "show");
                Guard.IsNotNull(description, "description");

                // Example: an 11-character show text throws here, so CreateNew fails before
                // Child_Create runs.
                if (show.Length > 10)
                {
                    throw new InvalidOperationException("show max length 10");
                }

                if (description.Length > 255)
                {
                    throw new InvalidOperationException("description max length 255");
                }

                _language = language;
                _show = show;
                _description = description;
            }

            public Language Language { get { return _language; } }
            public string Show { get { return _show; } }
            public string Description { get { return _description; } }
        }

        /// <summary>
        /// The criteria constructor runs first, so null or over-long arguments throw in the
        /// caller's context.
        /// </summary>
        internal static DeliveryTermText CreateNew(Language language, string show, string description)
        {
            return DataPortal.CreateChild<DeliveryTermText>(new CreateDeliveryTermTextCriteria(language, show, description));
        }

        /// <summary>
        /// Values are set without running rules. base.Child_Create then runs CSLA's rule check on
        /// the final values. A new item made from empty strings, as AddNewCore does, therefore
        /// starts invalid under the Required rules.
        /// </summary>
        private void Child_Create(CreateDeliveryTermTextCriteria criteria)
        {
            using (BypassPropertyChecks)
            {

                DeliveryTermTextId = Interlocked.Decrement(ref _nextId);
                Language = criteria.Language;
                Show = criteria.Show;
                Description = criteria.Description;
            }
            base.Child_Create();
        }

        /// <summary>
        /// Deletes the row keyed by the id, using the command from the parent's connection manager.
        /// </summary>
        private void Child_DeleteSelf(DeliveryTermEdit parent, ConnectionManager<Devart.Data.SqlServer.SqlConnection> connectionManager)
        {
            using (var cmd = connectionManager.CreateCommand())
            {
                cmd.CommandText = "DELETE FROM DeliveryTermTranslation WHERE DeliveryTermTranslationId = @DeliveryTermTranslationId";
                cmd.Parameters.Add("@DeliveryTermTranslationId", Devart.Data.SqlServer.SqlType.BigInt).Value = DeliveryTermTextId;
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Loads a DeliveryTermText from the given SafeDataReader.
        /// </summary>
        internal static DeliveryTermText Load(SafeDataReader safeDataReader)
        {
            // Child_Fetch reads only the current row. The caller must position the reader first,
            // as the collection's Child_Fetch does with Read.
            return DataPortal.FetchChild<DeliveryTermText>(safeDataReader);
        }

        /// <summary>
        /// Inserts with the parent's DeliveryTermId and reads the new identity back through an
        /// output parameter.
        /// </summary>
        private void Child_Insert(DeliveryTermEdit deliveryTerm, ConnectionManager<Devart.Data.SqlServer.SqlConnection> connectionManager)
        {
            using (BypassPropertyChecks)
            {
                using (var cmd = connectionManager.CreateCommand())
                {
                    cmd.CommandText = @"
INSERT INTO DeliveryTermTranslation ([DeliveryTermId], [Language], [Show], [Description]) VALUES (@DeliveryTermId, @Language, @Show, @Description)
SET @DeliveryTermTranslationId = SCOPE_IDENTITY();";
                    cmd.Parameters.Add("@DeliveryTermId", Devart.Data.SqlServer.SqlType.BigInt).Value = deliveryTerm.DeliveryTermId;

                    cmd.Parameters.Add("@Language", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = Language;
                    cmd.Parameters.Add("@Show", Devart.Data.SqlServer.SqlType.NVarChar, 20).Value = Show;
                    cmd.Parameters.Add("@Description", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = Description;

                    var idParam = cmd.Parameters.Add("@DeliveryTermTranslationId", Devart.Data.SqlServer.SqlType.BigInt);
                    idParam.Direction = ParameterDirection.Output;

                    cmd.ExecuteNonQuery();
                    // Replaces the negative temporary id with the database key, so later updates
                    // and deletes target this row.
                    DeliveryTermTextId = (long)idParam.Value;
                }
            }
        }

        /// <summary>
        /// Overwrites language and texts for this id. The parent term link (DeliveryTermId) is left
        /// unchanged.
        /// </summary>
        private void Child_Update(DeliveryTermEdit deliveryTerm, ConnectionManager<Devart.Data.SqlServer.SqlConnection> connectionManager)
        {
            using (BypassPropertyChecks)
            {
                using (var cmd = connectionManager.CreateCommand())
                {
                    cmd.CommandText = @"
UPDATE DeliveryTermTranslation SET Language=@Language, Show=@Show, Description=@Description WHERE DeliveryTermTranslationId = @DeliveryTermTranslationId";

                    cmd.Parameters.Add("@Language", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = Language;
                    cmd.Parameters.Add("@Show", Devart.Data.SqlServer.SqlType.NVarChar, 20).Value = Show;
                    cmd.Parameters.Add("@Description", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = Description;
                    cmd.Parameters.Add("@DeliveryTermTranslationId", Devart.Data.SqlServer.SqlType.BigInt).Value = DeliveryTermTextId;

                    cmd.ExecuteNonQuery();
                }
            }
        }


        /// <summary>
        /// Expects columns in this order: 0 id, 1 language code, 2 show, 3 description. A query
        /// feeding this reader must match that order.
        /// </summary>
        private void Child_Fetch(SafeDataReader reader)
        {
            using (BypassPropertyChecks)
            {
                DeliveryTermTextId = reader.GetInt64(0);
                // Language.GetLanguage turns the stored code back into a Language instance.
                Language = Language.GetLanguage(reader.GetString(1));
                Show = reader.GetString(2);
                Description = reader.GetString(3);
            }
        }
        #endregion
    }
}
