using System;

namespace RefitInternalGenerated
{
    // Keeps the Refit clients from being linked away.
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}
