using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice
{
    /// <summary>
    /// List for the Link between AdvancedInvoice and Invoice items.
    /// </summary>
    [Serializable]
	public class LinkInvoiceAdvancedInvoiceList : PORootListBase<LinkInvoiceAdvancedInvoiceList, LinkInvoiceAdvancedInvoice>
	{
        #region Properties

        /// <summary>
        /// Returns the sum of all UsedSellingPrice.
        /// </summary>
        public decimal UsedSellingPriceTotal
        {
            get
            {
                decimal retValue = new decimal(0);
                foreach (LinkInvoiceAdvancedInvoice item in this)
                    retValue += item.UsedSellingPrice;

                return retValue;
            }
        }
        /// <summary>
        /// Gibt die Summe der verwendeten Verkaufspreise (inkl. Tax-Art) zurück
        /// </summary>
        public decimal UsedSellingPriceWithTaxTotal
        {
            get
            {
                // Sum of the unrounded price total and the rounded tax total.
                return UsedSellingPriceTotal + UsedSellingPriceOnlyTaxTotal;
            }
        }

        

        /// <summary>
        /// Gibt die Summe der in diese Rechnung einbezogenen Mehrwertsteuerpositionen zurück.
        /// </summary>
        public decimal UsedSellingPriceOnlyTaxTotal
        {
            get
            {
                decimal retValue = new decimal(0);
                foreach (LinkInvoiceAdvancedInvoice item in this)
                    retValue += item.UsedSellingPriceMwStOnly;

                // Only the tax total is rounded to 2 places with midpoint away from zero, e.g.
                // 0.125 becomes 0.13; the price total stays unrounded, so the with-tax total
                // carries the price sum's full precision.
                return Math.Round(retValue, 2, MidpointRounding.AwayFromZero);
            }
        }


        #endregion

        #region C'tor

        /// <summary>
        /// C'tor durch CSLA
        /// </summary>
        protected LinkInvoiceAdvancedInvoiceList()
        { /* require use of factory methods */ }

        /// <summary>
        /// C'tor mit Reader-Parameter
        /// </summary>
        protected LinkInvoiceAdvancedInvoiceList(SafeDataReader dr)
            : base(dr)
        { /* require use of factory methods */ }

        #endregion

        #region Data Access

        /// <summary>
        /// Returns an empty list without touching the database.
        /// </summary>
        internal static LinkInvoiceAdvancedInvoiceList CreateList()
        {
            return new LinkInvoiceAdvancedInvoiceList();
        }


        protected void DataPortal_Fetch(GetByOwnerCriteria criteria)
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    PrepareFetch(cmd, criteria);
                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

       

        protected void PrepareFetch(SqlCommand cm, GetByOwnerCriteria criteria)
        {

            // Only Invoice and AdvancedInvoice owners are supported; any other reference type
            // throws NotImplementedException with the type in the message.
            switch (criteria.MyType)
            {
                case PrimaryReferenceType.Invoice:
                    SQLLinkInvoiceAdvancedInvoice.GetListByInvoiceId.PrepareSqlCommand(cm);
                    break;
                case PrimaryReferenceType.AdvancedInvoice:
                    SQLLinkInvoiceAdvancedInvoice.GetListByAdvancedInvoiceId.PrepareSqlCommand(cm);
                    break;
                default:
                    string xout = string.Format("Auslesen für {0} nicht möglich!", criteria.MyType);
                    throw new NotImplementedException(xout);
            }


            // Both prepared statements filter on @PrimaryId, so the value is added here under
            // @PrimaryId.
            cm.Parameters.AddWithValue("@PrimaryId", criteria.TargetId);
        }



        protected override void Fetch(SafeDataReader dr)
        {
            // Reads every remaining row of the current result set, one link per row, so the reader
            // must already be positioned on the link result set.
            while (dr.Read())
                Add(LinkInvoiceAdvancedInvoice.GetObject(dr));
        }

        /// <summary>
        /// Saves all items by calling the Update() method of each item contained.
        /// The connection object is passed into this
        /// method in order to encapsulate the data access within the DAL. The
        /// reference to the parent object is passed to all child objects in
        /// case access to this object is required for child object persistence.
        /// </summary>
        /// <param name="cn">Active connection object</param>
        internal void Update<P> (SqlConnection cn, P parent) where P : POBusinessBase<P>
        {
            // Children are saved with list-changed events suppressed. Unlike the root update,
            // DeletedList is not processed here.
            RaiseListChangedEvents = false;

            foreach (LinkInvoiceAdvancedInvoice child in this)
                child.Update(cn, parent);

            RaiseListChangedEvents = true;
        }


        #endregion

        #region Factory Methods

        internal static LinkInvoiceAdvancedInvoiceList GetList(SafeDataReader dr)
        {
            return new LinkInvoiceAdvancedInvoiceList(dr);
        }

        /// <summary>
        /// Liest die LinkInvoiceAdvancedInvoice ein
        /// </summary>
        internal static LinkInvoiceAdvancedInvoiceList GetList(SafeDataReader dr, bool parentIsStorno)
        {
            var result = new LinkInvoiceAdvancedInvoiceList(dr);

            // Every loaded link takes on the storno flag of the parent invoice.
            foreach (var item in result)
                item.InvoiceIsStorno = parentIsStorno;

            return result;
        }

        /// <summary>
        /// Stellt die zusammenfassung zweier Liste in einer Liste dar.
        /// </summary>
        internal void Add(LinkInvoiceAdvancedInvoiceList list)
        {
            // Appends the items of the other list to this one; duplicates are not checked.
            foreach(var item in list)
            {
                Add(item);
            }
        }

        #endregion
    }
}
