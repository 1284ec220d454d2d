/*
 * Read-only carrier for one article search result. Id, name, size and color are filled in one call
 * to Set, and LacsId serves both as the CSLA identity and as the data-object key.
 */
using System;

using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
  /// <summary>
  /// ReadOnlyClass for article search results
  /// </summary>
  [Serializable]
  public class SearchArticle
    : ReadOnlyBase<SearchArticle>
  {
    private long _lacsId = 0;

    [System.ComponentModel.DataObjectField(true, false)]
    public long LacsId
    {
      get { return _lacsId; }
    }
    private string _articleName = string.Empty;

    public string ArticleName
    {
      get { return _articleName; }
    }
    private long _sizeId = 0;

    public long SizeId
    {
      get { return _sizeId; }
    }
    private long _colorId = 0;

    public long ColorId
    {
      get { return _colorId; }
    }

    protected override object GetIdValue()
    {
      return _lacsId;
    }

    /// <summary>
    /// The parameter order puts colorId before sizeId, unlike the order of the properties.
    /// </summary>
    public void Set(long lacsId, string articleName, long colorId, long sizeId)
    {
      _lacsId = lacsId;
      _articleName = articleName;
      _colorId = colorId;
      _sizeId = sizeId;
    }
  }
}
