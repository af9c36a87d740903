using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("013_dcp170D.Tests")]
