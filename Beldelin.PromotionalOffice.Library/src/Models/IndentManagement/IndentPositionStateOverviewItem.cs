/*
 * Holds one row of an indent state overview, either an indent position or a betterment beneath
 * one, as a CSLA business object filled from the current row of a shared data reader. FetchItem
 * hands the caller's reader and a row-kind flag to the data portal. DataPortal_Fetch then loads
 * the indent-level columns, loads either the position columns or the betterment columns, and
 * finally packs the indent id and the sort numbers into SortValue. On save, DataPortal_Update
 * checks the indent against the eight timestamp bytes captured at fetch. It then writes only the
 * twenty-five customer defined fields to IndentPosition or IndentBetterment and stamps the owning
 * Indent's UpdateTime. Root id, root article name, production article quantity and the colour and
 * size names are never read from the reader; callers supply them through the helper setters and
 * plain properties.
 */
#region Using
using System;
using Csla.Data;
using Csla;
using Csla.Serialization;
using Beldelin.PromotionalOffice.DataLayer;
using System.Data;
using Beldelin.PromotionalOffice.Library.Extensions;
using Beldelin.PromotionalOffice.Common;
using Devart.Data.SqlServer;
#endregion 

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    /// <summary>
    /// One instance per overview row. Its data lives in CSLA managed properties registered beside
    /// each accessor, so whether a change counts as an edit depends on whether it goes through
    /// SetProperty, which tracks changes, or LoadProperty, which does not.
    /// </summary>
    [Serializable]
    public class IndentPositionStateOverviewItem : DisposableBusinessBase<IndentPositionStateOverviewItem>
    {
        #region Business Methods

        #region Properties
            #region IndentId
                public long IndentId 
                { 
                    // Read-only to callers: the value changes only through LoadProperty during
                    // fetch, as it does for every getter-only property in this class.
                    get { return this.GetProperty(IndentIdProperty); } 
                }

                /// <summary>
                /// Filled from column 0 by FetchCommonData on every row. The same id forms the
                /// leading SortValue segment. DataPortal_Update also passes it, together with the
                /// fetched timestamp bytes, to Indent.GetActiveIndentId before anything is saved.
                /// </summary>
                internal static readonly PropertyInfo<long> IndentIdProperty =
                    RegisterProperty<long>(p => p.IndentId);
            #endregion

            #region IndentNumberPrefix
                public string IndentNumberPrefix 
                { 
                    get { return this.GetProperty(IndentNumberPrefixProperty); } 
                }

                /// <summary>
                /// Column 1, read with SafeDataReader.GetString, which returns an empty string
                /// rather than null for a database null. It is the first piece IndentNumberFull
                /// joins in front of the numeric indent number.
                /// </summary>
                internal static readonly PropertyInfo<string> IndentNumberPrefixProperty =
                    RegisterProperty<string>(p => p.IndentNumberPrefix);
            #endregion

            #region IndentNumber
                public long IndentNumber 
                { 
                    get { return this.GetProperty(IndentNumberProperty); } 
                }

                /// <summary>
                /// Column 2, a 64-bit value. IndentNumberFull renders it with default number
                /// formatting between prefix and suffix, so no zero padding is added.
                /// </summary>
                internal static readonly PropertyInfo<long> IndentNumberProperty =
                    RegisterProperty<long>(p => p.IndentNumber);
            #endregion

            #region IndentNumberSuffix
                public string IndentNumberSuffix 
                { 
                    get { return this.GetProperty(IndentNumberSuffixProperty); } 
                }

                /// <summary>
                /// Column 3; IndentNumberFull appends it last.
                /// </summary>
                internal static readonly PropertyInfo<string> IndentNumberSuffixProperty =
                    RegisterProperty<string>(p => p.IndentNumberSuffix);
            #endregion

            #region CustomerName
                public string CustomerName 
                { 
                    get { return this.GetProperty(CustomerNameProperty); } 
                }

                /// <summary>
                /// Column 4. It is loaded for both position and betterment rows because
                /// FetchCommonData runs before either branch.
                /// </summary>
                internal static readonly PropertyInfo<string> CustomerNameProperty =
                    RegisterProperty<string>(p => p.CustomerName);
            #endregion

            #region CustomerNameAffex
                public string CustomerNameAffex 
                { 
                    get { return this.GetProperty(CustomerNameAffexProperty); } 
                }

                /// <summary>
                /// Column 5. Like the other indent-level values, it repeats unchanged on every row
                /// that belongs to the same indent.
                /// </summary>
                internal static readonly PropertyInfo<string> CustomerNameAffexProperty =
                    RegisterProperty<string>(p => p.CustomerNameAffex);
            #endregion

            #region CustomerText
                public string CustomerText 
                { 
                    get { return this.GetProperty(CustomerTextProperty); } 
                }

                /// <summary>
                /// Column 6, indent-level text loaded on both row kinds.
                /// </summary>
                internal static readonly PropertyInfo<string> CustomerTextProperty =
                    RegisterProperty<string>(p => p.CustomerText);
            #endregion

            #region AgentId
                public long AgentId 
                { 
                    get { return this.GetProperty(AgentIdProperty); } 
                }

                /// <summary>
                /// Column 7, read as a 64-bit integer; a database null arrives as 0 through the
                /// safe reader.
                /// </summary>
                internal static readonly PropertyInfo<long> AgentIdProperty =
                    RegisterProperty<long>(p => p.AgentId);
            #endregion

            #region CreatorId
                public long CreatorId 
                { 
                    get { return this.GetProperty(CreatorIdProperty); } 
                }

                /// <summary>
                /// Column 8, loaded alongside AgentId from the indent-level part of the row.
                /// </summary>
                internal static readonly PropertyInfo<long> CreatorIdProperty =
                    RegisterProperty<long>(p => p.CreatorId);
            #endregion

            #region DispatchTypeShow
                public string DispatchTypeShow 
                { 
                    get { return this.GetProperty(DispatchTypeShowProperty); } 
                }

                /// <summary>
                /// Column 9. It forms a pair with DispatchTypeDescription, which comes from column
                /// 10.
                /// </summary>
                internal static readonly PropertyInfo<string> DispatchTypeShowProperty =
                    RegisterProperty<string>(p => p.DispatchTypeShow);
            #endregion

            #region DispatchTypeDescription
                public string DispatchTypeDescription 
                { 
                    get { return this.GetProperty(DispatchTypeDescriptionProperty); } 
                }

                /// <summary>
                /// Column 10, the text that accompanies DispatchTypeShow.
                /// </summary>
                internal static readonly PropertyInfo<string> DispatchTypeDescriptionProperty =
                    RegisterProperty<string>(p => p.DispatchTypeDescription);
            #endregion

            #region IndentWarning
                public string IndentWarning 
                { 
                    get { return this.GetProperty(IndentWarningProperty); } 
                }

                /// <summary>
                /// Column 11, an indent-level string shared by all rows of the indent.
                /// </summary>
                internal static readonly PropertyInfo<string> IndentWarningProperty =
                    RegisterProperty<string>(p => p.IndentWarning);
            #endregion

            #region IndentNotice
                public string IndentNotice 
                { 
                    get { return this.GetProperty(IndentNoticeProperty); } 
                }

                /// <summary>
                /// Column 12, read the same way as IndentWarning.
                /// </summary>
                internal static readonly PropertyInfo<string> IndentNoticeProperty =
                    RegisterProperty<string>(p => p.IndentNotice);
            #endregion

            #region IndentOrderStateId
                public int IndentOrderStateId 
                { 
                    get { return this.GetProperty(IndentOrderStateIdProperty); } 
                }

                /// <summary>
                /// Indent-level state ids come from columns 13 to 16 in the order order, delivery,
                /// delivered, calculated. They describe the whole indent, whereas the
                /// IndentPosition and IndentBetterment state ids further down describe the single
                /// row.
                /// </summary>
                internal static readonly PropertyInfo<int> IndentOrderStateIdProperty =
                    RegisterProperty<int>(p => p.IndentOrderStateId);
            #endregion

            #region IndentDeliveryStateId
                public int IndentDeliveryStateId 
                { 
                    get { return this.GetProperty(IndentDeliveryStateIdProperty); } 
                }

                /// <summary>
                /// Column 14, the second of the four indent-level state ids.
                /// </summary>
                internal static readonly PropertyInfo<int> IndentDeliveryStateIdProperty =
                    RegisterProperty<int>(p => p.IndentDeliveryStateId);
            #endregion

            #region IndentDeliveredStateId
                public int IndentDeliveredStateId 
                { 
                    get { return this.GetProperty(IndentDeliveredStateIdProperty); } 
                }

                /// <summary>
                /// Column 15, the third indent-level state id.
                /// </summary>
                internal static readonly PropertyInfo<int> IndentDeliveredStateIdProperty =
                    RegisterProperty<int>(p => p.IndentDeliveredStateId);
            #endregion

            #region IndentCalculatedStateId
                public int IndentCalculatedStateId 
                { 
                    get { return this.GetProperty(IndentCalculatedStateIdProperty); } 
                }

                /// <summary>
                /// Column 16, the last indent-level state id.
                /// </summary>
                internal static readonly PropertyInfo<int> IndentCalculatedStateIdProperty =
                    RegisterProperty<int>(p => p.IndentCalculatedStateId);
            #endregion

            #region AdministrativUserId
                public long? AdministrativUserId 
                { 
                    get { return this.GetProperty(AdministrativUserIdProperty); } 
                }

                /// <summary>
                /// Nullable, and the only indent-level column (17) read with GetValue instead of a
                /// typed getter, so the property receives whatever untyped value the reader yields
                /// for that cell.
                /// </summary>
                internal static readonly PropertyInfo<long?> AdministrativUserIdProperty =
                    RegisterProperty<long?>(p => p.AdministrativUserId);
            #endregion

            #region CurrentUserEventName
                public string CurrentUserEventName 
                { 
                    get { return this.GetProperty(CurrentUserEventNameProperty); } 
                }

                /// <summary>
                /// Column 18; the name of the current user event, paired with the date from column
                /// 19.
                /// </summary>
                internal static readonly PropertyInfo<string> CurrentUserEventNameProperty =
                    RegisterProperty<string>(p => p.CurrentUserEventName);
            #endregion

            #region CurrentUserEventShouldCompletedDate
                public DateTime? CurrentUserEventShouldCompletedDate 
                { 
                    // The stored field is a PODate filled from column 19 through GetPODate. Every
                    // read converts it with an explicit cast to DateTime?, so that conversion
                    // decides what callers see for an unset date.
                    get { return (DateTime?)this.GetProperty(CurrentUserEventShouldCompletedDateProperty); } 
                }

                internal static readonly PropertyInfo<PODate> CurrentUserEventShouldCompletedDateProperty =
                    RegisterProperty<PODate>(p => p.CurrentUserEventShouldCompletedDate);
            #endregion

            #region DeliverTermShow
                public string DeliverTermShow 
                { 
                    get { return this.GetProperty(DeliverTermShowProperty); } 
                }

                /// <summary>
                /// Column 20, shown together with DeliveryTermDescription from column 21.
                /// </summary>
                internal static readonly PropertyInfo<string> DeliverTermShowProperty =
                    RegisterProperty<string>(p => p.DeliverTermShow);
            #endregion

            #region DeliveryTermDescription
                public string DeliveryTermDescription 
                { 
                    get { return this.GetProperty(DeliveryTermDescriptionProperty); } 
                }

                /// <summary>
                /// Column 21.
                /// </summary>
                internal static readonly PropertyInfo<string> DeliveryTermDescriptionProperty =
                    RegisterProperty<string>(p => p.DeliveryTermDescription);
            #endregion

            #region DispatchAddressCountryId
                public int DispatchAddressCountryId 
                { 
                    get { return this.GetProperty(DispatchAddressCountryIdProperty); } 
                }

                /// <summary>
                /// Column 22, read as a 32-bit integer; the last indent-level column before the
                /// position block begins.
                /// </summary>
                internal static readonly PropertyInfo<int> DispatchAddressCountryIdProperty =
                    RegisterProperty<int>(p => p.DispatchAddressCountryId);
            #endregion

            #region IsExpense
                public bool IsExpense 
                { 
                    get { return this.GetProperty(IsExpenseProperty); } 
                }

                /// <summary>
                /// Column 23, loaded only by FetchPositionData. On betterment rows it keeps its
                /// default false, and RowType only consults it after ruling out a betterment id.
                /// </summary>
                internal static readonly PropertyInfo<bool> IsExpenseProperty =
                    RegisterProperty<bool>(p => p.IsExpense);
            #endregion

            #region IsProductionArticle
                public bool IsProductionArticle 
                { 
                    get { return this.GetProperty(IsProductionArticleProperty); } 
                }

                /// <summary>
                /// Column 24, position rows only. RowType checks it after IsExpense, so a row
                /// flagged as both reports Expense.
                /// </summary>
                internal static readonly PropertyInfo<bool> IsProductionArticleProperty =
                    RegisterProperty<bool>(p => p.IsProductionArticle);
            #endregion

            #region Quantity
                public Quantity Quantity 
                { 
                    get { return this.GetProperty(QuantityProperty); } 
                }

                /// <summary>
                /// Built by QuantitySqlConverter from columns 68 and 69 on both paths, so a
                /// betterment row carries its own quantity in the same slot a position row uses. It
                /// is separate from ProductionArticleQuantity, which fetch never touches.
                /// </summary>
                internal static readonly PropertyInfo<Quantity> QuantityProperty =
                    RegisterProperty<Quantity>(p => p.Quantity);
            #endregion

            #region IndentPositionColorId
                public long IndentPositionColorId 
                { 
                    get { return this.GetProperty(IndentPositionColorIdProperty); } 
                }

                /// <summary>
                /// Column 27, position rows only; the betterment counterpart is
                /// IndentBettermentColorId from column 77.
                /// </summary>
                internal static readonly PropertyInfo<long> IndentPositionColorIdProperty =
                    RegisterProperty<long>(p => p.IndentPositionColorId);
            #endregion

            #region IndentPositionSizeId
                public long IndentPositionSizeId 
                { 
                    get { return this.GetProperty(IndentPositionSizeIdProperty); } 
                }

                /// <summary>
                /// Column 28, position rows only; the betterment counterpart comes from column 78.
                /// </summary>
                internal static readonly PropertyInfo<long> IndentPositionSizeIdProperty =
                    RegisterProperty<long>(p => p.IndentPositionSizeId);
            #endregion

            #region IndentPositionEarlyDeliveryDate
                public DateTime? IndentPositionEarlyDeliveryDate 
                { 
                    // PODate from column 29, cast to DateTime? on each read; it stays at its
                    // default on betterment rows, because only FetchPositionData loads it.
                    get { return (DateTime?)this.GetProperty(IndentPositionEarlyDeliveryDateProperty); } 
                }

                internal static readonly PropertyInfo<PODate> IndentPositionEarlyDeliveryDateProperty =
                    RegisterProperty<PODate>(p => p.IndentPositionEarlyDeliveryDate);
            #endregion

            #region IndentPositionEarlyDeliveryDateWeek
                /// <summary>
                /// Derived on each access from the early delivery date through the GetWeekString
                /// extension; nothing is cached, so it always follows the value loaded from column
                /// 29.
                /// </summary>
                public string IndentPositionEarlyDeliveryDateWeek
                { 
                    get
                    {
                        var date = this.IndentPositionEarlyDeliveryDate;
                        return date.GetWeekString();
                    }
                }
            #endregion

            #region IndentPositionLatestDeliveryDate
                public DateTime? IndentPositionLatestDeliveryDate 
                { 
                    // PODate from column 30, cast to DateTime? on each read; position rows only.
                    get { return (DateTime?)this.GetProperty(IndentPositionLatestDeliveryDateProperty); } 
                }

                internal static readonly PropertyInfo<PODate> IndentPositionLatestDeliveryDateProperty =
                    RegisterProperty<PODate>(p => p.IndentPositionLatestDeliveryDate);
            #endregion

            #region IndentPositionLatestDeliveryDateWeek
                /// <summary>
                /// Same derivation as the early-date week string, applied to the latest delivery
                /// date from column 30.
                /// </summary>
                public string IndentPositionLatestDeliveryDateWeek
                { 
                    get
                    {
                        var date = this.IndentPositionLatestDeliveryDate;
                        return date.GetWeekString();
                    }
                }
            #endregion

            #region IndentPositionOrderStateId
                public int IndentPositionOrderStateId 
                { 
                    get { return this.GetProperty(IndentPositionOrderStateIdProperty); } 
                }

                /// <summary>
                /// Position-level state ids come from columns 31 to 34 in the same order as the
                /// indent-level ones: order, delivery, delivered, calculated.
                /// </summary>
                internal static readonly PropertyInfo<int> IndentPositionOrderStateIdProperty =
                    RegisterProperty<int>(p => p.IndentPositionOrderStateId);
            #endregion

            #region IndentPositionDeliveryStateId
                public int IndentPositionDeliveryStateId 
                { 
                    get { return this.GetProperty(IndentPositionDeliveryStateIdProperty); } 
                }

                /// <summary>
                /// Column 32.
                /// </summary>
                internal static readonly PropertyInfo<int> IndentPositionDeliveryStateIdProperty =
                    RegisterProperty<int>(p => p.IndentPositionDeliveryStateId);
            #endregion

            #region IndentPositionDeliveredStateId
                public int IndentPositionDeliveredStateId 
                { 
                    get { return this.GetProperty(IndentPositionDeliveredStateIdProperty); } 
                }

                /// <summary>
                /// Column 33.
                /// </summary>
                internal static readonly PropertyInfo<int> IndentPositionDeliveredStateIdProperty =
                    RegisterProperty<int>(p => p.IndentPositionDeliveredStateId);
            #endregion

            #region IndentPositionCalculatedStateId
                public int IndentPositionCalculatedStateId 
                { 
                    get { return this.GetProperty(IndentPositionCalculatedStateIdProperty); } 
                }

                /// <summary>
                /// Column 34, the last of the position state ids.
                /// </summary>
                internal static readonly PropertyInfo<int> IndentPositionCalculatedStateIdProperty =
                    RegisterProperty<int>(p => p.IndentPositionCalculatedStateId);
            #endregion

            #region IndentPositionId
                public long IndentPositionId 
                { 
                    get { return this.GetProperty(IndentPositionIdProperty); } 
                }

                /// <summary>
                /// Column 36, read on both paths. On a betterment row it is still filled, and the
                /// betterment branch of DataPortal_Update uses it to find the indent whose
                /// UpdateTime it sets.
                /// </summary>
                internal static readonly PropertyInfo<long> IndentPositionIdProperty =
                    RegisterProperty<long>(p => p.IndentPositionId);
            #endregion

            #region IndentBettermentId
                public long? IndentBettermentId 
                { 
                    get { return this.GetProperty(IndentBettermentIdProperty); } 
                }

                /// <summary>
                /// Nullable and loaded only by FetchBettermentData, from column 75, so it is null
                /// on position rows and non-null on betterment rows. RowType and DataPortal_Update
                /// both use this null test to tell the two kinds apart.
                /// </summary>
                internal static readonly PropertyInfo<long?> IndentBettermentIdProperty =
                    RegisterProperty<long?>(p => p.IndentBettermentId);
            #endregion

            #region IndentBettermentColorId
                public long IndentBettermentColorId 
                { 
                    get { return this.GetProperty(IndentBettermentColorIdProperty); } 
                }

                /// <summary>
                /// Column 77, betterment rows only.
                /// </summary>
                internal static readonly PropertyInfo<long> IndentBettermentColorIdProperty =
                    RegisterProperty<long>(p => p.IndentBettermentColorId);
            #endregion

            #region IndentBettermentSizeId
                public long IndentBettermentSizeId 
                { 
                    get { return this.GetProperty(IndentBettermentSizeIdProperty); } 
                }

                /// <summary>
                /// Column 78, betterment rows only.
                /// </summary>
                internal static readonly PropertyInfo<long> IndentBettermentSizeIdProperty =
                    RegisterProperty<long>(p => p.IndentBettermentSizeId);
            #endregion

            #region IndentBettermentOrderedStateId
                public int IndentBettermentOrderedStateId 
                { 
                    get { return this.GetProperty(IndentBettermentOrderedStateIdProperty); } 
                }

                /// <summary>
                /// Betterment state ids come from columns 79 to 81: ordered, delivered, received.
                /// </summary>
                internal static readonly PropertyInfo<int> IndentBettermentOrderedStateIdProperty =
                    RegisterProperty<int>(p => p.IndentBettermentOrderedStateId);
            #endregion

            #region IndentBettermentDeliveredStateId
                public int IndentBettermentDeliveredStateId 
                { 
                    get { return this.GetProperty(IndentBettermentDeliveredStateIdProperty); } 
                }

                /// <summary>
                /// Column 80.
                /// </summary>
                internal static readonly PropertyInfo<int> IndentBettermentDeliveredStateIdProperty =
                    RegisterProperty<int>(p => p.IndentBettermentDeliveredStateId);
            #endregion

            #region IndentBettermentReceivedStateId
                public int IndentBettermentReceivedStateId 
                { 
                    get { return this.GetProperty(IndentBettermentReceivedStateIdProperty); } 
                }

                /// <summary>
                /// Column 81.
                /// </summary>
                internal static readonly PropertyInfo<int> IndentBettermentReceivedStateIdProperty =
                    RegisterProperty<int>(p => p.IndentBettermentReceivedStateId);
            #endregion

            #region IndentBettermentDetailName
                public string IndentBettermentDetailName 
                { 
                    get { return this.GetProperty(IndentBettermentDetailNameProperty); } 
                }

                /// <summary>
                /// Betterment detail texts come from columns 82 to 85: detail name, detail notice,
                /// position name, detail format.
                /// </summary>
                internal static readonly PropertyInfo<string> IndentBettermentDetailNameProperty =
                    RegisterProperty<string>(p => p.IndentBettermentDetailName);
            #endregion

            #region IndentBettermentDetailNotice
                public string IndentBettermentDetailNotice 
                { 
                    get { return this.GetProperty(IndentBettermentDetailNoticeProperty); } 
                }

                /// <summary>
                /// Column 83.
                /// </summary>
                internal static readonly PropertyInfo<string> IndentBettermentDetailNoticeProperty =
                    RegisterProperty<string>(p => p.IndentBettermentDetailNotice);
            #endregion

            #region IndentBettermentPositionName
                public string IndentBettermentPositionName 
                { 
                    get { return this.GetProperty(IndentBettermentPositionNameProperty); } 
                }

                /// <summary>
                /// Column 84.
                /// </summary>
                internal static readonly PropertyInfo<string> IndentBettermentPositionNameProperty =
                    RegisterProperty<string>(p => p.IndentBettermentPositionName);
            #endregion

            #region IndentBettermentDetailFormat
                public string IndentBettermentDetailFormat 
                { 
                    get { return this.GetProperty(IndentBettermentDetailFormatProperty); } 
                }

                /// <summary>
                /// Column 85.
                /// </summary>
                internal static readonly PropertyInfo<string> IndentBettermentDetailFormatProperty =
                    RegisterProperty<string>(p => p.IndentBettermentDetailFormat);
            #endregion

            #region IndentBettermentPositionId
                public long IndentBettermentPositionId 
                { 
                    get { return this.GetProperty(IndentBettermentPositionIdProperty); } 
                }

                /// <summary>
                /// Column 86. It is a separate id from IndentPositionId (column 36), and neither
                /// UPDATE statement binds it.
                /// </summary>
                internal static readonly PropertyInfo<long> IndentBettermentPositionIdProperty =
                    RegisterProperty<long>(p => p.IndentBettermentPositionId);
            #endregion

            #region IndentPositionArticleNumber
                public string IndentPositionArticleNumber 
                { 
                    get { return this.GetProperty(IndentPositionArticleNumberProperty); } 
                    // Assigning through this setter uses SetProperty, so the object becomes dirty.
                    set { this.SetProperty(IndentPositionArticleNumberProperty, value); }
                }

                /// <summary>
                /// Column 37, position rows. DataPortal_Update does not write this column; only the
                /// customer defined fields are stored.
                /// </summary>
                internal static readonly PropertyInfo<string> IndentPositionArticleNumberProperty =
                    RegisterProperty<string>(p => p.IndentPositionArticleNumber);
            #endregion

            #region IndentPositionMyArticleNumber
                public string IndentPositionMyArticleNumber 
                { 
                    get { return this.GetProperty(IndentPositionMyArticleNumberProperty); } 
                    set { this.SetProperty(IndentPositionMyArticleNumberProperty, value); }
                }

                /// <summary>
                /// Column 38, position rows; like the article number, it is editable in memory but
                /// not part of the UPDATE.
                /// </summary>
                internal static readonly PropertyInfo<string> IndentPositionMyArticleNumberProperty =
                    RegisterProperty<string>(p => p.IndentPositionMyArticleNumber);
            #endregion

            #region IndentPositionIsDirectDispatch
                public bool IndentPositionIsDirectDispatch 
                { 
                    get { return this.GetProperty(IndentPositionIsDirectDispatchProperty); } 
                    set { this.SetProperty(IndentPositionIsDirectDispatchProperty, value); }
                }

                /// <summary>
                /// Column 39, read with GetBoolean, position rows only.
                /// </summary>
                internal static readonly PropertyInfo<bool> IndentPositionIsDirectDispatchProperty =
                    RegisterProperty<bool>(p => p.IndentPositionIsDirectDispatch);
            #endregion

            #region IndentBettermentArticleNumber
                public string IndentBettermentArticleNumber 
                { 
                    get { return this.GetProperty(IndentBettermentArticleNumberProperty); } 
                    set { this.SetProperty(IndentBettermentArticleNumberProperty, value); }
                }

                /// <summary>
                /// Column 87, betterment rows; not written back by DataPortal_Update.
                /// </summary>
                internal static readonly PropertyInfo<string> IndentBettermentArticleNumberProperty =
                    RegisterProperty<string>(p => p.IndentBettermentArticleNumber);
            #endregion

            #region IndentBettermentMyArticleNumber
                public string IndentBettermentMyArticleNumber 
                { 
                    get { return this.GetProperty(IndentBettermentMyArticleNumberProperty); } 
                    set { this.SetProperty(IndentBettermentMyArticleNumberProperty, value); }
                }

                /// <summary>
                /// Column 88, betterment rows.
                /// </summary>
                internal static readonly PropertyInfo<string> IndentBettermentMyArticleNumberProperty =
                    RegisterProperty<string>(p => p.IndentBettermentMyArticleNumber);
            #endregion

            #region IndentBettermentIsDirectDispatch
                public bool IndentBettermentIsDirectDispatch 
                { 
                    get { return this.GetProperty(IndentBettermentIsDirectDispatchProperty); } 
                    set { this.SetProperty(IndentBettermentIsDirectDispatchProperty, value); }
                }

                /// <summary>
                /// Column 89, betterment rows.
                /// </summary>
                internal static readonly PropertyInfo<bool> IndentBettermentIsDirectDispatchProperty =
                    RegisterProperty<bool>(p => p.IndentBettermentIsDirectDispatch);
            #endregion

            #region IndentNumberFull
            public string IndentNumberFull
            {
                get
                {
                    // Concatenates the three parts with no separator. For example, prefix "A",
                    // number 1234 and suffix "B" give "A1234B", and empty prefix and suffix give
                    // just "1234".
                    return this.IndentNumberPrefix + this.IndentNumber + this.IndentNumberSuffix;
                }
            }
            #endregion

            #region RowType
            /// <summary>
            /// Classifies the row by priority: a betterment id wins over the expense flag, which
            /// wins over the production article flag. Any row without these falls back to
            /// IndentPosition.
            /// </summary>
            public PrimaryReferenceType RowType
            {
                get
                {
                    // Checked first. Betterment rows never load IsExpense or IsProductionArticle,
                    // so the order also keeps their default false flags from mattering.
                    if (this.IndentBettermentId != null)
                    {
                        return PrimaryReferenceType.Betterment;
                    }
                    if (this.IsExpense)
                    {
                        return PrimaryReferenceType.Expense;
                    }
                    // Reached only when the row is neither a betterment nor an expense.
                    if (this.IsProductionArticle)
                    {
                        return PrimaryReferenceType.ProductionArticle;
                    }
                    return PrimaryReferenceType.IndentPosition;
                }
            }
            #endregion

            #region IndentPositionArticleName
                public string IndentPositionArticleName 
                { 
                    get { return this.GetProperty(IndentPositionArticleNameProperty); } 
                    set { this.SetProperty(IndentPositionArticleNameProperty, value); }
                }

                /// <summary>
                /// Column 26, position rows only. Unlike most property infos here, this one is
                /// private, so code outside this class cannot address it directly.
                /// </summary>
                private static readonly PropertyInfo<string> IndentPositionArticleNameProperty =
                    RegisterProperty<string>(p => p.IndentPositionArticleName);
            #endregion

            #region IndentPositionArticleDescription
                public string IndentPositionArticleDescription 
                { 
                    get { return this.GetProperty(IndentPositionArticleDescriptionProperty); } 
                    set { this.SetProperty(IndentPositionArticleDescriptionProperty, value); }
                }

                /// <summary>
                /// Column 72, position rows only; read after column 71, which FetchCommonData
                /// consumes as timestamp bytes.
                /// </summary>
                private static readonly PropertyInfo<string> IndentPositionArticleDescriptionProperty =
                    RegisterProperty<string>(p => p.IndentPositionArticleDescription);
            #endregion

            #region IndentPositionInternText
                public string IndentPositionInternText 
                { 
                    get { return this.GetProperty(IndentPositionInternTextProperty); } 
                    set { this.SetProperty(IndentPositionInternTextProperty, value); }
                }

                /// <summary>
                /// Column 73, the last position column read.
                /// </summary>
                private static readonly PropertyInfo<string> IndentPositionInternTextProperty =
                    RegisterProperty<string>(p => p.IndentPositionInternText);
            #endregion

            #region IndentBettermentArticleName
                public string IndentBettermentArticleName 
                { 
                    get { return this.GetProperty(IndentBettermentArticleNameProperty); } 
                    set { this.SetProperty(IndentBettermentArticleNameProperty, value); }
                }

                /// <summary>
                /// Column 76, betterment rows only.
                /// </summary>
                private static readonly PropertyInfo<string> IndentBettermentArticleNameProperty =
                    RegisterProperty<string>(p => p.IndentBettermentArticleName);
            #endregion

            #region IndentBettermentArticleDescription
                public string IndentBettermentArticleDescription 
                { 
                    get { return this.GetProperty(IndentBettermentArticleDescriptionProperty); } 
                    set { this.SetProperty(IndentBettermentArticleDescriptionProperty, value); }
                }

                /// <summary>
                /// Column 117, betterment rows.
                /// </summary>
                private static readonly PropertyInfo<string> IndentBettermentArticleDescriptionProperty =
                    RegisterProperty<string>(p => p.IndentBettermentArticleDescription);
            #endregion

            #region IndentBettermentInternText
                public string IndentBettermentInternText 
                { 
                    get { return this.GetProperty(IndentBettermentInternTextProperty); } 
                    set { this.SetProperty(IndentBettermentInternTextProperty, value); }
                }

                /// <summary>
                /// Column 118, the last betterment column read.
                /// </summary>
                private static readonly PropertyInfo<string> IndentBettermentInternTextProperty =
                    RegisterProperty<string>(p => p.IndentBettermentInternText);
            #endregion

            #region IndentDateInsert

            public DateTime IndentDateInsert
            {
                // Stored as a CSLA SmartDate and cast to DateTime on read, so the SmartDate
                // conversion decides what an empty date becomes.
                get { return (DateTime)this.GetProperty(IndentDateInsertProperty); }
                // SetPropertyConvert turns the incoming DateTime into the SmartDate the field
                // holds and counts as an edit.
                set { this.SetPropertyConvert(IndentDateInsertProperty, value); }
            }

            /// <summary>
            /// Filled from column 67 by FetchCommonData, so both row kinds carry the indent's
            /// insert date.
            /// </summary>
            internal static readonly PropertyInfo<SmartDate> IndentDateInsertProperty = RegisterProperty<SmartDate>(p => p.IndentDateInsert);
            
            #endregion

            #region ProductionArticleQuantity

            /// <summary>
            /// Never loaded during fetch. It holds whatever the caller supplies, either through
            /// this setter, which marks the object dirty, or through SetProductionArticleQuantity,
            /// which does not.
            /// </summary>
            public Quantity ProductionArticleQuantity
            {
                get { return this.GetProperty(ProductionArticleQuantityProperty); }
                set { this.SetProperty(ProductionArticleQuantityProperty, value); }
            }

            /// <summary>
            /// Managed like the other properties, but its value comes only from callers, never from
            /// the data reader.
            /// </summary>
            internal static readonly PropertyInfo<Quantity> ProductionArticleQuantityProperty = RegisterProperty<Quantity>(p => p.ProductionArticleQuantity);

            #endregion

        /// <summary>
        /// Eight bytes copied from column 71 during fetch and handed back to
        /// Indent.GetActiveIndentId on save. It is a plain field, not a managed property, and
        /// DataPortal_Update does not refresh it afterwards.
        /// </summary>
        private byte[] _timestamp;
        #endregion
        #endregion

        #region Data Access

            #region Fetching
                /// <summary>
                /// Invoked by the CSLA data portal with the criteria built in FetchItem. It reads
                /// the reader's current row without advancing it: common columns first, then one
                /// branch chosen by IsBettermentRow, and only then SortValue, because the sort
                /// numbers that SortValue combines are loaded inside those branches.
                /// </summary>
                protected void DataPortal_Fetch(IndentPositionStateOverviewItemFetchCriteria criteria)
                {
                    // Allocated before FetchCommonData, whose GetBytes call copies into this
                    // existing array instead of creating one.
                    _timestamp = new byte[8];
                    this.FetchCommonData(criteria.Reader);
                    
                    // The flag comes from FetchItem's caller. The object does not inspect the row
                    // itself, so the flag alone decides which column block is read and which is
                    // left at defaults.
                    if (criteria.IsBettermentRow)
                    {
                        this.FetchBettermentData(criteria.Reader);
                    }
                    else
                    {
                        this.FetchPositionData(criteria.Reader);
                    }

                    // In this custom numeric format the 1 is a literal character and each 0 is a
                    // digit placeholder. The id therefore becomes a 1 followed by at least six
                    // digits, and each sort segment is zero-padded to three digits.
                    string sortValueFormat = "{0:1000000}{1:000}{2:000}";

                    // Example: IndentId 42 and position sort number 3 with no betterment sort
                    // number give "1000042" + "997" + "999", which is 1000042997999. A betterment
                    // with sort number 2 ends in "997" instead. Lower sort numbers yield larger
                    // values. The segments stay three digits wide only while the position sort
                    // number is 1 to 999 and the betterment sort number is 0 to 999.
                    this.SortValue =
                        Convert.ToInt64(string.Format(sortValueFormat, this.IndentId, 1000 - this.IndentPositionSortNumber,
                                                      (this.IndentBettermentSortNumber == null
                                                          ? 999
                                                          : (999 - this.IndentBettermentSortNumber))));
                }

                /// <summary>
                /// Reads the indent-level columns 0 to 22, the insert date at 67 and the timestamp
                /// at 71. These columns describe the indent, so every row needs them regardless of
                /// kind.
                /// </summary>
                private void FetchCommonData(SafeDataReader dr)
                {
                    LoadProperty(IndentIdProperty, dr.GetInt64(0));
                    LoadProperty(IndentNumberPrefixProperty, dr.GetString(1));
                    LoadProperty(IndentNumberProperty, dr.GetInt64(2));
                    LoadProperty(IndentNumberSuffixProperty, dr.GetString(3));
                    LoadProperty(CustomerNameProperty, dr.GetString(4));                       
                    LoadProperty(CustomerNameAffexProperty, dr.GetString(5));
                    LoadProperty(CustomerTextProperty, dr.GetString(6));
                    LoadProperty(AgentIdProperty, dr.GetInt64(7));
                    LoadProperty(CreatorIdProperty, dr.GetInt64(8));  
                    LoadProperty(DispatchTypeShowProperty, dr.GetString(9));
                    LoadProperty(DispatchTypeDescriptionProperty, dr.GetString(10));
                    LoadProperty(IndentWarningProperty, dr.GetString(11));
                    LoadProperty(IndentNoticeProperty, dr.GetString(12));    
                    LoadProperty(IndentOrderStateIdProperty, dr.GetInt32(13));
                    LoadProperty(IndentDeliveryStateIdProperty, dr.GetInt32(14));
                    LoadProperty(IndentDeliveredStateIdProperty, dr.GetInt32(15));
                    LoadProperty(IndentCalculatedStateIdProperty, dr.GetInt32(16));
                    // The only untyped read in this method; see AdministrativUserIdProperty for
                    // how the nullable value arrives.
                    this.LoadProperty(AdministrativUserIdProperty, dr.GetValue(17));
                    LoadProperty(CurrentUserEventNameProperty, dr.GetString(18));
                    LoadProperty(CurrentUserEventShouldCompletedDateProperty, dr.GetPODate(19));
                    LoadProperty(DeliverTermShowProperty, dr.GetString(20));
                    LoadProperty(DeliveryTermDescriptionProperty, dr.GetString(21));
                    LoadProperty(DispatchAddressCountryIdProperty, dr.GetInt32(22));
                    // The insert date sits at column 67, past the position columns, yet it is
                    // indent-level and so is read here for both row kinds.
                    LoadProperty(IndentDateInsertProperty, dr.GetSmartDate(67));

                    // Copies exactly eight bytes from column 71, starting at source offset 0, into
                    // the start of the buffer allocated in DataPortal_Fetch. This snapshot is what
                    // DataPortal_Update checks before writing.
                    dr.GetBytes(71, 0, this._timestamp, 0, 8);
                }

                /// <summary>
                /// Loads the position block: flags, article data, colour and size ids, delivery
                /// dates, position state ids, the twenty-five customer defined fields, sort number,
                /// category, quantity, supplier, description and intern text. Each value is taken
                /// from a fixed ordinal, so the method depends on the query's column order and not
                /// on column names.
                /// </summary>
                private void FetchPositionData(SafeDataReader dr)
                {
                    // The two flags that RowType reads after the betterment test.
                    LoadProperty(IsExpenseProperty, dr.GetBoolean(23));
                    LoadProperty(IsProductionArticleProperty, dr.GetBoolean(24));                       
                    LoadProperty(IndentPositionArticleNameProperty, dr.GetString(26));
                    LoadProperty(IndentPositionColorIdProperty, dr.GetInt64(27));
                    LoadProperty(IndentPositionSizeIdProperty, dr.GetInt64(28));
                    LoadProperty(IndentPositionEarlyDeliveryDateProperty, dr.GetPODate(29));
                    LoadProperty(IndentPositionLatestDeliveryDateProperty, dr.GetPODate(30));
                    LoadProperty(IndentPositionOrderStateIdProperty, dr.GetInt32(31));
                    LoadProperty(IndentPositionDeliveryStateIdProperty, dr.GetInt32(32));    
                    LoadProperty(IndentPositionDeliveredStateIdProperty, dr.GetInt32(33));
                    LoadProperty(IndentPositionCalculatedStateIdProperty, dr.GetInt32(34));
                    // Columns 35, 36, 65, 66, 68 and 69 are read by FetchBettermentData too, so
                    // both row kinds share belongs-to id, position id, sort number, category and
                    // quantity.
                    LoadProperty(IndentPositionBelongsToIdProperty, dr.GetInt64(35));
                    LoadProperty(IndentPositionIdProperty, dr.GetInt64(36));
                    LoadProperty(IndentPositionArticleNumberProperty, dr.GetString(37));
                    LoadProperty(IndentPositionMyArticleNumberProperty, dr.GetString(38));
                    LoadProperty(IndentPositionIsDirectDispatchProperty, dr.GetBoolean(39));
                    // Customer defined fields 1 to 25 map one-to-one onto columns 40 to 64.
                    // Shifting any column in the query shifts every following ordinal here.
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField1Property, dr.GetString(40));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField2Property, dr.GetString(41));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField3Property, dr.GetString(42));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField4Property, dr.GetString(43));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField5Property, dr.GetString(44));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField6Property, dr.GetString(45));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField7Property, dr.GetString(46));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField8Property, dr.GetString(47));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField9Property, dr.GetString(48));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField10Property, dr.GetString(49));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField11Property, dr.GetString(50));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField12Property, dr.GetString(51));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField13Property, dr.GetString(52));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField14Property, dr.GetString(53));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField15Property, dr.GetString(54));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField16Property, dr.GetString(55));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField17Property, dr.GetString(56));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField18Property, dr.GetString(57));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField19Property, dr.GetString(58));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField20Property, dr.GetString(59));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField21Property, dr.GetString(60));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField22Property, dr.GetString(61));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField23Property, dr.GetString(62));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField24Property, dr.GetString(63));
                    LoadProperty(IndentPositionIndentStateOverviewCustomerDefinedField25Property, dr.GetString(64));
                    // Feeds the middle SortValue segment that DataPortal_Fetch computes after this
                    // method returns.
                    LoadProperty(IndentPositionSortNumberProperty, dr.GetInt32(65));
                    // Read with GetInt32 into a nullable property, so after fetch the category id
                    // is a number and never null; a database null arrives as 0.
                    LoadProperty(IndentCategorieIdProperty, dr.GetInt32(66));                    
                    // Quantity is assembled from two adjacent columns, 68 and 69, by
                    // QuantitySqlConverter.
                    this.LoadProperty(QuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 68, 69));
                    // Column 70, read before the description at 72; column 71 belongs to the
                    // timestamp read in FetchCommonData.
                    this.LoadProperty(IndentPositionSupplierNameProperty, dr.GetString(70));
                    this.LoadProperty(IndentPositionArticleDescriptionProperty, dr.GetString(72));
                    this.LoadProperty(IndentPositionInternTextProperty, dr.GetString(73));
                }

                /// <summary>
                /// Loads the betterment block from columns 75 to 118, plus the shared columns 35,
                /// 36, 65, 66, 68 and 69 that tie the betterment to its position. It leaves every
                /// position-only property at its default.
                /// </summary>
                private void FetchBettermentData(SafeDataReader dr)
                {
                    // Same two columns as on the position path, so the betterment's quantity
                    // occupies the shared Quantity property.
                    this.LoadProperty(QuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 68, 69));
                    LoadProperty(IndentPositionBelongsToIdProperty, dr.GetInt64(35));
                    LoadProperty(IndentPositionIdProperty, dr.GetInt64(36));
                    LoadProperty(IndentPositionSortNumberProperty, dr.GetInt32(65));                    
                    LoadProperty(IndentCategorieIdProperty, dr.GetInt32(66));
                    // Read with GetInt64, so the property becomes non-null even when the database
                    // value is null and the safe reader returns 0. Because of this, a row fetched
                    // on this path always counts as a betterment.
                    LoadProperty(IndentBettermentIdProperty, dr.GetInt64(75));
                    LoadProperty(IndentBettermentArticleNameProperty, dr.GetString(76));
                    LoadProperty(IndentBettermentColorIdProperty, dr.GetInt64(77));
                    LoadProperty(IndentBettermentSizeIdProperty, dr.GetInt64(78));
                    LoadProperty(IndentBettermentOrderedStateIdProperty, dr.GetInt32(79));
                    LoadProperty(IndentBettermentDeliveredStateIdProperty, dr.GetInt32(80));
                    LoadProperty(IndentBettermentReceivedStateIdProperty, dr.GetInt32(81));  
                    LoadProperty(IndentBettermentDetailNameProperty, dr.GetString(82));
                    LoadProperty(IndentBettermentDetailNoticeProperty, dr.GetString(83));
                    LoadProperty(IndentBettermentPositionNameProperty, dr.GetString(84));
                    LoadProperty(IndentBettermentDetailFormatProperty, dr.GetString(85));
                    LoadProperty(IndentBettermentPositionIdProperty, dr.GetInt64(86));
                    LoadProperty(IndentBettermentArticleNumberProperty, dr.GetString(87));
                    LoadProperty(IndentBettermentMyArticleNumberProperty, dr.GetString(88));
                    LoadProperty(IndentBettermentIsDirectDispatchProperty, dr.GetBoolean(89));
                    // Betterment customer defined fields 1 to 25 map one-to-one onto columns 90 to
                    // 114.
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField1Property, dr.GetString(90));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField2Property, dr.GetString(91));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField3Property, dr.GetString(92));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField4Property, dr.GetString(93));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField5Property, dr.GetString(94));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField6Property, dr.GetString(95));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField7Property, dr.GetString(96));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField8Property, dr.GetString(97));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField9Property, dr.GetString(98));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField10Property, dr.GetString(99));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField11Property, dr.GetString(100));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField12Property, dr.GetString(101));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField13Property, dr.GetString(102));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField14Property, dr.GetString(103));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField15Property, dr.GetString(104));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField16Property, dr.GetString(105));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField17Property, dr.GetString(106));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField18Property, dr.GetString(107));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField19Property, dr.GetString(108));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField20Property, dr.GetString(109));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField21Property, dr.GetString(110));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField22Property, dr.GetString(111));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField23Property, dr.GetString(112));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField24Property, dr.GetString(113));
                    LoadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField25Property, dr.GetString(114));
                    // Column 115. This makes IndentBettermentSortNumber non-null, so SortValue
                    // uses 999 minus it instead of the fixed 999 used by position rows.
                    LoadProperty(IndentBettermentSortNumberProperty, dr.GetInt32(115));
                    // Columns 116 to 118 close the betterment block: supplier, article
                    // description, intern text.
                    this.LoadProperty(IndentBettermentSupplierNameProperty, dr.GetString(116));
                    this.LoadProperty(IndentBettermentArticleDescriptionProperty, dr.GetString(117));
                    this.LoadProperty(IndentBettermentInternTextProperty, dr.GetString(118));
                }

                /// <summary>
                /// Entry point for list-building code. It wraps the reader, already positioned on a
                /// row by the caller, together with the row-kind flag into criteria and runs a CSLA
                /// fetch, which creates the object and calls DataPortal_Fetch with that criteria.
                /// </summary>
                internal static IndentPositionStateOverviewItem FetchItem(SafeDataReader reader, bool isBettermentRow)
                {
                    return DataPortal.Fetch<IndentPositionStateOverviewItem>(new IndentPositionStateOverviewItemFetchCriteria(reader, isBettermentRow));
                }

                /// <summary>
                /// Carries the open reader and the row-kind flag from FetchItem to
                /// DataPortal_Fetch. Both are set only in the constructor, because the setters are
                /// private.
                /// </summary>
                public class IndentPositionStateOverviewItemFetchCriteria
                {
                    /// <summary>
                    /// The reader is shared, not copied: the fetch reads from the caller's reader
                    /// at its current position.
                    /// </summary>
                    public SafeDataReader Reader { get; private set; }

                    /// <summary>
                    /// True selects FetchBettermentData; false selects FetchPositionData.
                    /// </summary>
                    public bool IsBettermentRow { get; private set; }

                    public IndentPositionStateOverviewItemFetchCriteria(SafeDataReader reader, bool isBettermentRow)
                    {
                        this.Reader = reader;
                        this.IsBettermentRow = isBettermentRow;
                    }
                }

            #endregion

            #region Inserting
                //not need
            #endregion
            #region Updating
                protected override void DataPortal_Update()
                {
                    // Reached through Save when CSLA updates an existing dirty object. It verifies
                    // the indent against the fetched timestamp, then runs one command holding two
                    // UPDATE statements: the twenty-five customer defined fields of the betterment
                    // or the position, followed by setting the owning Indent's UpdateTime. No
                    // other property is written.
                    using (var context = Database.GetConnectionManager())
                    {                        
                        // Passes the indent id and the eight bytes captured at fetch. Any returned
                        // id other than this row's IndentId is treated as a change since load.
                        var activeIndentId = Indent.GetActiveIndentId(this.IndentId, this._timestamp);
                        if (this.IndentId != activeIndentId)
                        {
                            // Thrown before any command is created, so neither table is touched.
                            // Save rethrows it to the caller unwrapped, and the message is the
                            // fixed string shown.
                            throw new InvalidOperationException("IndentChangedSinceLoadSaveNotPossible");
                        }
                        using (var command = context.Connection.CreateCommand ())                        
                        {
                            // Plain text command; the two statements in each branch run as one
                            // batch.
                            command.CommandType = CommandType.Text;
                            // The branch follows IndentBettermentId, which only
                            // FetchBettermentData loads, rather than the fetch flag. A betterment
                            // row therefore writes IndentBetterment, and every other row writes
                            // IndentPosition.
                            if (this.IndentBettermentId != null)
                            {
                                // The first statement writes fields 1 to 25 to the
                                // IndentBetterment row matching @IndentBettermentId. The second
                                // sets UpdateTime on the Indent that owns the IndentPosition with
                                // @IndentPositionId, so the indent is found through the position,
                                // not the betterment.
                                command.CommandText = @"
UPDATE
    [IndentBetterment]
SET
    [IndentStateOverviewCustomerDefinedField1] = @IndentBettermentIndentStateOverviewCustomerDefinedField1,
    [IndentStateOverviewCustomerDefinedField2] = @IndentBettermentIndentStateOverviewCustomerDefinedField2,
    [IndentStateOverviewCustomerDefinedField3] = @IndentBettermentIndentStateOverviewCustomerDefinedField3,
    [IndentStateOverviewCustomerDefinedField4] = @IndentBettermentIndentStateOverviewCustomerDefinedField4,
    [IndentStateOverviewCustomerDefinedField5] = @IndentBettermentIndentStateOverviewCustomerDefinedField5,
    [IndentStateOverviewCustomerDefinedField6] = @IndentBettermentIndentStateOverviewCustomerDefinedField6,
    [IndentStateOverviewCustomerDefinedField7] = @IndentBettermentIndentStateOverviewCustomerDefinedField7,
    [IndentStateOverviewCustomerDefinedField8] = @IndentBettermentIndentStateOverviewCustomerDefinedField8,
    [IndentStateOverviewCustomerDefinedField9] = @IndentBettermentIndentStateOverviewCustomerDefinedField9,
    [IndentStateOverviewCustomerDefinedField10] = @IndentBettermentIndentStateOverviewCustomerDefinedField10,
    [IndentStateOverviewCustomerDefinedField11] = @IndentBettermentIndentStateOverviewCustomerDefinedField11,
    [IndentStateOverviewCustomerDefinedField12] = @IndentBettermentIndentStateOverviewCustomerDefinedField12,
    [IndentStateOverviewCustomerDefinedField13] = @IndentBettermentIndentStateOverviewCustomerDefinedField13,
    [IndentStateOverviewCustomerDefinedField14] = @IndentBettermentIndentStateOverviewCustomerDefinedField14,
    [IndentStateOverviewCustomerDefinedField15] = @IndentBettermentIndentStateOverviewCustomerDefinedField15,
    [IndentStateOverviewCustomerDefinedField16] = @IndentBettermentIndentStateOverviewCustomerDefinedField16,
    [IndentStateOverviewCustomerDefinedField17] = @IndentBettermentIndentStateOverviewCustomerDefinedField17,
    [IndentStateOverviewCustomerDefinedField18] = @IndentBettermentIndentStateOverviewCustomerDefinedField18,
    [IndentStateOverviewCustomerDefinedField19] = @IndentBettermentIndentStateOverviewCustomerDefinedField19,
    [IndentStateOverviewCustomerDefinedField20] = @IndentBettermentIndentStateOverviewCustomerDefinedField20,
    [IndentStateOverviewCustomerDefinedField21] = @IndentBettermentIndentStateOverviewCustomerDefinedField21,
    [IndentStateOverviewCustomerDefinedField22] = @IndentBettermentIndentStateOverviewCustomerDefinedField22,
    [IndentStateOverviewCustomerDefinedField23] = @IndentBettermentIndentStateOverviewCustomerDefinedField23,
    [IndentStateOverviewCustomerDefinedField24] = @IndentBettermentIndentStateOverviewCustomerDefinedField24,
    [IndentStateOverviewCustomerDefinedField25] = @IndentBettermentIndentStateOverviewCustomerDefinedField25
WHERE
    [IndentBetterment].[IndentBettermentId] = @IndentBettermentId

UPDATE [Indent] 
SET [UpdateTime] = CURRENT_TIMESTAMP 
WHERE 
	[Indent].[IndentId] IN 
	(
		SELECT [IndentPosition].[IndentId] FROM [IndentPosition] 
		WHERE 
			[IndentPosition].[IndentPositionId] IN 
			(
				@IndentPositionId
			)
	)";
                                    // Each field is bound as VarChar with size 1024 from
                                    // ReadProperty, which reads the stored value directly.
                                    // Parameter names repeat the placeholders without the @
                                    // prefix.
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField1", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField1Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField2", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField2Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField3", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField3Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField4", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField4Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField5", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField5Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField6", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField6Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField7", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField7Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField8", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField8Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField9", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField9Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField10", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField10Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField11", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField11Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField12", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField12Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField13", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField13Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField14", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField14Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField15", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField15Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField16", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField16Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField17", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField17Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField18", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField18Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField19", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField19Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField20", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField20Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField21", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField21Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField22", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField22Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField23", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField23Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField24", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField24Property);
                                    command.Parameters.Add("IndentBettermentIndentStateOverviewCustomerDefinedField25", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentBettermentIndentStateOverviewCustomerDefinedField25Property);
                                    // BigInt id for the UPDATE filter. It is always set here,
                                    // because this branch runs only when the id is non-null.
                                    command.Parameters.Add("IndentBettermentId", SqlType.BigInt).Value = this.ReadProperty(IndentBettermentIdProperty);
                                    // The position id drives the subquery that finds the indent to
                                    // stamp.
                                    command.Parameters.Add("IndentPositionId", SqlType.BigInt).Value = this.ReadProperty(IndentPositionIdProperty);
                            }
                            else
                            {
                                // Same shape as the betterment batch, against IndentPosition:
                                // fields 1 to 25 of the position with @IndentPositionId, then
                                // UpdateTime on the indent owning that position.
                                command.CommandText = @"
UPDATE
    [IndentPosition]
SET
    [IndentStateOverviewCustomerDefinedField1] = @IndentPositionIndentStateOverviewCustomerDefinedField1,
    [IndentStateOverviewCustomerDefinedField2] = @IndentPositionIndentStateOverviewCustomerDefinedField2,
    [IndentStateOverviewCustomerDefinedField3] = @IndentPositionIndentStateOverviewCustomerDefinedField3,
    [IndentStateOverviewCustomerDefinedField4] = @IndentPositionIndentStateOverviewCustomerDefinedField4,
    [IndentStateOverviewCustomerDefinedField5] = @IndentPositionIndentStateOverviewCustomerDefinedField5,
    [IndentStateOverviewCustomerDefinedField6] = @IndentPositionIndentStateOverviewCustomerDefinedField6,
    [IndentStateOverviewCustomerDefinedField7] = @IndentPositionIndentStateOverviewCustomerDefinedField7,
    [IndentStateOverviewCustomerDefinedField8] = @IndentPositionIndentStateOverviewCustomerDefinedField8,
    [IndentStateOverviewCustomerDefinedField9] = @IndentPositionIndentStateOverviewCustomerDefinedField9,
    [IndentStateOverviewCustomerDefinedField10] = @IndentPositionIndentStateOverviewCustomerDefinedField10,
    [IndentStateOverviewCustomerDefinedField11] = @IndentPositionIndentStateOverviewCustomerDefinedField11,
    [IndentStateOverviewCustomerDefinedField12] = @IndentPositionIndentStateOverviewCustomerDefinedField12,
    [IndentStateOverviewCustomerDefinedField13] = @IndentPositionIndentStateOverviewCustomerDefinedField13,
    [IndentStateOverviewCustomerDefinedField14] = @IndentPositionIndentStateOverviewCustomerDefinedField14,
    [IndentStateOverviewCustomerDefinedField15] = @IndentPositionIndentStateOverviewCustomerDefinedField15,
    [IndentStateOverviewCustomerDefinedField16] = @IndentPositionIndentStateOverviewCustomerDefinedField16,
    [IndentStateOverviewCustomerDefinedField17] = @IndentPositionIndentStateOverviewCustomerDefinedField17,
    [IndentStateOverviewCustomerDefinedField18] = @IndentPositionIndentStateOverviewCustomerDefinedField18,
    [IndentStateOverviewCustomerDefinedField19] = @IndentPositionIndentStateOverviewCustomerDefinedField19,
    [IndentStateOverviewCustomerDefinedField20] = @IndentPositionIndentStateOverviewCustomerDefinedField20,
    [IndentStateOverviewCustomerDefinedField21] = @IndentPositionIndentStateOverviewCustomerDefinedField21,
    [IndentStateOverviewCustomerDefinedField22] = @IndentPositionIndentStateOverviewCustomerDefinedField22,
    [IndentStateOverviewCustomerDefinedField23] = @IndentPositionIndentStateOverviewCustomerDefinedField23,
    [IndentStateOverviewCustomerDefinedField24] = @IndentPositionIndentStateOverviewCustomerDefinedField24,
    [IndentStateOverviewCustomerDefinedField25] = @IndentPositionIndentStateOverviewCustomerDefinedField25
WHERE
    [IndentPosition].[IndentPositionId] = @IndentPositionId

UPDATE [Indent] 
SET [UpdateTime] = CURRENT_TIMESTAMP 
WHERE 
	[Indent].[IndentId] IN 
	(
		SELECT [IndentPosition].[IndentId] FROM [IndentPosition] WHERE [IndentPosition].[IndentPositionId] = @IndentPositionId
	)";
                                    // Position fields are bound from the IndentPosition
                                    // properties, VarChar 1024 each, in the same order as the SET
                                    // list.
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField1", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField1Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField2", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField2Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField3", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField3Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField4", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField4Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField5", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField5Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField6", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField6Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField7", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField7Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField8", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField8Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField9", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField9Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField10", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField10Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField11", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField11Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField12", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField12Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField13", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField13Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField14", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField14Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField15", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField15Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField16", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField16Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField17", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField17Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField18", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField18Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField19", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField19Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField20", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField20Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField21", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField21Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField22", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField22Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField23", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField23Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField24", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField24Property);
                                    command.Parameters.Add("IndentPositionIndentStateOverviewCustomerDefinedField25", SqlType.VarChar, 1024).Value = this.ReadProperty(IndentPositionIndentStateOverviewCustomerDefinedField25Property);
                                    // A single id parameter serves both the UPDATE filter and the
                                    // subquery that finds the indent.
                                    command.Parameters.Add("IndentPositionId", SqlType.BigInt).Value = this.ReadProperty(IndentPositionIdProperty);
                                }
                            // Executes both statements with one call. The returned row count is
                            // not examined, so an id that matches no row completes without an
                            // exception from this method.
                            command.ExecuteNonQuery();

                        }
                    }
                }

            #endregion

            #region Deleting
                 //not need
            #endregion

            #endregion

        #region IndentStateOverview

            #region Cutomer Defined Fields

                    #region IndentPosition

                        #region IndentPositionIndentStateOverviewCustomerDefinedField1
                        public string IndentPositionIndentStateOverviewCustomerDefinedField1
                        {
                            // Getter and setter go through the managed field; the setter marks the
                            // object dirty, which lets Save reach DataPortal_Update.
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField1Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField1Property, value); }
                        }
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField1Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField1);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField2
                        public string IndentPositionIndentStateOverviewCustomerDefinedField2
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField2Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField2Property, value); }
                        }
                        /// <summary>
                        /// Position field 2: column 41, saved through the matching IndentPosition
                        /// parameter.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField2Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField2);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField3
                        public string IndentPositionIndentStateOverviewCustomerDefinedField3
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField3Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField3Property, value); }
                        }
                        /// <summary>
                        /// Position field 3: column 42, saved only when the row is a position.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField3Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField3);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField4
                        public string IndentPositionIndentStateOverviewCustomerDefinedField4
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField4Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField4Property, value); }
                        }
                        /// <summary>
                        /// Position field 4: column 43.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField4Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField4);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField5
                        public string IndentPositionIndentStateOverviewCustomerDefinedField5
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField5Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField5Property, value); }
                        }
                        /// <summary>
                        /// Position field 5: column 44.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField5Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField5);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField6
                        public string IndentPositionIndentStateOverviewCustomerDefinedField6
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField6Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField6Property, value); }
                        }
                        /// <summary>
                        /// Position field 6: column 45.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField6Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField6);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField7
                        public string IndentPositionIndentStateOverviewCustomerDefinedField7
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField7Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField7Property, value); }
                        }
                        /// <summary>
                        /// Position field 7: column 46.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField7Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField7);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField8
                        public string IndentPositionIndentStateOverviewCustomerDefinedField8
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField8Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField8Property, value); }
                        }
                        /// <summary>
                        /// Position field 8: column 47.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField8Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField8);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField9
                        public string IndentPositionIndentStateOverviewCustomerDefinedField9
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField9Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField9Property, value); }
                        }
                        /// <summary>
                        /// Position field 9: column 48.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField9Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField9);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField10
                        public string IndentPositionIndentStateOverviewCustomerDefinedField10
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField10Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField10Property, value); }
                        }
                        /// <summary>
                        /// Position field 10: column 49.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField10Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField10);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField11
                        public string IndentPositionIndentStateOverviewCustomerDefinedField11
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField11Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField11Property, value); }
                        }
                        /// <summary>
                        /// Position field 11: column 50.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField11Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField11);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField12
                        public string IndentPositionIndentStateOverviewCustomerDefinedField12
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField12Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField12Property, value); }
                        }
                        /// <summary>
                        /// Position field 12: column 51.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField12Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField12);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField13
                        public string IndentPositionIndentStateOverviewCustomerDefinedField13
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField13Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField13Property, value); }
                        }
                        /// <summary>
                        /// Position field 13: column 52.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField13Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField13);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField14
                        public string IndentPositionIndentStateOverviewCustomerDefinedField14
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField14Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField14Property, value); }
                        }
                        /// <summary>
                        /// Position field 14: column 53.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField14Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField14);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField15
                        public string IndentPositionIndentStateOverviewCustomerDefinedField15
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField15Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField15Property, value); }
                        }
                        /// <summary>
                        /// Position field 15: column 54.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField15Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField15);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField16
                        public string IndentPositionIndentStateOverviewCustomerDefinedField16
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField16Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField16Property, value); }
                        }
                        /// <summary>
                        /// Position field 16: column 55.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField16Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField16);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField17
                        public string IndentPositionIndentStateOverviewCustomerDefinedField17
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField17Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField17Property, value); }
                        }
                        /// <summary>
                        /// Position field 17: column 56.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField17Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField17);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField18
                        public string IndentPositionIndentStateOverviewCustomerDefinedField18
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField18Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField18Property, value); }
                        }
                        /// <summary>
                        /// Position field 18: column 57.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField18Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField18);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField19
                        public string IndentPositionIndentStateOverviewCustomerDefinedField19
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField19Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField19Property, value); }
                        }
                        /// <summary>
                        /// Position field 19: column 58.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField19Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField19);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField20
                        public string IndentPositionIndentStateOverviewCustomerDefinedField20
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField20Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField20Property, value); }
                        }
                        /// <summary>
                        /// Position field 20: column 59.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField20Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField20);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField21
                        public string IndentPositionIndentStateOverviewCustomerDefinedField21
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField21Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField21Property, value); }
                        }
                        /// <summary>
                        /// Position field 21: column 60.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField21Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField21);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField22
                        public string IndentPositionIndentStateOverviewCustomerDefinedField22
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField22Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField22Property, value); }
                        }
                        /// <summary>
                        /// Position field 22: column 61.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField22Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField22);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField23
                        public string IndentPositionIndentStateOverviewCustomerDefinedField23
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField23Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField23Property, value); }
                        }
                        /// <summary>
                        /// Position field 23: column 62.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField23Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField23);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField24
                        public string IndentPositionIndentStateOverviewCustomerDefinedField24
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField24Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField24Property, value); }
                        }
                        /// <summary>
                        /// Position field 24: column 63.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField24Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField24);
                        #endregion

                        #region IndentPositionIndentStateOverviewCustomerDefinedField25
                        public string IndentPositionIndentStateOverviewCustomerDefinedField25
                        {
                            get { return this.GetProperty(IndentPositionIndentStateOverviewCustomerDefinedField25Property); }
                            set { this.SetProperty(IndentPositionIndentStateOverviewCustomerDefinedField25Property, value); }
                        }
                        /// <summary>
                        /// Position field 25: column 64, the last of the position set and the last
                        /// SET column in the IndentPosition UPDATE.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentPositionIndentStateOverviewCustomerDefinedField25Property = RegisterProperty<string>(p => p.IndentPositionIndentStateOverviewCustomerDefinedField25);
                        #endregion
                
                    #endregion


                    #region Bettermntedetail

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField1
                        /// <summary>
                        /// Betterment counterpart of the position field set; editing it on a
                        /// position row changes nothing in the database, because that row saves to
                        /// IndentPosition.
                        /// </summary>
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField1
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField1Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField1Property, value); }
                        }
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField1Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField1);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField2
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField2
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField2Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField2Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 2: column 91.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField2Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField2);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField3
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField3
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField3Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField3Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 3: column 92.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField3Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField3);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField4
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField4
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField4Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField4Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 4: column 93.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField4Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField4);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField5
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField5
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField5Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField5Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 5: column 94.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField5Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField5);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField6
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField6
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField6Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField6Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 6: column 95.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField6Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField6);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField7
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField7
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField7Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField7Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 7: column 96.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField7Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField7);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField8
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField8
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField8Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField8Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 8: column 97.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField8Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField8);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField9
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField9
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField9Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField9Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 9: column 98.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField9Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField9);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField10
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField10
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField10Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField10Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 10: column 99.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField10Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField10);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField11
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField11
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField11Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField11Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 11: column 100.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField11Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField11);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField12
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField12
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField12Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField12Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 12: column 101.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField12Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField12);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField13
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField13
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField13Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField13Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 13: column 102.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField13Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField13);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField14
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField14
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField14Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField14Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 14: column 103.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField14Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField14);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField15
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField15
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField15Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField15Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 15: column 104.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField15Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField15);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField16
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField16
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField16Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField16Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 16: column 105.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField16Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField16);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField17
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField17
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField17Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField17Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 17: column 106.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField17Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField17);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField18
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField18
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField18Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField18Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 18: column 107.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField18Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField18);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField19
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField19
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField19Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField19Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 19: column 108.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField19Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField19);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField20
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField20
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField20Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField20Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 20: column 109.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField20Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField20);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField21
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField21
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField21Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField21Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 21: column 110.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField21Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField21);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField22
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField22
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField22Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField22Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 22: column 111.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField22Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField22);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField23
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField23
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField23Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField23Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 23: column 112.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField23Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField23);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField24
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField24
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField24Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField24Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 24: column 113.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField24Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField24);
                        #endregion

                        #region IndentBettermentIndentStateOverviewCustomerDefinedField25
                        public string IndentBettermentIndentStateOverviewCustomerDefinedField25
                        {
                            get { return this.GetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField25Property); }
                            set { this.SetProperty(IndentBettermentIndentStateOverviewCustomerDefinedField25Property, value); }
                        }
                        /// <summary>
                        /// Betterment field 25: column 114, the last SET column in the
                        /// IndentBetterment UPDATE.
                        /// </summary>
                        internal static readonly PropertyInfo<string> IndentBettermentIndentStateOverviewCustomerDefinedField25Property = RegisterProperty<string>(p => p.IndentBettermentIndentStateOverviewCustomerDefinedField25);
                        #endregion

                    #endregion

            #endregion

        #endregion

        #region IndentPositionNavigation

            #region IndentPositionSortNumber
                
            public int IndentPositionSortNumber
            {
                get { return this.GetProperty(IndentPositionSortNumberProperty); }
                set{ this.SetProperty (IndentPositionSortNumberProperty, value);}
            }

            /// <summary>
            /// Column 65 on both paths. SortValue uses 1000 minus this value, so it is read before
            /// SortValue is built.
            /// </summary>
            internal static readonly PropertyInfo<int> IndentPositionSortNumberProperty = RegisterProperty<int>(p => p.IndentPositionSortNumber);                
                
            #endregion

            #region IndentBettermentSortNumber
                
            public int? IndentBettermentSortNumber
            {
                get { return this.GetProperty(IndentBettermentSortNumberProperty); }
                // Changing the sort number later does not recompute SortValue, which is set only
                // at the end of fetch.
                set{ this.SetProperty (IndentBettermentSortNumberProperty, value);}
            }

            /// <summary>
            /// Nullable so that position rows, which never load it, take the 999 branch when
            /// SortValue is built.
            /// </summary>
            internal static readonly PropertyInfo<int?> IndentBettermentSortNumberProperty = RegisterProperty<int?>(p => p.IndentBettermentSortNumber);                
                
            #endregion

            #region SortValue
                
            /// <summary>
            /// Plain auto-property, not a managed one. It is computed once in DataPortal_Fetch, and
            /// no setter in this class updates it afterwards.
            /// </summary>
            public Int64 SortValue { get; set; }

                
            #endregion

            #region IndentPositionBelongsToId
                
            public long IndentPositionBelongsToId
            {
                get { return this.GetProperty(IndentPositionBelongsToIdProperty); }
                set{ this.SetProperty (IndentPositionBelongsToIdProperty, value);}
            }

            /// <summary>
            /// Column 35, loaded on both paths; DataPortal_Update never writes it.
            /// </summary>
            internal static readonly PropertyInfo<long> IndentPositionBelongsToIdProperty = RegisterProperty<long>(p => p.IndentPositionBelongsToId);                
                
            #endregion

            #region IndentCategorieId
                
            public int? IndentCategorieId
            {
                get { return this.GetProperty(IndentCategorieIdProperty); }
                set{ this.SetProperty (IndentCategorieIdProperty, value);}
            }

            /// <summary>
            /// Column 66 on both paths. It is declared nullable, but after fetch it always holds a
            /// number.
            /// </summary>
            internal static readonly PropertyInfo<int?> IndentCategorieIdProperty = RegisterProperty<int?>(p => p.IndentCategorieId);                
                
            #endregion

            #region RootId

            public long? RootId
            {
                get { return this.GetProperty(RootIdProperty); }
                set { this.SetProperty(RootIdProperty, value); }
            }

            /// <summary>
            /// Not loaded during fetch. It is null until a caller sets it, normally through
            /// SetRootId.
            /// </summary>
            internal static readonly PropertyInfo<long?> RootIdProperty = RegisterProperty<long?>(p => p.RootId);

            #endregion

            #region RootArticleName

            public string RootArticleName
            {
                get { return this.GetProperty(RootArticleNameProperty); }
                set { this.SetProperty(RootArticleNameProperty, value); }
            }

            /// <summary>
            /// Private registration, like the other article-name fields; its value comes only from
            /// SetRootArticleName or the setter.
            /// </summary>
            private static readonly PropertyInfo<string> RootArticleNameProperty = RegisterProperty<string>(p => p.RootArticleName);

        #endregion

        

        

        #endregion

        #region Helper Methods
        /// <summary>
        /// Uses LoadProperty, which skips the change tracking that the RootId setter applies, so
        /// filling in the root id does not make the item dirty.
        /// </summary>
        public void SetRootId(long? rootId)
        {
            this.LoadProperty(RootIdProperty, rootId);
        }

        /// <summary>
        /// Uses LoadProperty for the same reason as SetRootId: the caller-supplied quantity is
        /// treated as loaded data, not as an edit.
        /// </summary>
        public void SetProductionArticleQuantity(Quantity quantity)
        {
            this.LoadProperty(ProductionArticleQuantityProperty, quantity);
        }

        /// <summary>
        /// Stores the given article name as the root article name without marking the object dirty.
        /// </summary>
        public void SetRootArticleName(string indentPositionArticleName)
        {
            this.LoadProperty(RootArticleNameProperty, indentPositionArticleName);
        }

        /// <summary>
        /// Saves through CSLA and returns the object CSLA produces, which callers should use in
        /// place of this instance.
        /// </summary>
        public IndentPositionStateOverviewItem Save()
        {
            try
            {
                return base.Save();
            }
            catch (DataPortalException exp)
            {
                // Unwraps the data portal exception, so callers receive the exception raised
                // inside DataPortal_Update, such as the InvalidOperationException from the
                // timestamp check, instead of the wrapper.
                throw exp.BusinessException;
            }
        }

        /// <summary>
        /// The colour and size names are plain auto-properties that fetch never fills; callers
        /// resolve them from the colour and size ids.
        /// </summary>
        public string IndentPositionColorName { get; set; }
        public string IndentBettermentColorName { get; set; }
        public string IndentPositionSizeName { get; set; }
        public string IndentBettermentSizeName { get; set; }

        public string IndentBettermentSupplierName
        {
            get { return this.GetProperty(IndentBettermentSupplierNameProperty); }
            set { this.SetProperty(IndentBettermentSupplierNameProperty, value); }
        }

        /// <summary>
        /// Column 116, betterment rows only.
        /// </summary>
        private static readonly PropertyInfo<string> IndentBettermentSupplierNameProperty = RegisterProperty<string>(p => p.IndentBettermentSupplierName);

        public string IndentPositionSupplierName
        {
            get { return this.GetProperty(IndentPositionSupplierNameProperty); }
            set { this.SetProperty(IndentPositionSupplierNameProperty, value); }
        }

        /// <summary>
        /// Column 70, position rows only.
        /// </summary>
        private static readonly PropertyInfo<string> IndentPositionSupplierNameProperty = RegisterProperty<string>(p => p.IndentPositionSupplierName);
        #endregion        
    }
}
