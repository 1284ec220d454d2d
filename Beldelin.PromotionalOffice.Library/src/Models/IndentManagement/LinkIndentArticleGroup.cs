using Csla;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using System;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    /// <summary>
    /// Diese Klasse entspricht 1:1 einer ArtikelGruppe, wird jedoch lokal gehalten, wenn es zu Auftragsbezogenen (Inserts/updates) etc. der ArtikelGruppierung kommt.
    /// </summary>
    [Serializable]
    public class LinkIndentArticleGroup : LinkArticleGroupBase<LinkIndentArticleGroup>
    {
        /// <summary>
        /// Erstellt eine LinkIndentArticleGroup anhand einer Artikelgruppe.
        /// </summary>
        /// <param name="articleGroup">The {ArticleGroup}</param> 
        public static LinkIndentArticleGroup CreateFromArticleGroup(ArticleGroup articleGroup)
        {
            // Loads a child copy from the article group through the child data portal.
            return DataPortal.FetchChild<LinkIndentArticleGroup>(articleGroup);
        }

        /// <summary>
        /// Verhindert die manuelle Instantiierung des Objektes. Hierfür sind Factorymethoden vorhanden.
        /// </summary>
        private LinkIndentArticleGroup() { /* Require use of factory method */ }
    }
}
