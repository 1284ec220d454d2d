/*
 * Turns one task row from a data reader into a read-only start screen entry: owner type, id and
 * number, customer and task names, end date, a calendar-group flag and a two-line display text.
 * The owner type is not read from the row; the caller passes it in. It decides whether the group
 * flag is read from the row at all, and it supplies the translation key that begins the text's
 * second line.
 */
using System;
using System.Text;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    using Beldelin.PromotionalOffice.Library.Translation;

    [Serializable]
    public class StartScreenTaskItem : ReadOnlyBase<StartScreenTaskItem>
    {
        private static readonly PropertyInfo<PrimaryReferenceType> TaskOwnerTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.TaskOwnerType);
        public PrimaryReferenceType TaskOwnerType
        {
            get { return GetProperty(TaskOwnerTypeProperty); }
        }

        private static readonly PropertyInfo<long> TaskOwnerIdProperty = RegisterProperty<long>(p => p.TaskOwnerId);
        public long TaskOwnerId
        {
            get { return GetProperty(TaskOwnerIdProperty); }
        }

        private static readonly PropertyInfo<string> TaskOwnerNumberProperty = RegisterProperty<string>(p => p.TaskOwnerNumber);
        public string TaskOwnerNumber
        {
            get { return GetProperty(TaskOwnerNumberProperty); }
        }

        private static readonly PropertyInfo<string> TaskCustomerNameProperty = RegisterProperty<string>(p => p.TaskCustomerName);
        public string TaskCustomerName
        {
            get { return GetProperty(TaskCustomerNameProperty); }
        }

        private static readonly PropertyInfo<string> TaskNameProperty = RegisterProperty<string>(p => p.TaskName);
        public string TaskName
        {
            get { return GetProperty(TaskNameProperty); }
        }

        private static readonly PropertyInfo<PODate> TaskEndDateProperty = RegisterProperty<PODate>(p => p.TaskEndDate);
        public PODate TaskEndDate
        {
            get { return GetProperty(TaskEndDateProperty); }
        }

        private static readonly PropertyInfo<bool> GroupAssignedProperty = RegisterProperty<bool>(p => p.GroupAssigned);
        public bool GroupAssigned
        {
            get { return GetProperty(GroupAssignedProperty); }
        }
        /// <summary>
        /// The reader must already sit on a row. The properties are loaded before ViewText is built
        /// because the text reads TaskCustomerName, TaskName, TaskOwnerType and TaskOwnerNumber
        /// back through their getters.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr, PrimaryReferenceType taskType)
        {
            this.LoadProperty(TaskOwnerTypeProperty, taskType);
            this.LoadProperty(TaskOwnerIdProperty, dr.GetInt64((int)CSLA_TaskToCustomerProjectPosition.ID));
            this.LoadProperty(TaskOwnerNumberProperty, dr.GetString((int)CSLA_TaskToCustomerProjectPosition.OwnerNumber));
            this.LoadProperty(TaskCustomerNameProperty, dr.GetString((int)CSLA_TaskToCustomerProjectPosition.CustomerName));
            this.LoadProperty(TaskNameProperty, dr.GetString((int)CSLA_TaskToCustomerProjectPosition.TaskName));
            this.LoadProperty(TaskEndDateProperty, dr.GetPODate((int)CSLA_TaskToCustomerProjectPosition.TaskEndDate));

            // The TaskState column is read only for Activity and Combined owner types; for every
            // other type GroupAssigned keeps its default of false.
            var combined = taskType.Equals(PrimaryReferenceType.Activity) || taskType.Equals(PrimaryReferenceType.Combined);
            if (combined)
            {
                // Exact, case-sensitive comparison: any other state, including a DBNull column
                // that SafeDataReader reads as an empty string, gives false.
                LoadProperty(GroupAssignedProperty, dr.GetString((int)CSLA_TaskToCustomerProjectPosition.TaskState) == "AssignedCalendarGroup");
            }

            // Example: customer name North, task name Call, owner type Activity and owner number
            // 1042 give a first line of North(Call) and a second line of the translated Activity
            // text, then " - 1042".
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}({1})", this.TaskCustomerName, this.TaskName);
            sb.AppendLine();
            // The owner type's enum member name is the translation key, so renaming an enum member
            // changes which language string is looked up.
            sb.AppendFormat("{0} - {1}", TranslatorClass.GetLanguageString(TaskOwnerType.ToString()), TaskOwnerNumber);
            
            ViewText = sb.ToString();
        }
        /// <summary>
        /// Filled only at the end of Child_Fetch and held outside CSLA's registered properties; it
        /// stays null until a fetch has run.
        /// </summary>
        public string ViewText { get; private set; }

        public static StartScreenTaskItem Fetch(SafeDataReader dr, PrimaryReferenceType taskType)
        {
            return DataPortal.FetchChild<StartScreenTaskItem>(dr, taskType);
        }
    }
}
