/*
 * Memberless internal marker attribute; missing-XML-doc warnings are disabled for it.
 */
#pragma warning disable CS1591

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
