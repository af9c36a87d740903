using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("008_AppDataProviderEvdeFen.Tests")]
[assembly: InternalsVisibleTo("rxo180C")]
