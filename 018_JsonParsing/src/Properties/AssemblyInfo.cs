using System.Runtime.CompilerServices;

// The library's types are internal; its tests reach them directly.
[assembly: InternalsVisibleTo("018_JsonParsing.Tests")]
