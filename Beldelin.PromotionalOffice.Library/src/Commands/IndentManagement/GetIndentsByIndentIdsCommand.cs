/*
 * Loads full Indent objects for an array of ids by calling Indent.GetByPrimaryId once per id, so
 * the number of fetches equals the array length.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
  [Serializable]
  internal class GetIndentsByIndentIdsCommand : POCommandBase<GetIndentsByIndentIdsCommand>
  {
    private readonly long[] indentIds;
      private readonly List<Indent> indentList = new List<Indent>();

    public GetIndentsByIndentIdsCommand(long[] indentIds)
    {
      this.indentIds = indentIds;
    }

      public List<Indent> IndentList
    {
      get { return indentList; }
    }

    protected override void DataPortal_Execute()
    {
        foreach (long indentId in indentIds)
          {
            var indent = Indent.GetByPrimaryId(indentId);
          // IndentList keeps the array's order and repeats an indent for each duplicate id.
          indentList.Add(indent);
          }
    }
  }
}
