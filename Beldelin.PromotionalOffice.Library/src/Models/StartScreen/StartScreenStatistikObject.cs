/*
 * Builds the start screen's dashboard data in one database round trip. DataPortal_Fetch sends a
 * batch of seven SELECT statements whose only parameter is the current user's id, then walks the
 * result sets in order and hands each one to a child collection's GetList. The first four sets
 * fill the top-customer list, the order-state counts, and the tender and indent counts per day.
 * The last three sets are read together by StartScreenTaskCollection as the user's open tasks.
 * When no fetch has loaded a list, its property falls back to an empty child collection, so bound
 * views get an empty list and not null.
 */
using System;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.StatisticManagement;
using Csla;
using Csla.Serialization;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common.Security;

namespace Beldelin.PromotionalOffice.Library.Models.StartScreen
{
    /// <summary>
    /// Read-only CSLA object whose five child lists are registered managed properties, so the field
    /// manager keeps them with the object when the data portal serializes it.
    /// </summary>
    [Serializable]
    public class StartScreenStatistikObject : DisposableReadOnlyBase<StartScreenStatistikObject>
    {
        /// <summary>
        /// The lambdas only name the property; each PropertyInfo is the key that both the lazy
        /// getters and DataPortal_Fetch use to load and read a field.
        /// </summary>
        private static readonly PropertyInfo<TopCustomerCollection> TopCustomerListProperty = RegisterProperty<TopCustomerCollection>(p => p.TopCustomerList);
        private static readonly PropertyInfo<OrderStateListCollection> OrderStateListProperty = RegisterProperty<OrderStateListCollection>(p => p.OrderStateList);

        /// <summary>
        /// Tender and indent counts per day share one collection type and differ only in which
        /// result set fills them.
        /// </summary>
        private static readonly PropertyInfo<DayStatisticCollection> TenderDayStatisticListProperty = RegisterProperty<DayStatisticCollection>(p => p.TenderDayStatisticList);
        private static readonly PropertyInfo<DayStatisticCollection> IndentDayStatisticListProperty = RegisterProperty<DayStatisticCollection>(p => p.IndentDayStatisticList);

        /// <summary>
        /// Holds the merged tender, indent and customer events, not a single result set.
        /// </summary>
        private static readonly PropertyInfo<StartScreenTaskCollection> TaskListProperty = RegisterProperty<StartScreenTaskCollection>(p => p.TaskList);

        public TopCustomerCollection TopCustomerList
        {
            get
            {
                // FieldExists stays false until a fetch or an earlier call has loaded the field;
                // in that case an empty collection from Create is stored first, so later calls
                // return that same instance.
                if (!FieldManager.FieldExists(TopCustomerListProperty))
                {
                    LoadProperty(TopCustomerListProperty, TopCustomerCollection.Create());
                }
                return GetProperty(TopCustomerListProperty);
            }
        }
        public OrderStateListCollection OrderStateList
        {
            get
            {
                // Same lazy fallback as TopCustomerList: the first read without a fetch stores an
                // empty collection.
                if (!FieldManager.FieldExists(OrderStateListProperty))
                {
                    LoadProperty(OrderStateListProperty, OrderStateListCollection.Create());
                }
                return GetProperty(OrderStateListProperty);
            }
        }

        public DayStatisticCollection TenderDayStatisticList
        {
            get
            {
                // Same lazy fallback; after DataPortal_Fetch the field exists and the fetched
                // counts are returned.
                if (!FieldManager.FieldExists(TenderDayStatisticListProperty))
                {
                    LoadProperty(TenderDayStatisticListProperty, DayStatisticCollection.Create());
                }
                return GetProperty(TenderDayStatisticListProperty);
            }
        }
        public DayStatisticCollection IndentDayStatisticList
        {
            get
            {
                if (!FieldManager.FieldExists(IndentDayStatisticListProperty))
                {
                    LoadProperty(IndentDayStatisticListProperty, DayStatisticCollection.Create());
                }
                return GetProperty(IndentDayStatisticListProperty);
            }
        }
        public StartScreenTaskCollection TaskList
        {
            get
            {
                // Same lazy fallback; before a fetch the start screen sees an empty task list.
                if (!FieldManager.FieldExists(TaskListProperty))
                {
                    LoadProperty(TaskListProperty, StartScreenTaskCollection.Create());
                }
                return GetProperty(TaskListProperty);
            }
        }

        /// <summary>
        /// Runs on the data portal side when Get is called. The using blocks close the reader,
        /// command and connection manager together, so every child collection must be filled from
        /// the reader before that block ends.
        /// </summary>
        protected void DataPortal_Fetch()
        {
            using (var ctx = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // The order of the SELECT statements fixes the order of the result sets read
                    // below, so adding, removing or moving a statement requires the same change in
                    // the reading sequence. The first set holds the top ten customers by this
                    // year's summed selling price, and the name may be null through the left join.
                    // The second counts open, non-superseded indents whose wish delivery date
                    // falls in the current week of the current year, grouped by delivered and
                    // calculated state. The third and fourth count tenders and indents per day for
                    // the last seven days; CONVERT with style 101 drops the time, so rows group by
                    // date and come back at midnight.
                    cmd.CommandText = @"
SELECT TOP(10)
    [TurnoverData].[CustomerId],
    SUM([TurnoverData].[SellingPrice]),
    [Customer].[Name]
FROM 
    [TurnoverData] 
        LEFT OUTER JOIN [Customer] 
            ON [TurnoverData].[CustomerId] = [Customer].[CustomerId]
WHERE YEAR([TurnoverData].[DateInsert]) = YEAR(GETDATE())
GROUP BY
    [TurnoverData].[CustomerId],
    [Customer].[Name]
ORDER BY 
    SUM([TurnoverData].[SellingPrice]) DESC


SELECT 
    [IndentListView].[IndentDeliveredPositionStateId],
    [IndentListView].[IndentCalculatedPositionStateId],
    Count(*)
    --,* 
FROM 
    [IndentListView] 
WHERE 
        [IndentListView].[IndentSuccessor] = 0
    AND
        [IndentListView].[IsClosed] = 0
    AND
        DATEPART(year, [IndentListView].[WishDeliveryDate]) = DATEPART(year, CURRENT_TIMESTAMP)
    AND
        DATEPART(week, [IndentListView].[WishDeliveryDate]) = DATEPART(week, CURRENT_TIMESTAMP)
GROUP BY
    [IndentListView].[IndentDeliveredPositionStateId],
    [IndentListView].[IndentCalculatedPositionStateId]

SELECT 
    CONVERT(DATETIME, CONVERT(CHAR(10), [Tender].[DateInsert], 101), 101),
    count(*)
FROM 
    [Tender]
WHERE
        [Tender].[TenderSuccessor] = 0 
    AND 
        [Tender].[IsDeleted] = 0
    AND
        [Tender].[DateInsert] > DATEADD(DAY, -7, GETDATE())
GROUP BY
    CONVERT(CHAR(10), [Tender].[DateInsert], 101)
    
SELECT 
    CONVERT(DATETIME, CONVERT(CHAR(10), [Indent].[DateInsert], 101), 101),
    count(*)
FROM 
    [Indent]
WHERE
        [Indent].[IndentSuccessor] = 0
    AND
        [Indent].[IsDeleted] = 0
    AND
        [Indent].[DateInsert] > DATEADD(DAY, -7, GETDATE())
GROUP BY
    CONVERT(CHAR(10), [Indent].[DateInsert], 101)

-- Auslesen der Angebotsevents bis heute anhand der UserId
SELECT 
    [Tender].[TenderId],
    [Tender].[TenderNumberPrefix]+ CONVERT(VARCHAR(32), [Tender].[TenderNumber])+[Tender].[TenderNumberSuffix] AS TenderNumberFull,
    [Tender].[CustomerName],
    [TenderAssignedCustomEvent].[Name],
    [TenderAssignedCustomEvent].[ShouldBeCompletedDate],
    [TenderAssignedCustomEvent].[AssignType]
FROM 
    [TenderAssignedCustomEvent] 
        LEFT OUTER JOIN [Tender]
            ON [TenderAssignedCustomEvent].[TenderId] = [Tender].[TenderId]
        LEFT OUTER JOIN [Customer] 
			ON [Tender].[CustomerId] = [Customer].[CustomerId]
WHERE 
        [TenderAssignedCustomEvent].[ShouldBeCompletedDate] <= CONVERT(DATETIME, CONVERT(CHAR(10), CURRENT_TIMESTAMP, 101), 101)
    AND
        [Tender].[TenderSuccessor] = 0
    AND
        [Tender].[IsDeleted] = 0
    AND
        [TenderAssignedCustomEvent].[Iscomplete] = 0
    AND
		[TenderAssignedCustomEvent].[VisibleInCalender] = 1
    AND
        (
                [TenderAssignedCustomEvent].[DirectAssignedUserId] = @userId
            OR
                (
                        [TenderAssignedCustomEvent].[AssignType] = 'TargetAgent'
                    AND
                        [Tender].[AgentId] = @userId
                )
            OR
                (
                        [TenderAssignedCustomEvent].[AssignType] = 'TargetCreator'
                    AND
						[Tender].[FirstCreatorUserId] = @userId
                )
            OR
                (
                        [TenderAssignedCustomEvent].[AssignType] = 'CustomerAgent'
                    AND
                        [Customer].[AgentUserId] = @userId
                )
            OR
                (
                        [TenderAssignedCustomEvent].[AssignType] = 'CustomerAdministrativUser'
                    AND
                        [Customer].[AdministrativUserId] = @userId
                )
            OR
                (
                        [TenderAssignedCustomEvent].[AssignType] = 'AssignedCalendarGroup'
                    AND
                        [TenderAssignedCustomEvent].[DirectAssignedCalendarGroupId] IN (SELECT [CalendarGroupId] FROM [User_CalendarGroup] WHERE [UserId] = @userId)
                )
        )

-- Auslesen der Auftragsevents bis heute anhand der UserId
SELECT 
    [Indent].[IndentId],
    [Indent].[IndentNumberPrefix]+ CONVERT(VARCHAR(32), [Indent].[IndentNumber])+[Indent].[IndentNumberSuffix] AS IndentNumberFull,
    [Indent].[CustomerName],
    [IndentAssignedCustomEvent].[Name],
    [IndentAssignedCustomEvent].[ShouldBeCompletedDate],
    [IndentAssignedCustomEvent].[AssignType]
FROM 
    [IndentAssignedCustomEvent] 
        LEFT OUTER JOIN [Indent]
            ON [IndentAssignedCustomEvent].[IndentId] = [Indent].[IndentId]
        LEFT OUTER JOIN [Customer] 
			ON [Indent].[CustomerId] = [Customer].[CustomerId]
WHERE 
        [IndentAssignedCustomEvent].[ShouldBeCompletedDate] <= CONVERT(DATETIME, CONVERT(CHAR(10), CURRENT_TIMESTAMP, 101), 101)
    AND
        [Indent].[IndentSuccessor] = 0
    AND
        [Indent].[IsDeleted] = 0
    AND
        [IndentAssignedCustomEvent].[Iscomplete] = 0
    AND
		[IndentAssignedCustomEvent].[VisibleInCalender] = 1
    AND
        (
                [IndentAssignedCustomEvent].[DirectAssignedUserId] = @userId
            OR
                (
                        [IndentAssignedCustomEvent].[AssignType] = 'TargetAgent'
                    AND
                        [Indent].[AgentId] = @userId
                )
            OR
                (
                        [IndentAssignedCustomEvent].[AssignType] = 'TargetCreator'
                    AND
                        [Indent].[FirstCreatorUserId] = @userId
                )
            OR
                (
                        [IndentAssignedCustomEvent].[AssignType] = 'CustomerAgent'
                    AND
                        [Customer].[AgentUserId] = @userId
                )
            OR
                (
                        [IndentAssignedCustomEvent].[AssignType] = 'CustomerAdministrativUser'
                    AND
                        [Customer].[AdministrativUserId] = @userId
                )
            OR
                (
                        [IndentAssignedCustomEvent].[AssignType] = 'AssignedCalendarGroup'
                    AND
                        [IndentAssignedCustomEvent].[DirectAssignedCalendarGroupId] IN (SELECT [CalendarGroupId] FROM [User_CalendarGroup] WHERE [UserId] = @userId)
                )
        )

-- Auslesen der Kundeninformation
SELECT 
    [LinkCustomerCustomerUserEvent].[CustomerId],
    CONVERT(VARCHAR(32),[Customer].[DebitorNumber]),
    [Customer].[Name],
    [LinkCustomerCustomerUserEvent].[CustomerUserEventNameBackup],
    [LinkCustomerCustomerUserEvent].[SollEndDate]
FROM 
    [LinkCustomerCustomerUserEvent]
        LEFT OUTER JOIN [Customer]
            ON [LinkCustomerCustomerUserEvent].[CustomerId] = [Customer].[CustomerId]
WHERE
        [LinkCustomerCustomerUserEvent].[SollEndDate] <= CONVERT(DATETIME, CONVERT(CHAR(10), CURRENT_TIMESTAMP, 101), 101)
    AND
        [LinkCustomerCustomerUserEvent].[AgentId] = @userId";
                    // Only the last three statements use @userId. Tender and indent events match
                    // it as the direct assignee or, depending on AssignType, as the record's
                    // agent, its first creator, the customer's agent or administrative user, or a
                    // member of the assigned calendar group. Customer events match it as the
                    // agent. All three keep only entries due on or before today's midnight, and
                    // the two event queries also require entries that are incomplete and visible
                    // in the calendar, on records that are neither deleted nor superseded.
                    cmd.Parameters.Add("userId", SqlType.Int).Value = PromotionalOfficePrincipalBase.User.Id;


                    // The child collections take the CSLA SafeDataReader that this returns as
                    // their input.
                    using (var reader = cmd.ExecuteSafeReader())
                    {


                        // Each GetList reads its result set to the end, and NextResult then moves
                        // the reader to the next statement's rows.
                        LoadProperty(TopCustomerListProperty, TopCustomerCollection.GetList(reader));
                        reader.NextResult();

                        LoadProperty(OrderStateListProperty, OrderStateListCollection.GetList(reader));
                        reader.NextResult();


                        // Tender counts come first and indent counts second, matching the
                        // statement order.
                        LoadProperty(TenderDayStatisticListProperty, DayStatisticCollection.GetList(reader));
                        reader.NextResult();

                        LoadProperty(IndentDayStatisticListProperty, DayStatisticCollection.GetList(reader));
                        reader.NextResult();

                        // No NextResult follows, because StartScreenTaskCollection itself steps
                        // through the tender event, indent event and customer event sets.
                        LoadProperty(TaskListProperty, StartScreenTaskCollection.GetList(reader));

                        
                    }
                }
            }
        }

        /// <summary>
        /// Blocks until DataPortal_Fetch has filled all five lists.
        /// </summary>
        public static StartScreenStatistikObject Get()
        {
            return DataPortal.Fetch<StartScreenStatistikObject>();
        }

        /// <summary>
        /// Returns at once; the handler later receives the fetched object or the error in its
        /// DataPortalResult.
        /// </summary>
        public static void Get(System.EventHandler<DataPortalResult<StartScreenStatistikObject>> fetchCompleteEventHandler)
        {
            Csla.DataPortal.BeginFetch<StartScreenStatistikObject>(fetchCompleteEventHandler);
        }
    }
}
