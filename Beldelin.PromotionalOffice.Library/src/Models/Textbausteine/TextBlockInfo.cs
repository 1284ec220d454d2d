using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using System;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.PromotionalOffice.Library.Models.Textbausteine
{

    /// <summary>
    /// TextBlockInfo (read only object).
    /// </summary>
    [Serializable]
    public class TextBlockInfo : ReadOnlyBase<TextBlockInfo>, ITextBlockTag
  {

    #region Properties

    /// <summary>
    /// Maintains metadata about <see cref="TextBlockId"/> property.
    /// </summary>
    public static PropertyInfo<long> TextBlockIdProperty = RegisterProperty<long>(p => p.TextBlockId);
    /// <summary>
    /// Gets the Text Block Id.
    /// </summary>
    /// <value>The Text Block Id.</value>
    public long TextBlockId
    {
      get { return GetProperty(TextBlockIdProperty); }
      private set { LoadProperty(TextBlockIdProperty, value); }
    }

    /// <summary>
    /// Maintains metadata about <see cref="TextBlockTag"/> property.
    /// </summary>
    public static PropertyInfo<string> TextBlockTagProperty = RegisterProperty<string>(p => p.TextBlockTag);
    /// <summary>
    /// Gets the Text Block Tag.
    /// </summary>
    /// <value>The Text Block Tag.</value>
    public string TextBlockTag
    {
      get { return GetProperty(TextBlockTagProperty); }
      private set { LoadProperty(TextBlockTagProperty, value); }
    }

    /// <summary>
    /// Maintains metadata about <see cref="Description"/> property.
    /// </summary>
    public static PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
    /// <summary>
    /// Gets the Description.
    /// </summary>
    /// <value>The Description.</value>
    public string Description
    {
      get { return GetProperty(DescriptionProperty); }
      private set { LoadProperty(DescriptionProperty, value); }
    }

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="TextBlockInfo"/> class.
    /// </summary>
    /// <remarks> Do not use to create a Csla object. Use factory methods instead.</remarks>
    private TextBlockInfo()
    { }

    #region Data Access

    /// <summary>
    /// Loads the <see cref="TextBlockInfo"/> object properties from the given SafeDataReader.
    /// </summary>
    private void Child_Fetch(SafeDataReader reader)
    {
      // Columns are read by position, so the SELECT in TextBlockList must keep the order
      // TextBlockId, TextBlockTag, Description.
      TextBlockId = reader.GetInt64(0);
      TextBlockTag = reader.GetString(1);
      Description = reader.GetString(2);
    }

    /// <summary>
    /// Loads a <see cref="TextBlockInfo"/> object from the given SafeDataReader.
    /// </summary>
    /// <param name="reader">The data reader.</param>
    /// <returns>A reference to the fetched <see cref="TextBlockInfo"/> object.</returns>
    internal static TextBlockInfo Load(SafeDataReader reader)
    {
      // Runs Child_Fetch through the child data portal on the current reader row; the caller owns
      // the reader and advances it.
      return DataPortal.FetchChild<TextBlockInfo>(reader);
    }

    #endregion

  }

  /// <summary>
  /// TextBlockList (read only list of <see cref="TextBlockInfo"/> objects).
  /// </summary>
  [Serializable]
  public class TextBlockList : ReadOnlyListBase<TextBlockList, TextBlockInfo>
  {
    /// <summary>
    /// Loads the <see cref="TextBlockList"/> collection from the database.
    /// </summary>
    public static TextBlockList GetList()
    {
      return DataPortal.Fetch<TextBlockList>();
    }

    public TextBlockList()
    { }

    #region Data Access

    /// <summary>
    /// Loads a <see cref="TextBlockList"/> collection from the database.
    /// </summary>
    private void DataPortal_Fetch()
    {
      // The previous IsReadOnly and RaiseListChangedEvents values are saved so they can be
      // restored after loading; Add is not allowed while the list is read only.
      var isReadOnly = this.IsReadOnly;
      var raiseListChangedEvents = this.RaiseListChangedEvents;
      this.IsReadOnly = false;
      // Turning off list-changed events during the loop means bound controls get no event for each
      // added row.
      this.RaiseListChangedEvents = false;
      using (var ctx = Database.GetConnectionManager())
      {
        using (var cmd = ctx.CreateCommand())
        {
          // The column order here must match the positional reads in TextBlockInfo.Child_Fetch.
          // With no ORDER BY, the row order is whatever the database returns.
          cmd.CommandText = "Select TextBlockId, TextBlockTag, Description from TextBlockTags";
          cmd.CommandType = System.Data.CommandType.Text;
          using (var dr = new SafeDataReader(cmd.ExecuteReader()))
          {
            while (dr.Read())
            {
              this.Add(TextBlockInfo.Load(dr));
            }
          }
        }
      }
      // This restore is skipped if the query throws, but a failed fetch does not return the list
      // to the caller anyway.
      this.IsReadOnly = isReadOnly;
      this.RaiseListChangedEvents = raiseListChangedEvents;
    }
    #endregion
  }
}
