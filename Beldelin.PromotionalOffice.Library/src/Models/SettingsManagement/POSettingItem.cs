/*
 * One general setting whose value is stored as text, together with a type name that says how to
 * read that text. GetObject builds it from one reader row through Child_Fetch. Child_Update saves
 * it with the row timestamp it last read and keeps the new timestamp the database returns. Reading
 * SettingsValue goes through GetValueObject, which converts the text by SettingsValueType and for
 * several types first writes a default into empty text. Writing SettingsValue stores the value's
 * Convert.ToString text.
 */
using System;
using System.Text;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using System.Data;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.Models.SettingsManagement.Queries.SQLSettings;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement
{
    [Serializable]
    public class POSettingItem : BusinessBase<POSettingItem>
    {
        /// <summary>
        /// Private id that identifies the row; it is sent to the update command and set only by
        /// Child_Fetch.
        /// </summary>
        private static readonly PropertyInfo<long> GeneralSettingsIdProperty = RegisterProperty<long>(p => p.GeneralSettingsId);
        private long GeneralSettingsId
        {
            get { return GetProperty(GeneralSettingsIdProperty); }
            set { SetProperty(GeneralSettingsIdProperty, value); }
        }

        private static readonly PropertyInfo<long> GeneralCharacterIdProperty = RegisterProperty<long>(p => p.GeneralCharacterId);
        private long GeneralCharacterId
        {
            get { return GetProperty(GeneralCharacterIdProperty); }
            set { SetProperty(GeneralCharacterIdProperty, value); }
        }

        private static readonly PropertyInfo<string> SettingsGroupProperty = RegisterProperty<string>(p => p.SettingsGroup);
        public String SettingsGroup
        {
            get { return GetProperty(SettingsGroupProperty); }
            private set { SetProperty(SettingsGroupProperty, value); }
        }

        private static readonly PropertyInfo<string> SettingsTypeProperty = RegisterProperty<string>(p => p.SettingsType);
        public String SettingsType
        {
            get { return GetProperty(SettingsTypeProperty); }
            private set { SetProperty(SettingsTypeProperty, value); }
        }

        private static readonly PropertyInfo<string> SettingsValueTypeProperty = RegisterProperty<string>(p => p.SettingsValueType);
        public String SettingsValueType
        {
            get { return GetProperty(SettingsValueTypeProperty); }
            private set { SetProperty(SettingsValueTypeProperty, value); }
        }

        /// <summary>
        /// The raw stored text; SettingsValue reads and writes through it.
        /// </summary>
        private static readonly PropertyInfo<string> SettingsValueStringProperty = RegisterProperty<string>(p => p.SettingsValueString);
        public String SettingsValueString
        {
            get { return GetProperty(SettingsValueStringProperty); }
            set { SetProperty(SettingsValueStringProperty, value); }
        }

        /// <summary>
        /// Row timestamp as last read or written. It is replaced after each update so the next save
        /// sends the latest value.
        /// </summary>
        private byte[] _timestamp = new byte[8];
        /// <summary>
        /// Private constructor, so instances come only from the data portal through GetObject.
        /// </summary>
        private POSettingItem() { }

        public Object SettingsValue
        {
            get { return GetValueObject(); }
            // Convert.ToString turns a null value into an empty string and true into "True", which
            // the "bool" case reads back. Numbers and dates are formatted with the current
            // culture, which the readers below also use.
            set { SettingsValueString = Convert.ToString(value); }
        }

        #region database methods
        /// <summary>
        /// Columns are read by position 0 to 6, so they must match the fetch query's order.
        /// BypassPropertyChecks lets the private setters run without authorization and rule checks.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                GeneralCharacterId = dr.GetInt64(0);
                SettingsGroup = dr.GetString(1);
                SettingsType = dr.GetString(2);
                SettingsValueType = dr.GetString(3);
                GeneralSettingsId = dr.GetInt64(4);
                SettingsValueString = dr.GetString(5);
                // The row timestamp column is read as raw bytes.
                _timestamp = (byte[])dr[6];
            }
            
        }

        private void Child_Update()
        {

            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> ctx = (Database.GetConnectionManager()))
            {
                using (Devart.Data.SqlServer.SqlCommand cmd = ctx.CreateCommand())
                {
                    // The command text comes from the statically imported SQLSettings. The
                    // parameter names below must match that statement.
                    Update.PrepareSqlCommand(cmd);
                    
                    using (BypassPropertyChecks)
                    {
                        cmd.Parameters.Add("GeneralsettingsId", SqlType.BigInt).Value = GeneralSettingsId;
                        cmd.Parameters.Add("GeneralCharacterId", SqlType.BigInt).Value = GeneralCharacterId;
                        cmd.Parameters.Add("Value", SqlType.VarChar).Value = SettingsValueString;
                        cmd.Parameters.Add("TIMESTAMP", SqlType.Timestamp).Value = _timestamp;
                        // Output parameter that receives the row's timestamp after the update.
                        cmd.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = ParameterDirection.Output;

                        cmd.ExecuteNonQuery();

                        // Keeps the new timestamp so a later save of the same object sends the
                        // current row version.
                        _timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
                    }
                }
            }
        }
        #endregion

        internal static POSettingItem GetObject(Csla.Data.SafeDataReader dr)
        {
            return DataPortal.FetchChild<POSettingItem>(dr);
        }

        /// <summary>
        /// Get the value of the setting
        /// </summary>
        /// <returns>Definitive value as object <see cref="Object"/></returns>
        private object GetValueObject()
        {
            // Starts as a plain new object, so an unrecognized SettingsValueType returns that
            // object, not null.
            Object val = new Object();

            switch (SettingsValueType)
            {
                case "bool":
                    // Several cases write a default into SettingsValueString when it is empty.
                    // This is a normal SetProperty call, so merely reading SettingsValue can
                    // change the item.
                    if (string.IsNullOrEmpty(SettingsValueString))
                        SettingsValueString = "False";

                    val = Convert.ToBoolean(SettingsValueString);
                    break;

                case "string":
                    val = SettingsValueString;
                    break;

                case "decimal":
                    // Parsed with the current culture. Empty text is not defaulted here and throws
                    // FormatException.
                    val = Convert.ToDecimal(SettingsValueString);
                    break;

                case "int":
                    // Empty text has no default and throws FormatException.
                    val = Convert.ToInt32(SettingsValueString);
                    break;

                // Empty text gives null; otherwise an Int32.
                case "nullableint":
                    if (string.IsNullOrEmpty(SettingsValueString))
                        val = null;
                    else
                        val = Convert.ToInt32(SettingsValueString);
                    break;

                case "CountrySelector":
                    // An empty value is stored as "2" before it is parsed.
                    if (string.IsNullOrEmpty(SettingsValueString))
                        SettingsValueString = "2";

                    val = Convert.ToInt32(SettingsValueString);
                    break;

                case "AlwayNeverAsk":
                    if (string.IsNullOrEmpty(SettingsValueString))
                        SettingsValueString = AlwayNeverAsk.Ask.ToString();

                    // Empty text becomes Ask. Parsing is by member name and case-sensitive.
                    val = (AlwayNeverAsk)Enum.Parse(typeof(AlwayNeverAsk), Convert.ToString(SettingsValueString));
                    break;

                // Expense and article selectors return Int64, defaulting to 0; the indent and
                // tender category selectors below return Int32, also defaulting to 0.
                case "ExpenseSelector":
                    if (string.IsNullOrEmpty(SettingsValueString))
                        SettingsValueString = "0";

                    val = Convert.ToInt64(SettingsValueString);
                    break;

                case "ArticleSelector":
                    if (string.IsNullOrEmpty(SettingsValueString))
                        SettingsValueString = "0";

                    val = Convert.ToInt64(SettingsValueString);
                    break;

                case "IndentCategorieSelector":
                    if (string.IsNullOrEmpty(SettingsValueString))
                        SettingsValueString = "0";

                    val = Convert.ToInt32(SettingsValueString);
                    break;

                case "TenderCategorieSelector":
                    if (string.IsNullOrEmpty(SettingsValueString))
                        SettingsValueString = "0";

                    val = Convert.ToInt32(SettingsValueString);
                    break;

                case "IndentCategorieMultiSelector":
                    if (string.IsNullOrEmpty(SettingsValueString))
                        SettingsValueString = "";

                    // Returns the raw text, possibly empty; the multiple values are not split
                    // here.
                    val = SettingsValueString;
                    break;

                case "Language":
                    if (string.IsNullOrEmpty(SettingsValueString))
                        SettingsValueString = "de";

                    // Empty text defaults to "de" before the lookup.
                    val = Language.GetLanguage(SettingsValueString);
                    break;

                case "WishDeliveryDateCalculationWaySelector":
                    if (string.IsNullOrEmpty(SettingsValueString))
                        SettingsValueString = WishDeliveryDateCalculationWayEnum.LatestDeliveryDateOfAllPositions.ToString();

                    // Empty text defaults to LatestDeliveryDateOfAllPositions, then is parsed by
                    // member name.
                    val = (WishDeliveryDateCalculationWayEnum)Enum.Parse(typeof(WishDeliveryDateCalculationWayEnum), Convert.ToString(SettingsValueString));
                    break;

                case "NullableDateSelector":
                    if (string.IsNullOrEmpty(SettingsValueString))
                        val = null;
                    else
                        val = Convert.ToDateTime(SettingsValueString);
                    break;

                // Delivery term and dispatch type selectors return null for empty text, otherwise
                // an Int64.
                case "DeliveryTermSelector":
                    if (string.IsNullOrEmpty(SettingsValueString))
                        val = null;
                    else
                        val = Convert.ToInt64(SettingsValueString);
                    break;

                case "DispatchTypeSelector":
                    if (string.IsNullOrEmpty(SettingsValueString))
                        val = null;
                    else
                        val = Convert.ToInt64(SettingsValueString);
                    break;

                // Unlike the "string" case, empty text gives null here.
                case "PaymentModeSelector":
                    if (string.IsNullOrEmpty(SettingsValueString))
                        val = null;
                    else
                        val = (String)SettingsValueString;
                    break;
                case "NumberRangeSelector":
                    if (string.IsNullOrEmpty(SettingsValueString))
                        val = null;
                    else
                        val = Guid.Parse(SettingsValueString); ;
                    break;

                // Leaves val as the plain object created above.
                default:
                    break;
            }

            return val;
        }
    }
}
