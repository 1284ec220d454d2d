/*
 * Holds the positions of an indent and keeps the links between them consistent while they are
 * loaded, added from a tender, copied, saved and removed. Loading reads top-level positions from
 * one reader and, when asked, attaches sub-article and betterment rows from the next two result
 * sets to their parent positions. Saving and copying both give positions new ids and then rewrite
 * BelongsToPosition through an old-to-new id map, so a position that points at another in the list
 * keeps pointing at it. Removing a position also removes the positions that belong to it and, for
 * production articles, the related production rows.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Data;
using System.Data.SqlClient;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    /// <summary>
    /// IndentPosition list.<br/>
    /// This is a list of <see cref="IndentPosition"/> objects.
    /// </summary>
    [Serializable()]
    public class IndentPositionList : POPositionListBase<IndentPositionList, IndentPosition>
    {
        #region Fields

        /// <summary>
        /// Set on the first Dispose call, so the child positions are disposed at most once however
        /// often Dispose runs.
        /// </summary>
        private bool _disposedValue;

        #endregion

        #region Constructori und overrides

        /// <summary>
        /// Creates an empty list; reached only through GetNewList, since the other constructor
        /// loads from a reader.
        /// </summary>
        private IndentPositionList() { /* require use of factory methods */ }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="includeChilds">Ermittelt, ob die Childs (IndentSubArticle and IndentBetterments) mit ermittelt werden sollen.<br/>
        /// Wird parallel über 2 Lists gemacht, ist das Child in der IndentBettermentList nicht verknüpft, dieses muss später gesetzt werden!</param>
        private IndentPositionList(SafeDataReader dr, bool includeChilds)
        { 
            Fetch(dr,includeChilds);
        }
        #endregion

        #region model functions
        /// <summary>
        /// 
        /// </summary>
        public decimal SellingPriceWithTax
        {
            get
            {
                return CalculateSellingPriceWithTax();
            }
        }
        #region SaleTaxIsActiv

        /// <summary>
        /// Write-only: the flag is pushed down to each top-level position and to the betterments of
        /// each; sub-articles are not visited here.
        /// </summary>
        internal bool SaleTaxIsActiv
        {
            set
            {
                foreach (IndentPosition indentPosition in this)
                {
                    indentPosition.SaleTaxIsActiv = value;

                    foreach (IndentBetterment indentBetterment in indentPosition.IndentBetterments)
                    {
                        indentBetterment.SaleTaxIsActiv = value;
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Child Create Methods

        /// <summary>
        /// Creates a new <see cref="IndentPosition"/> object and adds it to the Range collection.
        /// </summary>
        /// <returns>A reference to the created <see cref="IndentPosition"/> object.</returns>
        protected override object AddNewCore()
        {
            // Hook used when a row is added through binding: the new position is appended at the
            // end and returned so the caller can edit it.
            IndentPosition item = IndentPosition.NewIndentPosition();
            Add(item);
            return item;
        }

        /// <summary>
        /// Returns a new <see cref="IndentPositionList"/> object.<br/>
        /// </summary>
        /// <returns>The new <see cref="IndentPositionList"/> object.</returns>
        public static IndentPositionList GetNewList()
        {
            return new IndentPositionList();
        }

        /// <summary>
        /// Returns a <see cref="IndentPositionList"/> object.<br/>
        /// </summary>
        /// <returns>The requested <see cref="IndentPositionList"/> object.</returns>
        internal static IndentPositionList GetList(SafeDataReader dr,bool includeChilds)
        {
            return new IndentPositionList(dr,includeChilds);
        }

        #endregion

        #region Data Access

        /// <summary>
        /// The single-argument fetch inherited from the base class is blocked, so any path that
        /// calls it fails at run time; load through GetList with the includeChilds flag instead.
        /// </summary>
        protected override void Fetch(SafeDataReader dr) 
        {
            throw new Exception("Please use Fetch(SafeDataReader dr, Boolean includeChilds).");
        }

        private void Fetch(SafeDataReader dr, Boolean includeChilds)
        {
            // List-changed events are off while rows are added and back on at the end, so bound
            // controls are not notified once per row.
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(IndentPosition.GetIndentPosition(dr));
            }

            // With the flag set the reader must hold three result sets in this order: top-level
            // positions, sub-article positions, betterments; without it only the first is read and
            // the reader is left on it.
            if (includeChilds)
            {
                //SubArticle!!
                dr.NextResult();
                // The nested call with includeChilds false reads just the sub-article result set
                // into a throwaway list, leaving the reader ready for the next NextResult.
                IndentPositionList indentSubArticleList = IndentPositionList.GetList(dr, false);
                for (int i = 0; i < indentSubArticleList.Count; i++ )
                {
                    IndentPosition indentSubArticle = indentSubArticleList[i];
                    // Each sub-article is flagged and attached to the position whose id equals its
                    // ParentPositionId; if no loaded position has that id the lookup returns null
                    // and the attach throws a NullReferenceException.
                    indentSubArticle.IsSubArticle = true;
                    //Eintrag auf dem MainLevel der zugehörige Artikel of the subarticle
                    GetIndentPosition(indentSubArticle.ParentPositionId).IndentSubArticles.Add(indentSubArticle);
                }
                //Betterment!!
                dr.NextResult();
                //Do no Correction, wird im AfterChildFETCH direkt gemacht
                IndentBettermentList indentBettermentList = IndentBettermentList.GetListWithoutSortnumberCorrection(dr);
                // Betterments are read without sort-number correction, and each is attached to the
                // position found for its ParentPositionId by asking each top-level position in
                // turn.
                for (int i = 0; i < indentBettermentList.Count; i++)
                {
                    IndentBetterment indentBetterment = indentBettermentList[i];
                    IndentPosition normalPosition = GetIndentPosition(indentBetterment.ParentPositionId);
                    normalPosition.IndentBetterments.Add(indentBetterment);
                    // Both objects are marked old after the Add, so freshly loaded data is left in
                    // the persisted state rather than counted as new.
                    indentBetterment.MarkAsOld();
                    normalPosition.MarkAsOld();

                }
            }
            RaiseListChangedEvents = true;
        }


        /// <summary>
        /// Update a root collection.
        /// </summary>
        internal Dictionary<Int64,Int64> Update(Devart.Data.SqlServer.SqlConnection cn, Indent indent, IndentPosition parent)
        {
            // Although DeletedList is cleared, no delete is issued here, and every position goes
            // through Insert; the returned map pairs each position's id before the insert with its
            // id afterwards.
            RaiseListChangedEvents = false;
            // update (thus delete) child objects
            DeletedList.Clear();

            //Aus einem Clonagevorgang kann der alte Compatibilitybetterment für eine neue Position auf Position zeigen,
            //dieser muss in der IndentBevorPositionid geändert werden
            Dictionary<Int64, Int64> oldNewIndentPositionId = new Dictionary<Int64, Int64>();
            foreach (IndentPosition indentPosition in this)
            {
                
                Int64 oldPositionId = indentPosition.PrimaryId;
                // BelongsToPosition 0 means no owning position. A reference is rewritten only if
                // its target was inserted earlier in this loop, so the referenced position must
                // come first in the list. Example: A has id -1 and comes back from Insert as 100,
                // so the map holds -1→100; B with BelongsToPosition -1 is changed to 100 before
                // its own insert.
                if (indentPosition.BelongsToPosition != 0 && oldNewIndentPositionId.ContainsKey(indentPosition.BelongsToPosition))
                {
                    indentPosition.BelongsToPosition = oldNewIndentPositionId[indentPosition.BelongsToPosition];
                }
                indentPosition.Insert(cn, indent, parent);

                // If two positions share an old id, only the first one's new id is kept in the
                // map.
                if (!oldNewIndentPositionId.ContainsKey(oldPositionId))
                {
                    oldNewIndentPositionId.Add(oldPositionId, indentPosition.PrimaryId);
                }
            }
            RaiseListChangedEvents = true;
            return oldNewIndentPositionId;
        }

        /// <summary>
        /// Diese Methode kümmert sich nicht um Prüfungen, die sich auf das übergeordnete Objekt beziehen [BelongsToPosition = normale Position], 
        /// diese werden in Indent.TenderPositions gemacht, bevor die Methode aufgerufen wird.<br/>
        /// </summary>
        /// <param name="tenderPosition"></param>
        /// <returns></returns>
        public IndentPosition Add(TenderPosition tenderPosition)
        {

            IndentPosition indentPosition = IndentPosition.NewIndentPosition();
            indentPosition.CopyContent(tenderPosition, indentPosition);

            // Delivery dates on or before today are moved to today, so a tender date of yesterday
            // becomes today; the latest date goes through its internal setter.
            if (indentPosition.EarlyDeliveryDate <= DateTime.Today)
                indentPosition.EarlyDeliveryDate = DateTime.Today;
            if (indentPosition.LatestDeliveryDate <= DateTime.Today)
                indentPosition.SetLatestDeliveryDateInternal(DateTime.Today);

            // Sort numbers are 1-based and taken before the Add, so with 3 positions already
            // present the new one gets 4.
            indentPosition.SortNumber = Count + 1;
            // The child lists must exist before the tender's sub-articles and betterments are
            // added into them below.
            indentPosition.CreateLists();

            // Records the tender position id with the Tender reference type as the source of this
            // position.
            indentPosition.SetConvertData(tenderPosition.TenderPositionId, PrimaryReferenceType.Tender);


            foreach (TenderPosition tenderSubArticle in tenderPosition.TenderSubArticles)
            {
                indentPosition.IndentSubArticles.Add(tenderSubArticle);
            }
            foreach (TenderBetterment tenderBetterment in tenderPosition.TenderBetterments)
            {
                indentPosition.IndentBetterments.Add(tenderBetterment);
            }

            // BelongsToPosition is copied as it stands, still holding the value from the tender
            // position; no id mapping happens here.
            indentPosition.BelongsToPosition = tenderPosition.BelongsToPosition;

            Add(indentPosition);
            // Rules are checked only after the position is in the list and its children are
            // attached.
            indentPosition.CheckRules();

            return indentPosition;

        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="indentPositionId"></param>
        /// <returns></returns>
        internal IndentPosition GetIndentPosition(Int64 indentPositionId)
        {
            IndentPosition indentPosition = null;
            foreach (IndentPosition _indentPosition in this)
            {
                // Each top-level position is asked in turn through its own lookup; the first
                // non-null result ends the loop, and an empty list or no match returns null.
                indentPosition = _indentPosition.GetIndentPositionByPosition(indentPositionId);
                if (indentPosition != null)
                    break;
            }
            return indentPosition;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="linkArticleColorSizeId"></param>
        /// <param name="parentPositionId"></param>
        /// <returns></returns>
        internal IndentPosition GetIndentPosition(Int64 linkArticleColorSizeId, Int64 parentPositionId)
        {
            foreach (IndentPosition indentPosition in this)
            {
                // Only top-level positions are compared, and both LinkArticleColorSizeId and
                // ParentPositionId must match; no match returns null.
                if (indentPosition.LinkArticleColorSizeId == linkArticleColorSizeId && indentPosition.ParentPositionId == parentPositionId)
                {
                    return indentPosition;
                }
            }
            return null;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="indentManagerPositionDataId"></param>
        /// <returns></returns>
        public IndentPosition GetIndentPosition(Guid indentManagerPositionDataId)
        {
            foreach (IndentPosition indentPosition in this)
            {
                if (indentPosition.IndentManagerPositionDataId == indentManagerPositionDataId)
                {
                    return indentPosition;
                }
            }
            // Unlike TryGetIndentPosition, a miss is an error here: only top-level positions are
            // searched and no match throws DataNotFoundException.
            throw new DataNotFoundException(String.Format("NoPositionFoundWithIndentManagerPositionDataId: {0}", indentManagerPositionDataId));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="indentManagerPositionDataId"></param>
        /// <returns></returns>
        public IndentPosition TryGetIndentPosition(Guid indentManagerPositionDataId)
        {
            foreach (IndentPosition indentPosition in this)
            {
                if (indentPosition.IndentManagerPositionDataId == indentManagerPositionDataId)
                {
                    return indentPosition;
                }
            }
            // Same top-level search as the Guid lookup above, but a miss returns null instead of
            // throwing.
            return null;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="linkArticleColorSizeId"></param>
        /// <param name="handleLacs"></param>
        /// <returns></returns>
        [Obsolete("Identifizierung über handleLacs und lacs nicht möglich, da mehrere gleiche positionen in einem Auftrag/Angebot möglich sein sollen",true)]
        public IndentPosition GetItem(Int64 linkArticleColorSizeId, Int64 handleLacs)
        {
            // Marked obsolete as an error, so any call to this method fails to compile.
            foreach (IndentPosition indentPosition in this)
            {
                if (indentPosition.LinkArticleColorSizeId == linkArticleColorSizeId && indentPosition.HandleLacs == handleLacs)
                {
                    return indentPosition;
                }
            }
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            // Children are disposed only on an explicit dispose and only once; the flag is set and
            // the base class disposed on every call.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    foreach (IndentPosition indentPosition in this)
                    {
                        indentPosition.Dispose();
                    }
                }

            }
            _disposedValue = true;
            base.Dispose(disposing);
        }
        #region Helper Functions

        protected decimal CalculateSellingPriceWithTax()
        {
            decimal priceWithTax = new decimal(0);
            foreach (IndentPosition indentPosition in this)
            {
                priceWithTax += indentPosition.SellingPriceWithTax;
            }
            return priceWithTax;
        }

        internal void SetPositionDataForCopy()
        {
            RaiseListChangedEvents = false;

            // Current sales tax rates are loaded once and applied to positions, sub-articles and
            // betterments whose tax id is found; an unknown tax id keeps the old percentage.
            SalesTaxList salesTaxList = SalesTaxList.GetList();
            Dictionary<Int64, Int64> oldNewIndentPositionId = new Dictionary<Int64, Int64>();
            foreach (IndentPosition node in this)
            {
                // The old id is read before CreateUniqueId replaces it, and is also recorded as
                // the conversion source with the IndentPosition reference type.
                Int64 oldPrimaryId = node.PrimaryId;
                node.SetConvertData(node.PrimaryId, PrimaryReferenceType.IndentPosition);
                node.CreateUniqueId();
                // Ordered and delivered amounts and the calculation corrections are set to zero
                // and the file link dropped, so none of these carry over into the copy.
                node.OrderedAmount = node.OrderedAmount.CreateZero();
                node.DeliveredAmount = node.DeliveredAmount.CreateZero();
                node.FileSystem = null;
                node.CalculationCorrectionQuantity = node.DeliveredAmount.CreateZero();
                node.CalculationCorrectionBuyingPrice = 0;
                node.CalculationCorrectionSellingPrice = 0;
                if (!oldNewIndentPositionId.ContainsKey(oldPrimaryId))
                {
                    oldNewIndentPositionId.Add(oldPrimaryId, node.PrimaryId);
                }
                if(node.EarlyDeliveryDate <= DateTime.Today)
                    node.EarlyDeliveryDate = DateTime.Today;
                if(node.LatestDeliveryDate <= DateTime.Today)
                    node.LatestDeliveryDate = DateTime.Today;

                decimal salePercent;
                if(salesTaxList.TryGetValue(node.SaleTaxId, out salePercent))
                    node.SalePercent = salePercent;
                // For temp positions ArticleId and LinkArticleColorSizeId are set to 0.
                if (node.IsTemp)
                {
                    node.ArticleId = 0;
                    node.LinkArticleColorSizeId = 0;
                }
                if (node.IsExpense)
                {
                    node.ExpenseQuantityUsed = node.Quantity.CreateZero();
                }
                
                // The copy is marked new; its sub-articles also get PrimaryId 0 instead of a new
                // unique id and are not added to the id map.
                node.MarkAsNew();
                foreach (IndentPosition subArticle in node.IndentSubArticles)
                {
                    subArticle.PrimaryId = 0;
                    subArticle.MarkAsNew();
                    subArticle.OrderedAmount = subArticle.OrderedAmount.CreateZero();
                    subArticle.DeliveredAmount = subArticle.DeliveredAmount.CreateZero();
                    subArticle.FileSystem = null;
                    if (salesTaxList.TryGetValue(subArticle.SaleTaxId, out salePercent))
                        subArticle.SalePercent = salePercent;
                }
                foreach (IndentBetterment indentBetterment in node.IndentBetterments)
                {
                    indentBetterment.SetConvertData(indentBetterment.PrimaryId, PrimaryReferenceType.IndentBetterment);
                    indentBetterment.FileSystem = null;
                    indentBetterment.LatestDeliveryDateFromPosition = DateTime.Today;
                    indentBetterment.CalculationCorrectionQuantity = indentBetterment.Quantity.CreateZero();
                    indentBetterment.CalculationCorrectionBuyingPrice = 0;
                    indentBetterment.CalculationCorrectionSellingPrice = 0;
                    // Copied betterments restart in the Open state with their latest delivery date
                    // from the position set to today.
                    indentBetterment.OrderStateId = (int)Beldelin.PromotionalOffice.Library.TableEnums.IndentGeneralStatusEnum.Open;
                    if (salesTaxList.TryGetValue(indentBetterment.SaleTaxId, out salePercent))
                        indentBetterment.SalePercent = salePercent;
                }
            }

            // References are rewritten in a second pass, after every position has its new id, so a
            // position may point to one earlier or later in the list; values not in the map stay
            // unchanged.
            foreach (IndentPosition node in this)
            {
                if (node.BelongsToPosition != 0 && oldNewIndentPositionId.ContainsKey(node.BelongsToPosition))
                {
                    node.BelongsToPosition = oldNewIndentPositionId[node.BelongsToPosition];
                }
            }

            RaiseListChangedEvents = true;
        }


        protected override void RemoveItem(int index)
        {
            //wird der Artikel gelöscht, der die Produktion gestartet hat, müssen auch die Produktionsartikel dazu gelöscht werden
            Int64? productionArticleId = null;
            // The removed position's id, root id and production-article flag are captured first,
            // because the item is gone after base.RemoveItem.
            var indentPosition = this[index];
            if (indentPosition.IsProductionArticle)
            {
                productionArticleId = indentPosition.PrimaryId;
            }

            var primaryId = indentPosition.PrimaryId;
            
            var rootId = indentPosition.RootId;

            base.RemoveItem(index);

            //man geht vom hinteren Bereich nach vorn, durch das Löschen von Positionen verkürzt sich die liste
            //Hier müssen alle Positionen gelöscht werden, die zur gleichen BelongsTo gehören/Rootid+ Remove der Position
            for (int i = this.Count - 1; i >= 0; i--)
            {
                // Positions that belonged to the removed one are removed too; the loop runs from
                // the end so removals do not shift indexes still to be visited.
                IndentPosition position = this[i];

                if (position.BelongsToPosition == primaryId)
                {
                    base.Remove(position);
                    //RemoveItem(i) haut rein, weil er das Control noch nicht geschlossen hat
                }
            }
            // The remaining steps run only when the removed position belonged to a production
            // article.
            if (!indentPosition.BelongsToProductionArticle)
                return;
            
            // If the removed position was itself a production article, every position whose RootId
            // equals its id is removed as well.
            if (productionArticleId != null)
            {
                for (int i = this.Count - 1; i >= 0; i--)
                {
                    IndentPosition position = this[i];
                    if (position.RootId == productionArticleId)
                    {
                        base.Remove(position);
                    }
                }
            }

            // The root stays while any remaining position still belongs to it and goes with the
            // last one. Example: root 10 with positions 11 and 12 both belonging to 10; removing
            // 11 keeps 10, and removing 12 afterwards finds none left and removes 10.
            var isStillProductionArticle = false;
            for (int i = this.Count - 1; i >= 0; i--)
            {
                IndentPosition position = this[i];
                if (position.BelongsToPosition == rootId)
                {
                    isStillProductionArticle = true;
                    break;
                }
            }
            if (!isStillProductionArticle)
            {
                for (int i = this.Count - 1; i >= 0; i--)
                {
                    IndentPosition position = this[i];
                    if (position.PrimaryId == rootId)
                    {
                        base.Remove(position);
                        break;
                    }
                }
            }
        }

        #endregion
        #endregion
    }
}
