/*
 * A dialog uses this to hold one position row: an id, a name, an active flag and a link id. Each
 * value is a registered CSLA property, so reads and writes go through the framework's managed
 * property storage. Instances are built as children, and MarkAsOld lets loading code flag an item
 * as already existing.
 */
using System;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels.BettermentAndPositionRestrictionDialog
{
  [Serializable]
  public class BettermentAndPositionRestrictionDialogPositionItem :
    DisposableBusinessBase<BettermentAndPositionRestrictionDialogPositionItem>
  {
    /// <summary>
    /// Marks each instance as a child, so it is handled through a parent rather than saved on its
    /// own.
    /// </summary>
    public BettermentAndPositionRestrictionDialogPositionItem() => MarkAsChild();

    #region Business Methods

    private static readonly Csla.PropertyInfo<long> PositionIdProperty =
      RegisterProperty<long>(p => p.PositionId);

    public long PositionId
    {
      get => GetProperty(PositionIdProperty);
      set => SetProperty(PositionIdProperty, value);
    }

    /// <summary>
    /// The type argument is left out here, so RegisterProperty infers string from the PositionName
    /// lambda.
    /// </summary>
    private static readonly Csla.PropertyInfo<string> PositionNameProperty =
      RegisterProperty(p => p.PositionName);

    public string PositionName
    {
      get => GetProperty(PositionNameProperty);
      set => SetProperty(PositionNameProperty, value);
    }

    private static readonly Csla.PropertyInfo<bool> IsActiveProperty =
      RegisterProperty<bool>(p => p.IsActive);

    public bool IsActive
    {
      get => GetProperty(IsActiveProperty);
      set => SetProperty(IsActiveProperty, value);
    }

    private static readonly Csla.PropertyInfo<long> LinkForPositionRestrictionIdProperty =
      RegisterProperty(p => p.LinkForPositionRestrictionId);

    public long LinkForPositionRestrictionId
    {
      get => GetProperty(LinkForPositionRestrictionIdProperty);
      set => SetProperty(LinkForPositionRestrictionIdProperty, value);
    }

    /// <summary>
    /// Public wrapper around the protected MarkOld, so code outside the class can flag an item as
    /// not new after filling it from existing data.
    /// </summary>
    public void MarkAsOld()
    {
      MarkOld();
    }
    #endregion

  }
}
