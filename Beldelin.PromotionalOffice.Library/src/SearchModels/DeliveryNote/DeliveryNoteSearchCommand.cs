/*
 * Runs a delivery note search, optionally narrows it by whether the supplier is a production
 * supplier, and returns either the result list or, for an ID-only search, PrimaryId ranges in
 * blocks of 1000. Execute and ExecuteIdSearch create the command, with ExecuteIdSearch also
 * setting IdSearchOnly, then go through the data portal on the client or run in place.
 * DataPortal_Execute calls ExecuteCommand, which fills searchResult from
 * DeliveryNoteSearchDefaultCommand and, for an ID search, fills _idSearchResult and clears
 * searchResult. Any failure reaching either entry point is rethrown as a SearchException built
 * from the argument.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Csla.Serialization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.SearchModels.SearchCommand;
using System.Data;
using Devart.Data.SqlServer;

#endregion

namespace Beldelin.PromotionalOffice.Library.SearchModels.DeliveryNote
{
    [Serializable]
    internal class DeliveryNoteSearchCommand : POCommandBase<DeliveryNoteSearchCommand>
    {
        private readonly DeliveryNoteSearchArgument searchArgument;
        private DeliveryNoteSearchResultList searchResult;
        /// <summary>
        /// Maps the first PrimaryId of each 1000-item block to the last; it is only filled for
        /// ID-only searches.
        /// </summary>
        private Dictionary<long, long> _idSearchResult;

        /// <summary>
        /// Set by ExecuteIdSearch before the command runs; ExecuteCommand reads it to decide which
        /// output to fill.
        /// </summary>
        private bool IdSearchOnly { get; set; }
        private DeliveryNoteSearchCommand(DeliveryNoteSearchArgument searchArgument)
        {
            this.searchArgument = searchArgument;
        }

        internal static DeliveryNoteSearchResultList Execute(DeliveryNoteSearchArgument arg)
        {
            try
            {
                var deliveryNoteSearchCommand = new DeliveryNoteSearchCommand(arg);
                if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
                    try
                    {
                        deliveryNoteSearchCommand = DataPortal.Execute(deliveryNoteSearchCommand);
                    }
                    catch (DataPortalException ex)
                    { throw ex.BusinessException; }
                else
                    deliveryNoteSearchCommand.DataPortal_Execute();
                return deliveryNoteSearchCommand.searchResult;
            }
            catch (Exception ex)
            {
                // Wraps everything, including the business exception unwrapped above, so callers
                // get a SearchException tied to this argument.
                throw SearchException.CreateSearchException(arg,ex);
            }
            
        }

        internal static Dictionary<long,long> ExecuteIdSearch(DeliveryNoteSearchArgument arg)
        {
            try
            {
                var cmd = new DeliveryNoteSearchCommand(arg);
                cmd.IdSearchOnly = true;
                if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
                    try
                    {
                        cmd = DataPortal.Execute(cmd);
                    }
                    catch (DataPortalException ex)
                    { throw ex.BusinessException; }
                else
                    cmd.DataPortal_Execute();
                // Read from the command returned by the portal, where ExecuteCommand stored the
                // ranges.
                return cmd._idSearchResult;
            }
            catch (Exception ex)
            {
                throw SearchException.CreateSearchException(arg, ex);
            }
            
        }

        protected override void DataPortal_Execute()
        {
            try
            {
                ExecuteCommand();
            }
            catch (SqlException ex)
            {
                // Only the message of a SqlException is kept in the DataLayerException; other
                // exceptions pass through unchanged.
                throw new DataLayerException(ex.Message);
            }
            
        }

        private void ExecuteCommand()
        {
            searchResult = DeliveryNoteSearchDefaultCommand.Execute(searchArgument);

            // When the option asks for both kinds no supplier lookup is done; the other two values
            // fetch the production supplier IDs and then either keep only or drop the notes of
            // those suppliers.
            if (searchArgument.AdvancedSearchOption.ShowDeliveryNotesAtProductionSuppliers !=
                ShowDeliveryNotesAtProductionSuppliersEnum.ShowDeliveryNotesAtAndNotAtProductionSuppliers)
            {
                List<long> productionSupplierIds = GetProductionSupplierIdCommand.Execute();
                if (searchArgument.AdvancedSearchOption.ShowDeliveryNotesAtProductionSuppliers ==
                    ShowDeliveryNotesAtProductionSuppliersEnum.ShowOnlyDeliveryNotesAtProductionSuppliers)
                {
                    searchResult = DeliveryNoteSearchResultList.CreateFilteredListWithOnlySupplier(searchResult,
                                                                                                   productionSupplierIds);
                }
                else
                {
                    searchResult = DeliveryNoteSearchResultList.CreateFilteredListWithoutSupplier(searchResult,
                                                                                                  productionSupplierIds);
                }
            }

            if (IdSearchOnly)
            {
                _idSearchResult = new Dictionary<long, long>();
                // Sorted by PrimaryId, then sliced in steps of 1000. Example: 2500 results give
                // blocks of 1000, 1000 and 500 items and so three entries, each mapping the first
                // to the last ID of its block; an empty result gives an empty dictionary.
                for (var remaining = searchResult.ToList().OrderBy(item => item.PrimaryId).ToList().Take(searchResult.Count);
                     remaining.Any();
                     remaining = remaining.Skip(1000))
                {
                    var batch = remaining.Take(1000);
                    _idSearchResult.Add(batch.First().PrimaryId, batch.Last().PrimaryId);
                }
                // Cleared so an ID search returns only the ranges, not the full list.
                searchResult = null;
            }

        }

      
    }
}
