/*
 * Holds one article's automatic-link row for the dialog: article name, article number, colour/size
 * name and a LacsID, plus a child list of sub-entries that starts empty at construction. Each
 * instance takes a negative id from a shared static counter, and that id is its identity for the
 * framework. MarkAsOld marks the sub-entries before the row itself, and changes inside the
 * sub-list are reported as a change of the SubList property.
 */
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models;
using System;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleAutomaticLink
{
  [Serializable]
  public class ArticleAutomaticLinkData : DisposableBusinessBase<ArticleAutomaticLinkData>, IArticleAutomaticLinkData
  {
    /// <summary>
    /// Registered as a child relationship, so the framework counts the sub-list's dirty and valid
    /// state as part of this object.
    /// </summary>
    private static readonly PropertyInfo<ArticleAutomaticLinkSubDataList> SubListProperty = RegisterProperty<ArticleAutomaticLinkSubDataList>(p => p.SubList, RelationshipTypes.Child);
    public ArticleAutomaticLinkSubDataList SubList
    {
      get { return GetProperty(SubListProperty); }
    }

    private static long lastInsertedId = 0;
    long id;

    /// <summary>
    /// Decrements the shared counter before using it, so the first instance gets -1, the next -2,
    /// and so on.
    /// </summary>
    private void CreateUniqueId()
    {
      lastInsertedId--;
      this.id = lastInsertedId;
    }

    private string articleName;

    public string ArticleName
    {
      get { return articleName; }
      set { articleName = value; }
    }

    private string articleNumber;

    public string ArticleNumber
    {
      get { return articleNumber; }
      set { articleNumber = value; }
    }

    private string colorSizeName;

    public string ColorSizeName
    {
      get { return colorSizeName; }
      set { colorSizeName = value; }
    }

    private long lacsID;

    public long LacsID
    {
      get { return lacsID; }
      set { lacsID = value; }
    }


    private ArticleAutomaticLinkData()
    {
      CreateUniqueId();
      this.LoadProperty(SubListProperty, ArticleAutomaticLinkSubDataList.GetNewList());
    }

    protected override object GetIdValue()
    {
      return id;
    }

    public void MarkAsOld()
    {
      foreach (ArticleAutomaticLinkSubData subData in this.SubList)
      {
        subData.MarkAsOld();
      }
      base.MarkOld();
    }

    public void CheckValidationRules()
    {
      this.BusinessRules.CheckRules();
    }

    protected override void OnChildChanged(ChildChangedEventArgs e)
    {
      base.OnChildChanged(e);
      if (e.ChildObject == this.SubList)
      {
        this.PropertyHasChanged(SubListProperty);
      }
    }
  }
}
