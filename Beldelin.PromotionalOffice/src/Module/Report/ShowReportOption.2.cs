using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Module.Report
{
    public class ShowReportOption
    {
        /// <summary>
        /// could be a single business entity or a list of business entities
        /// </summary>
        public object DataSource { get; set; }

        /// <summary>
        /// the maintype of the source data
        /// </summary>
        public ReportType ReportType { get; set; }

        /// <summary>
        /// the language of the selected report template
        /// </summary>
        public ReportTargetLanguage ReportTargetLanguage { get; set; }

        /// <summary>
        /// if set, this guid specifies which report should be shown. if no guid is given the user can select a report to view.
        /// </summary>
        public Guid? ReportGuid { get; set; }

        public bool ShowReporterDialogAfterViewerWasClosed { get; set; }

        /// <summary>
        /// exports data source into a list of business entities
        /// </summary>
        public ICollection<object> GetDataSourceEntryList()
        {
            // A null DataSource yields null rather than an empty list, so callers must check for
            // it.
            if (DataSource == null)
            {
                return null;
            }
            else if (DataSource is IEnumerable<object>)
            {
                // Copies the entries into a new list, so adding or removing entries leaves
                // DataSource's own sequence unchanged.
                var list = new List<object>();
                var enumerable = DataSource as IEnumerable<object>;

                foreach (var entry in enumerable)
                {
                    list.Add(entry);
                }

                return list;
            }
            else
            {
                // Anything that is not an IEnumerable<object> becomes a single entry: a List<int>
                // has no covariance to IEnumerable<object>, so it is wrapped whole, as is a
                // string.
                return new List<object> { DataSource };
            }
        }

		/// <summary>
		/// the packid to which the reports should be assigned. reports are assigned to an empty pack when not specified
		/// </summary>
		public long? ReportPackId { get; set; }
	}
}
