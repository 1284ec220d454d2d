/*
 * Loads a read-only list of webshop id and name pairs. GetList goes through the CSLA data portal,
 * which calls DataPortal_Fetch; that method runs one plain SELECT against the Webshop table and
 * adds a pair per row, with column 0 read as the int id and column 1 as the name.
 */
using System;
using System.Linq;
using System.Text;

using Csla;
using Csla.Rules;

#region << System.Data namespaces >>
using System.Data;
using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.DataLayer;
#endregion

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    /// WebshopList (name value list).<br/>
    /// This class is a strongly-typed collection of webshop ids and names.
    /// </summary>
    [Serializable]
    public class WebshopList : NameValueListBase<int, string>
    {
        #region Factory Methods

        public static WebshopList GetList()
        {
            return Csla.DataPortal.Fetch<WebshopList>();
        }

        #endregion

        #region Constructor

        private WebshopList()
        { /* Prevent direct creation */ }

        #endregion

        #region Data Access
        #region Object Fetch

        private void DataPortal_Fetch()
        {
            using (var ctm = Database.GetConnectionManager())
            {
                using (var cmd = ctm.CreateCommand())
                {
                    cmd.CommandText = "SELECT WebshopId, WebshopName from Webshop";
                    using (var dr = cmd.ExecuteReader())
                    {
                        // Events are suppressed during loading, and IsReadOnly is lowered only
                        // long enough for Add to succeed. It is restored afterwards so callers
                        // cannot change the list.
                        RaiseListChangedEvents = false;
                        IsReadOnly = false;
                        while (dr.Read())
                        {
                            Add(new NameValuePair(dr.GetInt32(0), dr.GetString(1)));
                        }
                        IsReadOnly = true;
                        RaiseListChangedEvents = true;
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
