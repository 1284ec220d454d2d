/*
 * Serializable converter option classes. An abstract base has no members. A person variant holds a
 * UseMainContactPerson flag, true by default, and a ContactPersonId, 0 by default. A customer
 * variant adds nothing to the person variant.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.Report
{
    [Serializable]
	public abstract partial class ConverterOptions
    {
        protected ConverterOptions()
        {
        }

    }

	[Serializable]
    public class PersonConverterOptions : ConverterOptions
    {
		private long contactPersonId;
		private bool useMainContactPerson = true;


        public PersonConverterOptions()
        {
        }

		public bool UseMainContactPerson
		{
			get { return useMainContactPerson; }
			set { useMainContactPerson = value; }
		}

		public long ContactPersonId
        {
            get { return contactPersonId; }
            set { contactPersonId = value; }
        }
    }

    
    [Serializable]
	public class CustomerConverterOptions : PersonConverterOptions
    {
		public CustomerConverterOptions()
        {
        }
    }
}
