// The tests reach the internal matcher, eLOT reader and SHA header reader directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("001_AddrCode.Tests")]
