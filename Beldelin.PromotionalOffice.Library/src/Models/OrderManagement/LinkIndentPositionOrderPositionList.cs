/*
 * Loads and saves the links between indent positions and order positions that belong to one order
 * position or one indent position. GetListByOwner sends a GetByOwnerCriteria through the data
 * portal to DataPortal_Fetch. That method queries LinkIndentPositionOrderPositionView on the
 * column chosen by the criteria type, and Fetch turns each row into an item.
 */
using System;
using System.Linq;
using System.Text;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using Csla;
using Devart.Data.SqlServer;
using System.Data;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement
{
    [Serializable]
    public class LinkIndentPositionOrderPositionList : PORootListBase<LinkIndentPositionOrderPositionList, LinkIndentPositionOrderPositionItem>
    {
        /// <summary>
        /// Called by data binding to add a row: creates a new link item through NewObject, appends
        /// it and returns it.
        /// </summary>
        protected override object AddNewCore()
        {
            LinkIndentPositionOrderPositionItem item = LinkIndentPositionOrderPositionItem.NewObject();
            this.Add(item);
            return item;
        }

        #region Constructors
        protected LinkIndentPositionOrderPositionList()
        { }
        protected LinkIndentPositionOrderPositionList(Csla.Data.SafeDataReader dr)
            : base(dr)
        { }
        #endregion

        #region DatabaseIntegration
        protected void DataPortal_Fetch(GetByOwnerCriteria criteria)
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.CreateCommand())
                {
                    System.Text.StringBuilder sbq = new System.Text.StringBuilder();
                    sbq.Append("SELECT * FROM [LinkIndentPositionOrderPositionView]");
                    sbq.AppendLine("WHERE");
                    switch (criteria.MyType)
                    {
                        case PrimaryReferenceType.OrderPosition:
                            sbq.AppendLine("[OrderPositionId]");
                            break;
                        case PrimaryReferenceType.IndentPosition:
                            sbq.AppendLine("[IndentPositionId]");
                            break;
                        // Any other reference type throws before a query is sent to the database.
                        default:
                            throw new ArgumentOutOfRangeException("criteria", "Only IndentPosition and OrderPosition allowed");
                    }
                    sbq.Append(" = @targetId");
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = sbq.ToString();
                    cmd.Parameters.AddWithValue("@targetId", criteria.TargetId);
                    using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }
        /// <summary>
        /// Reads until the reader is exhausted and appends the items in the order the rows arrive.
        /// </summary>
        protected override void Fetch(SafeDataReader dr)
        {
            while (dr.Read())
            {
                this.Add(LinkIndentPositionOrderPositionItem.GetObject(dr));
            }
        }
        #endregion

        #region Factory
        /// <summary>
        /// Unwraps the DataPortalException and rethrows its BusinessException, so callers catch the
        /// exception raised during the fetch rather than the data portal wrapper.
        /// </summary>
        public static LinkIndentPositionOrderPositionList GetListByOwner(PrimaryReferenceType type, long targetId)
        {
            try
            {
                return Csla.DataPortal.Fetch<LinkIndentPositionOrderPositionList>(new GetByOwnerCriteria(targetId, type));
            }
            catch (Csla.DataPortalException exception)
            {
                throw exception.BusinessException;
            }
        }
        /// <summary>
        /// Calls the base DataPortal_Update directly, so the update runs in the current process
        /// instead of passing through the data portal.
        /// </summary>
        internal void SaveOnServer()
        {
            base.DataPortal_Update();
        }
        #endregion
    }
}
