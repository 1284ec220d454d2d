using System;

namespace Beldelin.PromotionalOffice.Module.PostSharp
{
    /// <summary>
    /// Marks a property whose value is always written to the log when its object is logged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AlwaysLogAttribute : Attribute
    {
    }
}
