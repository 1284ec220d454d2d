using System;
using Beldelin.PromotionalOffice.Common;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Helpers
{
    public static class ImportantNoticeHelper
    {
        /// <summary>
        /// Gibt den Namen und das Wichtigkeit des Vorgang für die Liste zurück
        /// </summary>
        /// <param name="fromType">PrimaryReferenceType</param>
        /// <param name="fromId">Id des Vorgang</param>
        /// <returns><see cref="NameAndExternalNotice"/></returns>
        public static NameAndExternalNotice GetNameAndExternalNotice(PrimaryReferenceType fromType, long fromId)
        {
            // Data portal failures are unwrapped so callers see the original business exception.
            try
            {
                GetNameAndExternalNoticeCommand result = DataPortal.Execute(new GetNameAndExternalNoticeCommand(fromType, fromId));
                return result.Result;
            }
            catch (DataPortalException dpe)
            {
                // Rethrowing the inner exception resets its stack trace to this line.
                throw dpe.BusinessException;
            }
        }
    }

    /// <summary>
    /// Infos über den zugehörige Name der Anfrage, Angebot oder Bestellung und dessen ExternalNotice zur Liste der Anfragen, Bestellungen und Angebote
    /// </summary>
    [Serializable]
    public class NameAndExternalNotice
    {
        private string name;
        private string _warning;

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Warnung
        /// </summary>
        public string Warning
        {
            get { return _warning; }
            set { _warning = value; }
        }

        /// <summary>
        /// Primary Referencetype
        /// </summary>
        public PrimaryReferenceType Type { get; set; }
    }

    
}
