// Plain stand-in for PostSharp written for this project: the diagnostics attribute the parts carry.
// Nothing is woven; the attribute only marks the method.
using System;

namespace PostSharp.Patterns.Diagnostics
{
    [Flags]
    public enum DebugMethodFeatures
    {
        Log = 1
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
    public sealed class DebugAttribute : Attribute
    {
        public DebugAttribute(DebugMethodFeatures features)
        {
            Features = features;
        }

        public DebugMethodFeatures Features { get; private set; }
    }
}
