/*
 * Replaces one indent position id with another by running the command described by
 * SQLIndentPosition.UpdateIndentPositionIds, binding the old and new id as parameters. It follows
 * the same pattern as the indent id update: a private constructor, and a static Execute that uses
 * the CSLA data portal on the client and calls DataPortal_Execute directly elsewhere.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement.Queries;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
  [Serializable]
  internal class UpdateIndentPositionIdsCommand : POCommandBase<UpdateIndentPositionIdsCommand>
  {
      private readonly long oldIndentPositionId;
      private readonly long newIndentPositionId;

      /// <summary>
      /// Private so that instances are only created by Execute, which also picks where the command
      /// runs.
      /// </summary>
      private UpdateIndentPositionIdsCommand(long oldIndentPositionId, long newIndentPositionId)
    {
      this.oldIndentPositionId = oldIndentPositionId;
      this.newIndentPositionId = newIndentPositionId;
    }

    protected override void DataPortal_Execute()
    {
      using (var cm = Database.GetConnectionManager())
      {
        using (var command = cm.CreateCommand())
        {
          SQLIndentPosition.UpdateIndentPositionIds.PrepareSqlCommand(command);
          // Parameter
          command.Parameters.AddWithValue(
              SQLParams.CreateParamString(CSLA_UpdateIndentPositionIds_updateParameter.OldIndentPositionId),
              oldIndentPositionId);
          command.Parameters.AddWithValue(
            SQLParams.CreateParamString(CSLA_UpdateIndentPositionIds_updateParameter.NewIndentPositionId),
            newIndentPositionId);

          try
          {
            command.ExecuteNonQuery();
          }
          catch (DataPortalException ex)
          {
            // A caught DataPortalException is replaced by its innermost exception.
            throw ex.GetBaseException();
          }
        }
      }
    }

    public static void Execute(long oldIndentPositionId, long newIndentPositionId)
    {
      var command = new UpdateIndentPositionIdsCommand(oldIndentPositionId, newIndentPositionId);
      if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
      {
        // Portal failures on the client reach the caller as thrown by DataPortal.Execute, without
        // unwrapping.
        DataPortal.Execute(command);
      }
      else
      {
        command.DataPortal_Execute();
      }
    }
  }
}
