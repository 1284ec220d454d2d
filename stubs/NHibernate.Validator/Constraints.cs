// Plain stand-in for NHibernate.Validator written for this project: the constraint attributes the
// management model carries. They only describe the properties; nothing here validates.
using System;

namespace NHibernate.Validator.Constraints
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class NotNullAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class NotNullNotEmptyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class LengthAttribute : Attribute
    {
        public int Max { get; set; }
    }
}
