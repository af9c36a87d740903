using System.Runtime.CompilerServices;

// The tests run the registered operations (the handle-based reader) directly.
[assembly: InternalsVisibleTo("017_JsonOperations.Tests")]
