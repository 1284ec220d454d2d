namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using Csla;
    using Csla.Core;
    using Csla.Rules;

    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Library.Models.Base;
    using Beldelin.PromotionalOffice.Module.Translator;

    using Command = Devart.Data.SqlServer.SqlCommand;
    using Connection = Devart.Data.SqlServer.SqlConnection;
    using SqlDbType = Devart.Data.SqlServer.SqlType;

    /// <summary>
    /// Counts other betterment details with the same type name for a customer, used by
    /// UniqueBettermentTypeNameRule.
    /// </summary>
    [Serializable]
    internal class BettermentDetailsExistsCommand : CommandBase<BettermentDetailsExistsCommand>
    {
        /// <summary>
        /// The registered names differ from the property names; CSLA keys the values by these
        /// registered names.
        /// </summary>
        private static readonly PropertyInfo<string> BettermentTypeNameProperty = RegisterProperty(typeof(BettermentDetailsExistsCommand), new PropertyInfo<string>("ColorKey"));

        private static readonly PropertyInfo<bool> BettermentTypeNameExistsProperty = RegisterProperty(typeof(BettermentDetailsExistsCommand), new PropertyInfo<bool>("ColorExists"));

        private static readonly PropertyInfo<long> CustomerIdProperty = RegisterProperty(typeof(BettermentDetailsExistsCommand), new PropertyInfo<long>("CustomerId"));

        private static readonly PropertyInfo<long> BettermentDetailsIdProperty = RegisterProperty(typeof(BettermentDetailsExistsCommand), new PropertyInfo<long>("BettermentDetailsId"));

        public string BettermentTypeName
        {
            get
            {
                return this.ReadProperty(BettermentTypeNameProperty);
            }

            set
            {
                this.LoadProperty(BettermentTypeNameProperty, value);
            }
        }

        public bool BettermentTypeNameExists
        {
            get
            {
                return this.ReadProperty(BettermentTypeNameExistsProperty);
            }

            set
            {
                this.LoadProperty(BettermentTypeNameExistsProperty, value);
            }
        }

        public long CustomerId
        {
            get
            {
                return this.ReadProperty(CustomerIdProperty);
            }

            set
            {
                this.LoadProperty(CustomerIdProperty, value);
            }
        }

        public long BettermentDetailsId
        {
            get
            {
                return this.ReadProperty(BettermentDetailsIdProperty);
            }

            set
            {
                this.LoadProperty(BettermentDetailsIdProperty, value);
            }
        }




        protected override void DataPortal_Execute()
        {
            using(var cmd = Database.GetConnectionManager())
            {
                using(var command = cmd.CreateCommand())
                {
                    command.CommandText = "SELECT COUNT([BettermentDetails].[BettermentDetailsId]) FROM [BettermentDetails] WHERE [BettermentDetails].[CustomerId] = @CustomerId AND [BettermentDetails].[BettermentTypeName] = @BettermentTypeName AND [BettermentDetails].[BettermentDetailsId] <> @BettermentDetailsId";

                    command.Parameters.Add("@CustomerId", SqlDbType.BigInt).Value = this.CustomerId;
                    command.Parameters.Add("@BettermentTypeName", SqlDbType.NVarChar, 255).Value = this.BettermentTypeName;
                    command.Parameters.Add("@BettermentDetailsId", SqlDbType.BigInt).Value = this.BettermentDetailsId;

                    // COUNT returns int in SQL Server, so the cast to int fits; the result is
                    // never null.
                    var result = (int)command.ExecuteScalar();

                    this.BettermentTypeNameExists = result > 0; 
                }
            }
        }

        private BettermentDetailsExistsCommand()
        { 
            /* require use of factory method */ 
        }

        private BettermentDetailsExistsCommand(string bettermentTypeName, long customerId, long bettermentDetailsId)
        {
            // A null name is rejected up front instead of querying with a null value.
            Guard.IsNotNull(bettermentTypeName, "bettermentTypeName");

            this.BettermentTypeName = bettermentTypeName;

            this.CustomerId = customerId;

            this.BettermentDetailsId = bettermentDetailsId;
        }

        private static bool Exists(string bettermentTypeName, long customerId, long bettermentDetailsId)
        {
            BettermentDetailsExistsCommand command = new BettermentDetailsExistsCommand(bettermentTypeName, customerId, bettermentDetailsId);

            command = DataPortal.Execute(command);

            return command.BettermentTypeNameExists;
        }


        public class UniqueBettermentTypeNameRule : BusinessRule
        {
            public UniqueBettermentTypeNameRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                this.InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var currentObject = context.Target as BettermentDetails;

                // Without a customer the name cannot be checked, so the rule adds no error.
                if (currentObject == null || currentObject.CustomerId == null)
                {
                    return;
                }

                // Any other row with this name counts; the object's own stored row is left out by its id.
                bool exists = BettermentDetailsExistsCommand.Exists(currentObject.BettermentTypeName, (long)currentObject.CustomerId, currentObject.BettermentDetailsId);

                if (exists)
                {
                    // The message text comes from the translator module under the key
                    // DuplicateBettermentTypeName.
                    var errorMessage = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateBettermentTypeName");

                    context.AddErrorResult(this.PrimaryProperty, errorMessage);
                }
            }
        }
    }
}
