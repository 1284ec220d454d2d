/*
 * Carries one Guid identifier as fetch criteria; the constructor sets it, and the property can
 * change it afterwards.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.Criterias
{
	[Serializable]
	public class GetByGuidCriteria : POCriteriaBase
	{
		private Guid identifier;

		public GetByGuidCriteria(Guid identifier)
		{
			this.Identifier = identifier;
		}

		public Guid Identifier
		{
			get { return this.identifier; }
			set { this.identifier = value; }
		}
	}
}
