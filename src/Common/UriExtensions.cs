using System;

namespace IXVEVO.PdsmqOldManaged.Common
{
    internal static class UriExtensions
    {
        // Compares the full URIs, ignoring case.
        // ReSharper disable once InconsistentNaming
        internal static bool RefersToSameServerAs(this Uri instance, Uri other)
        {
            ThrowIf.ParamNull(instance, "instance");
            ThrowIf.ParamNull(other, "other");

            // Compares whole URI strings, so paths and queries must match too; differing only in
            // letter case counts as the same.
            return string.Equals(instance.ToString(), other.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
