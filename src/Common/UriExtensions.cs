using System;

namespace IXVEVO.PdsmqOldManaged.Common
{
    internal static class UriExtensions
    {
        // Compares scheme, host and port, ignoring case.
        // ReSharper disable once InconsistentNaming
        internal static bool RefersToSameServerAs(this Uri instance, Uri other)
        {
            ThrowIf.ParamNull(instance, "instance");
            ThrowIf.ParamNull(other, "other");

            // Paths and queries play no part; differing only in letter case counts as the same.
            return Uri.Compare(instance, other, UriComponents.SchemeAndServer, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
