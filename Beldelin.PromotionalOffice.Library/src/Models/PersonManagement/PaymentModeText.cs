/*
 * Child business object holding one language's translation of a payment mode: its language, a
 * short show text and a description. A new text comes from CreateNew and gets a negative temporary
 * id. A stored one is read from a reader row by Load. When the parent PaymentModeEdit is saved, it
 * calls Child_Insert, Child_Update or Child_DeleteSelf with its connection manager, and these
 * write the PaymentModeTranslation table. The rules require all three values, cap the text
 * lengths, and reject a second text for a language already used in the containing
 * PaymentModeTextCollection.
 */
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Microsoft.Practices.Unity;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Translation;
using Beldelin.PromotionalOffice.Module.Translator;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class PaymentModeText : BusinessBase<PaymentModeText>, ILocalizationItem
    {
        #region Properties

        #region PaymentModeTextId

        public static readonly PropertyInfo<long> PaymentModeTextIdProperty = RegisterProperty(p => p.PaymentModeTextId);

        /// <summary>
        /// Shared across all instances and decremented atomically, so new texts get -1, -2 and so
        /// on until Child_Insert replaces the id with the database id.
        /// </summary>
        private static long _nextId;
        public Int64 PaymentModeTextId
        {
            get { return GetProperty(PaymentModeTextIdProperty); }
            private set { SetProperty(PaymentModeTextIdProperty, value); }
        }

        #endregion

        #region Language

        public static readonly PropertyInfo<Language> LanguageProperty = RegisterProperty(p => p.Language);

        public Language Language
        {
            get { return GetProperty(LanguageProperty); }
            set { SetProperty(LanguageProperty, value); }
        }

        #endregion

        #region Show

        /// <summary>
        /// The second argument is the friendly name CSLA uses for this property in rule messages.
        /// </summary>
        public static readonly PropertyInfo<String> ShowProperty = RegisterProperty(p => p.Show, DefaultTranslationTags.Show);

        public String Show
        {
            get { return GetProperty(ShowProperty); }
            set { SetProperty(ShowProperty, value); }
        }

        #endregion

        #region Description

        public static readonly PropertyInfo<String> DescriptionProperty = RegisterProperty(p => p.Description, DefaultTranslationTags.Description);

        public String Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }

        #endregion

        #endregion

        #region Constructor

        private PaymentModeText() { }

        #endregion

        #region Static Factory Methods

        [RunLocal]
        private void Child_Create(CreatePaymentModeTextCriteria criteria)
        {
            using (BypassPropertyChecks)
            {
                PaymentModeTextId = Interlocked.Decrement(ref _nextId);
                Language = criteria.Language;
                Show = criteria.Show;
                Description = criteria.Description;
            }
            base.Child_Create();
        }

        internal static PaymentModeText CreateNew(Language language, String show, String description)
        {
            return DataPortal.CreateChild<PaymentModeText>(new CreatePaymentModeTextCriteria(language, show, description));
        }

        internal static PaymentModeText Load(SafeDataReader dataReader)
        {
            // Fails early if dataReader is null, before the data portal is involved.
            Guard.IsNotNull(dataReader, "dataReader is null");
            return DataPortal.FetchChild<PaymentModeText>(dataReader);
        }

        #endregion

        #region Business Methods

        /// <summary>
        /// Deletes only the translation row whose id equals PaymentModeTextId.
        /// </summary>
        private void Child_DeleteSelf(PaymentModeEdit parent, ConnectionManager<Devart.Data.SqlServer.SqlConnection> con)
        {
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = "DELETE FROM PaymentModeTranslation where PaymentModeTranslationId=@PaymentModeTranslationId";

                cmd.Parameters.Add("@PaymentModeTranslationId", Devart.Data.SqlServer.SqlType.BigInt).Value = PaymentModeTextId;

                cmd.ExecuteNonQuery();
            };
        }

        /// <summary>
        /// parent.PaymentModeId is written as the foreign key, so the parent must already hold its
        /// saved id when this runs.
        /// </summary>
        private void Child_Insert(PaymentModeEdit parent, ConnectionManager<Devart.Data.SqlServer.SqlConnection> con)
        {
            {
                using (BypassPropertyChecksObject bypassPropertyChecksObject = BypassPropertyChecks)
                {
                    using (var cmd = con.CreateCommand())
                    {
                        cmd.CommandText = @"
INSERT INTO PaymentModeTranslation ([PaymentModeId], [Language], [Show], [Description]) VALUES (@PaymentModeId, @Language, @Show, @Description)
SET @PaymentModeTranslationId = SCOPE_IDENTITY();";

                        cmd.Parameters.Add("@PaymentModeId", Devart.Data.SqlServer.SqlType.BigInt).Value = parent.PaymentModeId;
                        cmd.Parameters.Add("@Language", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = Language;
                        cmd.Parameters.Add("@Show", Devart.Data.SqlServer.SqlType.NVarChar, 20).Value = Show;
                        // Description is passed with size 255, while the rules cap it at 80
                        // characters.
                        cmd.Parameters.Add("@Description", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = Description;

                        var output = cmd.Parameters.Add("@PaymentModeTranslationId", Devart.Data.SqlServer.SqlType.BigInt);
                        output.Direction = System.Data.ParameterDirection.Output;

                        cmd.ExecuteNonQuery();

                        // Replaces the negative temporary id with the identity of the new row; the
                        // direct cast requires the output value to be a boxed Int64.
                        PaymentModeTextId = (Int64)output.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Updates language, show and description in place by PaymentModeTextId; the parent link
        /// column is not touched.
        /// </summary>
        private void Child_Update(PaymentModeEdit deliveryTerm, ConnectionManager<Devart.Data.SqlServer.SqlConnection> connectionManager)
        {
            {
                using (var bypassPropertyChecksObject = BypassPropertyChecks)
                {
                    using (var cmd = connectionManager.CreateCommand())
                    {
                        cmd.CommandText = @"
UPDATE PaymentModeTranslation SET Language=@Language, Show=@Show, Description=@Description WHERE PaymentModeTranslationId = @PaymentModeTranslationId";

                        cmd.Parameters.Add("@Language", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = Language;
                        cmd.Parameters.Add("@Show", Devart.Data.SqlServer.SqlType.NVarChar, 20).Value = Show;
                        cmd.Parameters.Add("@Description", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = Description;

                        cmd.Parameters.Add("@PaymentModeTranslationId", Devart.Data.SqlServer.SqlType.BigInt).Value = PaymentModeTextId;

                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        #endregion

        #region Rules
        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new LanguageRequiredRule(LanguageProperty) { Priority = 1 });
            BusinessRules.AddRule(new Required(ShowProperty) { Priority = 1 });
            BusinessRules.AddRule(new Required(DescriptionProperty) { Priority = 1 });
            // The limit of 20 on Show matches the NVarChar(20) parameter used when saving.
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 20) { Priority = 1 });
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 80) { Priority = 1 });

            // Every rule has priority 1, so they all run at the same stage.
            BusinessRules.AddRule(new CheckSingleLanguageRule(LanguageProperty) { Priority = 1 });
        }


        private class CheckSingleLanguageRule : BusinessRule
        {
            public CheckSingleLanguageRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            /// <summary>
            /// Example: with German text A followed by German text B in one list, GetText(German)
            /// returns A. The check on B therefore fails with DuplicateLanguage, while the check on
            /// A passes because it finds itself.
            /// </summary>
            protected override void Execute(RuleContext context)
            {
                var parent = context.Target as IParent;
                if (parent != null)
                {
                    // If the text is not inside a PaymentModeTextCollection, no duplicate check
                    // happens and no error is added.
                    var parentList = parent.Parent as PaymentModeTextCollection;
                    if (parentList != null)
                    {
                        // Reads the language through reflection, using the primary property's
                        // name.
                        var language = (Language)Utilities.CallByName(context.Target, PrimaryProperty.Name, CallType.Get);
                        var retrievedText = parentList.GetText(language);
                        if (!ReferenceEquals(retrievedText, context.Target))
                        {
                            // The message is translated through the ITranslatorModule from the
                            // rules context.
                            var text = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateLanguage");
                            context.AddErrorResult(PrimaryProperty, text);
                        }
                    }
                }
                else
                {
                    context.AddErrorResult(PrimaryProperty, "context.Target is not IParent");
                }
            }
        }
        #endregion

        #region DataPortal
        [Serializable]
        private class CreatePaymentModeTextCriteria
        {
            private readonly Language _language;
            private readonly String _show;
            private readonly String _description;
            private CreatePaymentModeTextCriteria() { }

            public CreatePaymentModeTextCriteria(Language language, String show, String description)
            {
                // Empty strings pass these checks; only null is rejected here.
                Guard.IsNotNull(language, nameof(language));
                Guard.IsNotNull(show, nameof(show));
                Guard.IsNotNull(description, nameof(description));

                _language = language;
                _show = show;
                _description = description;
            }

            public Language Language
            {
                get { return _language; }
            }

            public String Show
            {
                get { return _show; }
            }

            public String Description
            {
                get { return _description; }
            }
        }

        /// <summary>
        /// Column order is fixed: 0 is the id, 1 is the language code that Language.GetLanguage
        /// resolves, 2 is the show text and 3 is the description.
        /// </summary>
        private void Child_Fetch(SafeDataReader reader)
        {
            using (BypassPropertyChecks)
            {
                PaymentModeTextId = reader.GetInt64(0);
                Language = Language.GetLanguage(reader.GetString(1));
                Show = reader.GetString(2);
                Description = reader.GetString(3);
            }
        }


        #endregion
    }
}
