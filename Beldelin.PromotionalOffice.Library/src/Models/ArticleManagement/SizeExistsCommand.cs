/*
 * CSLA command that counts Size rows whose SizeKey equals a given key and reports whether there is
 * at least one. Its nested UniqueSizeKeyRule calls the private Exists helper, which runs the
 * command through the data portal and reads back SizeExists. The rule then adds a translated error
 * to the key property when a match is found.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Core;
using Csla.Rules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    class SizeExistsCommand : CommandBase<SizeExistsCommand>
    {
        /// <summary>
        /// Registered against this type with explicit names, since a command object has no
        /// lambda-based registration target here.
        /// </summary>
        private static readonly PropertyInfo<string> SizeKeyProperty = RegisterProperty<string>(typeof(SizeExistsCommand), new PropertyInfo<string>("SizeKey"));
        private static readonly PropertyInfo<bool> SizeExistsProperty = RegisterProperty<bool>(typeof(SizeExistsCommand), new PropertyInfo<bool>("SizeExists"));

        private SizeExistsCommand()
        { /* require use of factory method */ }


        private SizeExistsCommand(string sizeKey)
        {
            Guard.IsNotNull(sizeKey, "sizeKey");
            SizeKey = sizeKey;
        }


        #region Properties

        public string SizeKey
        {
            // ReadProperty and LoadProperty skip authorization checks, which a command's plain
            // data fields do not need.
            get { return ReadProperty(SizeKeyProperty); }
            set { LoadProperty(SizeKeyProperty, value); }
        }

        public bool SizeExists
        {
            get { return ReadProperty(SizeExistsProperty); }
            set { LoadProperty(SizeExistsProperty, value); }
        }

        #endregion

        protected override void DataPortal_Execute()
        {
            using (var cm = DataLayer.Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandText = @"SELECT COUNT(SizeId) FROM Size WHERE SizeKey = @sizeKey";
                    cmd.Parameters.Add("@sizeKey", SqlType.NVarChar, 255).Value = SizeKey;
                    
                    // COUNT returns an int, so the cast holds; any count of one or more means the
                    // key is taken.
                    var count = (int)cmd.ExecuteScalar();
                    SizeExists = (count > 0);
                }
            }
        }

        public class UniqueSizeKeyRule : BusinessRule
        {
            public UniqueSizeKeyRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // Declaring the primary property as input makes the rule rerun whenever SizeKey
                // changes.
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {

                
                // Targets that do not implement ISize are left without a result.
                var sizeEdit = context.Target as ISize;

                if (sizeEdit == null)
                {
                    return;
                }

                bool sizeExists = SizeExistsCommand.Exists(sizeEdit.SizeKey);

                if (sizeExists)
                {
                    // The message text comes from the translator module registered in the current
                    // rules context.
                    var message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateSizeKey");
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }

        private static bool Exists(string sizeKey)
        {
            var cmd = new SizeExistsCommand(sizeKey);
            // The data portal returns the executed command as a new instance, so the result must
            // be read from the returned object.
            cmd = DataPortal.Execute(cmd);
            return cmd.SizeExists;
        }
    }
}
