[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("rxo180C")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("015_AppMarkup.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("009_rxo180C.Tests")]
