using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Module.Report;
namespace Beldelin.PromotionalOffice.Module.Report{
    /// <summary>
    /// Used to define the report type and the data to use with the report
    /// </summary>
    public class ShowReportOption
    {
        private readonly IList reportData;

        /// <summary>
        /// DO NOT USE THIS CTOR, FOR DEBUG REPORT ONLY!
        /// </summary>
        /// <param name="reportData"></param>
        /// <param name="reportTargetLanguage"></param>
        private ShowReportOption(IList reportData, ReportTargetLanguage reportTargetLanguage)
        {
            // Checked here because GetReportTypesFromReportData enumerates the list straight away.
            Guard.IsNotNull(reportData, "reportData");

            this.ReportTargetLanguage = reportTargetLanguage;
            // Only items whose runtime type carries ReportTypeAttribute get an entry, so items
            // without the attribute contribute no report type.
            this.ReportTypes = this.GetReportTypesFromReportData(reportData);
            this.reportData = reportData;
        }

        /// <summary>
        /// forces the use of the given report type
        /// </summary>
        /// <param name="reportData"></param>
        /// <param name="reportTargetLanguage"></param>
        /// <param name="forcedReportType"></param>
        private ShowReportOption(IList reportData, ReportTargetLanguage reportTargetLanguage, ReportType forcedReportType)
        {
            this.ReportTargetLanguage = reportTargetLanguage;
            this.reportData = reportData;
            // The one mapping entry is keyed on the whole list rather than on each item, so every
            // item shares the single forced type. No attribute lookup happens here.
            Dictionary<object, List<ReportType>> reportIdToReportTypeMapping = new Dictionary<object, List<ReportType>>();
            List<ReportType> reportTypeData = new List<ReportType>();
            reportTypeData.Add(forcedReportType);
            reportIdToReportTypeMapping.Add(reportData, reportTypeData);

            this.ReportTypes = new ReportTypeList(reportIdToReportTypeMapping);
        }

        public ReportTypeList ReportTypes { get; private set; }

        public ReportTargetLanguage ReportTargetLanguage { get; private set; }

        public IList ReportData
        {
            get { return this.reportData; }
        }
        /// <summary>
        /// Defines the Report ID to be Loaded from the DB. If this isn't set, the ReportTarget is searched in the list and teh standardreport with 
        /// this target type will be loaded
        /// </summary>
        public Guid? DefinedPromotionalOfficeReportId { get; set; }

        #region "Create Show Report Params"
        public static ShowReportOption CreateShowReportParams(object reportData)
        {
            return CreateShowReportParams(reportData, ReportTargetLanguage.Automatic);
        }

        public static ShowReportOption CreateShowReportParams(object reportData, ReportType forceReportType)
        {
            return CreateShowReportParams(reportData, forceReportType, ReportTargetLanguage.Automatic);
        }

        /// <summary>
        /// forceReportType will cause to use only the given ReportType, as soon as more specific reports are impletmented, 
        /// this will have to be changed to use a list of ReportTypes for a specific report type
        /// </summary>
        /// <param name="reportData"></param>
        /// <param name="forceReportType"></param>
        /// <returns></returns>
        public static ShowReportOption CreateShowReportParams(object reportData, ReportType forceReportType, ReportTargetLanguage reportTargetLanguage)
        {
            return new ShowReportOption(ConvertReportData(reportData), reportTargetLanguage, forceReportType);
        }

        public static ShowReportOption CreateShowReportParams(object reportData, ReportTargetLanguage reportTargetLanguage)
        {
            return new ShowReportOption(ConvertReportData(reportData), reportTargetLanguage);
        }

        private static IList ConvertReportData(object reportData)
        {
            Guard.IsNotNull(reportData, "reportData");

            // A list is used as it stands, not copied, so later changes to the caller's list show
            // up in ReportData.
            if (reportData is IList)
                return (IList)reportData;

            IList list = new ArrayList();
            // A single object is wrapped in a one-element list. When it is ICloneable, the list
            // holds the result of Clone rather than the caller's instance.
            if (reportData is ICloneable)
            {
                list.Add(((ICloneable)reportData).Clone());
            }
            else
                list.Add(reportData);
            return list;
        }
        #endregion

        private ReportTypeList GetReportTypesFromReportData(IList list)
        {
            var reportIdToReportTypeMapping = new Dictionary<object, List<ReportType>>();

            foreach (object item in list)
            {
                // Items must not be null, since GetType on a null item throws.
                Type type = item.GetType();
                // Passing true also collects ReportTypeAttribute declared on base classes.
                var attributes = (ReportTypeAttribute[])type.GetCustomAttributes(typeof(ReportTypeAttribute), true);
                foreach (ReportTypeAttribute attribute in attributes)
                {
                    // Items are keyed by Equals/GetHashCode. An item occurring twice shares one
                    // entry, and its types are added again for each occurrence.
                    if (!reportIdToReportTypeMapping.ContainsKey(item))
                    {
                        reportIdToReportTypeMapping.Add(item, new List<ReportType>());
                    }
                    reportIdToReportTypeMapping[item].Add(attribute.ReportType);
                }
            }

            return new ReportTypeList(reportIdToReportTypeMapping);
        }
    }
}
