namespace QuaneVan
{
    /// <summary>
    ///     The circle of one data source, named in the legend below the plot.
    /// </summary>
    public class DataCircle : Circle
    {
        /// <summary>
        /// The label shown in the legend for this circle.
        /// </summary>
        public string DataSourceName { get; set; }
    }
}
