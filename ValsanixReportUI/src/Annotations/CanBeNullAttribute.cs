using System;

namespace Valsanix.Report.UI.Annotations
{
    //
    // Summary:
    //     Indicates that the value of the marked element could be null sometimes, so the
    //     check for null is necessary before its usage.
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}
