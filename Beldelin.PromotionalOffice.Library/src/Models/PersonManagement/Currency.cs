/*
 * Loads, validates and saves one row of the Currency table as a CSLA business object, and builds
 * display format strings from its signs. GetById runs DataPortal_Fetch as a root fetch, while the
 * internal Fetch runs Child_Fetch for a parent that already holds an open reader. Both paths end
 * in FetchObject, which reads the columns by position. Child_Insert and Child_Update take the
 * parent's connection manager, write the row and read back the new TIMESTAMP. The next update
 * sends that TIMESTAMP back for its concurrency check.
 */
#region

using System;
using System.ComponentModel.DataAnnotations;

using Csla;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Csla.Security;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Common.Security;
#endregion

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class Currency : DisposableBusinessBase<Currency>
    {
        #region Static Members

        /// <summary>
        /// Throws DataNotFoundException, from DataPortal_Fetch, when no row has this id.
        /// </summary>
        public static Currency GetById(long currencyId)
        {
            return DataPortal.Fetch<Currency>(currencyId);
        }

        #endregion


        #region Properties

        public long CurrencyId
        {
            get { return GetProperty(CurrencyIdProperty); }
            private set { SetProperty(CurrencyIdProperty, value); }
        }

        public string Name
        {
            get { return GetProperty(NameProperty); }
            set { SetProperty(NameProperty, value); }
        }

        public string DialogSign
        {
            get { return GetProperty(DialogSignProperty); }
            set { SetProperty(DialogSignProperty, value); }
        }

        public string PrintingSign
        {
            get { return GetProperty(PrintingSignProperty); }
            set { SetProperty(PrintingSignProperty, value); }
        }

        public string ExportSign
        {
            get { return GetProperty(ExportSignProperty); }
            set { SetProperty(ExportSignProperty, value); }
        }

        /// <summary>
        /// Audit fields are only loaded, never sent on save: the SQL sets the date with
        /// CURRENT_TIMESTAMP and takes the user from the current principal.
        /// </summary>
        private DateTime LastChangedDate
        {
            get { return GetProperty(LastChangedDateProperty); }
            set { SetProperty(LastChangedDateProperty, value); }
        }

        private long LastChangedUserId
        {
            get { return GetProperty(LastChangedUserIdProperty); }
            set { SetProperty(LastChangedUserIdProperty, value); }
        }

        public decimal BuyingFactor
        {
            get { return GetProperty(BuyingFactorProperty); }
            set { SetProperty(BuyingFactorProperty, value); }
        }

        public decimal SellingFactor
        {
            get { return GetProperty(SellingFactorProperty); }
            set { SetProperty(SellingFactorProperty, value); }
        }

        /// <summary>
        /// Row version from the TIMESTAMP column. It is null on a new object and is refreshed after
        /// every insert and update, so each save sends the version the database last returned.
        /// </summary>
        private byte[] Timestamp
        {
            get { return GetProperty(TimestampProperty); }
            set { SetProperty(TimestampProperty, value); }
        }

        #endregion

        #region Business Rules

        /// <summary>
        /// The length limits of 50 and 10 match the VarChar sizes of the save parameters.
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();

            BusinessRules.AddRule(new Required(NameProperty));
            BusinessRules.AddRule(new POMaxLength(NameProperty, 50));
            BusinessRules.AddRule(new Required(DialogSignProperty));
            BusinessRules.AddRule(new POMaxLength(DialogSignProperty, 10));
            BusinessRules.AddRule(new Required(PrintingSignProperty));
            BusinessRules.AddRule(new POMaxLength(PrintingSignProperty, 10));
            BusinessRules.AddRule(new Required(ExportSignProperty));
            BusinessRules.AddRule(new POMaxLength(ExportSignProperty, 10));
            // MinValue rejects only values below the limit, so a factor of 0 is valid and -0.5 is
            // not.
            BusinessRules.AddRule(new MinValue<decimal>(BuyingFactorProperty, 0));
            BusinessRules.AddRule(new MinValue<decimal>(SellingFactorProperty, 0));


        }

        #endregion

        #region DataPortal

        protected void DataPortal_Fetch(long currencyId)
        {
            using (var manager = Database.GetConnectionManager())
            {
                using (var cmd = manager.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText =
                        @"
SELECT 
	[Currency].[CurrencyId] ,
	[Currency].[Name] ,
	[Currency].[DialogSign] ,
	[Currency].[PrintingSign] ,
	[Currency].[ExportSign] ,
	[Currency].[LastChangedDate] ,
	[Currency].[LastChangedUserId] ,
	[Currency].[BuyingFactor] ,
	[Currency].[SellingFactor] ,
	[Currency].[TIMESTAMP] 
FROM 
	[Currency]
WHERE
	[Currency].[CurrencyId] = @CurrencyId";
                    // Passing the id as a parameter keeps the SQL text fixed and the value out of
                    // it.
                    cmd.Parameters.Add("CurrencyId", Devart.Data.SqlServer.SqlType.BigInt).Value = currencyId;

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        // Only the first row is read; with no row the fetch fails instead of
                        // returning an empty object.
                        if (!dr.Read())
                        {
                            throw new DataNotFoundException(string.Format("Currency with id {0} not found", currencyId));

                        }

                        FetchObject(dr);
                    }
                }
            }
        }

        /// <summary>
        /// The parent's reader must already be on a row and return the columns in the same order as
        /// the SELECT in DataPortal_Fetch, because FetchObject reads them by position.
        /// </summary>
        protected void Child_Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        protected void Child_Update(ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager)
        {
            using (var cmd = manager.CreateCommand())
            {
                // BypassPropertyChecks lets the property reads below skip CSLA authorization and
                // rule checks while the parameters are filled.
                using (BypassPropertyChecks)
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // The WHERE on TIMESTAMP makes this an optimistic concurrency check: if
                    // another user saved since this object was loaded, no row is updated and a
                    // concurrency exception is thrown below. The trailing SELECT then reads whatever
                    // timestamp the row has now.
                    cmd.CommandText =
                        @"
UPDATE [Currency]
   SET [Name] = @Name
      ,[DialogSign] = @DialogSign
      ,[PrintingSign] = @PrintingSign
      ,[ExportSign] = @ExportSign
      ,[LastChangedDate] = CURRENT_TIMESTAMP
      ,[LastChangedUserId] = @LastChangedUserId
      ,[BuyingFactor] = @BuyingFactor
      ,[SellingFactor] = @SellingFactor
 WHERE 
	[Currency].[CurrencyId] = @CurrencyId AND
	[Currency].[TIMESTAMP] = @Timestamp

SELECT @NewTimestamp = [Currency].[TIMESTAMP] FROM [Currency] WHERE [Currency].[CurrencyId] = @CurrencyId";

                    cmd.Parameters.Add("CurrencyId", Devart.Data.SqlServer.SqlType.BigInt).Value = CurrencyId;
                    cmd.Parameters.Add("Timestamp", Devart.Data.SqlServer.SqlType.Timestamp).Value = Timestamp;

                    cmd.Parameters.Add("Name", Devart.Data.SqlServer.SqlType.VarChar, 50).Value = Name;
                    cmd.Parameters.Add("DialogSign", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = DialogSign;
                    cmd.Parameters.Add("PrintingSign", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = PrintingSign;
                    cmd.Parameters.Add("ExportSign", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = ExportSign;
                    // The user id comes from the current principal, not from the LastChangedUserId
                    // property.
                    cmd.Parameters.Add("LastChangedUserId", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = PromotionalOfficePrincipalBase.User.Id;
                    var buyingFactorParam = cmd.Parameters.Add("BuyingFactor", Devart.Data.SqlServer.SqlType.Decimal);
                    buyingFactorParam.Value = BuyingFactor;
                    // Precision 16 and scale 6 send the factor as a decimal with 6 digits after
                    // the point, leaving 10 digits before it.
                    buyingFactorParam.Precision = 16;
                    buyingFactorParam.Scale = 6;
                    var sellingFactorParam = cmd.Parameters.Add("SellingFactor", Devart.Data.SqlServer.SqlType.Decimal);
                    sellingFactorParam.Value = SellingFactor;
                    sellingFactorParam.Precision = 16;
                    sellingFactorParam.Scale = 6;

                    cmd.Parameters.Add("NewTimestamp", Devart.Data.SqlServer.SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;

                    // Zero rows affected means the UPDATE matched nothing: either the id is gone
                    // or the TIMESTAMP differs from the one loaded.
                    if (cmd.ExecuteNonQuery() == 0)
                    {
                        throw new System.Data.DBConcurrencyException(string.Format("Currency with id {0} was changed since it was loaded", CurrencyId));
                    }
                    // Keeping the new TIMESTAMP lets a second save of the same object pass the
                    // check; with the old value it would always throw.
                    Timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;

                }
            }
        }

        protected void Child_Insert(ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager)
        {
            using (var cmd = manager.CreateCommand())
            {
                // Same bypass as in Child_Update, here also needed because the private CurrencyId
                // setter is written below.
                using (BypassPropertyChecks)
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText =
                        @"
INSERT INTO [Currency]
        ( [Name] ,
          [DialogSign] ,
          [PrintingSign] ,
          [ExportSign] ,
          [LastChangedDate] ,
          [LastChangedUserId] ,
          [BuyingFactor] ,
          [SellingFactor] 
        )
VALUES  ( @Name , -- Name - nvarchar(50)
          @DialogSign , -- DialogSign - nvarchar(10)
          @PrintingSign , -- PrintingSign - nvarchar(10)
          @ExportSign , -- ExportSign - nvarchar(10)
          CURRENT_TIMESTAMP , -- LastChangedDate - datetime
          @LastChangedUserId , -- LastChangedUserId - bigint
          @BuyingFactor , -- BuyingFactor - decimal
          @SellingFactor  -- SellingFactor - decimal
        )

SET @NewCurrencyId = SCOPE_IDENTITY();

SELECT @NewTimestamp = [Currency].[TIMESTAMP] FROM [Currency] WHERE [Currency].[CurrencyId] = @NewCurrencyId";

                    cmd.Parameters.Add("Name", Devart.Data.SqlServer.SqlType.VarChar, 50).Value = Name;
                    cmd.Parameters.Add("DialogSign", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = DialogSign;
                    cmd.Parameters.Add("PrintingSign", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = PrintingSign;
                    cmd.Parameters.Add("ExportSign", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = ExportSign;
                    cmd.Parameters.Add("LastChangedUserId", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = PromotionalOfficePrincipalBase.User.Id;
                    var buyingFactorParam = cmd.Parameters.Add("BuyingFactor", Devart.Data.SqlServer.SqlType.Decimal);
                    buyingFactorParam.Value = BuyingFactor;
                    buyingFactorParam.Precision = 16;
                    buyingFactorParam.Scale = 6;
                    var sellingFactorParam = cmd.Parameters.Add("SellingFactor", Devart.Data.SqlServer.SqlType.Decimal);
                    sellingFactorParam.Value = SellingFactor;
                    sellingFactorParam.Precision = 16;
                    sellingFactorParam.Scale = 6;

                    cmd.Parameters.Add("NewCurrencyId", Devart.Data.SqlServer.SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;
                    cmd.Parameters.Add("NewTimestamp", Devart.Data.SqlServer.SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;

                    // The new id and TIMESTAMP come back through the two output parameters, not
                    // through a result set.
                    cmd.ExecuteNonQuery();
                    CurrencyId = (long)cmd.Parameters["NewCurrencyId"].Value;
                    Timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;

                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            // Bypassing property checks loads the values without running rules or authorization
            // for each setter.
            using (BypassPropertyChecks)
            {
                CurrencyId = dr.GetInt64(0);
                Name = dr.GetString(1);
                DialogSign = dr.GetString(2);
                PrintingSign = dr.GetString(3);
                ExportSign = dr.GetString(4);
                LastChangedDate = dr.GetSmartDate(5);
                LastChangedUserId = dr.GetInt64(6);
                BuyingFactor = dr.GetDecimal(7);
                SellingFactor = dr.GetDecimal(8);
                // The TIMESTAMP column arrives as a byte array and is kept unchanged for the WHERE
                // clause of the next update.
                Timestamp = (byte[])dr.GetValue(9);

            }
        }


        /// <summary>
        /// Entry point for parent loaders: FetchChild creates the object as a child and calls
        /// Child_Fetch with this reader.
        /// </summary>
        internal static Currency Fetch(SafeDataReader dr)
        {

            return DataPortal.FetchChild<Currency>(dr);
        }
        #endregion

        #region Format Methods

        public string GetDialogFormatString(int decimals)
        {
            return CreateDialogFormatString(DialogSign, decimals);
        }

        /// <summary>
        /// Builds a .NET custom numeric format. The backslash makes the sign's first character
        /// print literally, and one "0" is added per decimal. With sign "€" and 2 decimals the
        /// result is "\€ ################,##0.00"; with 0 decimals it ends in "##0." with no digits
        /// after the point.
        /// </summary>
        public static string CreateDialogFormatString(string sign, int decimals)
        {

            var decimalString = string.Empty;
            for (var i = 0; i < decimals; i++)
            {
                decimalString += "0";
            }

            return string.Format("\\{0} ################,##0.{1}", sign, decimalString);
        }

        /// <summary>
        /// Uses DialogSign as its sign, like GetDialogFormatString.
        /// </summary>
        public string GetFormatString(int decimals)
        {
            return CreateFormatString(DialogSign, decimals);
        }

        /// <summary>
        /// Returns a composite format string for string.Format in which the doubled braces survive
        /// as a placeholder. With sign "EUR" and 2 decimals the result is "EUR {0:N2}", so
        /// formatting 1234.5 with it gives the sign, then the number with group separators and two
        /// decimals.
        /// </summary>
        public static string CreateFormatString(string sign, int decimals)
        {
            return string.Format("{1} {{0:N{0}}}", decimals, sign);

        }

        /// <summary>
        /// Also uses DialogSign.
        /// </summary>
        public string GetSummaryFormatString(int decimals)
        {

            return CreateSummaryFormatString(DialogSign, decimals);
            
        }

        /// <summary>
        /// Same pattern as CreateFormatString with a sum prefix: sign "EUR" and 2 decimals give "∑=
        /// EUR {0:N2}".
        /// </summary>
        public string CreateSummaryFormatString(string sign, int decimals)
        {

            return string.Format("∑= {1} {{0:N{0}}}", decimals, sign);

        }
        #endregion

        #region Property Infos
        /// <summary>
        /// The properties above use these registered infos for their values, so each one must be
        /// registered here with the matching type.
        /// </summary>
        private static readonly PropertyInfo<long> CurrencyIdProperty = RegisterProperty<long>(p => p.CurrencyId);
        private static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);
        private static readonly PropertyInfo<string> DialogSignProperty = RegisterProperty<string>(p => p.DialogSign);
        private static readonly PropertyInfo<string> PrintingSignProperty = RegisterProperty<string>(p => p.PrintingSign);
        private static readonly PropertyInfo<string> ExportSignProperty = RegisterProperty<string>(p => p.ExportSign);
        private static readonly PropertyInfo<DateTime> LastChangedDateProperty = RegisterProperty<DateTime>(p => p.LastChangedDate);
        private static readonly PropertyInfo<long> LastChangedUserIdProperty = RegisterProperty<long>(p => p.LastChangedUserId);
        private static readonly PropertyInfo<decimal> BuyingFactorProperty = RegisterProperty<decimal>(p => p.BuyingFactor);
        private static readonly PropertyInfo<decimal> SellingFactorProperty = RegisterProperty<decimal>(p => p.SellingFactor);
        private static readonly PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);
        #endregion
    }
}
