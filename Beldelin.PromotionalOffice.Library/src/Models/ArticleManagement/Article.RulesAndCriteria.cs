/*
 * Business rules and criteria classes that sit inside the Article class. Three rules check an
 * article when their primary property is evaluated. One copies MyArticleNumber into an emptied
 * ArticleNumber. One reports an error unless a main supplier with a positive id is set. One
 * reports an error when the MyArticleNumber is already in use, unless settings allow duplicates.
 * The duplicate check runs MyArticleNumberExistsCommand through the CSLA data portal to a stored
 * procedure that returns an output bit. Error texts come from the translator module, and the
 * criteria classes carry the arguments for creating an article and for fetching one by product
 * identifier or by id and language.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Csla;
using Csla.Data;
using Csla.Core;
using Csla.Rules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts;
using Beldelin.PromotionalOffice.Module.Translator;


namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    public partial class Article :
        Person<Article>,
        IOwnerReference,
        ITreeNodeOwner,
        IArticlePictureContainer,
        IHasProductGroups
    {
        #region Business Rules
        #region Rule: MyArticleNumberChangedRule

        /// <summary>
        /// If the user removes his article number, it will be set to supplier article number
        /// </summary>
        private class MyArticleNumberChangedRule : BusinessRule
        {
            #region Constructor

            public MyArticleNumberChangedRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                // Only the primary property is declared as input, and the article's other values
                // are read through context.Target.
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }
            #endregion

            #region Public implementation

            #region protected override void Execute(RuleContext context)

            /// <summary>
            /// Executes this instance.
            /// </summary>
            /// <param name="context">The context.</param>
            protected override void Execute(RuleContext context)
            {
                var article = context.Target as Article;
                if (article == null)
                    return;

                // Only an empty string triggers the copy, so a null ArticleNumber is left as it
                // is. For example, with ArticleNumber "" and MyArticleNumber "A-1", ArticleNumber
                // becomes "A-1" on the target article.
                if (article.ArticleNumber == string.Empty) //we set this to the myArticlenumber if the field is set to empty!
                    article.ArticleNumber = article.MyArticleNumber;
            }

            #endregion

            #endregion
        }
        #endregion
        #region Check Main Supplier

        /// <summary>
        /// Reports a missing main supplier as an error on the primary property.
        /// </summary>
        private class CheckMainSupplierRule : BusinessRule
        {
            #region Constructor

            public CheckMainSupplierRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }
            #endregion

            #region Private implementation

            #region protected override void Execute(RuleContext context)

            /// <summary>
            /// Executes this instance.
            /// </summary>
            /// <param name="context">The context.</param>
            protected override void Execute(RuleContext context)
            {

                var article = context.Target as Article;
                if (article == null)   
                    return;
                //terrible way of having to check if the MainSuppliers is set.
                if (article.MainSupplier != null && article.MainSupplier.SupplierId > 0)
                    return;
                // Reached when MainSupplier is null or its SupplierId is zero or negative, so a
                // SupplierId of 0 counts as not set. The message is looked up under the key
                // "SupplierNotSet" through the translator service of the current rules context.
                string message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("SupplierNotSet");
                context.AddErrorResult(PrimaryProperty, message);
                return; 
            }

            #endregion

            #endregion
        }
        #endregion

        #region Check Duplicate Article

        /// <summary>
        /// Reports an error on the primary property when the existence check finds the article's
        /// MyArticleNumber already in use.
        /// </summary>
        private class CheckDuplicateArticleRule : BusinessRule
        {
            #region Constructor

            public CheckDuplicateArticleRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }


            #endregion

            #region Private implementation

            #region protected override void Execute(RuleContext context)

            /// <summary>
            /// Executes this instance.
            /// </summary>
            /// <param name="context">The context.</param>
            protected override void Execute(RuleContext context)
            {
                var article = context.Target as Article;

                if (article == null)
                    return;

                //Check if we would want to check for duplicate. Where the only allow would be when POSettings = true
                var settings = POSettings.GetSettingObject(false);
                // When AllowDuplicateArticle is true in the DefaultValues section, the rule stops
                // here and makes no database query.
                if (settings.GetSettingBool("DefaultValues", "AllowDuplicateArticle"))
                    return;

                //Now we need to check if the set MyArticleNumber exists in the system
                var myArticleNumber = article.MyArticleNumber;
                var articleId = article.ArticleId;
                // A false result ends the rule without adding an error, so the property stays
                // valid.
                if (!MyArticleNumberExistsCommand.Exists(myArticleNumber, articleId))
                    return;

                //Add the rule to the error
                string message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateMyArticleNotAllowed");
                context.AddErrorResult(PrimaryProperty, message);
            }

            #endregion

            #endregion
        }


        /// <summary>
        /// Marked Serializable so the data portal can carry the command and its result field
        /// between client and server.
        /// </summary>
        [Serializable]
        internal class MyArticleNumberExistsCommand : CommandBase<MyArticleNumberExistsCommand>
        {
            #region Fields

            private readonly string _myArticleNumber;
            private readonly long _articleId;
            private bool _articleExists;

            #endregion

            #region Private constructor

            /// <summary>
            /// Initializes a new instance of the <see cref="MyArticleNumberExistsCommand" /> class.
            /// </summary>
            private MyArticleNumberExistsCommand(String myArticleNumber, long articleId)
            {
                _myArticleNumber = myArticleNumber;
                _articleId = articleId;
            }

            #endregion

            #region Public implementation

            /// <summary>
            /// Builds a command holding both values, runs it through DataPortal.Execute and reads
            /// the flag from the object that comes back.
            /// </summary>
            public static bool Exists(String myArticleNumber, long articleId)
            {
                var dataCommand = new MyArticleNumberExistsCommand(myArticleNumber, articleId);
                // The returned instance is used instead of the local one, because the data portal
                // may hand back a different object carrying the _articleExists value set during
                // execution.
                dataCommand = DataPortal.Execute(dataCommand);

                return dataCommand.MyArticleNumberExists;
            }

            #endregion

            #region Server implementation

            protected override void DataPortal_Execute()
            {
                using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
                {
                    using (SqlCommand sc = cm.CreateCommand())
                    {
                        // Calls the stored procedure with the number as a VarChar of length 40 and
                        // the id as a BigInt. The answer comes back through the output bit
                        // parameter named Exists.
                        sc.CommandText = "POArticle_MyArticleNumberExists";
                        sc.CommandType = CommandType.StoredProcedure;
                        
                        sc.Parameters.Add("Article", SqlType.VarChar, 40).Value = _myArticleNumber;
                        sc.Parameters.Add("Id", SqlType.BigInt).Value = _articleId;
                        var resultParam = sc.Parameters.Add("Exists", SqlType.Bit, 1);

                        resultParam.Direction = ParameterDirection.Output;
                        sc.ExecuteNonQuery();
                        // The output value is cast directly to Boolean, so a DBNull here would
                        // throw an InvalidCastException.
                        _articleExists = (Boolean)resultParam.Value;
                    }
                }
            }

            #endregion

            #region Properties

            /// <summary>
            /// Private, so only Exists reads it, from the instance returned by the data portal.
            /// </summary>
            private bool MyArticleNumberExists { get { return _articleExists; } }

            #endregion
        }

        #endregion

        #endregion

        #region Criteria

        /// <summary>
        /// Carries the arguments for creating a new article. IsBetterment is the only property that
        /// can be set after construction.
        /// </summary>
        [Serializable]
        protected class NewArticleCriteria
        {
            #region Properties
            public PrimaryReferenceType ArticleType { get; private set; }
            public bool IsBetterment { get; set; }
            public Language DefaultLanguage { get; private set; }
            public bool UseNoDetailsOnDefault { get; private set; }
            public bool IsStockArticle { get; private set; }
            #endregion

            /// <summary>
            /// With only the type given, DefaultLanguage is "en", and UseNoDetailsOnDefault and
            /// IsStockArticle keep their default of false.
            /// </summary>
            public NewArticleCriteria(PrimaryReferenceType articleType)
            {
                ArticleType = articleType;
                DefaultLanguage = (Language)"en";
            }
            public NewArticleCriteria(PrimaryReferenceType articleType, Language defaultLanguage, POSettings settings)
            {
                // A null language or null settings makes Guard throw before any property is set.
                Guard.IsNotNull(defaultLanguage, "defaultLanguage");
                Guard.IsNotNull(settings, "settings");
                ArticleType = articleType;
                DefaultLanguage = defaultLanguage;
                // Both flags are read from settings once, at construction, so later changes to the
                // settings do not affect an existing criteria object.
                UseNoDetailsOnDefault = settings.GetSettingBool("AutomaticSettings", "UseNoDetailsOnDefault");
                IsStockArticle = settings.GetSettingBool("DefaultValues", "StockArticle");
            }
        }

        /// <summary>
        /// Carries the Guid used to fetch an article by its product identifier.
        /// </summary>
        [Serializable]
        protected class GetByProductIdentifierCriteria
        {
            public Guid ProductIdentifier { get; private set; }

            public GetByProductIdentifierCriteria(Guid productIdentifier)
            {
                ProductIdentifier = productIdentifier;
            }
        }
        /// <summary>
        /// Carries the id and language for fetching one article. Both fields are readonly and set
        /// only by the constructor.
        /// </summary>
        [Serializable]
        protected class Criteria
        {
            #region Public Properties
            public readonly Int64 ArticleId;
            public readonly Language LanguageId;
            #endregion

            public Criteria(Int64 articleId, Language languageId)
            {
                ArticleId = articleId;
                LanguageId = languageId;
            }
        }
        #endregion
    }
}
