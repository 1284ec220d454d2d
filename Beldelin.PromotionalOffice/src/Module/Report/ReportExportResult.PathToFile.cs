/*
 * Adds an error flag and an output file path to the report export result.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.Report
{
    public partial class ReportExportResult
    {
        /// <summary>
        /// Chains to this() first, so the parameterless constructor runs before Error is set;
        /// PathToFile stays null here.
        /// </summary>
        public ReportExportResult(Boolean error) : this()
        {
            Error = error;
        }

        /// <summary>
        /// Same chain as above, also storing the path of the written file.
        /// </summary>
        public ReportExportResult(Boolean error, String pathToFile) : this()
        {
            Error = error;
            PathToFile = pathToFile;
        }

        public Boolean Error{ get; set; }
        public String PathToFile{ get; set; }
    }
}
