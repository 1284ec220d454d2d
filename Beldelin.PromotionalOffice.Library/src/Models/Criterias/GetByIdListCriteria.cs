using System;
using System.Collections.Generic;
using System.Linq;

namespace Beldelin.PromotionalOffice.Library.Models.Criterias
{
    /// <summary>
    /// Used as a criteria for fetching records by Id from database.
    /// </summary>
    [Serializable]
    public class GetByIdListCriteria : POCriteriaBase
    {
        private List<long> _idList;

        /// <summary>
        /// Initializes a new instance of the <see cref="GetByIdListCriteria"/> class.
        /// </summary>
        /// <param name="idList">The id list.</param>
        public GetByIdListCriteria(List<long> idList)
        {
            // The list is stored as passed, not copied, so later changes by the caller are visible
            // here; null is accepted as is.
            _idList = idList;
        }

        /// <summary>
        /// Gets or sets the id list.
        /// </summary>
        /// <value>
        /// The id list.
        /// </value>
        public List<long> IdList
        {
            // Can return null if null was passed to the constructor or assigned.
            get { return _idList; }
            set { _idList = value; }
        }
    }
}
