using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;
using System.Collections.Generic;
using System.IO;
using Csla;
using System.Linq;

namespace Beldelin.PromotionalOffice.Library
{
    /// <summary>
    /// Stellt das CSLA Command Objekt für das Ermitteln der Bestellbilder zur Verfügung.
    /// </summary>
    [Serializable]
    public class GetIndentPictureCommand
        : CommandBase<GetIndentPictureCommand>
    {
        /// <summary>
        /// Ids are stored as an array by GetPictures, so the collection is not re-enumerated lazily
        /// on the server side.
        /// </summary>
        readonly IEnumerable<long> indentIds;
        /// <summary>
        /// Filled during DataPortal_Execute and serialized back to the client with the command.
        /// </summary>
        IList<TenderPictureInfo> pictures = new List<TenderPictureInfo>();

        /// <summary>
        /// Parameterless constructor kept for CSLA serialization.
        /// </summary>
        private GetIndentPictureCommand()
        {
        }

        private GetIndentPictureCommand(IEnumerable<long> indentIds)
        {
            this.indentIds = indentIds;
        }

        /// <summary>
        /// Liefert eine Liste mit TenderPictureInfo Objekten.
        /// </summary>
        /// <see cref="TenderPictureInfo"/>
        /// <seealso cref="GetIndentPictureCommand.Pictures"/>
        public IList<TenderPictureInfo> Pictures
        {
            get { return pictures; }
        }

        /// <summary>
        /// Führt das CSLA Command Objekt aus.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            // Every order is loaded in full; each position also loads its article, so cost grows
            // with orders times positions.
            foreach (long indentId in indentIds)
            {
                Indent indent = Indent.GetByPrimaryId(indentId);

                foreach (IndentPosition position in indent.IndentPositions)
                {
                    Article article = Article.GetArticle(position.ArticleId);

                    // An article that appears on several positions or orders contributes its
                    // pictures once per occurrence, so duplicates are possible.
                    foreach (ArticlePicture picture in article.ArticlePictures)
                    {
                        string name = picture.Name;
                        
                        // Names without an extension get ".gif", e.g. "logo" becomes "logo.gif";
                        // names that already have one keep it.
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
        /// Holt die Bestellbilder anhand der übergebenen Bestell Ids.
        /// </summary>
        /// <param name="tenderIds">Bestellids</param>
        /// <returns>IEnumerable(Of Beldelin.PromotionalOffice.Library.TenderPictureInfo)</returns>
        private static IEnumerable<TenderPictureInfo> GetPictures(IEnumerable<long> tenderIds)
        {
            // ToArray materializes the ids on the client before the command is serialized across
            // the data portal.
            GetIndentPictureCommand command = new GetIndentPictureCommand(tenderIds.ToArray());
            // DataPortal.Execute returns a new command instance, so the pictures are read from the
            // result, not from the local object.
            GetIndentPictureCommand result = DataPortal.Execute(command);
            return result.Pictures;
        }

        /// <summary>
        /// Holt die Bestellbilder anhand der SearchResultItems.
        /// </summary>
        /// <param name="tenderSearchResultItems">Suchergebnis IEnumerable(Of <see cref="IndentSearchResultItem"/>)</param>
        /// <returns>IEnumerable(Of Beldelin.PromotionalOffice.Library.TenderPictureInfo)</returns>
        public static IEnumerable<TenderPictureInfo> GetPictures(IEnumerable<IndentSearchResultItem> tenderSearchResultItems)
        {
            // Throws for a null argument; an empty sequence simply yields no pictures.
            Guard.IsNotNull(tenderSearchResultItems, "tenderSearchResultItems");

            return GetPictures(tenderSearchResultItems.Select(c => c.IndentId));
        }
    }
}
