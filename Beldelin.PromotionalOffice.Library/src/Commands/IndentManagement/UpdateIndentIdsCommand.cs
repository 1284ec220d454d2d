/*
 * Replaces one indent id with another by running the command described by
 * SQLIndent.UpdateIndentIds, with the old and new id bound as its parameters. The constructor is
 * private, so callers go through the static Execute. Execute sends the command through the CSLA
 * data portal when running on the client, and otherwise calls DataPortal_Execute in the current
 * process.
 */
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
  [Serializable()]
  internal class UpdateIndentIdsCommand : POCommandBase<UpdateIndentIdsCommand>
  {
    private readonly long oldIndentId;
    private readonly long newIndentId;

    private UpdateIndentIdsCommand(long oldIndentId, long newIndentId)
    {
      this.oldIndentId = oldIndentId;
      this.newIndentId = newIndentId;
    }

    protected override void DataPortal_Execute()
    {
      using (var cm = Database.GetConnectionManager())
      {
        using (var command = cm.CreateCommand())
        {
          SQLIndent.UpdateIndentIds.PrepareSqlCommand(command);
          // Parameter
          command.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_UpdateIndentIds_updateParameter.OldIntendId),
                                          oldIndentId);
          command.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_UpdateIndentIds_updateParameter.NewIntendId),
                                          newIndentId);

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

    public static void Execute(long oldPrimaryId, long primaryId)
    {
      var command = new UpdateIndentIdsCommand(oldPrimaryId, primaryId);
      if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
      {
        // On the client a portal failure propagates exactly as DataPortal.Execute throws it; its
        // BusinessException is not unwrapped as in IndentRefreshStateCommand.
        DataPortal.Execute(command);
      }
      else
      {
        command.DataPortal_Execute();
      }
    }
  }
}
