/*
 * Keeps the per-language entries of one text block as a bindable list and finds an entry by
 * language. It is filled from the translation result set that TextBlockEdit reads, or created
 * empty for a new block, and is saved through the parent's UpdateChildren.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Textbausteine
{
using PromotionalOffice.Common;
using PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using System;

using Csla;
using Csla.Core;
using Csla.Data;

[Serializable]
public class TextBlockLanguageCollection : BusinessBindingListBase<TextBlockLanguageCollection, TextBlockEditLanguage>
{
    private TextBlockLanguageCollection()
    {
        AllowEdit = true;
        AllowNew = true;
        AllowEdit = true;
    }

    /// <summary>
    /// Called when a binding source asks for a new row; the entry is created as a child and added,
    /// so it joins this list and is saved with the block.
    /// </summary>
    protected override object AddNewCore()
    {
        var newLanguage = TextBlockEditLanguage.CreateNew();
        Add(newLanguage);
        return newLanguage;
    }

    #region DataAccess
    private void Child_Fetch(SafeDataReader dataReader)
    {
        // List-changed notifications are off while rows are added so bindings do not react to each
        // one; the loop reads the reader's current result set to its end.
        RaiseListChangedEvents = false;
        while (dataReader.Read())
        {
            Add(TextBlockEditLanguage.Load(dataReader));
        }
        RaiseListChangedEvents = true;
    }
    #endregion

    /// <summary>
    /// Returns the first entry whose language equals the argument, or null when none matches;
    /// GetItem does the same lookup.
    /// </summary>
    public TextBlockEditLanguage this[Language textLanguage]
    {
        get
        {
            Guard.IsNotNull(textLanguage, "textLanguage");
            foreach (var currentLangulage in Items)
            {
                if (currentLangulage.Language.Equals(textLanguage))
                {
                    return currentLangulage;
                }
            }

            return null;
        }
    }

    #region Static

    internal static TextBlockLanguageCollection CreateNew()
    {
        return DataPortal.CreateChild<TextBlockLanguageCollection>();
    }

    internal static TextBlockLanguageCollection Load(SafeDataReader safeDataReader)
    {
        return DataPortal.FetchChild<TextBlockLanguageCollection>(safeDataReader);
    }
    #endregion

    public TextBlockEditLanguage GetItem(Language language)
    {
        Guard.IsNotNull(language, "language");
        foreach (var current in this)
        {
            if (current.Language.Equals(language))
            {
                return current;
            }
        }

        return null;
    }
}

}
