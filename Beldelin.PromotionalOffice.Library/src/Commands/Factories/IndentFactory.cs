using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Module.Report;
using Beldelin.PromotionalOffice.Library.DialogModels;
using Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Stellt die Schnitzstelle für den Orderbutton in tenderorder zur Verfügung.
    /// </summary>
    public static class IndentFactory
    {
        #region Indent Processing Methods
        /// <summary>
        /// Erstellt das IndentProcessDialogObject
        /// </summary>
        /// <param name="indentId">Indentid</param>
        /// <returns>IndentProcessDialogObject</returns>
        public static IndentProcessDialogObject GetIndentProcessDialogObject(long indentId)
        {
            // Thin entry point: all loading happens in the command, so callers never construct the
            // command objects themselves.
            return GetIndentProcessDialogObjectCommand.Execute(indentId);
        }

        /// <summary>
        /// Erstellt das IndentProcessingDialogObject mit allen Bestellpositionen
        /// </summary>
        /// <param name="indentProcessDialogObject">IndentProcessDialogObject</param>
        /// <returns>IndentProcessingDialogObject</returns>
        public static IndentProcessingDialogObject CreateIndentProcessingDialogObject(IndentProcessDialogObject indentProcessDialogObject)
        {
            // Expects the object returned by GetIndentProcessDialogObject; the command expands it
            // with every order position for the processing dialog.
            return GetIndentProcessingDialogObjectCommand.Execute(indentProcessDialogObject);
        }

        /// <summary>
        /// Startet die Bestellverarbeitung. <br/>
        /// Fügt eine Versandmeldung, einen Dispohinweis und ggf. eine Rechnung hinzu.
        /// </summary>
        /// <param name="indentProcessingDialogObject">Bestellverarbeitung</param>
        public static IndentProcessingResult Process(IndentProcessingDialogObject indentProcessingDialogObject)
        {
            // Shipping note, dispatch notice and optional invoice are all created inside the
            // command; this facade adds no ordering of its own.
            return ProcessProcessingDialogObjectCommand.Execute(indentProcessingDialogObject);
        } 
        #endregion

        #region PreviewMethods

        /// <summary>
        /// Erstellt einen Druckvorschau der Versandmeldung.
        /// </summary>
        public static void ShowPreview(IndentProcessingDialogObjectItem indentProcessingDialogObjectItem)
        {
            // The preview item is built by the same command used for processing, so the preview
            // matches what Process would produce for this position.
            var previewItem = ProcessProcessingDialogObjectCommand.GetPreviewItem(indentProcessingDialogObjectItem);

            // The report module is resolved at call time from the service provider; a missing
            // registration only surfaces here, not at startup.
            IReportModule module = POServiceProvider.GetService<IReportModule>();
            // No owner window is passed, so the report is shown without a parent form.
            module.ShowReport(ShowReportOption.CreateShowReportParams(previewItem), null);
        } 
        #endregion

        #region FastBookingDialog Methoden

        /// <summary>
        /// Lädt die Bestelldaten die nötig sind um ein, oder mehrere Bestellungen vorzeitig bzw
        /// Schnellbuchung vorzunehmen.
        /// </summary>
        public static MassReservationDialogObject CreateMassReservationDialogObject(DateTime wishDeliveryDate)
        {
            // The wish delivery date is the only input; the command selects which orders are
            // loaded for fast booking.
            return CreateMassReservationDialogObjectCommand.Execute(wishDeliveryDate);
        }

        /// <summary>
        /// Verarbeitet die Bestelldaten für eine, oder Mehrere Bestellungen für die Schnellbuchung wurden. 
        /// </summary>
        public static void ProcessMassReservationDialogObject(MassReservationDialogObject massReservationDialogObject)
        {
            // Returns nothing, so failures can only reach the caller as exceptions from the
            // command.
            ProcessMassReservationDialogObjectCommand.Execute(massReservationDialogObject);
        }

        /// <summary>
        /// Lädt die benötigten Bestelldaten für die Bestellart Lagerdisposition bzw für die
        /// vorzeitige Verfügbarkeit.
        /// </summary>
        public static DeliverDateCalculationDialogObject GetDeliverDateCalculationDialogObject(
            FutureStockRotationInfoCollection futureStockRotationInfoCollection, Quantity quantity)
        {
            // Quantity is checked against the given future stock rotation entries, usually those
            // from GetFutureStockRotationInfoCollection.
            return GetDeliverDateCalculationDialogObjectCommand.Execute(futureStockRotationInfoCollection, quantity);
        }
        #endregion

        #region Order Booking
        /// <summary>
        /// CheckFastBookingPossibleResult ermitteln
        /// </summary>
        public static CheckFastBookingPossibleResult CheckFastBookingPossible(long indentId)
        {
            // Call this before DoFastBooking to learn whether fast booking is allowed for the
            // order.
            return CheckFastBookingPossibleCommand.Execute(indentId);
        }

        /// <summary>
        /// Lädt alle FutureStockRotationInfo Items zu einem Artikel
        /// </summary>
        /// <param name="indentIdToIgnore">IndentId die ignoriert werden soll</param>
        public static FutureStockRotationInfoCollection GetFutureStockRotationInfoCollection(long articleId,
            long linkArticleColorSizeId, int? storageLocationId, long indentIdToIgnore)
        {
            // The order named by indentIdToIgnore is left out so its own reservation does not
            // count against the stock it is being checked for.
            return GetFutureStockRotationInfoCollectionCommand.Execute(articleId, linkArticleColorSizeId, storageLocationId, indentIdToIgnore);
        }

        /// <summary>
        /// Verarbeitet eine Bestellung mit der entsprechenden Bestellart.
        /// </summary>
        /// <param name="indentId">IndentId</param>
        /// <param name="withInvoice">Steuert ob eine Rechnung für die Bestellung erstellt werden soll</param>
        /// <returns>Ergebnis der Bestellung</returns>
        public static DoFastBookingResult DoFastBooking(long indentId, bool withInvoice)
        {
            // withInvoice decides whether an invoice is produced as part of the booking.
            return DoFastBookingCommand.Execute(indentId, withInvoice);
        }

        /// <summary>
        /// Verarbeitet eine Liste von Bestellungen mit dem entsprechenden Bestellarten.
        /// </summary>
        /// <param name="indentSearchResultItems">Liste mit den Indent Ids und der Bestellart</param>
        /// <param name="withInvoice">Steuert ob eine Rechnung für die Bestellung erstellt werden soll</param>
        /// <returns>Ergebnis der Bestellungen</returns>
        public static System.Collections.Generic.List<DoManyFastBookingResult> DoManyFastBooking(System.Collections.Generic.List<IndentSearchResultItem> indentSearchResultItems,
            bool withInvoice)
        {
            // One result per search item is returned, so a single failed order can be reported
            // without losing the others.
            return DoManyFastBookingCommand.Execute(indentSearchResultItems, withInvoice);
        }
        #endregion

        #region PackageCalculation
        /// <summary>
        /// Berechnet das entsprechende Bestellverpackungsobjekt
        /// </summary>
        /// <param name="indent">Indent</param>
        /// <returns><see cref="CalculatePackagesCommand.CalculatePackagesResult"/></returns>
        public static CalculatePackagesCommand.CalculatePackagesResult CalculatePackages(Indent indent)
        {
            // Package calculation works on the loaded Indent, not on its id, so unsaved changes
            // are included.
            return CalculatePackagesCommand.Execute(indent);
        }
        #endregion
    }
}
