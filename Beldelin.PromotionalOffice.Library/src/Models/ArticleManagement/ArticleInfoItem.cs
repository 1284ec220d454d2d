/*
 * Loads one article's summary for a given language from a stored procedure that returns two result
 * sets. The first row fills the article's id, text, supplier and flags, and the second result set
 * becomes the color/size child list. GetArticleInfoItem sends a Criteria to DataPortal.Fetch,
 * whose DataPortal_Fetch opens a connection and calls ExecuteFetch. FetchObject must run before
 * FetchChildren, because FetchChildren moves the reader on to the next result set. Quantity,
 * ColorSize and SelectedLinkArticleColorSizeId are not read from the database and keep their
 * defaults until a caller sets them.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Common;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleInfoItem : ReadOnlyBase<ArticleInfoItem>
    {

        #region Fields

        Int64 _articleId;
        string _articleText1 = string.Empty;
        Int64 _supplierId;
        string _supplierName = string.Empty;
        bool _isBetterment;
        ArticleColorSizeInfoList _articleColorSizeInfos;
		int quantity;
		string colorsize =  string.Empty;
		bool useNoDetailsOnDefault;
		long selectedLinkArticleColorSizeId;

        #endregion

		#region Properties
        
		/// <summary>
		/// Marks ArticleId as the primary key, not an identity column, for data sources and
		/// designers that read this attribute.
		/// </summary>
		[DataObjectField(true, false)]
        public Int64 ArticleId
        {
            get { return _articleId; }
        }

        public string ArticleText1
        {
            get { return _articleText1; }
        }

        public Int64 SupplierId
        {
            get { return _supplierId; }
        }

        public string SupplierName
        {
            get { return _supplierName; }
        }

        public bool IsBetterment
        {
            get { return _isBetterment; }
        }

        public ArticleColorSizeInfoList ArticleColorSizeInfos
        {
            get { return _articleColorSizeInfos; }
        }

		public int Quantity
		{
            get { return quantity; }
			set
			{
				quantity = value;
			}
		}

		public Int64 SelectedLinkArticleColorSizeId
		{
			get { return selectedLinkArticleColorSizeId; }
			set
			{
				selectedLinkArticleColorSizeId = value;
			}
		}

		public string ColorSize
		{
			get { return colorsize; }
			set
			{
				colorsize = value;
			}
		}

		public bool UseNoDetailsOnDefault
		{
			get { return useNoDetailsOnDefault; }

		}

		#endregion

		protected override object GetIdValue()
		{
			return _articleId;
		}
		#region factory methodes

        private ArticleInfoItem()
        {
        }


        public static ArticleInfoItem GetArticleInfoItem(Int64 articleId, Language languageId)
        {
            return DataPortal.Fetch<ArticleInfoItem>(new Criteria(articleId, languageId));
        }



        protected void DataPortal_Fetch(Criteria criteria)
        {
            using (var cm = Database.GetConnectionManager())
            {
                ExecuteFetch(cm.Connection, criteria);
            }
        }

        /// <summary>
        /// The procedure name and the parameter names are built from enum values through ToString
        /// and SQLParams.CreateParamString; the language goes in as a VarChar of up to 15
        /// characters.
        /// </summary>
        private void ExecuteFetch(SqlConnection cn, Criteria criteria)
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = StoredProcedures.CSLA_TenderPositionView_GetByArticleIdLanguageId.ToString();

				cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPositionView_GetByArticleIdLanguageIdParameter.ArticleId), criteria.ArticleId);
				cmd.Parameters.Add(SQLParams.CreateParamString(CSLA_TenderPositionView_GetByArticleIdLanguageIdParameter.LanguageId), SqlType.VarChar, 15).Value = criteria.LanguageId;

                using (var dataReader = new SafeDataReader(cmd.ExecuteReader()))
                {
                    FetchObject(dataReader);
					FetchChildren(dataReader);
                }

                
            }
        }

        /// <summary>
        /// Reads the first row of the first result set by column name, so the procedure may reorder
        /// its columns as long as these names stay the same.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            dr.Read();
            _articleId = dr.GetInt64("ArticleId");
            _articleText1 = dr.GetString("ArticleText1");
            _supplierId = dr.GetInt64("SupplierId");
            _supplierName = dr.GetString("SupplierName");
            _isBetterment = dr.GetBoolean("isBetterment");
			useNoDetailsOnDefault = dr.GetBoolean("UseNoDetailsOnDefault");
        }

        /// <summary>
        /// NextResult moves to the procedure's second result set, whose rows
        /// ArticleColorSizeInfoList turns into the child list.
        /// </summary>
        private void FetchChildren(SafeDataReader dr)
        {
			dr.NextResult();
			_articleColorSizeInfos = ArticleColorSizeInfoList.GetArticleColorSizeInfoList(dr);
        }


        /// <summary>
        /// Its type selects which DataPortal_Fetch runs, and it is serializable so it can be passed
        /// through the data portal.
        /// </summary>
        [Serializable]
        protected class Criteria
        {
            public readonly Int64 ArticleId;
            public readonly Language LanguageId;

            public Criteria(Int64 articleId, Language languageID)
            {
                this.ArticleId = articleId;
                LanguageId = languageID;
            }
        }
        #endregion



    }


}
