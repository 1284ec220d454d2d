/*
 * Distinct collection of ReportType values, merged from the lists held in a dictionary, with a
 * helper that renders them as comma-separated integers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Beldelin.PromotionalOffice.Module.Report
{
	[Serializable]
    public class ReportTypeList : Collection<ReportType>
    {
        private ReportTypeList()
        {
        }

        /// <summary>
        /// Walks every entry and adds each report type not yet present. A type listed under several
        /// keys is therefore kept once, at its first position in the dictionary's enumeration
        /// order. A null dictionary or a null value list throws NullReferenceException.
        /// </summary>
        public ReportTypeList(Dictionary<object, List<ReportType>> dictionary)
        {
            foreach (KeyValuePair<object, List<ReportType>> entry in dictionary)
            {
                foreach (ReportType reportType in entry.Value)
                {
                    if (!Contains(reportType))
                    {
                        Add(reportType);
                    }
                }
            }
        }

        /// <summary>
        /// Appends each value's integer form followed by ", ", then cuts from the last comma. For
        /// example, values 2 and 5 give "2, 5, " and then "2, 5". An empty list has no comma, so
        /// LastIndexOf returns -1 and "" is returned.
        /// </summary>
        public string GetReportTypeString()
        {
            string resultString = string.Empty;
            foreach (ReportType reportType in this)
            {
                resultString += String.Format("{0}, ", (int)reportType);
            }
            int idx = resultString.LastIndexOf(",");
            if (idx >= 0)
                resultString = resultString.Remove(idx);

            return resultString;
        }
    }
}
