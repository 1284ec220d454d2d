/*
 * Loads a web shop's button and frame configuration from database views, keyed by a browser id,
 * and combines it with a supplier's login data. GetWebShopBrowserByWebShopSupplierId validates the
 * supplier, then runs WebShopFetchCommand through the DataPortal. The command maps WebOverview
 * rows to WebShopBrowserRow and WebFrameOverview rows to FrameRow on a new WebShopBrowser, and
 * afterwards the supplier's credentials are copied onto that result. The lookups by
 * ButtonCharacterEnum return the first matching row. Separately, WebBrowserSelectList lists every
 * Web_WebBrowser row as an id and name pair for selection.
 */
using System.Collections.Generic;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System;

namespace Beldelin.PromotionalOffice.Library.Models.WebBrowserManagment
{
	#region WebShopFetchCommand
	[Serializable]
	public class WebShopFetchCommand : CommandBase<WebShopFetchCommand>
	{
		/// <summary>
		/// WebId must be set before execution; Result is filled by DataPortal_Execute.
		/// </summary>
		public WebShopBrowser Result { get; set; }
		public long WebId { get; set; }

		protected override void DataPortal_Execute()
		{
			Result = new WebShopBrowser();
			// A WebId below 1, including the default 0, throws before any query runs.
			if (WebId < 1)
			{
				throw new Exception("webId setzen bevor DataPortal_Execute aufgerufen wird!");
			}

			using (var connMgt = DataLayer.Database.GetManagementConnection())
			{
				var ds = new System.Data.DataSet();

				using (var cm = connMgt.CreateCommand())
				{
					// The query is parameterized by browser id, and only the columns named below
					// are read from each row.
					cm.CommandText = @"Select * From WebOverview where Web_WebBrowserId = @webBrowserId";
					cm.Parameters.Add(new SqlParameter("@webBrowserId", WebId));
					cm.CommandType = System.Data.CommandType.Text;

					var da = new SqlDataAdapter();
					da.SelectCommand = cm;
					da.Fill(ds, "website");
				}

				// Each view row becomes one WebShopBrowserRow. Its browser id comes from WebId,
				// not from a column.
				foreach (System.Data.DataRow dr in ds.Tables["website"].Rows)
				{
					var row = new WebShopBrowserRow();


					// A DataRow returns DBNull rather than null for empty columns; DBNull gives an
					// empty string, so as in the frame loop empty values are skipped before
					// Convert.ToInt32.
					if (dr["ButtonCharacter"] != null && dr["ButtonCharacter"].ToString() != "")
					{
						row.ButtonCharacter = (ButtonCharacterEnum)Convert.ToInt32(dr["ButtonCharacter"].ToString());
					}

					row.ButtonName = dr["ButtonName"].ToString();
					row.MethodName = dr["MethodName"].ToString();
					row.WebBrowserid = WebId;
					// The view column WebBrowserLoginSide feeds WebBrowserLoginSite, and
					// WebShopBrowser.Website later reads it from the first row.
					row.WebBrowserLoginSite = dr["WebBrowserLoginSide"].ToString();

					Result.Rows.Add(row);
				}

				var frameDataSet = new System.Data.DataSet();
				using (var cm = connMgt.CreateCommand())
				{
					cm.CommandText = @"Select * From WebFrameOverview where Web_WebBrowserId = @webBrowserId";
					cm.Parameters.Add(new SqlParameter("@webBrowserId", WebId));
					cm.CommandType = System.Data.CommandType.Text;

					var da = new SqlDataAdapter();
					da.SelectCommand = cm;
					da.Fill(frameDataSet, "frame");
				}

				// Frame rows use the same empty-value checks. Columns that are left empty keep the
				// FrameRow defaults: 0 for FrameDistributor and the enum's zero value for the
				// enums.
				foreach (System.Data.DataRow dr in frameDataSet.Tables["frame"].Rows)
				{
					var row = new FrameRow();

					if (dr["ButtonCharacter"] != null && dr["ButtonCharacter"].ToString() != "")
					{
						row.ButtonCharacter = (ButtonCharacterEnum)Convert.ToInt32(dr["ButtonCharacter"].ToString());
					}

					row.ButtonName = dr["ButtonName"].ToString();
					row.MethodName = dr["MethodName"].ToString();
					row.WebBrowserId = WebId;
					if (dr["FrameCharacter"] != null && dr["FrameCharacter"].ToString() != "")
					{
						// Text that FindEnum does not recognise becomes
						// FrameCharacterEnum.Nothing.
						row.FrameCharacter = row.FindEnum(dr["FrameCharacter"].ToString());
					}
					if (dr["FrameDistributor"] != null && dr["FrameDistributor"].ToString() != "")
					{
						row.FrameDistributor = Convert.ToInt32(dr["FrameDistributor"].ToString());
					}
					row.FrameName = dr["FrameName"].ToString();
					Result.FrameRows.Add(row);
				}
			}
		}
	}
	#endregion

	#region FrameRow
	[Serializable]
	public class FrameRow
	{
		#region Declarations

		/// <summary>
		/// String fields start as empty strings, so a row that is never assigned a value returns ""
		/// rather than null.
		/// </summary>
		private long webBrowserId;
		private string methodName = string.Empty;
		private ButtonCharacterEnum buttonCharacter;
		private string buttonName = string.Empty;
		private int frameDistributor;
		private FrameCharacterEnum frameCharacter;
		private string frameName = string.Empty;

		#endregion

		public FrameRow()
		{
			
		}

		public long WebBrowserId
		{
			get { return webBrowserId; }
			set { webBrowserId = value; }
		}

		public string MethodName
		{
			get { return methodName; }
			set { methodName = value; }
		}

		public ButtonCharacterEnum ButtonCharacter
		{
			get { return buttonCharacter; }
			set { buttonCharacter = value; }
		}

		public string ButtonName
		{
			get { return buttonName; }
			set { buttonName = value; }
		}

		public int FrameDistributor
		{
			get { return frameDistributor; }
			set { frameDistributor = value; }
		}

		public FrameCharacterEnum FrameCharacter
		{
			get { return frameCharacter; }
			set { frameCharacter = value; }
		}

		public string FrameName
		{
			get { return frameName; }
			set { frameName = value; }
		}

		/// <summary>
		/// The match is exact and case-sensitive: "distributor" maps to distributor and "Suche" to
		/// Suche, while anything else, for example "Distributor", yields Nothing.
		/// </summary>
		public FrameCharacterEnum FindEnum(string name)
		{
			switch (name)
			{
				case "distributor":
					return FrameCharacterEnum.distributor;
				case "Suche":
					return FrameCharacterEnum.Suche;
					default:
						return FrameCharacterEnum.Nothing;
			}
		}
	}
	#endregion

	#region WebBrowserSelectItem
	[Serializable]
	public class WebBrowserSelectItem : POChildBase<WebBrowserSelectItem>
	{
		private string webShopName = string.Empty;
		public string WebShopName { get { return webShopName; } }

		protected WebBrowserSelectItem()
		{

		}


		protected WebBrowserSelectItem(SafeDataReader dr)
			: base(dr)
		{
		}

		/// <summary>
		/// Maps Web_WebBrowserId to PrimaryId and the WebBrowserLoginSide column to the display
		/// name shown in selection lists.
		/// </summary>
		protected override void FetchObject(SafeDataReader dr)
		{
			PrimaryId = dr.GetInt64("Web_WebBrowserId");
			webShopName = dr.GetString("WebBrowserLoginSide");
		}

		internal static WebBrowserSelectItem GetObject(SafeDataReader dr)
		{
			return new WebBrowserSelectItem(dr);
		}
	}
	#endregion

	#region WebBrowserSelectList
	[Serializable()]
	public class WebBrowserSelectList : PORootListBase<WebBrowserSelectList, WebBrowserSelectItem>
	{
		/// <summary>
		/// Opens a management connection and lets PrepareFetch set the SQL. Fetch then reads every
		/// row, and the reader, command and connection are disposed afterwards.
		/// </summary>
		protected void DataPortal_Fetch()
		{
			using (var cm = DataLayer.Database.GetManagementConnection())
			using (var cmd = cm.CreateCommand())
			{
				PrepareFetch(cmd);
				using (var dr = new SafeDataReader(cmd.ExecuteReader()))
				{
					Fetch(dr);
				}
			}

		}

		protected override void PrepareFetch(SqlCommand cm)
		{
			cm.CommandType = System.Data.CommandType.Text;
			// The query has no ORDER BY, so items appear in whatever order the server returns
			// them.
			cm.CommandText = "Select * from Web_WebBrowser";
		}

		protected override void Fetch(SafeDataReader dr)
		{
			while (dr.Read())
			{
				Add(WebBrowserSelectItem.GetObject(dr));
			}
		}

		/// <summary>
		/// Runs DataPortal_Fetch through the CSLA data portal and returns the filled list.
		/// </summary>
		public static WebBrowserSelectList GetList()
		{
			return DataPortal.Fetch<WebBrowserSelectList>();
		}
	}
	#endregion

	#region WebShopBrowser
	[Serializable]
	public class WebShopBrowser
	{
		private string website = string.Empty;
		private List<WebShopBrowserRow> rows = new List<WebShopBrowserRow>();
		private List<FrameRow> frameRows = new List<FrameRow>();
		
		private long supplierId;
		private long webBrowserId;
		private string webCompanyLogin = string.Empty;
		private string webUserName = string.Empty;
		private string webKeyword = string.Empty;

		public WebShopBrowser()
		{

		}

		public long SupplierId
		{
			get { return supplierId; }
			set { supplierId = value; }
		}

		public long WebBrowserId
		{
			get { return webBrowserId; }
			set { webBrowserId = value; }
		}

		public string WebKeyword
		{
			get { return webKeyword; }
			set { webKeyword = value; }
		}

		public string WebUserName
		{
			get { return webUserName; }
			set { webUserName = value; }
		}

		public string WebCompanyLogin
		{
			get { return webCompanyLogin; }
			set { webCompanyLogin = value; }
		}

		public List<FrameRow> FrameRows
		{
			get { return frameRows; }
			set { frameRows = value; }
		}

		public string Website
		{
			get
			{
				// Whenever rows are loaded, each read overwrites the stored value with the first
				// row's login site, so a value assigned through the setter is returned only while
				// Rows is empty.
				if (Rows.Count > 0)
				{
					website = rows[0].WebBrowserLoginSite;
				}
				return website;
			}
			set
			{
				website = value;
			}
		}

		public List<WebShopBrowserRow> Rows
		{
			get { return rows; }
			set { rows = value; }
		}

		/// <summary>
		/// Returns the first row whose ButtonCharacter matches, or null if none does. Rows whose
		/// column was empty carry the enum's zero value and can match it.
		/// </summary>
		public WebShopBrowserRow GetRowByCharacter(ButtonCharacterEnum character)
		{
			foreach (var row in Rows)
			{
				if (row.ButtonCharacter == character)
				{
					return row;
				}
			}
			return null;
		}

		/// <summary>
		/// Frames are matched by their button character, not by FrameCharacter.
		/// </summary>
		public FrameRow GetFrameRowByCharacter(ButtonCharacterEnum character)
		{
			foreach (var row in FrameRows)
			{
				if (row.ButtonCharacter == character)
				{
					return row;
				}
			}
			return null;
		}
		#region static function
		public static WebShopBrowser GetWebShopBrowserByWebShopSupplierId(long supplierId)
		{
			// An id below 1 or an unknown supplier returns null, while a supplier that lacks a
			// browser id, login or keyword throws WebShopException, so callers must handle both
			// outcomes. WebUserName is not checked and may be empty.
			if (supplierId < 1)
			{
				return null;
			}

			var supplier = Supplier.GetSupplier(supplierId);

			if (supplier == null)
			{
				return null;
			}

			if (supplier.WebBrowserId < 1)
			{
				throw new WebShopException("WebBrowserIdNotSet");
			}

			if (string.IsNullOrEmpty(supplier.WebCompanyLogin) || string.IsNullOrEmpty(supplier.WebKeyword))
			{
				throw new WebShopException("WebBrowserLoginDataNotSet");
			}

			var browser = GetWebShopBrowserByWebShopBrowserId(supplier.WebBrowserId);
			// The fetch command does not set WebBrowserId on its result, so it is copied here
			// along with the supplier's credentials.
			browser.WebBrowserId = supplier.WebBrowserId;
			browser.WebCompanyLogin = supplier.WebCompanyLogin;
			browser.WebKeyword = supplier.WebKeyword;
			browser.WebUserName = supplier.WebUserName;
			
			return browser;
		}

		private static WebShopBrowser GetWebShopBrowserByWebShopBrowserId(long webShopBrowserId)
		{
			// Sets WebId before execution, because the command rejects ids below 1.
			var cmd = new WebShopFetchCommand();
			cmd.WebId = webShopBrowserId;
			cmd = DataPortal.Execute<WebShopFetchCommand>(cmd);
			return cmd.Result;
		}

		#endregion
		}
	#endregion

	[Serializable]
	public class WebShopBrowserRow
	{
		private long webBrowserid;
		private string webBrowserLoginSite = string.Empty;
		private string methodName = string.Empty;
		private ButtonCharacterEnum buttonCharacter;
		private string buttonName = string.Empty;

		public WebShopBrowserRow()
		{

		}

		public long WebBrowserid
		{
			get { return webBrowserid; }
			set { webBrowserid = value; }
		}

		public string MethodName
		{
			get { return methodName; }
			set { methodName = value; }
		}

		public ButtonCharacterEnum ButtonCharacter
		{
			get { return buttonCharacter; }
			set { buttonCharacter = value; }
		}

		public string ButtonName
		{
			get { return buttonName; }
			set { buttonName = value; }
		}

		public string WebBrowserLoginSite
		{
			get { return webBrowserLoginSite; }
			set { webBrowserLoginSite = value; }
		}
	}
}
