/*
 * Builds a DataTable for a status overview, with one row per open indent and one column per custom
 * event shown for the given category. DataPortal_Execute first adds the fixed indent columns. It
 * then orders the custom events by SortNumber and adds one column per distinct cleaned event name,
 * typed either as a single StateOverViewDetailItem or as a StateOverViewDetailList.
 * LoadIndentsWithEvents then reads one database row per indent event and fills both the indent
 * fields and the matching event cell. GetColumnName must map names the same way in both steps,
 * because the cleaned name is the only link between an event definition and a query row.
 */
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.Lists;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
    [Serializable()]
    public class CreateIndentOverviewWithStatusCommand : CommandBase<CreateIndentOverviewWithStatusCommand>
    {
        public CreateIndentOverviewWithStatusCommand(int? categorieId)
        {
            _categorieId = categorieId;
        }
        /// <summary>
        /// A null value means no category filter: it is passed to ShownOnCategorieId as is, and the
        /// SQL category condition is left out.
        /// </summary>
        private readonly int? _categorieId;

        /// <summary>
        /// Null until DataPortal_Execute has run; after that it holds the fixed columns, the event
        /// columns and the loaded rows.
        /// </summary>
        public DataTable Result
        {
            get { return dataTable; }
        }
        private DataTable dataTable;


        protected override void DataPortal_Execute()
        {
            dataTable = new DataTable("MeineTable");
            // IndentId is made the primary key so that LoadIndentsWithEvents can find the row of
            // an indent already seen with Rows.Find, instead of adding one row per event.
            var indentId = dataTable.Columns.Add("IndentId");
            // Primärschlüssel setzen
            dataTable.PrimaryKey = new[] { indentId };
            dataTable.Columns.Add("IndentNumberPrefix");
            dataTable.Columns.Add("IndentNumber", typeof(Int64));
            dataTable.Columns.Add("IndentNumberSuffix");
            dataTable.Columns.Add("CustomerName");
            dataTable.Columns.Add("AgentFullName");
            dataTable.Columns.Add("AdministrativUser", typeof(Int64));
            dataTable.Columns.Add("CustomerText");
            dataTable.Columns.Add("JobReference");
            dataTable.Columns.Add("IndentDeliveredPositionStateId");
            dataTable.Columns.Add("WishDeliveryDate", typeof(DateTime));
            dataTable.Columns.Add("IndentCreatorId", typeof(Int64));
            dataTable.Columns.Add("IndentAgentId", typeof(Int64));
            dataTable.Columns.Add("IndentAdministrativeUserId", typeof(Int64));
            dataTable.Columns.Add("IndentDateInsert", typeof(DateTime));
            dataTable.Columns.Add("IndentUpdateTime", typeof(DateTime));
            dataTable.Columns.Add("CustomerAgentUserId", typeof(Int64));

            // Set only from events flagged as current, so it stays DBNull for indents without a
            // current event.
            dataTable.Columns.Add("CurrentActionAssignedUserId", typeof (Int64));

            var customEvents = IndentCustomEventList.GetList();
            // Customeventlist kann mit gleicher SortNumber unterscheidliche events zurückliefern. (Beispiel: Ablegeort)
            var customEventLIstDictionary = new SortedList<long, IndentCustomEvent>();
            foreach (IndentCustomEvent customeEvent in customEvents)
            {
                // Events that are not shown for the category get no column; their query rows are
                // skipped later because the column lookup finds nothing.
                if (customeEvent.ShownOnCategorieId(_categorieId))
                {
                    if (customEventLIstDictionary.ContainsKey(customeEvent.SortNumber))
                    {
                        // Eigentlich müsste die Anzahl der Events bekannt sein, entsprechend kann nur
                        // noch vorne angearbeitet werden, zudem sind min. 2 vorhanden.
                        var minIndex = customEventLIstDictionary.Keys[0] <= -1 ? (customEventLIstDictionary.Keys[0]-1): -1;
                        // The key is -1 when every existing key is 0 or above, and otherwise one
                        // below the smallest key, so it lies below all keys and the duplicate
                        // sorts ahead of every event added so far. Example: with keys {3, 5}, a
                        // second event with SortNumber 5 gets key -1; a third gets -2.
                        customEventLIstDictionary.Add(minIndex, customeEvent);
                    }
                    else
                    {
                        customEventLIstDictionary.Add(customeEvent.SortNumber, customeEvent);
                    }
                }
            }
            // Die Customevents sortiert in die Tabelle legen.
            foreach (var customEvent in customEventLIstDictionary)
            {
                // Events whose cleaned names coincide share one column: the first one in key order
                // sets the caption and type, and query rows of the later ones land in that same
                // column.
                if (!dataTable.Columns.Contains(GetColumnName(customEvent.Value.Name)))
                {
                    DataColumn columnEventDate = dataTable.Columns.Add(GetColumnName(customEvent.Value.Name));
                    // The caption keeps the original event name for display, since the column name
                    // has punctuation, spaces and leading digits removed.
                    columnEventDate.Caption = customEvent.Value.Name;
                    // Unique events hold one item per indent; any other type collects several
                    // items in a list, for example one per indent position.
                    if (customEvent.Value.CustomEventType == Beldelin.PromotionalOffice.Library.Models.Common.CustomEventTypeEnum.Unique)
                    {
                        columnEventDate.DataType = typeof (StateOverViewDetailItem);
                    }
                    else
                    {
                      columnEventDate.DataType = typeof(StateOverViewDetailList);
                    }               
                }
            }

            // Laden der Aufträge und Formatierung in den dataTableToFill
            LoadIndentsWithEvents(dataTable);
        }

        /// <summary>
        /// Fills the prepared table from one query whose rows are individual indent events. The
        /// agent names are loaded once before the loop so that each row's agent lookup runs in
        /// memory.
        /// </summary>
        private void LoadIndentsWithEvents(DataTable table)
        {
            AgentList agentFullNames = AgentList.GetList(UserListMode.FullNames);
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
            {
                using (Devart.Data.SqlServer.SqlCommand command = cm.Connection.CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    #region Query
                    // Returns one row per assigned custom event of each indent that is not
                    // deleted, not closed and has IndentSuccessor 0, limited to events that are
                    // complete or have a due date. The ordinals 0 to 26 read below follow this
                    // column order, with Indent.AgentId at both 5 and 19.
                    command.CommandText = @"
SELECT
	[Indent].[IndentId],
	[Indent].[IndentNumberPrefix],
	[Indent].[IndentNumber],
	[Indent].[IndentNumberSuffix],
	[Indent].[CustomerName],
	[Indent].[AgentId],
	[Customer].[AdministrativUserId],
	[Indent].[CustomerText],
	[Indent].[JobReference],
	[Indent].[WishDeliveryDate],
	[IndentAssignedCustomEvent].[Name],
	[IndentAssignedCustomEvent].[IsComplete],
	[IndentAssignedCustomEvent].[Notice],
	[IndentAssignedCustomEvent].[IsCurrent],
	[IndentAssignedCustomEvent].[ShouldBeCompletedDate],
	[IndentAssignedCustomEvent].[IndentPositionId],
	[IndentPosition].[MyArticleNumber],
	[Indent].[IndentDeliveredPositionStateId],
	[Indent].[CreatorId],
	[Indent].[AgentId],
	[Indent].[IndentAdministrativeUserId],
	[Indent].[DateInsert],
	[Indent].[UpdateTime],
	[Customer].[AgentUserId],
	[IndentAssignedCustomEvent].[AssignType],
	[IndentAssignedCustomEvent].[DirectAssignedUserId],
	[IndentAssignedCustomEvent].[DirectAssignedCalendarGroupId]
	
FROM
	[Indent] WITH(NOLOCK)
	INNER JOIN [Customer] WITH(NOLOCK) ON [Indent].[CustomerId] = [Customer].[CustomerId]
	INNER JOIN [IndentAssignedCustomEvent] ON [Indent].[IndentId] = [IndentAssignedCustomEvent].[IndentId]
	LEFT OUTER JOIN [IndentPosition] ON [IndentAssignedCustomEvent].[IndentPositionId] = [IndentPosition].[IndentPositionId]
WHERE 
		[Indent].[IsDeleted] = 0
	AND
		[Indent].[IndentSuccessor] = 0
	AND
		[Indent].[IsClosed] = 0
	AND
		(
			[IndentAssignedCustomEvent].[IsComplete] = 1 OR [IndentAssignedCustomEvent].[ShouldBeCompletedDate] IS NOT NULL
		)";
                    #endregion
                    // The category condition is appended after the closing parenthesis, so it is
                    // combined with AND with the whole WHERE clause.
                    if (_categorieId != null)
                    {
                      command.CommandText += @"
	AND
		[Indent].[IndentCategoriesId] = @IndentCategorieId";
                      command.Parameters.Add("IndentCategorieId", Devart.Data.SqlServer.SqlType.Int).Value = _categorieId.Value;
                    }
                    using (var dataReader = command.ExecuteSafeReader())
                    {
                        while (dataReader.Read())
                        {
                            #region DataReader auslesen
                            var indentId = dataReader.GetInt64(0);
                            // For an indent already met in an earlier event row, Find returns its
                            // existing row; the indent fields are read only from the first row of
                            // each indent.
                            var newRow = table.Rows.Find(indentId);
                            if (newRow == null)
                            {
                                newRow = table.NewRow();
                                // IndentId
                                newRow["IndentId"] = indentId;
                                // IndentNumberPrefix
                                newRow["IndentNumberPrefix"] = dataReader.GetString(1);
                                // IndentNumber
                                newRow["IndentNumber"] = dataReader.GetInt64(2);
                                // IndentNumberSuffix
                                newRow["IndentNumberSuffix"] = dataReader.GetString(3);
                                // CustomerName
                                newRow["CustomerName"] = dataReader.GetString(4);
                                // AgentId
                                var agendId = dataReader.GetInt64(5);
                                // An agent id that is not in the preloaded list gives an empty
                                // name rather than an exception.
                                var agentInfo = agentFullNames.SingleOrDefault(c => c.UserId == agendId);
                                newRow["AgentFullName"] = agentInfo != null ? agentInfo.UserName : string.Empty;
                                // AdministrativUserId
                                var administrativUserId = (long?)dataReader.GetValue(6);
                                // A missing customer administrative user becomes DBNull, which the
                                // CustomerAdministrativUser case further down then copies as is.
                                newRow["AdministrativUser"] = administrativUserId.HasValue
                                    ? (object)administrativUserId.Value
                                    : DBNull.Value;
                                // CustomerText
                                newRow["CustomerText"] = dataReader.GetString(7);
                                // JobReferences
                                newRow["JobReference"] = dataReader.GetString(8);
                                // WishDeliveryDate
                                var wishDevliveryDate = dataReader.GetPODate(9);
                                // An empty date is stored as DBNull so the DateTime column shows
                                // no value.
                                newRow["WishDeliveryDate"] = !wishDevliveryDate.IsEmpty ? (object)wishDevliveryDate : DBNull.Value;
                                // 17 Indent[IndentDeliveredPositionStateId]
                                newRow["IndentDeliveredPositionStateId"] = dataReader.GetInt32(17);
                                // 18 Indent[CreatorId]
                                newRow["IndentCreatorId"] = dataReader.GetInt64(18);
                                // 19 Indent[AgentId]
                                newRow["IndentAgentId"] = dataReader.GetInt64(19);
                                // 20 Indent[IndentAdministrativeUserId]
                                newRow["IndentAdministrativeUserId"] = dataReader.GetInt64(20);
                                // 21 Indent[DateInsert]
                                newRow["IndentDateInsert"] = dataReader.GetPODate(21);
                                // 22 Indent[UpdateTime]
                                newRow["IndentUpdateTime"] = dataReader.GetPODate(22);
                                // Customer AgentUserId
                                newRow["CustomerAgentUserId"] = dataReader.GetInt64(23);

                                table.Rows.Add(newRow);
                            }


                            // The event name is cleaned with the same GetColumnName used to create
                            // the columns. The column indexer returns null for an unknown name,
                            // and such rows are skipped entirely, including the current-assignee
                            // step.
                            var affectedCelle = table.Columns[GetColumnName(dataReader.GetString(10))];
                            if (affectedCelle != null)
                            {
                                var isComplete = dataReader.GetBoolean(11);
                                var notice = dataReader.GetString(12);
                                var isCurrent = dataReader.GetBoolean(13);
                                // The ordinals point at DirectAssignedUserId (25), AssignType (24)
                                // and DirectAssignedCalendarGroupId (26), passed in that order.
                                var eventAssignee = EventAssigneeFactory.Create(dataReader, 25, 24, 26);
                                StateOverViewDetailItem stateOverViewDetailItem = null;
                                // Completed events get DateTime.MinValue instead of a date;
                                // StateOverViewDetailList skips MinValue items in GetFirstItem and
                                // counts them in IsPartly.
                                if (isComplete)
                                {
                                    stateOverViewDetailItem = new StateOverViewDetailItem(DateTime.MinValue, notice, isCurrent, eventAssignee);
                                }
                                else
                                {
                                    var shouldBeCompletedDate = dataReader.GetPODate(14);
                                    // An open event whose due date reads as empty produces no
                                    // item, and its cell stays unchanged.
                                    if (!shouldBeCompletedDate.IsEmpty)
                                    {
                                        stateOverViewDetailItem = new StateOverViewDetailItem(shouldBeCompletedDate.Date, notice, isCurrent, eventAssignee);   
                                    }

                                }
                                if (stateOverViewDetailItem != null)
                                {
                                // Items linked to a position get their article number and are
                                // appended only to list-typed columns; in a single-item column
                                // they are not stored. Items without a position are stored only in
                                // single-item columns.
                                var indentPositionId = (long?)dataReader.GetValue(15);
                                if (indentPositionId != null)
                                {
                                    stateOverViewDetailItem.MyArticleNumber = dataReader.GetString(16);
                                    // The list is created on the first position-linked item of
                                    // this indent, because new rows start with DBNull in every
                                    // event column.
                                    if (affectedCelle.DataType == typeof(StateOverViewDetailList) && newRow[affectedCelle] == DBNull.Value)
                                    {
                                        newRow[affectedCelle] = new StateOverViewDetailList();
                                    }
                                    if (affectedCelle.DataType == typeof(StateOverViewDetailList))
                                    {
                                        var liste = (StateOverViewDetailList) newRow[affectedCelle];
                                        liste.Add(stateOverViewDetailItem);
                                    }
                                }
                                else if (affectedCelle.DataType == typeof (StateOverViewDetailItem))
                                {
                                    // A later event row for the same indent and column overwrites
                                    // the earlier item.
                                    newRow[affectedCelle] = stateOverViewDetailItem;
                                }
                                }

                                // IndentAssignedCustomEvent[AssignType]
                                if (isCurrent)
                                {
                                    // Runs for every current event, even when no item was built.
                                    // The assignee is resolved to a user id, mostly by copying
                                    // another column of the row; the customer administrative case
                                    // may copy DBNull. Assign types not listed leave the value
                                    // unchanged, and a later current event of the same indent
                                    // overwrites it.
                                    switch (eventAssignee.AssignType)
                                    {
                                        case EventAssignTypeEnum.AssignedUser:
                                            newRow["CurrentActionAssignedUserId"] = eventAssignee.UserId.Value;
                                            break;
                                        case EventAssignTypeEnum.TargetAgent:
                                            newRow["CurrentActionAssignedUserId"] = newRow["IndentAgentId"];
                                            break;
                                        case EventAssignTypeEnum.CustomerAgent:
                                            newRow["CurrentActionAssignedUserId"] = newRow["CustomerAgentUserId"];
                                            break;
                                        case EventAssignTypeEnum.CustomerAdministrativUser:
                                            newRow["CurrentActionAssignedUserId"] = newRow["AdministrativUser"];
                                            break;
                                        case EventAssignTypeEnum.TargetCreator:
                                            newRow["CurrentActionAssignedUserId"] = newRow["IndentCreatorId"];
                                            break;
                                        case EventAssignTypeEnum.TargetAdministrativeUser:
                                            newRow["CurrentActionAssignedUserId"] = newRow["IndentAdministrativeUserId"];
                                            break;

                                    }  
                                }
                            }
                            #endregion
                        }
                    }

                }

            }
        }


        /// <summary>
        /// Removes every run of the listed punctuation and space characters, then strips leading
        /// digits, so that event names become column names. Example: "1. Proof (digital)" becomes
        /// "1Proofdigital" and then "Proofdigital".
        /// </summary>
        private static string GetColumnName(string name)
        {

            var customEventName = Regex.Replace(name, @"[\\\-\(\);/:\""\*\?<>\ \.\+§$%&!'´`]+", string.Empty, RegexOptions.Multiline);
            // \A anchors to the start of the whole string, so only digits at the very beginning
            // are removed, even with Multiline set.
            return Regex.Replace(customEventName, @"\A[0-9]+", string.Empty, RegexOptions.Multiline);
        }
    }
}
