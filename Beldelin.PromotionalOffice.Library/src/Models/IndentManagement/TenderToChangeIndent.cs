/*
 * Represents one link from a tender to an indent as a CSLA child object with five registered
 * properties, loaded column by column from a SafeDataReader through the data portal's child fetch.
 * The owning list saves it through Insert, passing an open connection and the parent Indent. The
 * insert procedure returns the new key through an output parameter. After that, pending tenders
 * are closed unless the parent is a model indent, and the tender's files are copied onto the
 * indent.
 */
using System;
using System.Data;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.FileManagement;
using BeldelinFileList = Beldelin.PromotionalOffice.Library.Models.FileManagement.BeldelinFileList;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement;

[Serializable]
public class TenderToChangeIndent : DisposableBusinessBase<TenderToChangeIndent>
{
    #region Business Methods

    private static readonly PropertyInfo<long> TenderToChangeIndentIdProperty = RegisterProperty<long>(p => p.TenderToChangeIndentId);
    public long TenderToChangeIndentId
    {
        get => GetProperty(TenderToChangeIndentIdProperty);
        set => SetProperty(TenderToChangeIndentIdProperty, value);
    }

    private static readonly PropertyInfo<long> TenderIdProperty = RegisterProperty<long>(p => p.TenderId);
    public long TenderId
    {
        get => GetProperty(TenderIdProperty);
        set => SetProperty(TenderIdProperty, value);
    }

    private static readonly PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);
    public long IndentId
    {
        get => GetProperty(IndentIdProperty);
        set => SetProperty(IndentIdProperty, value);
    }

    private static readonly PropertyInfo<SmartDate> DateToChangeProperty = RegisterProperty<SmartDate>(p => p.DateToChange);
    public SmartDate DateToChange
    {
        get => GetProperty(DateToChangeProperty);
        set => SetProperty(DateToChangeProperty, value);
    }

    private static readonly PropertyInfo<string> NoticeProperty = RegisterProperty<string>(p => p.Notice);
    public string Notice
    {
        get => GetProperty(NoticeProperty);
        set => SetProperty(NoticeProperty, value);
    }

    #endregion

    #region Factory Methods

    /// <summary>
    /// The constructor is private, so instances come only from the factory methods, which let the
    /// data portal set up child state.
    /// </summary>
    private TenderToChangeIndent()
    { /* Require use of factory method */ }

    /// <summary>
    /// The list calls this while reading rows, and the data portal then calls Child_Fetch with the
    /// same reader positioned on the current row.
    /// </summary>
    internal static TenderToChangeIndent GetTenderToChangeIndent(SafeDataReader dr) => DataPortal.FetchChild<TenderToChangeIndent>(dr);

    /// <summary>
    /// RunLocal makes the data portal create the object in the calling process without a trip to a
    /// server.
    /// </summary>
    [RunLocal]
    public static TenderToChangeIndent NewTenderToChangeIndent() => DataPortal.CreateChild<TenderToChangeIndent>();

    #endregion

    #region Data Access

    protected void Child_Fetch(SafeDataReader dr) => FetchObject(dr);

    private void FetchObject(SafeDataReader dr)
    {
        // Setters inside this block skip the authorization and business-rule checks that would
        // otherwise run on each assignment.
        using (BypassPropertyChecks)
        {
            // Column names are taken from the property names, so renaming a property also changes
            // which column is read.
            TenderToChangeIndentId = dr.GetInt64(nameof(TenderToChangeIndentId));
            TenderId = dr.GetInt64(nameof(TenderId));
            IndentId = dr.GetInt64(nameof(IndentId));
            DateToChange = dr.GetSmartDate(nameof(DateToChange));
            Notice = dr.GetString(nameof(Notice));
        }
    }

    internal void Insert(SqlConnection cn, Indent parent)
    {
        // Unchanged objects are skipped. MarkOld afterwards clears the new and dirty flags, so a
        // second save does not insert the row again.
        if (!IsDirty)
        {
            return;
        }

        ExecuteInsert(cn, parent);
        MarkOld();
    }

    private void ExecuteInsert(SqlConnection cn, Indent parent)
    {
        using (var cm = cn.CreateCommand())
        {
            SQLTenderToChangeIndent.CreateNew.PrepareSqlCommand(cm);
            AddInsertParameters(cm, parent);

            cm.ExecuteNonQuery();
            // The procedure writes the new key into the output parameter during ExecuteNonQuery,
            // so the key can only be read after that call.
            TenderToChangeIndentId = (long)cm.Parameters[TableEnums.CSLA_TenderToChangeIndent_InsertParameter.NewTenderToChangeIndentId.CreateParamString()].Value;
        }

        if (parent.CategorieId != (int)Common.IndentCategoryTypes.Model) // Nicht bei Modell-Aufträgen
        {
            // Ausstehende Ausschreibungen schliessen
            CloseTendersCommand.Execute(TenderId, (long)Common.Defines.DataSeparator.Ausschreibungen, parent.CloseTenderEventsOnSave, null, null);
        }

        // Ausschreibungs-Files in den Auftrag kopieren
        BeldelinFileList.CopyFilesOnServer(Beldelin.PromotionalOffice.Common.PrimaryReferenceType.Tender, TenderId, Beldelin.PromotionalOffice.Common.PrimaryReferenceType.Indent, parent.IndentId);
    }

    private void AddInsertParameters(SqlCommand cm, Indent parent)
    {
        cm.Parameters.AddWithValue(TableEnums.CSLA_TenderToChangeIndent_InsertParameter.TenderId.CreateParamString(), TenderId);
        // The indent key comes from the parent, not from this object's IndentId property.
        cm.Parameters.AddWithValue(TableEnums.CSLA_TenderToChangeIndent_InsertParameter.IndentId.CreateParamString(), parent.IndentId);
        cm.Parameters.AddWithValue(TableEnums.CSLA_TenderToChangeIndent_InsertParameter.Notice.CreateParamString(), Notice);

        // The current id only seeds the parameter. Once the parameter is marked Output below, it
        // carries the key generated by the procedure back to ExecuteInsert.
        cm.Parameters.AddWithValue(TableEnums.CSLA_TenderToChangeIndent_InsertParameter.NewTenderToChangeIndentId.CreateParamString(), TenderToChangeIndentId);
        cm.Parameters[TableEnums.CSLA_TenderToChangeIndent_InsertParameter.NewTenderToChangeIndentId.CreateParamString()].Direction = ParameterDirection.Output;
    }

    #endregion
}
