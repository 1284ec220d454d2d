/*
 * Reads the ids of the indents linked to one order. DataPortal_Execute prepares the command
 * described by SQLIndent.GetIndentIdsByOrderId, binds orderId as its OrderId parameter and appends
 * the first column of each result row to IndentIdList. The list is empty until execution and stays
 * empty when no rows come back.
 */
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
  [Serializable]
  internal class GetIndentIdsByOrderIdCommand : POCommandBase<GetIndentIdsByOrderIdCommand>
  {
    private readonly List<long> indentIdList = new List<long>();
    private readonly long orderId;

    public GetIndentIdsByOrderIdCommand(long orderId)
    {
      this.orderId = orderId;
    }

    public List<long> IndentIdList
    {
      get { return indentIdList; }
    }

    protected override void DataPortal_Execute()
    {
      using (var cm = Database.GetConnectionManager())
      {
        using (var command = cm.CreateCommand())
        {
          SQLIndent.GetIndentIdsByOrderId.PrepareSqlCommand(command);
          // Parameter
          command.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_IndentIds_GetByOrderIdParameter.OrderId), orderId);

          using (var dataReader = new SafeDataReader(command.ExecuteReader()))
          {
            while (dataReader.Read())
            {
              // Ids are appended in reader order; executing the same instance again appends to the
              // same list.
              IndentIdList.Add(dataReader.GetInt64(0));
            }
          }
        }
      }
    }
  }
}
