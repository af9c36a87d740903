using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("020_cco170g.Tests")]
