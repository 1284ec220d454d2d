/*
 * Collects the filters for an agenda query: the users whose agenda is shown, a time window and
 * flags for each kind of event. AgendaFillData.GetList hands an instance to AgendaFillCommand,
 * which runs through the data portal.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Security;

namespace Beldelin.PromotionalOffice.Library.Models.AgendaManagement
{
    /// <summary>
    /// Marked serializable because it travels with the command through the data portal.
    /// </summary>
    [Serializable]
    public class AgendaFillParameter
    {
        /// <summary>
        /// Starts as an empty list rather than null, but the setter accepts any value, null
        /// included.
        /// </summary>
        private List<long> showAgendaForUserIds = new List<long>();

        public List<long> ShowAgendaForUserIds
        {
            get { return showAgendaForUserIds; }
            set { showAgendaForUserIds = value; }
        }
        public DateTime AgendaStartTime
        {
            get { return agendaStartTime; }
            set { agendaStartTime = value; }
        }
        public DateTime AgendaEndTime
        {
            get { return agendaEndTime; }
            set { agendaEndTime = value; }
        }

        #region Show Data
        #region Public

        /// <summary>
        /// MinValue and MaxValue leave the window unbounded on both sides until a caller narrows
        /// it.
        /// </summary>
        private DateTime agendaStartTime = DateTime.MinValue;
        private DateTime agendaEndTime = DateTime.MaxValue;

        /// <summary>
        /// Every show flag defaults to false, so each event kind is left out until a caller enables
        /// it.
        /// </summary>
        private Boolean showCustomerEvents = false;
        public Boolean ShowCustomerEvents
        {
            get { return showCustomerEvents; }
            set { showCustomerEvents = value; }
        }

        private bool showBirthdays = false;
        public bool ShowBirthdays
        {
            get { return showBirthdays; }
            set { showBirthdays = value; }
        }

        private bool showIndentDeliveryDates = false;
        public bool ShowIndentDeliveryDates
        {
            get { return showIndentDeliveryDates; }
            set { showIndentDeliveryDates = value; }
        }

        private bool showIndentCustomEvents = false;
        public bool ShowIndentCustomEvents
        {
            get { return showIndentCustomEvents; }
            set { showIndentCustomEvents = value; }
        }

        private bool showTenderCustomEvents = false;
        public bool ShowTenderCustomEvents
        {
            get { return showTenderCustomEvents; }
            set { showTenderCustomEvents = value; }
        }

        #endregion
        #endregion //ShowData
    }
}
