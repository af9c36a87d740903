// The engine connection class that EvdeFen.Sql.DbConnection creates for ExcelConnection.
[assembly: EvdeFen.Sql.DataConnectionType(typeof(rxo180C.ul))]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("009_rxo180C.Tests")]
