[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("021_AssetPaths.Tests")]
