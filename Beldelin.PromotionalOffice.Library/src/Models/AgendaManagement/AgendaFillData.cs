/*
 * Carries the data for one agenda entry and loads entry lists by running AgendaFillCommand through
 * the CSLA data portal.
 */
using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.AgendaManagement
{
    /// <summary>
    /// AgendaFillData class including all informations needed by Agenda
    /// </summary>
    [Serializable]
    public class AgendaFillData
    {
        private string description = string.Empty;
        private string subject = string.Empty;
        private long statusId = 0L;
        /// <summary>
        /// Both resource ids start at -1, while StatusId starts at 0.
        /// </summary>
        private long resourceId = -1L;
        private long secondRecourceId = -1L;
        /// <summary>
        /// New entries count as all-day until a caller clears this flag.
        /// </summary>
        private bool allDay = true;
        /// <summary>
        /// Start keeps its type's default value until it is set.
        /// </summary>
        private PODate start;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }
        public long StatusId
        {
            get { return statusId; }
            set { statusId = value; }
        }
        public long ResourceId
        {
            get { return resourceId; }
            set { resourceId = value; }
        }
        public long SecondRecourceId
        {
            get { return secondRecourceId; }
            set { secondRecourceId = value; }
        }
        public bool AllDay
        {
            get { return allDay; }
            set { allDay = value; }
        }
        public PODate Start
        {
            get { return start; }
            set { start = value; }
        }

        /// <summary>
        /// Builds an AgendaFillCommand from the parameter, executes it through the data portal and
        /// returns the list the command put in Result.
        /// </summary>
        public static List<AgendaFillData> GetList(AgendaFillParameter agendaFillParameter)
        {
            try
            {
                var command = DataPortal.Execute(new AgendaFillCommand(agendaFillParameter));
                return command.Result;
            }
            catch (DataPortalException ex)
            {
                // Rethrows the inner business exception, so callers see the original error instead
                // of the data portal wrapper.
                throw ex.BusinessException;
            }
        }
           
    }
}
