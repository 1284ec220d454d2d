/*
 * Collects the article pictures for a set of tenders. The public GetPictures takes search result
 * items, picks out their tender ids and passes them to the private overload, which builds a
 * command over a fixed array of those ids and runs it through the CSLA DataPortal.
 * DataPortal_Execute walks each tender's positions, loads each position's article and adds one
 * entry per article picture. The caller then reads the Pictures list from the command instance
 * that the portal returns.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Tender;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Csla;

namespace Beldelin.PromotionalOffice.Library
{
    /// <summary>
    /// Stellt das CSLA Command Objekt für das Ermitteln der Angebotsbilder zur Verfügung.
    /// </summary>
    [Serializable]
    public class GetTenderPictureCommand
        : CommandBase<GetTenderPictureCommand>
    {
        /// <summary>
        /// Holds tender ids, not search result items, and is set only by the id constructor.
        /// </summary>
        readonly IEnumerable<long> tenderSearchResultItems;
        IList<TenderPictureInfo> pictures = new List<TenderPictureInfo>();

        private GetTenderPictureCommand()
        { }

        private GetTenderPictureCommand(IEnumerable<long> tenderSearchResultItems)
        {
            this.tenderSearchResultItems = tenderSearchResultItems;
        }

        /// <summary>
        /// Liefert eine Liste mit <see cref="TenderPictureInfo"/> Objekten.
        /// </summary>
        public IList<TenderPictureInfo> Pictures
        {
            // Only DataPortal_Execute fills this list, and it never removes duplicates, so an
            // article that appears in several positions or tenders adds its pictures once for each
            // appearance.
            get { return pictures; }
        }

        /// <summary>
        /// Führt das CSLA Command Objekt aus.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            foreach (long tenderId in tenderSearchResultItems)
            {
                Tender tender = Tender.GetByPrimaryId(tenderId);

                foreach (TenderPosition position in tender.TenderPositions)
                {
                    Article article = Article.GetArticle(position.ArticleId);

                    foreach (ArticlePicture picture in article.ArticlePictures)
                    {
                        string name = picture.Name;
                        
                        // A name without an extension gets .gif, so "logo" becomes "logo.gif",
                        // while "logo.png" stays as it is.
                        if (!Path.HasExtension(name))
                        {
                            name = Path.ChangeExtension(name, ".gif");
                        }

                        pictures.Add(new TenderPictureInfo(name, picture.PictureContent));
                    }
                }
            }
        }

        /// <summary>
        /// Ermittelt die Angebotsbilder anhand der Angebots Ids.
        /// </summary>
        /// <param name="tenderIds">IEnumerable(OF Long)</param>
        /// <returns>IEnumerable(OF <see cref="TenderPictureInfo"/>)</returns>
        private static IEnumerable<TenderPictureInfo> GetPictures(IEnumerable<long> tenderIds)
        {
            // ToArray fixes the ids at this point, so the command carries a concrete array rather
            // than a deferred query over the caller's items.
            GetTenderPictureCommand command = new GetTenderPictureCommand(tenderIds.ToArray());
            // Pictures is read from the returned command because that is the instance whose
            // DataPortal_Execute filled the list.
            GetTenderPictureCommand result = DataPortal.Execute(command);
            return result.Pictures;
        }

        /// <summary>
        /// Ermittelt die Angebotsbilder.
        /// </summary>
        /// <param name="tenderSearchResultItems">IEnumerable(OF <see cref="TenderSearchResultItem"/>)</param>
        /// <returns>IEnumerable(OF <see cref="TenderPictureInfo"/>)</returns>
        public static IEnumerable<TenderPictureInfo> GetPictures(IEnumerable<TenderSearchResultItem> tenderSearchResultItems)
        {
            Guard.IsNotNull(tenderSearchResultItems, "tenderSearchResultItems");

            return GetPictures(tenderSearchResultItems.Select(c => c.TenderId));
        }
    }
}
