/*
 * Builds a flat list of all-day agenda entries for one inclusive day range and a set of user ids.
 * It draws on tender and indent custom events read by raw SQL, indent wish delivery dates,
 * customer user events and customer contact person birthdays. DataPortal_Execute creates the
 * shared _entries list and FillScheduler calls each source in a fixed order, gated by flags on the
 * parameter; every source appends to that list, which Result hands back. StatusId tells the
 * sources apart: 2 for tender events, 3 for indent events, 4 for birthdays, 5 for customer events
 * and 6 for delivery dates. Every source except birthdays also filters by the requested user ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement.CustomerUserEvents;
using Beldelin.PromotionalOffice.Library.Models.Views;
using Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.Models.AgendaManagement
{
    /// <summary>
    /// A CSLA command object: the caller builds it with the filter parameter, runs it through the
    /// data portal, then reads Result.
    /// </summary>
    [Serializable]
    internal class AgendaFillCommand : POCommandBase<AgendaFillCommand>
    {
        /// <summary>
        /// Holds the date range, the requested user ids and the Show* flags that every parse step
        /// reads.
        /// </summary>
        private readonly AgendaFillParameter _agendaFillParameter;
        /// <summary>
        /// Created fresh in DataPortal_Execute, so it stays null until the command has run.
        /// </summary>
        private List<AgendaFillData> _entries;

        public AgendaFillCommand(AgendaFillParameter agendaFillParameter)
        {
            _agendaFillParameter = agendaFillParameter;
        }

        /// <summary>
        /// Entries appear grouped by source, in the order FillScheduler calls the sources, and not
        /// sorted by date.
        /// </summary>
        public List<AgendaFillData> Result
        {
            get { return _entries; }
        }

        protected override void DataPortal_Execute()
        {
            // Reset before filling so that running the command again does not add entries twice.
            _entries = new List<AgendaFillData>();
            FillScheduler();
        }

        private void FillScheduler()
        {
            // Loaded once and passed to both SQL parsers, which use it to expand calendar-group
            // assignments into member user ids.
            var calendarGroupList = UserToCalendarGroupList.GetList();

            // Only the tender and indent custom-event queries share this connection; the later
            // sources load through their own list objects after it is disposed.
            using (var manager = Database.GetConnectionManager())
            {
                if (_agendaFillParameter.ShowTenderCustomEvents)
                {
                    ParseTenderEvents(manager, calendarGroupList);
                }

                if (_agendaFillParameter.ShowIndentCustomEvents)
                {
                    ParseIndentsEvents(manager, calendarGroupList);
                }
            }

            // Only the delivery-date branch inside ParseIndents adds entries, so with just
            // ShowIndentCustomEvents set the list is searched but nothing is added.
            if (_agendaFillParameter.ShowIndentCustomEvents || _agendaFillParameter.ShowIndentDeliveryDates)
            {
                ParseIndents();
            }

            if (_agendaFillParameter.ShowCustomerEvents)
            {
                ParseCustomerEvents();
            }

            if (_agendaFillParameter.ShowBirthdays)
            {
                ParseBirthdays();
            }
        }

        /// <summary>
        /// Unlike the other sources, birthdays are not filtered by ShowAgendaForUserIds; each
        /// customer contact person whose birthday falls in the range gets one entry.
        /// </summary>
        private void ParseBirthdays()
        {
            var searchArgument = new ContactPersonSearchDashboardArgument(string.Empty,
                ContactPersonSearchDashboardFilter
                    .OnlyCustomerContactPersons);
            var contactPersons = ContactPersonOverviewList.Search(searchArgument);

            foreach (var contactPerson in contactPersons)
            {
                // Dates with a year above 4000 and the DateTime.MinValue default are left out
                // before any range check.
                if (contactPerson.Birthday.Date.Year > 4000)
                    continue;

                if (contactPerson.Birthday.Date == DateTime.MinValue)
                    continue;

                // The birthday's month and day are checked against each year the range covers, so
                // ranges that wrap the year end are handled and days outside the range are skipped.
                if (!IsBirthdayInAgendaRange(contactPerson.Birthday.Date))
                    continue;

                // Start keeps the original birth date, birth year included, and not the
                // anniversary found inside the range; ResourceId is not set here.
                var entry = new AgendaFillData
                {
                    Start = new PODate(contactPerson.Birthday.Date),
                    AllDay = true,
                    Description = string.Format("ContactPerson.{0}", contactPerson.OwnerId),
                    Subject =
                        string.Format("Birthday: {0} {1} {2} {3}", contactPerson.FirstName, contactPerson.LastName,
                            contactPerson.PhoneNumber, contactPerson.EmailAddress),
                    StatusId = 4
                };

                _entries.Add(entry);
            }
        }

        /// <summary>
        /// Returns true as soon as one yearly anniversary lands inside the inclusive day range;
        /// both range ends are cut to whole days first.
        /// </summary>
        private bool IsBirthdayInAgendaRange(DateTime birthday)
        {
            var start = _agendaFillParameter.AgendaStartTime.Date;
            var end = _agendaFillParameter.AgendaEndTime.Date;

            for (var year = start.Year; year <= end.Year; year++)
            {
                // Clamps the day to the length of that month, so a 29 February birthday becomes 28
                // February in a common year. For example, with a range from 20 Feb 2023 to 5 Mar
                // 2023, DaysInMonth(2023, 2) is 28, the anniversary is 28 Feb 2023 and the check
                // passes.
                var day = Math.Min(birthday.Day, DateTime.DaysInMonth(year, birthday.Month));
                var anniversary = new DateTime(year, birthday.Month, day);

                if (anniversary >= start && anniversary <= end)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Adds one entry for each customer user event whose SollEndDate day lies in the range and
        /// whose AgentId is among the requested users; the agent becomes the ResourceId.
        /// </summary>
        private void ParseCustomerEvents()
        {
            var customerEvents = LinkCustomerCustomerUserEventList.GetList();

            if (customerEvents == null)
            {
                return;
            }

            for (var i = 0; i < customerEvents.Count; i++)
            {
                var customerEvent = customerEvents[i];

                // Both bounds are compared as whole days, so the range is inclusive at both ends.
                // With a range from 1 Mar 10:00 to 31 Mar 08:00, an event due 31 Mar 17:00 is
                // still kept.
                if (customerEvent.SollEndDate.Date > _agendaFillParameter.AgendaEndTime.Date ||
                    customerEvent.SollEndDate.Date < _agendaFillParameter.AgendaStartTime.Date)
                {
                    continue;
                }

                if (!_agendaFillParameter.ShowAgendaForUserIds.Contains(customerEvent.AgentId))
                {
                    continue;
                }

                var entry = new AgendaFillData();
                entry.Start = new PODate(customerEvent.SollEndDate.Date);
                entry.AllDay = true;
                entry.Description = string.Format("Customer.{0}.{1}", customerEvent.CustomerName,
                    customerEvent.CustomerId);
                entry.Subject = string.Format("{0}: {1}", customerEvent.CustomerName,
                    customerEvent.CustomerUserEventNameBackup);
                entry.StatusId = 5;
                entry.ResourceId = customerEvent.AgentId;
                _entries.Add(entry);
            }
        }

        /// <summary>
        /// Runs one batch of three SELECTs over open, visible, undeleted indent custom events that
        /// have a due date. The first resolves the assignee from the event or the indent, the
        /// second from the indent's customer, and the third returns a calendar group id. Column 8
        /// is unnamed, so the row parsers read it by position.
        /// </summary>
        private void ParseIndentsEvents(ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager,
            UserToCalendarGroupList userToCalendarGroupList)
        {
            using (var command = manager.CreateCommand())
            {
                command.CommandType = System.Data.CommandType.Text;
                // Each SELECT filters on Indent columns, so events without a matching indent row
                // return no rows despite the outer join. The three sets must stay in this order
                // because the reader loop below hands them to the matching parser by position.
                command.CommandText = @"
SELECT 
    [Indent].[IndentId],
    [Indent].[IndentNumberPrefix]+ CONVERT(VARCHAR(32), [Indent].[IndentNumber])+[Indent].[IndentNumberSuffix] AS IndentNumberFull,
    [Indent].[CustomerName],
    [Indent].[AgentId],
    [Indent].[IndentNumber],
    [IndentAssignedCustomEvent].[Name],
    [IndentAssignedCustomEvent].[ShouldBeCompletedDate],
    [IndentAssignedCustomEvent].[Notice],
    CASE
		WHEN [IndentAssignedCustomEvent].[AssignType] = 'AssignedUser' THEN [IndentAssignedCustomEvent].[DirectAssignedUserId]
		WHEN [IndentAssignedCustomEvent].[AssignType] = 'TargetAgent' THEN [Indent].[AgentId]
		WHEN [IndentAssignedCustomEvent].[AssignType] = 'TargetCreator' THEN [Indent].[FirstCreatorUserId]
		WHEN [IndentAssignedCustomEvent].[AssignType] = 'TargetAdministrativeUser' THEN [Indent].[IndentAdministrativeUserId]
	END    
FROM 
    [IndentAssignedCustomEvent] 
        LEFT OUTER JOIN [Indent]
            ON [IndentAssignedCustomEvent].[IndentId] = [Indent].[IndentId]
WHERE 
        [IndentAssignedCustomEvent].[ShouldBeCompletedDate] IS NOT NULL
    AND
        [Indent].[IndentSuccessor] = 0
    AND
        [Indent].[IsDeleted] = 0
    AND
        [IndentAssignedCustomEvent].[Iscomplete] = 0
	AND
		(
			[IndentAssignedCustomEvent].[AssignType] = 'AssignedUser' OR
			[IndentAssignedCustomEvent].[AssignType] = 'TargetAgent' OR
			[IndentAssignedCustomEvent].[AssignType] = 'TargetCreator' OR
			[IndentAssignedCustomEvent].[AssignType] = 'TargetAdministrativeUser'
		)
	AND
		[IndentAssignedCustomEvent].[VisibleInCalender] = 1
	
SELECT 
    [Indent].[IndentId],
    [Indent].[IndentNumberPrefix]+ CONVERT(VARCHAR(32), [Indent].[IndentNumber])+[Indent].[IndentNumberSuffix] AS IndentNumberFull,
    [Indent].[CustomerName],
    [Indent].[AgentId],
    [Indent].[IndentNumber],
    [IndentAssignedCustomEvent].[Name],
    [IndentAssignedCustomEvent].[ShouldBeCompletedDate],
    [IndentAssignedCustomEvent].[Notice],
    CASE
		WHEN [IndentAssignedCustomEvent].[AssignType] = 'CustomerAgent' THEN [Customer].[AgentUserId]
		WHEN [IndentAssignedCustomEvent].[AssignType] = 'CustomerAdministrativUser' THEN [Customer].[AdministrativUserId]
	END
FROM 
    [IndentAssignedCustomEvent] 
        LEFT OUTER JOIN [Indent]
            ON [IndentAssignedCustomEvent].[IndentId] = [Indent].[IndentId]
        LEFT OUTER JOIN [Customer] 
			ON [Indent].[CustomerId] = [Customer].[CustomerId]
WHERE 
        [IndentAssignedCustomEvent].[ShouldBeCompletedDate] IS NOT NULL
    AND
        [Indent].[IndentSuccessor] = 0
    AND
        [Indent].[IsDeleted] = 0
    AND
        [IndentAssignedCustomEvent].[Iscomplete] = 0
	AND
		([IndentAssignedCustomEvent].[AssignType] = 'CustomerAgent' OR [IndentAssignedCustomEvent].[AssignType] = 'CustomerAdministrativUser')
	AND
		[IndentAssignedCustomEvent].[VisibleInCalender] = 1
	
SELECT 
    [Indent].[IndentId],
    [Indent].[IndentNumberPrefix]+ CONVERT(VARCHAR(32), [Indent].[IndentNumber])+[Indent].[IndentNumberSuffix] AS IndentNumberFull,
    [Indent].[CustomerName],
    [Indent].[AgentId],
    [Indent].[IndentNumber],
    [IndentAssignedCustomEvent].[Name],
    [IndentAssignedCustomEvent].[ShouldBeCompletedDate],
    [IndentAssignedCustomEvent].[Notice],
    [IndentAssignedCustomEvent].[DirectAssignedCalendarGroupId]
FROM 
    [IndentAssignedCustomEvent] 
        LEFT OUTER JOIN [Indent]
            ON [IndentAssignedCustomEvent].[IndentId] = [Indent].[IndentId]
        LEFT OUTER JOIN [Customer] 
			ON [Indent].[CustomerId] = [Customer].[CustomerId]
WHERE 
        [IndentAssignedCustomEvent].[ShouldBeCompletedDate] IS NOT NULL
    AND
        [Indent].[IndentSuccessor] = 0
    AND
        [Indent].[IsDeleted] = 0
    AND
        [IndentAssignedCustomEvent].[Iscomplete] = 0
	AND
		[IndentAssignedCustomEvent].[AssignType] = 'AssignedCalendarGroup'
	AND
		[IndentAssignedCustomEvent].[VisibleInCalender] = 1";

                // The first two result sets share ParseIndentEventRow because their column 8 holds
                // a user id. The third set's column 8 holds a calendar group id, so it goes to
                // ParseIndentEventRowForGroup.
                using (var dataReader = command.ExecuteSafeReader())
                {
                    while (dataReader.Read())
                    {
                        ParseIndentEventRow(dataReader);
                    }
                    // Moves on to the next SELECT of the batch; without these calls every row
                    // would be read as part of the first set.
                    dataReader.NextResult();

                    while (dataReader.Read())
                    {
                        ParseIndentEventRow(dataReader);
                    }
                    dataReader.NextResult();

                    while (dataReader.Read())
                    {
                        ParseIndentEventRowForGroup(dataReader, userToCalendarGroupList);
                    }
                }
            }
        }

        /// <summary>
        /// Turns one user-assigned indent event row into at most one entry. The owner is the
        /// resolved assignee in column 8, or the indent's AgentId in column 3 when that column is
        /// empty. The entry is kept only if that owner was requested and the due date falls in the
        /// range.
        /// </summary>
        private void ParseIndentEventRow(SafeDataReader dr)
        {
            var ownerId = -1L;

            // The unboxing cast needs column 8 to come back as a 64-bit integer.
            var assignedToId = (long?)dr.GetValue(8);

            if (assignedToId != null)
            {
                ownerId = assignedToId.Value;
            }
            else
            {
                // The fallback covers rows where the CASE found no id, for example when a customer
                // has no agent set.
                ownerId = dr.GetInt64(3);
            }

            if (!_agendaFillParameter.ShowAgendaForUserIds.Contains(ownerId))
                return;

            var compDate = dr.GetSmartDate("ShouldBeCompletedDate");

            if (compDate.Date > _agendaFillParameter.AgendaEndTime.Date ||
                compDate.Date < _agendaFillParameter.AgendaStartTime.Date)
            {
                return;
            }

            var entry = new AgendaFillData();
            entry.Start = new PODate(compDate.Date);
            entry.AllDay = true;
            // Description reads "Indent.<full number>.<id>", with the full number made by the
            // query from prefix, number and suffix; Subject shows customer, event name, notice and
            // the bare indent number.
            entry.Description = string.Format("Indent.{0}.{1}", dr.GetString("IndentNumberFull"),
                dr.GetInt64("IndentId"));
            entry.Subject = string.Format("{0}: {1} {2} ({3})", dr.GetString("CustomerName"), dr.GetString("Name"),
                dr.GetString("Notice"), dr.GetString("IndentNumber"));
            entry.StatusId = 3;
            entry.ResourceId = ownerId;
            _entries.Add(entry);
        }

        /// <summary>
        /// Expands one calendar-group row into one entry for each group member who is among the
        /// requested users, with that member as ResourceId.
        /// </summary>
        private void ParseIndentEventRowForGroup(SafeDataReader dr, UserToCalendarGroupList userToCalendarGroupList)
        {
            var calendarGroupId = dr.GetInt64(8);

            // Deferred LINQ over the already-loaded group list; it is filtered against the group
            // id here and enumerated once by the loop.
            var userIds = userToCalendarGroupList.Where(group => group.CalendarGroupId == calendarGroupId)
                .Select(group => group.UserId);

            foreach (var userId in userIds)
            {
                if (!_agendaFillParameter.ShowAgendaForUserIds.Contains(userId))
                    continue;

                var compDate = dr.GetSmartDate("ShouldBeCompletedDate");

                if (compDate.Date > _agendaFillParameter.AgendaEndTime.Date ||
                    compDate.Date < _agendaFillParameter.AgendaStartTime.Date)
                {
                    // The due date is the same for every member of the row, so leaving the whole
                    // method here skips the row for all members at once.
                    return;
                }

                var entry = new AgendaFillData();
                entry.Start = new PODate(compDate.Date);
                entry.AllDay = true;
                entry.Description = string.Format("Indent.{0}.{1}", dr.GetString("IndentNumberFull"),
                    dr.GetInt64("IndentId"));
                entry.Subject = string.Format("{0}: {1} {2} ({3})", dr.GetString("CustomerName"), dr.GetString("Name"),
                    dr.GetString("Notice"), dr.GetString("IndentNumber"));
                entry.StatusId = 3;
                entry.ResourceId = userId;
                _entries.Add(entry);
            }
        }

        /// <summary>
        /// Searches indents without restriction and adds an entry for each wish delivery date in
        /// the range that belongs to a requested agent or creator.
        /// </summary>
        private void ParseIndents()
        {
            var indentList =
                IndentSearchResultList.Search(IndentSearchArgument.CreateNonRestricted());

            // An empty search result simply leaves the list as it is; a null result ends the step
            // early.
            if (indentList == null)
            {
                return;
            }

            foreach (var indentEntry in indentList)
            {
                if (_agendaFillParameter.ShowIndentDeliveryDates)
                {
                    // The entry is kept when either the agent or the creator was requested, not
                    // only the agent.
                    if (!_agendaFillParameter.ShowAgendaForUserIds.Contains(indentEntry.AgentId) &&
                        !_agendaFillParameter.ShowAgendaForUserIds.Contains(indentEntry.CreatorId))
                        continue;

                    // Indents without a wish delivery date never produce an entry.
                    if (!indentEntry.WishDeliveryDate.HasValue)
                        continue;

                    if (indentEntry.WishDeliveryDate.Value.Date > _agendaFillParameter.AgendaEndTime.Date ||
                        indentEntry.WishDeliveryDate.Value.Date < _agendaFillParameter.AgendaStartTime.Date)
                        continue;

                    var entry = new AgendaFillData();
                    entry.Start = new PODate(indentEntry.WishDeliveryDate.Value.Date);
                    entry.AllDay = true;
                    entry.Description = string.Format("Indent.{0}.{1}", indentEntry.IndentNumberFull,
                        indentEntry.IndentId);
                    // Only the word "Indent" in the subject goes through translation; the number
                    // and customer name are shown as stored.
                    entry.Subject = string.Format("{0}: {1}({2})", TranslatorClass.GetLanguageString("Indent"),
                        indentEntry.IndentNumber, indentEntry.CustomerName);
                    entry.StatusId = 6;
                    entry.ResourceId = indentEntry.AgentId;
                    // The creator is set as a second resource only when it differs from the agent,
                    // so the same user is never listed twice on one entry.
                    if (indentEntry.AgentId != indentEntry.CreatorId)
                    {
                        entry.SecondRecourceId = indentEntry.CreatorId;
                    }
                    _entries.Add(entry);
                }
            }
        }

        /// <summary>
        /// Mirrors ParseIndentsEvents for tenders: the same three-set batch against the tender
        /// tables, with the same positional column 8 and the same fixed order of result sets.
        /// </summary>
        private void ParseTenderEvents(ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager,
            UserToCalendarGroupList userToCalendarGroupList)
        {
            using (var command = manager.CreateCommand())
            {
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"
SELECT 
    [Tender].[TenderId],
    [Tender].[TenderNumberPrefix]+ CONVERT(VARCHAR(32), [Tender].[TenderNumber])+[Tender].[TenderNumberSuffix] AS TenderNumberFull,
    [Tender].[CustomerName],
    [Tender].[AgentId],
    [Tender].[TenderNumber],
    [TenderAssignedCustomEvent].[Name],
    [TenderAssignedCustomEvent].[ShouldBeCompletedDate],
    [TenderAssignedCustomEvent].[Notice],
    CASE
		WHEN [TenderAssignedCustomEvent].[AssignType] = 'AssignedUser' THEN [TenderAssignedCustomEvent].[DirectAssignedUserId]
		WHEN [TenderAssignedCustomEvent].[AssignType] = 'TargetAgent' THEN [Tender].[AgentId]
		WHEN [TenderAssignedCustomEvent].[AssignType] = 'TargetCreator' THEN [Tender].[FirstCreatorUserId]
		WHEN [TenderAssignedCustomEvent].[AssignType] = 'TargetAdministrativeUser' THEN [Tender].[TenderAdministrativeUserId]
	END    
FROM 
    [TenderAssignedCustomEvent] 
        LEFT OUTER JOIN [Tender]
            ON [TenderAssignedCustomEvent].[TenderId] = [Tender].[TenderId]
WHERE 
        [TenderAssignedCustomEvent].[ShouldBeCompletedDate] IS NOT NULL
    AND
        [Tender].[TenderSuccessor] = 0
    AND
        [Tender].[IsDeleted] = 0
    AND
        [TenderAssignedCustomEvent].[Iscomplete] = 0
	AND
		(
			[TenderAssignedCustomEvent].[AssignType] = 'AssignedUser' OR
			[TenderAssignedCustomEvent].[AssignType] = 'TargetAgent' OR
			[TenderAssignedCustomEvent].[AssignType] = 'TargetCreator' OR
			[TenderAssignedCustomEvent].[AssignType] = 'TargetAdministrativeUser'
		)
	AND
		[TenderAssignedCustomEvent].[VisibleInCalender] = 1
	
SELECT 
    [Tender].[TenderId],
    [Tender].[TenderNumberPrefix]+ CONVERT(VARCHAR(32), [Tender].[TenderNumber])+[Tender].[TenderNumberSuffix] AS TenderNumberFull,
    [Tender].[CustomerName],
    [Tender].[AgentId],
    [Tender].[TenderNumber],
    [TenderAssignedCustomEvent].[Name],
    [TenderAssignedCustomEvent].[ShouldBeCompletedDate],
    [TenderAssignedCustomEvent].[Notice],
    CASE
		WHEN [TenderAssignedCustomEvent].[AssignType] = 'CustomerAgent' THEN [Customer].[AgentUserId]
		WHEN [TenderAssignedCustomEvent].[AssignType] = 'CustomerAdministrativUser' THEN [Customer].[AdministrativUserId]
	END
FROM 
    [TenderAssignedCustomEvent] 
        LEFT OUTER JOIN [Tender]
            ON [TenderAssignedCustomEvent].[TenderId] = [Tender].[TenderId]
        LEFT OUTER JOIN [Customer] 
			ON [Tender].[CustomerId] = [Customer].[CustomerId]
WHERE 
        [TenderAssignedCustomEvent].[ShouldBeCompletedDate] IS NOT NULL
    AND
        [Tender].[TenderSuccessor] = 0
    AND
        [Tender].[IsDeleted] = 0
    AND
        [TenderAssignedCustomEvent].[Iscomplete] = 0
	AND
		([TenderAssignedCustomEvent].[AssignType] = 'CustomerAgent' OR [TenderAssignedCustomEvent].[AssignType] = 'CustomerAdministrativUser')
	AND
		[TenderAssignedCustomEvent].[VisibleInCalender] = 1
	
SELECT 
    [Tender].[TenderId],
    [Tender].[TenderNumberPrefix]+ CONVERT(VARCHAR(32), [Tender].[TenderNumber])+[Tender].[TenderNumberSuffix] AS TenderNumberFull,
    [Tender].[CustomerName],
    [Tender].[AgentId],
    [Tender].[TenderNumber],
    [TenderAssignedCustomEvent].[Name],
    [TenderAssignedCustomEvent].[ShouldBeCompletedDate],
    [TenderAssignedCustomEvent].[Notice],
    [TenderAssignedCustomEvent].[DirectAssignedCalendarGroupId]
FROM 
    [TenderAssignedCustomEvent] 
        LEFT OUTER JOIN [Tender]
            ON [TenderAssignedCustomEvent].[TenderId] = [Tender].[TenderId]
        LEFT OUTER JOIN [Customer] 
			ON [Tender].[CustomerId] = [Customer].[CustomerId]
WHERE 
        [TenderAssignedCustomEvent].[ShouldBeCompletedDate] IS NOT NULL
    AND
        [Tender].[TenderSuccessor] = 0
    AND
        [Tender].[IsDeleted] = 0
    AND
        [TenderAssignedCustomEvent].[Iscomplete] = 0
	AND
		[TenderAssignedCustomEvent].[AssignType] = 'AssignedCalendarGroup'
	AND
		[TenderAssignedCustomEvent].[VisibleInCalender] = 1";

                // Result sets are read in query order; the first two go to ParseTenderEventRow and
                // the third, which carries group ids, to ParseTenderEventRowForGroup.
                using (var dataReader = command.ExecuteSafeReader())
                {
                    while (dataReader.Read())
                    {
                        ParseTenderEventRow(dataReader);
                    }
                    dataReader.NextResult();

                    while (dataReader.Read())
                    {
                        ParseTenderEventRow(dataReader);
                    }
                    dataReader.NextResult();

                    while (dataReader.Read())
                    {
                        ParseTenderEventRowForGroup(dataReader, userToCalendarGroupList);
                    }
                }
            }

        }

        /// <summary>
        /// Same owner resolution and inclusive day filter as ParseIndentEventRow, but it builds a
        /// "Tender.&lt;full number&gt;.&lt;id&gt;" description and status 2.
        /// </summary>
        private void ParseTenderEventRow(SafeDataReader dr)
        {
            var ownerId = -1L;

            // Column 8 is the CASE result, which must be a 64-bit integer for this cast; when it
            // is empty the tender's AgentId in column 3 is used instead.
            var assignedToId = (long?)dr.GetValue(8);

            if (assignedToId != null)
            {
                ownerId = assignedToId.Value;
            }
            else
            {
                ownerId = dr.GetInt64(3);
            }

            if (!_agendaFillParameter.ShowAgendaForUserIds.Contains(ownerId))
                return;

            var compDate = dr.GetSmartDate("ShouldBeCompletedDate");

            if (compDate.Date > _agendaFillParameter.AgendaEndTime.Date ||
                compDate.Date < _agendaFillParameter.AgendaStartTime.Date)
            {
                return;
            }

            var entry = new AgendaFillData();
            entry.Start = new PODate(compDate.Date);
            entry.AllDay = true;
            entry.Description = string.Format("Tender.{0}.{1}", dr.GetString("TenderNumberFull"),
                dr.GetInt64("TenderId"));
            entry.Subject = string.Format("{0}: {1} {2} ({3})", dr.GetString("CustomerName"), dr.GetString("Name"),
                dr.GetString("Notice"), dr.GetString("TenderNumber"));
            entry.StatusId = 2;
            entry.ResourceId = ownerId;

            _entries.Add(entry);
        }

        /// <summary>
        /// Same group expansion as ParseIndentEventRowForGroup: one status 2 entry for each
        /// requested member of the tender event's calendar group.
        /// </summary>
        private void ParseTenderEventRowForGroup(SafeDataReader dr, UserToCalendarGroupList userToCalendarGroupList)
        {
            var calendarGroupId = dr.GetInt64(8);

            var userIds = userToCalendarGroupList.Where(group => group.CalendarGroupId == calendarGroupId)
                .Select(group => group.UserId);

            foreach (var userId in userIds)
            {
                if (!_agendaFillParameter.ShowAgendaForUserIds.Contains(userId))
                    continue;

                var compDate = dr.GetSmartDate("ShouldBeCompletedDate");

                if (compDate.Date > _agendaFillParameter.AgendaEndTime.Date ||
                    compDate.Date < _agendaFillParameter.AgendaStartTime.Date)
                {
                    // The due date belongs to the row, so an out-of-range date ends the whole row
                    // for every member, not just this one.
                    return;
                }

                var entry = new AgendaFillData();
                entry.Start = new PODate(compDate.Date);
                entry.AllDay = true;
                entry.Description = string.Format("Tender.{0}.{1}", dr.GetString("TenderNumberFull"),
                    dr.GetInt64("TenderId"));
                entry.Subject = string.Format("{0}: {1} {2} ({3})", dr.GetString("CustomerName"), dr.GetString("Name"),
                    dr.GetString("Notice"), dr.GetString("TenderNumber"));
                entry.StatusId = 2;
                entry.ResourceId = userId;

                _entries.Add(entry);
            }
        }
    }
}
