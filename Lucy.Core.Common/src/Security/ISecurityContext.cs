/*
 * Read access to the current principal; ISecurityManager extends it.
 */
namespace Lucy.Core.Common.Security
{
    public interface ISecurityContext
    {
        LucyPrincipal User { get; }
    }
}
