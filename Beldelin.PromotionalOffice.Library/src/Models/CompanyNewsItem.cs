using Csla;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.DataLayer;
using System;
using System.Data;
using System.Reflection;
using System.Text;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models
{
    [Serializable]
    public class CompanyNewsItem : DisposableBusinessBase<CompanyNewsItem>
    {
        #region Properties

        internal static readonly PropertyInfo<long> CompanyNewsIdProperty =
            RegisterProperty<long>(p => p.CompanyNewsId);

        public long CompanyNewsId
        {
            get
            {
                return GetProperty(CompanyNewsIdProperty);
            }
            set
            {
                SetProperty(CompanyNewsIdProperty, value);
            }
        }

        internal static readonly PropertyInfo<string> NewsTextProperty
                    = RegisterProperty<string>(p => p.NewsText);

        public string NewsText
        {
            get
            {
                return GetProperty(NewsTextProperty);
            }
            set
            {
                SetProperty(NewsTextProperty, value);
            }
        }

        internal static readonly PropertyInfo<bool> ShowNewsProperty =
            RegisterProperty<bool>(p => p.ShowNews);

        public bool ShowNews
        {
            get
            {
                return GetProperty(ShowNewsProperty);
            }
            set
            {
                SetProperty(ShowNewsProperty, value);
            }
        }

        internal static readonly PropertyInfo<SmartDate> InsertTimeProperty =
            RegisterProperty<SmartDate>(p => p.InsertTime, "InsertTime", new SmartDate(DateTime.Now));

        public DateTime InsertTime
        {
            get
            {
                return GetProperty(InsertTimeProperty);
            }
            set
            {
                SetPropertyConvert<SmartDate, DateTime>(InsertTimeProperty, value);
            }
        }
        #endregion
        #region Methods

        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new Required(NewsTextProperty));
            BusinessRules.AddRule(new POMaxLength(NewsTextProperty, 4096));
        }
        #endregion
     
        #region Create
        /// <summary>
        /// Insertst the data as new object into the databse and sets the new primary key from databse
        /// </summary>
        protected void Child_Insert()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.Connection.CreateCommand())
                {
#if DEBUG
                    SQLLogger.LogInfo(cmd);
#endif
                    cmd.CommandType = CommandType.Text;

                    cmd.CommandText = @"
INSERT INTO [CompanyNews]
           ([InsertTime]
           ,[NewsText]
           ,[ShowNews])
     VALUES
           (@InsertTime
           ,@NewsText
           ,@ShowNews)

SET @newCompanyNewsId = SCOPE_IDENTITY()";

                    cmd.Parameters.Add("InsertTime", SqlType.DateTime).Value = this.ReadProperty(InsertTimeProperty).DBValue;
                    cmd.Parameters.Add("NewsText", SqlType.VarChar, 4096).Value = ReadProperty(NewsTextProperty);
                    cmd.Parameters.Add("ShowNews", SqlType.Bit).Value = ReadProperty(ShowNewsProperty);
                    cmd.Parameters.Add("newCompanyNewsId", SqlType.BigInt).Direction = ParameterDirection.Output;

                    cmd.ExecuteNonQuery();
                    LoadProperty(CompanyNewsIdProperty, cmd.Parameters["newCompanyNewsId"].Value);
                }
            }
          
        }
        #endregion
        #region Save

        /// <summary>
        /// Updates an existing item in the database
        /// </summary>
        protected void Child_Update()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.Connection.CreateCommand())
                {
#if DEBUG
                    SQLLogger.LogInfo(cmd);
#endif
                    cmd.CommandType = CommandType.Text;

                    cmd.CommandText = @"
UPDATE [CompanyNews]
   SET [InsertTime] = @InsertTime
      ,[NewsText] = @NewsText
      ,[ShowNews] = @ShowNews
 WHERE 
    [CompanyNews].[CompanyNewsId] = @CompanyNewsId";

                    cmd.Parameters.Add("CompanyNewsId", SqlType.BigInt).Value = ReadProperty(CompanyNewsIdProperty);
                    cmd.Parameters.Add("InsertTime", SqlType.DateTime).Value = this.ReadProperty(InsertTimeProperty).DBValue;
                    cmd.Parameters.Add("NewsText", SqlType.VarChar, 4096).Value = ReadProperty(NewsTextProperty);
                    cmd.Parameters.Add("ShowNews", SqlType.Bit).Value = ReadProperty(ShowNewsProperty);

            
                    cmd.ExecuteNonQuery();
                }
            }
        }

        #endregion
        #region Load Data

        /// <summary>
        /// Is populating the current item with the data from the database.
        /// </summary>
        /// <param name="dr">The datareader with the data.</param>
        public void Child_Fetch(SafeDataReader dr)
        {

            LoadProperty<long>(CompanyNewsIdProperty, dr.GetInt64(0));
            LoadProperty<SmartDate>(InsertTimeProperty, dr.GetSmartDate(1));
            LoadProperty<string>(NewsTextProperty, dr.GetString(2));
            LoadProperty<bool>(ShowNewsProperty, dr.GetBoolean(3));

        }
        #endregion
        #region Delete

        /// <summary>
        /// Deletes the current item (row).
        /// </summary>
        public void Child_DeleteSelf()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.Connection.CreateCommand())
                {
#if DEBUG
                    SQLLogger.LogInfo(cmd);
#endif
                    cmd.CommandType = CommandType.Text;

                    cmd.CommandText = "DELETE FROM [CompanyNews] WHERE [CompanyNews].[CompanyNewsId] = @CompanyNewsId";
                    cmd.Parameters.Add("CompanyNewsId", SqlType.BigInt).Value = ReadProperty(CompanyNewsIdProperty);
         

                    cmd.ExecuteNonQuery();
                }
            }
        }
        #endregion

        #region Factory Methods
        public static CompanyNewsItem CreateNew()
        {
            return DataPortal.CreateChild<CompanyNewsItem>();
        }
        /// <summary>
        /// Get the item from the datareader
        /// </summary>
        /// <param name="dr">The datareadr with the data</param>
        /// <returns></returns>
        internal static CompanyNewsItem GetItem(SafeDataReader dr)
        {
            return DataPortal.FetchChild<CompanyNewsItem>(dr);
        }
        #endregion

    }
}
