// Stand-in for the game's Zorro.Core assembly: the plugin names only this namespace.
namespace Zorro.Core { }
