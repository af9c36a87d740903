namespace QuaneVan
{
    // THIS INFORMATION IS REQUIRED TO READ THE Datatable from summary reports
    // ReSharper disable InconsistentNaming
    public enum SummaryReportFields1
    {
        /// <summary>
        /// Column names in the summary DataTable; the order matters because validation checks only
        /// the first Count+2 names.
        /// </summary>
        DataSourceName,
        TotalRecords,
        RecordsA,
        RecordsB,
        RecordsC,
        PercentA,
        PercentB,
        PercentC,
        CountABC
    }
}
