/*
 * Holds the tender-to-indent links of one indent as a CSLA list of TenderToChangeIndent children.
 * The list is filled either from a reader supplied by the parent or by a data-portal fetch that
 * queries by indent id. It is saved by Update, which the parent Indent calls with its connection
 * so that every new link is inserted.
 */
using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement;

[Serializable]
public class TenderToChangeIndentList : DisposableBusinessListBase<TenderToChangeIndentList, TenderToChangeIndent>
{
    #region Factory Methods

    private TenderToChangeIndentList()
    {
        // Marks the list as a child, so it is saved through its parent object.
        MarkAsChild();
    }

    private TenderToChangeIndentList(SafeDataReader dr)
    {
        Fetch(dr);
    }

    protected override object AddNewCore()
    {
        var item = TenderToChangeIndent.NewTenderToChangeIndent();
        Add(item);
        return item;
    }

    #endregion

    #region Data Access

    private void Fetch(SafeDataReader dr)
    {
        // List events are turned off while rows are added, which avoids a change notification per
        // row, and are restored after the last row.
        RaiseListChangedEvents = false;

        while (dr.Read())
        {
            Add(TenderToChangeIndent.GetTenderToChangeIndent(dr));
        }

        RaiseListChangedEvents = true;
    }

    internal void Update(SqlConnection cn, Indent parent)
    {
        RaiseListChangedEvents = false;

        // insert each new child object
        foreach (var item in this)
        {
            // Only new items are written and existing links are left as they are. Insert itself
            // also skips new items that are not dirty.
            if (item.IsNew)
            {
                item.Insert(cn, parent);
            }
        }

        RaiseListChangedEvents = true;
    }

    /// <summary>
    /// The criteria class is serializable because the data portal may carry the criteria to the
    /// server side.
    /// </summary>
    [Serializable]
    protected class IndentFilterCriteria
    {
        public long IndentId;

        public IndentFilterCriteria(long indentId)
        {
            IndentId = indentId;
        }
    }

    protected void DataPortal_Fetch(IndentFilterCriteria filter)
    {
        using (var ctx = Database.GetConnectionManager())
        {
            using (var cmd = ctx.CreateCommand())
            {
                SQLTenderToChangeIndent.GetListByIndentId.PrepareSqlCommand(cmd);
                cmd.Parameters.AddWithValue(nameof(IndentFilterCriteria.IndentId), filter.IndentId);

                using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    Fetch(dr);
                }
            }
        }
    }

    internal static TenderToChangeIndentList NewTenderToChangeIndentList() => new TenderToChangeIndentList();

    public static TenderToChangeIndentList GetListByIndentId(long indentId) => DataPortal.Fetch<TenderToChangeIndentList>(new IndentFilterCriteria(indentId));

    internal static TenderToChangeIndentList GetTenderToChangeIndentList(SafeDataReader dr) => new TenderToChangeIndentList(dr);

    #endregion
}
