/*
 * Turns a TenderIndentImporterData request into a new Tender or Indent, and either saves it or
 * only reports which automatic delivery conditions would apply. Each Execute overload builds the
 * command and runs DataPortal_Execute, through the CSLA data portal on the client and directly
 * otherwise. The run creates the object by ImportType, attaches the customer, copies header data,
 * adds positions with betterments, may check availability, then ends in
 * CheckPossibleAutomaticConditions or CreateFinalObject. Steps append text messages to the shared
 * _result list; saving needs that list empty, while the condition check throws when it is not.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Csla;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Customer;
using Beldelin.PromotionalOffice.XmlSchemas;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Import
{
    /// <summary>
    /// Serializable lets the CSLA data portal copy the command, with its fields, to where
    /// DataPortal_Execute runs and back again.
    /// </summary>
    [Serializable]
    public class TenderIndentImporterCommand : CommandBase<TenderIndentImporterCommand>
    {
        /// <summary>
        /// The import request; DataPortal_Execute replaces a null ImportType on it with an empty
        /// string.
        /// </summary>
        private readonly TenderIndentImporterData _importerData;
        /// <summary>
        /// Display names of dispatch types to test; set only by the check constructor and null
        /// otherwise.
        /// </summary>
        private readonly string[] _possibleDispatchTypes;
        /// <summary>
        /// Collects every message of one run; a fresh list is made at the start of
        /// DataPortal_Execute, and the plain Execute overload returns it.
        /// </summary>
        private List<string> _result;
        /// <summary>
        /// The Tender or Indent under construction; it stays null when ImportType is unknown or
        /// creation raised a SecurityException, and most later steps test for that.
        /// </summary>
        private IXmlTenderIndentCreator _createObject;
        /// <summary>
        /// Chooses the final step: true runs CheckPossibleAutomaticConditions, false saves through
        /// CreateFinalObject.
        /// </summary>
        private readonly bool _onlyCheckPossibleAutomaticConditions;
        /// <summary>
        /// Filled only by CheckPossibleAutomaticConditions and returned by the check overload of
        /// Execute.
        /// </summary>
        private ExecutionResult _checkConditionsResult;

        /// <summary>
        /// Used by the plain Execute overload; the flag stays false, so the run ends by saving.
        /// </summary>
        private TenderIndentImporterCommand(TenderIndentImporterData importerData)
        {
            _importerData = importerData;
        }

        /// <summary>
        /// Used by the check overload; it sets the flag, so the run ends in the condition check and
        /// never calls Save.
        /// </summary>
        private TenderIndentImporterCommand(TenderIndentImporterData importerData, string[] possibleDispatchTypes)
        {
            _importerData = importerData;
            _possibleDispatchTypes = possibleDispatchTypes;
            _onlyCheckPossibleAutomaticConditions = true;
        }

        /// <summary>
        /// Builds the object and saves it, returning all messages of the run; on success the list
        /// holds exactly one message, the created message with the new number, because saving
        /// requires the list to be empty beforehand.
        /// </summary>
        public static List<string> Execute(TenderIndentImporterData importerData)
        {
            TenderIndentImporterCommand command = new TenderIndentImporterCommand(importerData);
            // On the client the work is sent through the data portal; elsewhere, such as when
            // already running on the server side, it executes in this process.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // DataPortal.Execute returns the command instance that actually ran, which can
                    // be a copy when the portal runs remotely, so the variable is replaced before
                    // _result is read from it.
                    command = Csla.DataPortal.Execute(command);
                }
                catch (DataPortalException ex)
                {
                    // Exceptions thrown inside DataPortal_Execute reach the client wrapped in
                    // DataPortalException; rethrowing BusinessException hands the caller the
                    // underlying exception, such as the one built by
                    // CheckPossibleAutomaticConditions.
                    throw ex.BusinessException;
                }
            }
            else
            {
                // Running in place means the fields of this same instance hold the outcome read
                // below.
                command.DataPortal_Execute();
            }

            return command._result;
        }


        /// <summary>
        /// Runs the same import steps without saving and returns the condition result; unlike the
        /// plain overload it throws when any message was recorded before the check, and
        /// possibleDispatchTypes must not be null because the check iterates it directly.
        /// </summary>
        public static ExecutionResult Execute(TenderIndentImporterData importerData, string[] possibleDispatchTypes)
        {
            TenderIndentImporterCommand command = new TenderIndentImporterCommand(importerData, possibleDispatchTypes);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    command = Csla.DataPortal.Execute(command);
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
            else
            {
                command.DataPortal_Execute();
            }

            return command._checkConditionsResult;
        }

        /// <summary>
        /// The steps run in this order because later ones use what earlier ones set: SetCustomer
        /// needs _createObject, the Categorie lookup needs ImportType, and the availability check
        /// reads the StorageLocationId set by SetAdditionalData. A validation failure does not stop
        /// the sequence; its message is recorded and later steps still run, so one call can report
        /// several problems at once.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            // prepare result list
            _result = new List<string>();

            // new TenderIndent
            if (_importerData.ImportType == null)
                _importerData.ImportType = string.Empty;
            // Only object creation sits inside the try, so a SecurityException from any later step
            // is not caught here.
            try
            {
                switch (_importerData.ImportType)
                {
                    case "Tender":
                        _createObject = Tender.NewTender();
                        break;

                    case "Indent":
                        _createObject = Indent.NewIndent();
                        break;

                    // Matching is exact and case-sensitive, so 'tender' or the empty string from a
                    // null ImportType lands here and leaves _createObject null.
                    default:
                        _result.Add(string.Format("ImportType not set. Must be 'Tender' or 'Indent'"));
                        break;
                }
            }
            catch (System.Security.SecurityException)
            {
                // A SecurityException from the factory becomes a message; _createObject stays
                // null, which later steps detect and report as a follow-up error.
                _result.Add(string.Format("User is not allowed to create a {0}",
                        _importerData.ImportType));
            }

            // set customer
            if (_importerData.DebitorNumber == 0)
            {
                // 0 is rejected outright; the customer lookup is skipped, and because the message
                // stays in _result the object can never be saved in this run.
                _result.Add(string.Format("DebitorNumber 0 is not usable"));
            }
            else
            {
                // ParseCustomer runs its search even when _createObject is null; SetCustomer then
                // reports that the customer could not be set.
                ParseCustomer(_importerData.DebitorNumber);
            }

            // set data (properties of tender or indent)
            SetAdditionalData(_createObject, _importerData);

            // parse possitions
            if (_importerData.PositionList == null || _importerData.PositionList.Count == 0)
            {
                // A missing or empty position list is an error, so this command never saves a
                // Tender or Indent without positions.
                _result.Add("No Positions found");
            }
            else
            {
                ParsePositions(_importerData.PositionList);
            }

            // Only the constructor used by the check overload sets this flag, so the plain Execute
            // overload always ends in CreateFinalObject.
            if (_onlyCheckPossibleAutomaticConditions)
            {
                CheckPossibleAutomaticConditions();
            }
            else
            {
                CreateFinalObject();
            }
        }

        /// <summary>
        /// Computes, for each requested dispatch type name, the automatic delivery conditions the
        /// built but unsaved object would match, plus one set with no dispatch type, and returns
        /// them with the calculated packaging figures in _checkConditionsResult. It works on the
        /// object as DataPortal_Execute left it and never calls Save.
        /// </summary>
        private void CheckPossibleAutomaticConditions()
        {
            // Any earlier message stops the check, even one such as an unavailable article; all
            // messages are joined into a single exception, which the client-side Execute rethrows
            // to the caller.
            if (_createObject == null || _result.Count != 0)
            {
                _result.Add("AutomaticConditions not checkable, see previous error");
                var stringBuilder = new StringBuilder();
                foreach (var error in _result)
                {
                    stringBuilder.AppendLine(error);
                }
                // The exception text is the collected messages, one per line, ending with
                // 'AutomaticConditions not checkable, see previous error'.
                throw new Exception(stringBuilder.ToString());
            }

            _checkConditionsResult = new ExecutionResult();

            // possibleDispatchTypes
            DispatchTypeList dispatchTypeList = DispatchTypeList.GetList();

            bool found;
            // Each name is resolved against DispatchTypeList by exact Show text and its id is
            // written onto the object before querying, so the query sees that dispatch type; for
            // names A and B the object is queried once with A's id and once with B's id.
            foreach (var possibleDispatchType in _possibleDispatchTypes)
            {
                found = false;
                // find id
                foreach (dispatchTypeInfo type in dispatchTypeList)
                {
                    if (type.Show == possibleDispatchType)
                    {
                        _createObject.DispatchTypeId = type.DispatchTypeId;
                        found = true;
                        break;
                    }
                }

                // An unknown name adds a message to _result and gets no entry in Conditions; the
                // loop continues with the next name.
                if (!found)
                    _result.Add(string.Format("DispatchType not found: {0}", possibleDispatchType));
                else
                {
                    // save condition
                    AutomaticDeliveryConditionList automaticDeliveryConditionList = _createObject.GetMatchingAutomaticDeliveryConditions();

                    // Dictionary.Add throws ArgumentException on a repeated key, so each matched
                    // name may occur only once, and a matched empty name would collide with the
                    // empty key added after the loop.
                    _checkConditionsResult.Conditions.Add(possibleDispatchType, automaticDeliveryConditionList);
                }
            }
            // CustomerDispatchTypes
            _createObject.DispatchTypeId = null;
            // Clearing DispatchTypeId drops any value set from the import data or by the loop, so
            // the object is left without a dispatch type; this query and the figures copied below
            // are taken in that state.
            AutomaticDeliveryConditionList automaticConditionList = _createObject.GetMatchingAutomaticDeliveryConditions();

            // The empty string key holds the conditions matched with no dispatch type on the
            // object.
            _checkConditionsResult.Conditions.Add(string.Empty, automaticConditionList);
            // These figures are read after the last query, with DispatchTypeId cleared;
            // SaleTaxIsCalculated takes the value of UseMwst.
            _checkConditionsResult.CalculatedNumberOfPackages = _createObject.CalculatedNumberOfPackages;
            _checkConditionsResult.CalculatedTotalWeight = _createObject.CalculatedTotalWeight;
            _checkConditionsResult.CalculatedTotalVolume = _createObject.CalculatedTotalVolume;
            _checkConditionsResult.SaleTaxIsCalculated = _createObject.UseMwst;
        }

        /// <summary>
        /// Applies an optional automatic delivery condition and saves the object only when no
        /// message has been recorded, adding either the saved number or a failure message to
        /// _result.
        /// </summary>
        private void CreateFinalObject()
        {
            if (_importerData.AutomaticDeliveryConditionId != null)
            {
                // Matching conditions are computed from the fully built object, with customer,
                // header data and positions, so the id is looked up only among the conditions that
                // match now; a null from GetById is reported as an invalid id. ApplyCondition is
                // given CalculatedNumberOfPackages as it stands after the imported positions were
                // added.
                var conditionList = _createObject == null ? null : _createObject.GetMatchingAutomaticDeliveryConditions();
                AutomaticDeliveryConditionItem conditionItem = _createObject == null ? null : conditionList.GetById(_importerData.AutomaticDeliveryConditionId.Value);

                if (_createObject == null)
                {
                    _result.Add("AutomaticDeliveryCondition not assignable, see previous error");
                }
                else if (conditionItem == null)
                {
                    _result.Add("AutomaticDeliveryConditionId not valid");
                }
                else
                    _createObject.ApplyCondition(conditionItem, _createObject.CalculatedNumberOfPackages);
            }

            // save object
            if (_createObject == null)
            {
                // Without an object there is nothing to save; the method stops here after any
                // condition message added above.
                _result.Add("Could not create, see previous error");
                return;
            }
            // Saving requires both the object's own validation and an empty message list, so any
            // recorded message, including 'Article not Available' or an unmatched alternate
            // supplier, blocks the save and yields 'CreatedResultIsInvalid'.
            if (_createObject.IsValid && _result.Count == 0)
            {
                var savedObject = _createObject.Save();

                // Save returns the saved object; it is reloaded by TenderId or IndentId, and the
                // Number of the reloaded object is what gets reported, as in 'Tender created: '
                // followed by that number.
                if (savedObject is Tender) savedObject = Tender.GetByPrimaryId((savedObject as Tender).TenderId);
                else if (savedObject is Indent) savedObject = Indent.GetByPrimaryId((savedObject as Indent).IndentId);
                _result.Add(string.Format("{0} created: {1}", _importerData.ImportType, savedObject.Number));
            }
            else
                _result.Add("CreatedResultIsInvalid");
        }

        /// <summary>
        /// Copies header values from the import data onto the new object; the parameter and
        /// _createObject are the same instance at the call in DataPortal_Execute, which is why the
        /// address lines can use either. A null import value leaves the object's current value in
        /// place, while any non-null value, even an empty string, is assigned. Lookups by display
        /// text compare with ==, so they are exact and case-sensitive, take the first match, and
        /// report an unmatched value without changing the object.
        /// </summary>
        private void SetAdditionalData(IXmlTenderIndentCreator xmlTenderIndentCreator, TenderIndentImporterData tenderIndentImporterData)
        {
            // When creation failed the method returns before any lookup, so no header value is
            // applied and unmatched lookup names go unreported.
            if (_createObject == null)
            {
                _result.Add("AdditionalData not setable, see previous error");
                return;
            }
            // prefix
            if (tenderIndentImporterData.ImportTypePrefix != null)
            {
                xmlTenderIndentCreator.Prefix = tenderIndentImporterData.ImportTypePrefix;
            }

            // suffix
            if (tenderIndentImporterData.ImportTypeSuffix != null)
            {
                xmlTenderIndentCreator.Suffix = tenderIndentImporterData.ImportTypeSuffix;
            }

            // CustomerText
            if (tenderIndentImporterData.CustomerText != null)
            {
                xmlTenderIndentCreator.CustomerText = tenderIndentImporterData.CustomerText;
            }

            // HeaderText
            if (tenderIndentImporterData.HeaderText != null)
            {
                xmlTenderIndentCreator.HeaderText = tenderIndentImporterData.HeaderText;
            }

            // FooterText
            if (tenderIndentImporterData.FooterText != null)
            {
                xmlTenderIndentCreator.FooterText = tenderIndentImporterData.FooterText;
            }

            // DispatchType
            if (tenderIndentImporterData.DispatchType != null)
            {
                // The full dispatch type list is loaded and scanned linearly for the entry whose
                // Show text equals the imported name.
                DispatchTypeList dispatchTypeList = DispatchTypeList.GetList();

                bool found = false;
                foreach (dispatchTypeInfo type in dispatchTypeList)
                {
                    if (type.Show == tenderIndentImporterData.DispatchType)
                    {
                        xmlTenderIndentCreator.DispatchTypeId = type.DispatchTypeId;
                        found = true;
                        break;
                    }
                }

                // An unmatched name leaves DispatchTypeId as it was and adds a message, which
                // later blocks saving.
                if (!found)
                    _result.Add(string.Format("DispatchType not found: {0}", tenderIndentImporterData.DispatchType));
            }

            // DeliveryTerm
            if (tenderIndentImporterData.DeliveryTerm != null)
            {
                DeliveryTermList deliveryTermList = DeliveryTermList.GetList();

                bool found = false;
                foreach (DeliveryTerm term in deliveryTermList)
                {
                    if (term.Show == tenderIndentImporterData.DeliveryTerm)
                    {
                        xmlTenderIndentCreator.DeliveryTermId = term.DeliveryTermId;
                        found = true;
                        break;
                    }
                }

                if (!found)
                    _result.Add(string.Format("DeliveryTerm not found: {0}", tenderIndentImporterData.DeliveryTerm));
            }

            // Payment Modes
            if (tenderIndentImporterData.PaymentModeList != null)
            {
                // Whenever a payment mode list is supplied, existing modes are removed first, so
                // an empty list leaves the object with none and afterwards only the matched
                // imported modes remain.
                xmlTenderIndentCreator.ClearPaymentModes();
                // Only payment modes of the Customer reference type are eligible for matching.
                PaymentModeList paymentModes = PaymentModeList.GetList(PrimaryReferenceType.Customer);

                foreach (string importPaymentMode in tenderIndentImporterData.PaymentModeList)
                {
                    bool found = false;
                    foreach (var paymentMode in paymentModes)
                    {
                        if (paymentMode.Show == importPaymentMode)
                        {
                            xmlTenderIndentCreator.AddPaymentMode(paymentMode);
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                        _result.Add(string.Format("PaymentMode not found: {0}", importPaymentMode));
                }
            }

            // StorageLocation
            if (tenderIndentImporterData.StorageLocation != null)
            {
                StorageLocationSelectionList storageLocationSelectionList = StorageLocationSelectionList.GetList();

                bool found = false;
                foreach (StorageLocationSelectionItem storageLocation in storageLocationSelectionList)
                {
                    // Storage locations match on StorageLocationName rather than on a Show text.
                    if (storageLocation.StorageLocationName == tenderIndentImporterData.StorageLocation)
                    {
                        xmlTenderIndentCreator.StorageLocationId = storageLocation.StorageLocationId;
                        found = true;
                        break;
                    }
                }
                if (!found)
                    _result.Add(string.Format("StorageLocation not found: {0}", tenderIndentImporterData.StorageLocation));
            }

            // AuftragsArt
            if (tenderIndentImporterData.Categorie != null)
            {
                // The category list depends on ImportType: 'Tender' uses tender categories and
                // everything else uses indent categories; here ImportType is 'Tender' or 'Indent',
                // because _createObject is not null.
                if (tenderIndentImporterData.ImportType == "Tender")
                {
                    TenderCategoriesList tenderCategoriesList = TenderCategoriesList.GetList();

                    bool found = false;
                    foreach (TenderCategories tenderCategory in tenderCategoriesList)
                    {
                        if (tenderCategory.Show == tenderIndentImporterData.Categorie)
                        {
                            xmlTenderIndentCreator.CategorieId = tenderCategory.TenderCategoriesId;
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                        _result.Add(string.Format("Categorie not found: {0}",
                                                  tenderIndentImporterData.Categorie));
                }
                else
                {
                    IndentCategoriesList indentCategoriesList = IndentCategoriesList.GetList();

                    bool found = false;
                    foreach (IndentCategories indentCategory in indentCategoriesList)
                    {
                        if (indentCategory.Show == tenderIndentImporterData.Categorie)
                        {
                            xmlTenderIndentCreator.CategorieId = indentCategory.IndentCategoriesId;
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                        _result.Add(string.Format("Categorie not found: {0}",
                                                  tenderIndentImporterData.Categorie));
                }
            }
            // DeliveryAddress
            if (tenderIndentImporterData.DeliveryAddress != null)
            {
                // SetContentTo is called on the dispatch address object already held by
                // TenderIndentAddress, so the imported data is applied to it instead of assigning
                // a new address object.
                _createObject.TenderIndentAddress.DispatchAddress.SetContentTo(tenderIndentImporterData.DeliveryAddress);
            }

            //InvoiceAddress
            if (tenderIndentImporterData.InvoiceAddress != null)
            {
                _createObject.TenderIndentAddress.InvoiceAddress.SetContentTo(tenderIndentImporterData.InvoiceAddress);
            }

            //PostAddress
            if (tenderIndentImporterData.PostAddress != null)
            {
                _createObject.TenderIndentAddress.PostAddress.SetContentTo(tenderIndentImporterData.PostAddress);
            }

            //Notice
            if (tenderIndentImporterData.Notice != null)
            {
                xmlTenderIndentCreator.Notice = tenderIndentImporterData.Notice;
            }

            //Warning
            if (tenderIndentImporterData.Warning != null)
            {
                xmlTenderIndentCreator.Warning = tenderIndentImporterData.Warning;
            }
        }

        /// <summary>
        /// Adds each position in list order, then runs the availability check over everything that
        /// was added, if requested.
        /// </summary>
        private void ParsePositions(IEnumerable<TenderIndentImporterPositionData> positionDataList)
        {
            foreach (var position in positionDataList)
            {
                // Null entries are reported and skipped; the remaining positions are still
                // processed.
                if (position == null)
                {
                    _result.Add("null position is not valid");
                    continue;
                }
                ParsePosition(position);

            }
            // The check runs only when AvailabilityCheckEnabled is true; null and false both skip
            // it.
            if (_importerData.AvailabilityCheckEnabled != null)
            {
                if (_importerData.AvailabilityCheckEnabled.GetValueOrDefault())
                {
                    // check Availability
                    DoAvailabilityCheck();
                }
            }

        }
        /// <summary>
        /// Reports each position that is neither an expense nor a production article whose quantity
        /// is not available for its EarlyDeliveryDate. It reads _createObject.XmlPositions, so only
        /// positions that AddPosition actually added are checked.
        /// </summary>
        private void DoAvailabilityCheck()
        {
            Commands.IndentManagement.FutureStockRotationInfoCollection info;
            bool aviable;
            foreach (var positionData in _createObject.XmlPositions)
            {
                if (!positionData.IsExpense && !positionData.IsProductionArticle)
                {
                    // The storage location comes from the object, so a StorageLocation set in
                    // SetAdditionalData, which runs before positions are parsed, is used here.
                    info = IndentFactory.GetFutureStockRotationInfoCollection(positionData.ArticleId,
                                                                                     positionData.LinkArticleColorSizeId, _createObject.StorageLocationId, -1);

                    aviable = info.IsQuantityAvailable(positionData.Quantity, positionData.EarlyDeliveryDate);
                    if (!aviable)
                    {
                        // The message shows the position's ArticleNumber, which AddPosition
                        // replaces with the alternate supplier's number when a SupplierName
                        // matched, so it can differ from MyArticleNumber.
                        _result.Add(string.Format("Article not Available: {0}", positionData.ArticleNumber));
                    }
                }
            }
        }

        /// <summary>
        /// Validates one imported position, adds it through AddPosition when every rule passes,
        /// then processes its betterments. The rules are checked in a fixed order and only the
        /// first failing one is reported; an article that is not found is reported even if its
        /// quantity is also 0.
        /// </summary>
        private void ParsePosition(TenderIndentImporterPositionData positionData)
        {
            if (string.IsNullOrEmpty(positionData.MyArticleNumber))
            {
                _result.Add("Empty MyArticleNumber is not valid");
                return;
            }
            // The search accepts an article number or an EAN and must give exactly one hit;
            // searchInfo[0] below is used only in that case.
            List<SearchArticle> searchInfo = ArticleColorSize.SearchByArticleNumberOrEAN(positionData.MyArticleNumber);
            IXmlPosition newPosition = null;

            if (searchInfo.Count == 0)
                _result.Add(string.Format("Article not found: {0}", positionData.MyArticleNumber));
            else if (searchInfo.Count > 1)
                _result.Add(string.Format("Article not unique: {0}", positionData.MyArticleNumber));
            else if (positionData.Quantity <= 0.0M)
            {
                // The format places the quantity at {1} and the number at {0}; quantity -2 for 'X'
                // gives: Non valid Quantity -2 found at Position with MyArticleNumber 'X'.
                _result.Add(string.Format("Non valid Quantity {1} found at Position with MyArticleNumber '{0}'",
                                          positionData.MyArticleNumber, positionData.Quantity));
            }
            else if (positionData.QuantityUnit == null)
            {
                _result.Add(string.Format(
                            "QuantityUnit null is not valid, found at Position with MyArticleNumber '{0}'",
                            positionData.MyArticleNumber));
            }
            else if (_createObject == null)
            {
                // Reached only when the article and quantity rules passed but no Tender or Indent
                // exists.
                _result.Add("Position not addable, see previous error");
            }
            else
                newPosition = AddPosition(positionData, searchInfo[0]);

            // Betterments
            if (positionData.BettermentList != null)
            {
                // Betterments are parsed even when the position was rejected, so their article
                // lookups are still reported; with newPosition null they are not added.
                ParseBetterments(positionData.BettermentList, newPosition);
            }
        }

        /// <summary>
        /// Creates the position on _createObject from the article's LacsId and the quantity, then
        /// copies every optional field that is not null.
        /// </summary>
        private IXmlPosition AddPosition(TenderIndentImporterPositionData positionData, SearchArticle searchArticle)
        {
            // Quantity pairs the imported value with its unit; ParsePosition has already ensured
            // the value is above 0 and the unit is not null.
            Quantity quantity = new Quantity(positionData.Quantity, positionData.QuantityUnit);

            // AddNewPosition returns the position it created on the object; every optional field
            // below is set on that returned instance.
            IXmlPosition newPosition = _createObject.AddNewPosition(searchArticle.LacsId, quantity);
            // PriceOfBuying
            if (positionData.BuyingPricePerUnit != null)
            {
                newPosition.BuyingPricePosition = positionData.BuyingPricePerUnit.Value;
            }
            // PriceOfSelling
            if (positionData.SellingPricePerUnit != null)
            {
                newPosition.SellingPricePosition = positionData.SellingPricePerUnit.Value;
            }

            // DiscountValue
            if (positionData.Discount != null)
            {
                newPosition.SellingPriceDiscountValue = positionData.Discount.Value;
            }

            // EarlyDeliveryDate
            if (positionData.EarliestDeliveryDate != null)
            {
                newPosition.EarlyDeliveryDate = positionData.EarliestDeliveryDate.Value;
            }

            // LatestDeliveryDate
            if (positionData.LatestDeliveryDate != null)
            {
                newPosition.LatestDeliveryDate = positionData.LatestDeliveryDate.Value;
            }

            // DirectDispatch
            if (positionData.DirectDispatch != null)
            {
                newPosition.DirectDispatch = positionData.DirectDispatch.Value;
            }

            // PrintPosition
            if (positionData.PrintPosition != null)
            {
                newPosition.PrintPosition = positionData.PrintPosition.Value;
            }

            // PrintPositionOnlyPrice
            if (positionData.PrintPricePerUnit != null)
            {
                newPosition.PrintPositionOnlyPrice = positionData.PrintPricePerUnit.Value;
            }

            // IsStockArticle
            if (positionData.IsStockArticle != null)
            {
                newPosition.IsStockArticle = positionData.IsStockArticle.Value;
            }

            //SellingRelayData
            if (positionData.SellingRelayList != null)
            {
                foreach (var relay in positionData.SellingRelayList)
                {
                    // When AddNew gives null, that relay entry is skipped without a message.
                    var newRelay = newPosition.SellingRelays.AddNew();
                    if (newRelay != null)
                    {
                        newRelay.AmountOfUnits = relay.Quantity;
                        newRelay.Price = relay.SellingPricePerUnit;
                        newRelay.IsCompletePrice = relay.IsCompletePrice;
                    }
                }
            }

            //BuyingRelayData
            if (positionData.BuyingRelayList != null)
            {
                foreach (var relay in positionData.BuyingRelayList)
                {
                    var newRelay = newPosition.BuyingRelays.AddNew();
                    if (newRelay != null)
                    {
                        newRelay.AmountOfUnits = relay.Quantity;
                        newRelay.Price = relay.SellingPricePerUnit;
                        newRelay.IsCompletePrice = relay.IsCompletePrice;
                    }
                }
            }

            // CustomerArticleName
            if (positionData.CustomerArticleName != null)
            {
                newPosition.CustomerTextArticleName = positionData.CustomerArticleName;
            }

            // CustomerArticleDescription
            if (positionData.CustomerArticleDescription != null)
            {
                newPosition.CustomerTextArticleDescription = positionData.CustomerArticleDescription;
            }

            // CustomerArticleTextIntern
            if (positionData.CustomerArticleTextIntern != null)
            {
                newPosition.CustomerTextInternText = positionData.CustomerArticleTextIntern;
            }

            // CustomerArticleTenderText
            if (positionData.CustomerArticleTenderText != null)
            {
                newPosition.CustomerTextTenderPositionText = positionData.CustomerArticleTenderText;
            }

            // CustomerArticleIndentText
            if (positionData.CustomerArticleIndentText != null)
            {
                newPosition.CustomerTextIndentConfirmationText = positionData.CustomerArticleIndentText;
            }

            // CustomerArticleDeliverynoteText
            if (positionData.CustomerArticleDeliverynoteText != null)
            {
                newPosition.CustomerTextPackingListInvoiceText = positionData.CustomerArticleDeliverynoteText;
            }

            // SupplierName
            if (positionData.SupplierName != null)
            {
                // Only suppliers listed as alternates for the position's article are accepted,
                // matched by exact SupplierName.
                AlternateSupplierList alternateSupplierList = AlternateSupplierList.GetListByArticleId(newPosition.ArticleId);

                bool found = false;
                foreach (AlternateSupplier alternateSupplier in alternateSupplierList)
                {
                    // The loop has no break, so every alternate with the same name is applied in
                    // turn and the last one's supplier and article number remain on the position.
                    if (alternateSupplier.SupplierName == positionData.SupplierName)
                    {
                        Supplier supplier = Supplier.GetSupplier(alternateSupplier.SupplierId);
                        newPosition.ChangeSupplier(supplier);
                        newPosition.ArticleNumber = alternateSupplier.ArticleNumber;
                        found = true;
                    }
                }
                // The message names both the supplier and MyArticleNumber, and it blocks saving
                // like every other message.
                if (!found)
                {
                    _result.Add(string.Format("SupplierName {0} is not a valid alternate Supplier for Article {1}.",
                                              positionData.SupplierName, positionData.MyArticleNumber));
                }
            }

            return newPosition;
        }

        /// <summary>
        /// Parses each betterment in list order against the same parent position, which is null
        /// when that position was rejected.
        /// </summary>
        private void ParseBetterments(IEnumerable<TenderIndentImporterBettermentData> bettermentList, IXmlPosition newPosition)
        {
            foreach (var betterment in bettermentList)
            {
                ParseBetterment(betterment, newPosition);
            }
        }

        private void ParseBetterment(TenderIndentImporterBettermentData bettermentData,
                                     IXmlPosition newPosition)
        {
            // Betterment articles follow the same rule as positions: exactly one search hit,
            // otherwise a message and no betterment.
            List<SearchArticle> searchInfo = ArticleColorSize.SearchByArticleNumberOrEAN(bettermentData.MyArticleNumber);

            if (searchInfo.Count == 0)
            {
                _result.Add(string.Format("Article not found: {0}", bettermentData.MyArticleNumber));
                return;
            }
            if (searchInfo.Count > 1)
            {
                _result.Add(string.Format("Article not unique: {0}", bettermentData.MyArticleNumber));
                return;
            }

            // newPosition is null when the parent position was rejected; the betterment is then
            // dropped after its article check.
            if (newPosition != null)
                AddBetterment(newPosition, searchInfo[0], bettermentData);
        }

        /// <summary>
        /// Adds a betterment for the found article to the position and copies every optional value
        /// that is not null; supplier handling matches AddPosition, including keeping the last
        /// matching alternate supplier.
        /// </summary>
        private void AddBetterment(IXmlPosition newPosition, SearchArticle searchArticle, TenderIndentImporterBettermentData bettermentData)
        {
            IXmlBetterment newBetterment = newPosition.AddNewBetterment(searchArticle.LacsId);


            // PriceOfBuying
            if (bettermentData.BuyingPricePerUnit != null)
            {
                newBetterment.BuyingPricePosition = bettermentData.BuyingPricePerUnit.Value;
            }
            // PriceOfSelling
            if (bettermentData.SellingPricePerUnit != null)
            {
                newBetterment.SellingPricePosition = bettermentData.SellingPricePerUnit.Value;
            }

            // DiscountValue
            if (bettermentData.Discount != null)
            {
                newBetterment.SellingPriceDiscountValue = bettermentData.Discount.Value;
            }

            // DirectDispatch
            if (bettermentData.DirectDispatch != null)
            {
                newBetterment.DirectDispatch = bettermentData.DirectDispatch.Value;
            }

            // PrintPosition
            if (bettermentData.PrintPosition != null)
            {
                newBetterment.PrintPosition = bettermentData.PrintPosition.Value;
            }

            // PrintPositionOnlyPrice
            if (bettermentData.PrintPricePerUnit != null)
            {
                newBetterment.PrintPositionOnlyPrice = bettermentData.PrintPricePerUnit.Value;
            }

            // SetupCostDescription
            if (bettermentData.SetupCostDescription != null)
            {
                newBetterment.SetupCostDescription = bettermentData.SetupCostDescription;
            }

            // SetupCostPriceOfBuying
            if (bettermentData.SetupCostBuyingPrice != null)
            {
                // SetupCostEK takes the imported setup buying price and SetupCostVK, below, the
                // setup selling price.
                newBetterment.SetupCostEK = bettermentData.SetupCostBuyingPrice.Value;
            }

            // SetupCostPriceOfSelling
            if (bettermentData.SetupCostSellingPrice != null)
            {
                newBetterment.SetupCostVK = bettermentData.SetupCostSellingPrice.Value;
            }

            //SellingRelayData
            if (bettermentData.SellingRelayList != null)
            {
                foreach (var relay in bettermentData.SellingRelayList)
                {
                    var newRelay = newBetterment.SellingRelays.AddNew();
                    if (newRelay != null)
                    {
                        newRelay.AmountOfUnits = relay.Quantity;
                        newRelay.Price = relay.SellingPricePerUnit;
                        newRelay.IsCompletePrice = relay.IsCompletePrice;
                    }
                }
            }

            //BuyingRelayData
            if (bettermentData.BuyingRelayList != null)
            {
                foreach (var relay in bettermentData.BuyingRelayList)
                {
                    var newRelay = newBetterment.BuyingRelays.AddNew();
                    if (newRelay != null)
                    {
                        newRelay.AmountOfUnits = relay.Quantity;
                        newRelay.Price = relay.SellingPricePerUnit;
                        newRelay.IsCompletePrice = relay.IsCompletePrice;
                    }
                }
            }

            // CustomerArticleName
            if (bettermentData.CustomerArticleName != null)
            {
                newBetterment.CustomerTextArticleName = bettermentData.CustomerArticleName;
            }

            // CustomerArticleDescription
            if (bettermentData.CustomerArticleDescription != null)
            {
                newBetterment.CustomerTextArticleDescription = bettermentData.CustomerArticleDescription;
            }

            // CustomerArticleTextIntern
            if (bettermentData.CustomerArticleTextIntern != null)
            {
                newBetterment.CustomerTextInternText = bettermentData.CustomerArticleTextIntern;
            }

            // CustomerArticleTenderText
            if (bettermentData.CustomerArticleTenderText != null)
            {
                newBetterment.CustomerTextTenderPositionText = bettermentData.CustomerArticleTenderText;
            }

            // CustomerArticleIndentText
            if (bettermentData.CustomerArticleIndentText != null)
            {
                newBetterment.CustomerTextIndentConfirmationText = bettermentData.CustomerArticleIndentText;
            }

            // CustomerArticleDeliverynoteText
            if (bettermentData.CustomerArticleDeliverynoteText != null)
            {
                newBetterment.CustomerTextPackingListInvoiceText = bettermentData.CustomerArticleDeliverynoteText;
            }

            // SupplierName
            if (bettermentData.SupplierName != null)
            {
                AlternateSupplierList alternateSupplierList = AlternateSupplierList.GetListByArticleId(newBetterment.ArticleId);

                bool found = false;
                foreach (AlternateSupplier alternateSupplier in alternateSupplierList)
                {
                    if (alternateSupplier.SupplierName == bettermentData.SupplierName)
                    {
                        Supplier supplier = Supplier.GetSupplier(alternateSupplier.SupplierId);
                        newBetterment.ChangeSupplier(supplier);
                        newBetterment.ArticleNumber = alternateSupplier.ArticleNumber;
                        found = true;
                    }
                }
                if (!found)
                {
                    _result.Add(string.Format("SupplierName {0} is not a valid alternate Supplier for Betterment {1}.",
                                              bettermentData.SupplierName, bettermentData.MyArticleNumber));
                }
            }
        }

        /// <summary>
        /// Finds the active customer whose DebitorNumber equals the given number and passes it to
        /// SetCustomer.
        /// </summary>
        private void ParseCustomer(long debitorNumber)
        {
            // The number is turned into text with the invariant culture, so the search text does
            // not depend on the culture settings of the process.
            var customerSearchArguments = CustomerSearchArgument.CreateNonRestrictedDefaultAll(debitorNumber.ToString(CultureInfo.InvariantCulture));

            CustomerSearchResultList customerList = CustomerSearchResultList.Search(customerSearchArguments);

            CustomerSearchResultItem customer = null;
            // The search result is scanned for an item whose DebitorNumber equals the requested
            // one exactly, and the first such item wins.
            foreach (CustomerSearchResultItem customerItem in customerList)
            {
                if (customerItem.DebitorNumber == debitorNumber)
                {
                    customer = customerItem;
                    break;
                }
            }
            if (customer == null)
            {
                _result.Add(string.Format("Debitornumber not found: {0}", debitorNumber));
                return;
            }
            // A customer that is found but inactive is rejected and not attached.
            if (!customer.CustomerIsActive)
            {
                _result.Add(string.Format("Customer is not activ: {0}", debitorNumber));
                return;
            }
            SetCustomer(customer.CustomerId, debitorNumber);
        }

        /// <summary>
        /// Attaches the customer by CustomerId, then checks the delivery term and dispatch type ids
        /// the object holds afterwards.
        /// </summary>
        private void SetCustomer(long customerId, long debitorNumber)
        {
            if (_createObject == null)
            {
                _result.Add("Customer not setable, see previous error");
                return;
            }

            // After SetCustomer an id of exactly 0 is reported as missing while null passes;
            // DeliveryTermId 0 adds 'Customer has no DeliveryTerm: ' with the debitor number.
            // These messages are recorded before SetAdditionalData runs, so they stay even when
            // the import names its own DeliveryTerm or DispatchType.
            _createObject.SetCustomer(customerId);

            // check DeliveryTerm
            if (_createObject.DeliveryTermId == 0 && _createObject.DeliveryTermId != null)
                _result.Add(string.Format("Customer has no DeliveryTerm: {0}", debitorNumber));

            // check DispatchType
            if (_createObject.DispatchTypeId == 0 && _createObject.DispatchTypeId != null)
                _result.Add(string.Format("Customer has no DispatchType: {0}", debitorNumber));
        }

        /// <summary>
        /// Returned by the check overload of Execute; marked Serializable so it can travel back
        /// through the data portal with the command.
        /// </summary>
        [Serializable]
        public class ExecutionResult
        {
            public ExecutionResult()
            {
                // Conditions starts empty, so CheckPossibleAutomaticConditions can add to it
                // directly.
                Conditions = new Dictionary<string, AutomaticDeliveryConditionList>();
            }

            /// <summary>
            /// Keyed by the dispatch type names as the caller gave them, plus an empty string key
            /// for the query made with DispatchTypeId cleared.
            /// </summary>
            public Dictionary<string, AutomaticDeliveryConditionList> Conditions { get; set; }

            /// <summary>
            /// The calculated values are copied from the object as they stand after the last
            /// condition query.
            /// </summary>
            public Int64 CalculatedTotalWeight { get; set; }

            public Int64 CalculatedNumberOfPackages { get; set; }

            public Int64 CalculatedTotalVolume { get; set; }

            public bool SaleTaxIsCalculated { get; set; }
        }
    }
}
