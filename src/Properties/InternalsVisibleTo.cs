using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("BadScoutWatcher.Tests")]
