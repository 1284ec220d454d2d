/*
 * Models one sub-article consumed by a production run: how much is needed per unit, how many units
 * are produced, and which storage areas supply it. QuantityNeeded is the per-package amount
 * multiplied by the production quantity, or the per-package amount alone when Absolute is set.
 * Free and assigned amounts are totals over the attached storage areas. Changing
 * ProductionQuantity or StartProduction reruns AutomaticalAssignValues, which clears every area's
 * assignment and then spreads the needed amount over the areas. New items take negative temporary
 * ids from a static counter, and FetchObject loads persisted rows by column name.
 */
using System;

using System.Collections.Generic;

using System.Linq;


using System.Text;

using Csla;

using Csla.Data;

using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Common;



using Beldelin.PromotionalOffice.Library.Helpers;

using Beldelin.PromotionalOffice.Library.Models.StockManagement;

using Beldelin.PromotionalOffice.Library.TableEnums;



namespace Beldelin.PromotionalOffice.Library.Models.ProductionManagement

{
    [Serializable]

    public class ProductionSubArticleItem: DisposableBusinessBase<ProductionSubArticleItem>

    {

        #region Members

#pragma warning disable 1591



        /// <summary>
        /// Shared by every instance in the process and decremented on each CreateUniqueId call, so
        /// temporary ids run -1, -2, -3 and so on.
        /// </summary>
        private static int _lastNewId;

	internal long primaryId;
	private string articleName = string.Empty;

	private Quantity quantityPerPackage;

	private Quantity productionQuantity;

	private bool absolute;



        private readonly StorageAreaList storageAreaAssignList = StorageAreaList.NewStorageAreaList();

        private readonly LinkProduktionSubArticleStorageAreaList linkProduktionSubArticleStorageAreas = LinkProduktionSubArticleStorageAreaList.CreateList();

        

        private bool startProduction = true;
		private ProductionStateEnum currentProductionState;



        private long reservationId;

        private long linkArticleColorSizeId;

        private long handleLacs;

        private Quantity reservatedQuantity;

        private bool produktionForIndent;




	#pragma warning restore
		#endregion //Members



		#region Introspection
		/// <summary>
		/// The first call in a process gives -1 and the second gives -2, so temporary ids never
		/// repeat within the process.
		/// </summary>
		internal void CreateUniqueId()

		{

		    _lastNewId--;

		    primaryId = _lastNewId;

		}



	    protected override object GetIdValue()
		{
			return primaryId;
		}
		#endregion //Introspection



		#region Properties

        public long PrimaryId

        {

            get { return primaryId; }

	        protected set 
				{
				if(primaryId.Equals(value)) return;
				primaryId = value;
				}

        }

        

        /// <summary>

        /// Artikelname

        /// </summary>

        public string ArticleName

        {

            get { return articleName; }

	        set 
				{
				// Turning null into an empty string keeps articleName non-null, so the getter
				// never returns null and the Equals call below has an object to run on.
				if(value==null) value = String.Empty;

				if (articleName.Equals(value)) return;
				articleName = value;
				}

        }





        

        /// <summary>

        /// Menge pro Karton

        /// </summary>

        public Quantity QuantityPerPackage

        {

            get { return quantityPerPackage; }

	        set 
				{
				if(quantityPerPackage.Equals(value)) return;
				quantityPerPackage = value;
				}

        }



        /// <summary>
        /// Example: 2 per package and a production quantity of 50 give 100; with Absolute set, the
        /// result is 2 whatever the production quantity is.
        /// </summary>
        public Quantity QuantityNeeded

        {

            get

            {

                if (Absolute)
                    return quantityPerPackage;

                return quantityPerPackage * productionQuantity;

            }

        }



        /// <summary>

        /// Produktionsmenge

        /// </summary>

        public Quantity ProductionQuantity

        {

            get { return productionQuantity; }

            set
            {
                // The static Equals also handles a null current value. Any real change
                // redistributes the storage assignments.
                if (Equals(productionQuantity, value)) return;
                productionQuantity = value;
                AutomaticalAssignValues();
            }
        }



        public bool Absolute

        {

            get { return absolute; }
            set

            {
                if (absolute.Equals(value)) return;
                absolute = value;
            }

        }



        // Wird nur für das Befüllen mit Daten benötigt, wird nicht gemerged

        public StorageAreaList StorageAreaAssignList

        {

            get { return storageAreaAssignList; }

        }



        internal LinkProduktionSubArticleStorageAreaList LinkProduktionSubArticleStorageAreas

        {

            get { return linkProduktionSubArticleStorageAreas; }

        }



        /// <summary>

        /// Verfügbare Menge

        /// </summary>

        public Quantity AmountFreeToUse
        {
            // Adds the free amounts of all attached areas, for example 10 and 5 give 15. The total
            // stays null when no areas are attached.
            get
            {
                Quantity result = null;

               

                foreach (StorageArea storageArea in storageAreaAssignList)
                {
                    if (result == null)
                        result = storageArea.AmountFreeToUse;
                    else
                        result += storageArea.AmountFreeToUse;

                }



                return result;



            }

        }




	    /// <summary>

        /// Zugewiesene Menge

        /// </summary>

        public Quantity AssignedValue
        {
            // Adds the assigned amounts in the same way. The result is null for an empty area
            // list.
            get
            {
                Quantity result = null;

                foreach (StorageArea storageArea in storageAreaAssignList)
                {
                    if (result == null)
                        result = storageArea.AssignedValue;
                    else
                        result += storageArea.AssignedValue;
                }

                return result;
            }
        }

        /// <summary>

        /// Maximal mögliche Menge mit diesem Artikel

        /// </summary>

        public Quantity ProductionMaxQuantityWithThisSubArticle
        {
            get
            {
                // A fixed amount can be covered either once or not at all, so the result is 1 or
                // 0. For example, 30 free with 20 required gives 1.
                if (Absolute)
                {
                    return AmountFreeToUse >= QuantityPerPackage
                        ? new Quantity(1, quantityPerPackage.Unit)
                        : new Quantity(0, quantityPerPackage.Unit);
                }
                
                // Example: 75 free with 30 per unit gives 2.5, expressed in the unit of
                // quantityPerPackage.
                return new Quantity(AmountFreeToUse/QuantityPerPackage, quantityPerPackage.Unit);
            }
        }

        public Quantity ProductionMaxQuantityWithThisSubArticleReservation
        { 
            get 
            {
                // Unlike the free-stock variant, this rounds down to a whole number: a reservation
                // of 75 with 30 per unit gives 2.5, which becomes 2.
                return Absolute ? 
                    ReservatedQuantity >= QuantityPerPackage ? new Quantity(1, quantityPerPackage.Unit) : new Quantity(0, quantityPerPackage.Unit) 
                    : new Quantity(Math.Floor(ReservatedQuantity / QuantityPerPackage), quantityPerPackage.Unit); 
            }
        }



        internal bool StartProduction
        {
            get { return startProduction; }
            set
            {
                if (startProduction.Equals(value)) return;
                // Once production is running or finished, changes are ignored silently and the
                // assignments are left as they are.
                switch (CurrentProductionState)
                {
                    case ProductionStateEnum.ProductionRunning:
                    case ProductionStateEnum.ProductionFinished:
                        return;
                }

                startProduction = value;
                AutomaticalAssignValues();
            }
        }



        internal ProductionStateEnum CurrentProductionState

        {

            get { return currentProductionState; }

            set
            {
                if (currentProductionState.Equals(value)) return;
                currentProductionState = value;
            }

        }

        

        public long ReservationId

        {

            get { return reservationId; }

            set
            {

                if (reservationId.Equals(value)) return;

                reservationId = value;

            }

        }



        public long LinkArticleColorSizeId

        {

            get { return linkArticleColorSizeId; }
            set

            {

                if (linkArticleColorSizeId.Equals(value)) return;

                linkArticleColorSizeId = value;

            }

        }



        public long HandleLacs

        {

            get { return handleLacs; }

            set
            {

                if (handleLacs.Equals(value)) return;

                handleLacs = value;

            }

        }



        public Quantity ReservatedQuantity

        {

            get { return reservatedQuantity; }

            set
            {

                if (reservatedQuantity.Equals(value)) return;

                reservatedQuantity = value;

            }

        }



        public bool ProduktionForIndent

        {

            get { return produktionForIndent; }
            set

            {

                if (produktionForIndent.Equals(value)) return;

                produktionForIndent = value;

            }
        }
        #endregion //Properties



        #region Business Methods

        #region BusinessRules



        private void AddCustomRules()

        {



        }



        /// <summary>

        /// Achtung: Vorhandene BusinessRules werden bereitz vom Framwork hinzugefügt/überschrieben.

        /// </summary>

        protected override void AddBusinessRules()

        {

            AddCustomRules();

        }



        #endregion //BusinessRules



        #region ValueCalculations

        /// <summary>
        /// Every area's assignment is reset to zero before the StartProduction check, so switching
        /// production off leaves all areas at zero. Otherwise the areas are visited in the reverse
        /// order of the sorted dictionary. Each area takes what is still needed, up to its free
        /// amount. Example: needed 12 and free amounts 10 then 5 give assignments of 10 and 2. If
        /// the total free amount is below the need, every area is fully assigned and the shortfall
        /// stays unassigned.
        /// </summary>
        private void AutomaticalAssignValues()
        {
			Dictionary<long, Quantity> list = new Dictionary<long, Quantity>();



			foreach (StorageArea storageArea in storageAreaAssignList)
			{
				storageArea.AssignedValue = storageArea.AssignedValue.CreateZero();
				// Dictionary.Add throws ArgumentException if two attached areas share a
				// StorageAreaId.
				list.Add(storageArea.StorageAreaId, storageArea.AmountFreeToUse);
			}


		    // Only the key order of the returned dictionary matters here, because it sets the
		    // order in which areas are filled.
		    list = SortHelper.SortByValue(list);

            if (!StartProduction) return;


		    List<long> keys = new List<long>(list.Keys);
		    keys.Reverse();

		    Quantity quantityLeft = QuantityNeeded;

		    foreach (long key in keys)
		    {
		        // The id is cast to int before the lookup, so it has to fit in the int range.
		        int listId = (int)key;
		        StorageArea storageArea = StorageAreaAssignList.GetItem(listId);

		        // When the free amount exactly equals what is left, this area takes all of it and
		        // the loop stops.
		        if (storageArea.AmountFreeToUse >= quantityLeft)
		        {
		            storageArea.AssignedValue = quantityLeft;
		            break;
		        }
		        else
		        {
		            storageArea.AssignedValue = storageArea.AmountFreeToUse;
		            quantityLeft -= storageArea.AmountFreeToUse;
		        }
		    }

		}




        #endregion



		#region Data Access

        /// <summary>
        /// Fields are written directly, so AutomaticalAssignValues does not run during loading.
        /// Production quantity, reserved quantity and state are not read here and keep their
        /// defaults until they are set.
        /// </summary>
        internal void FetchObject(SafeDataReader dr)
        {
            this.primaryId = dr.GetInt64(ProductionSubArticleColumns.ProductionSubArticleId.ToString());
            this.absolute = dr.GetBoolean(ProductionSubArticleColumns.Absolute.ToString());
            this.articleName = dr.GetString(ProductionSubArticleColumns.ArticleName.ToString());
            this.quantityPerPackage = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "QuantityPerPackage");
            this.linkArticleColorSizeId = dr.GetInt64(ProductionSubArticleColumns.LinkArticleColorSizeId.ToString());
            this.handleLacs = dr.GetInt64(ProductionSubArticleColumns.HandleLacs.ToString());
            this.reservationId = dr.GetInt64(ProductionSubArticleColumns.ReservationId.ToString());
        }



        #endregion //Data Access



        #endregion //Business Methods





        /// <summary>
        /// Makes CSLA's protected MarkOld public, so the object no longer counts as new or dirty.
        /// </summary>
        public void MarkAsOld()
        {
        MarkOld();
        }


    }

}
