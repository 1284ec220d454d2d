/*
 * Models one product group's display name (Show) and description in one language as a CSLA child
 * object, stored as a row of the ProductGroupTranslation table. New items come from CreateNew,
 * which hands a criteria object through the data portal to Child_Create and assigns a temporary
 * negative id from a shared counter; Load maps the reader's current row through Child_Fetch. When
 * the parent ProductGroupEdit is saved, it drives Child_Insert, Child_Update and Child_DeleteSelf
 * on its connection, and Child_Insert replaces the temporary id with the database identity.
 * Validation requires all three values, limits their lengths and uses the owning
 * ProductGroupTextCollection to flag a second text with the same language.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ProductGroupText : BusinessBase<ProductGroupText>, ILocalizationItem
    {
        /// <summary>
        /// Shared by all instances in the process and decremented for each new object, so unsaved
        /// items get ids -1, -2, -3 and so on, which cannot collide with positive database
        /// identities.
        /// </summary>
        private static long _nextId;
        public static readonly PropertyInfo<long> ProductGroupTextIdProperty = RegisterProperty<long>(p => p.ProductGroupTextId);
        public static readonly PropertyInfo<Language> LanguageProperty = RegisterProperty<Language>(p => p.Language);
        public static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
        public static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);

        /// <summary>
        /// Flags a text whose language is already used by an earlier item in the same
        /// ProductGroupTextCollection. GetText returns the first match, so with items A(de) and
        /// B(de) the lookup for B yields A; since A != B, only B gets the error and A passes.
        /// </summary>
        private class CheckSingleLanguageRule : BusinessRule
        {
            public CheckSingleLanguageRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                // The check needs the parent link, so a target without IParent gets an error on
                // the primary property instead.
                var parentCtx = context.Target as IParent;
                if (parentCtx == null)
                {
                    context.AddErrorResult(
                        PrimaryProperty,
                        "context.Target is not IParent");
                }
                else
                {
                    // If the parent is not a ProductGroupTextCollection, including when there is
                    // no parent at all, the check is skipped and no error is added.
                    var parent = parentCtx.Parent as ProductGroupTextCollection;
                    if (parent != null)
                    {
                        // Reads the registered property by name, so the rule compares whatever
                        // property it was attached to, here Language.
                        var lang = (Language) Utilities.CallByName(context.Target, PrimaryProperty.Name, CallType.Get);
                        if (parent.GetText(lang) != context.Target)
                        {
                            // The message text is looked up by the key DuplicateLanguage through
                            // the translator service from the business rules context.
                            var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                            var languageString = translator.GetLanguageString("DuplicateLanguage");
                            context.AddErrorResult(PrimaryProperty, languageString);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Carries the initial values through the data portal to Child_Create; the values are fixed
        /// once the object is constructed.
        /// </summary>
        [Serializable]
        private class CreateProductGroupTextCriteria
        {
            private readonly Language _language;
            private readonly string _show;
            private readonly string _description;

            private CreateProductGroupTextCriteria()
            { }
            
            public CreateProductGroupTextCriteria(Language language, string show, string description)
            {
                // Only null is rejected here; empty strings, such as those AddNewCore passes, are
                // accepted and left for the Required rules to flag.
                Guard.IsNotNull(language, "language");
                Guard.IsNotNull(show, "show");
                Guard.IsNotNull(description, "description");
                _language = language;
                _show = show;
                _description = description;
            }
            public Language Language
            {
                get { return _language; }
            }
            public string Show
            {
                get { return _show; }
            }
            public string Description
            {
                get { return _description; }
            }
        }

        private ProductGroupText()
        { /* require use of factory methods */ }

        public long ProductGroupTextId
        {
            get { return GetProperty(ProductGroupTextIdProperty); }
            private set { SetProperty(ProductGroupTextIdProperty, value); }
        }

        public Language Language
        {
            get { return GetProperty(LanguageProperty); }
            set { SetProperty(LanguageProperty, value); }
        }

        public string Show
        {
            get { return GetProperty(ShowProperty); }
            set { SetProperty(ShowProperty, value); }
        }

        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }

        /// <summary>
        /// RunLocal keeps creation on the calling side, and BypassPropertyChecks assigns the values
        /// without running rules per property.
        /// </summary>
        [RunLocal]
        private void Child_Create(CreateProductGroupTextCriteria criteria)
        {
            // called when a new object is created in memory
            using (BypassPropertyChecks)
            {
                ProductGroupTextId = Interlocked.Decrement(ref _nextId);
                Language = criteria.Language;
                Show = criteria.Show;
                Description = criteria.Description;
            }
        }

        /// <summary>
        /// Called when the parent saves and this item has been deleted from its collection; removes
        /// the row whose id matches ProductGroupTextId.
        /// </summary>
        private void Child_DeleteSelf(ProductGroupEdit parent, ConnectionManager<SqlConnection> con)
        {
            // called when a child is deleted
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = "DELETE FROM ProductGroupTranslation where ProductGroupTranslationId = @ProductGroupTranslationId";
                cmd.Parameters.Add(@"@ProductGroupTranslationId", SqlType.BigInt).Value = ProductGroupTextId;
                cmd.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// Runs for new items when the parent saves. The batch inserts the row and copies
        /// SCOPE_IDENTITY into an output parameter, which then replaces the temporary negative id.
        /// </summary>
        private void Child_Insert(ProductGroupEdit parent, ConnectionManager<SqlConnection> con)
        {
            using (BypassPropertyChecks)
            {
                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "INSERT INTO ProductGroupTranslation(ProductGroupId, [Language], [Show], [Description]) VALUES (@ProductGroupId, @Language,@Show, @Description); " +
                               "SET @ProductGroupTranslationId = SCOPE_IDENTITY();";
                    cmd.Parameters.Add(@"@ProductGroupId", SqlType.BigInt).Value = parent.ArticleGroupId;
                    cmd.Parameters.Add(@"@Language", SqlType.VarChar, 15).Value = Language;
                    cmd.Parameters.Add(@"@Show", SqlType.NVarChar, 20).Value = Show;
                    cmd.Parameters.Add(@"@Description", SqlType.NVarChar, 255).Value = Description;
                    SqlParameter output = cmd.Parameters.Add(@"@ProductGroupTranslationId", SqlType.BigInt);
                    output.Direction = System.Data.ParameterDirection.Output;
                    cmd.ExecuteNonQuery();
                    ProductGroupTextId = (long)output.Value;
                }
            }
        }

        /// <summary>
        /// Maps the current row by position: 0 is the id, 1 is the language string converted by
        /// Language.GetLanguage, 2 is Show and 3 is Description. The query must select the columns
        /// in this order.
        /// </summary>
        private void Child_Fetch(SafeDataReader reader)
        {
            using (BypassPropertyChecks)
            {
                ProductGroupTextId = reader.GetInt64(0);
                Language = Language.GetLanguage(reader.GetString(1));
                Show = reader.GetString(2);
                Description = reader.GetString(3);
            }
        }

        /// <summary>
        /// Writes the three editable values back to the row with this id when the parent saves an
        /// existing item.
        /// </summary>
        private void Child_Update(ProductGroupEdit parent, ConnectionManager<SqlConnection> connectionManager)
        {
            using (BypassPropertyChecks)
            {
                using (var cmd = connectionManager.CreateCommand())
                {
                    cmd.CommandText = "UPDATE ProductGroupTranslation SET Language=@Language, Show=@Show, Description=@Description "
                               + "WHERE ProductGroupTranslationId = @ProductGroupTranslationId";
                    cmd.Parameters.Add(@"@Language", SqlType.VarChar, 15).Value = Language;
                    cmd.Parameters.Add(@"@Show", SqlType.NVarChar, 20).Value = Show;
                    cmd.Parameters.Add(@"@Description", SqlType.NVarChar, 255).Value = Description;
                    cmd.Parameters.Add(@"@ProductGroupTranslationId", SqlType.BigInt).Value = ProductGroupTextId;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Language, Show and Description are required, Show is limited to 20 characters and
        /// Description to 80. The required and duplicate-language rules use priority 1, while the
        /// length rules keep the default priority and are therefore evaluated first.
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.BusinessRules.AddRule(new LanguageRequiredRule(LanguageProperty) { Priority = 1 });
            base.BusinessRules.AddRule(new Required(ShowProperty) { Priority = 1 });
            base.BusinessRules.AddRule(new Required(DescriptionProperty) { Priority = 1 });
            base.BusinessRules.AddRule(new POMaxLength(ShowProperty, 20));
            base.BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 80));
            base.BusinessRules.AddRule(new CheckSingleLanguageRule(LanguageProperty) { Priority = 1 });
        }

        /// <summary>
        /// The data portal creates the object and calls Child_Create with this criteria, whose
        /// constructor rejects null arguments.
        /// </summary>
        internal static ProductGroupText CreateNew(Language language, string show, string description)
        {
            return DataPortal.CreateChild<ProductGroupText>(new CreateProductGroupTextCriteria(language, show, description));
        }

        /// <summary>
        /// Reads only the current row; the collection's Child_Fetch is what advances the reader.
        /// </summary>
        internal static ProductGroupText Load(SafeDataReader dataReader)
        {
            Guard.IsNotNull(dataReader, "dataReader is null");

            return DataPortal.FetchChild<ProductGroupText>(dataReader);
        }
    }
}
