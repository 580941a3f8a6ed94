// Stand-in for the game's Zorro.Core assembly: the plugin names only this namespace, which needs
// one type to exist in a referenced assembly.
namespace Zorro.Core
{
    internal static class NamespaceMarker
    {
    }
}
