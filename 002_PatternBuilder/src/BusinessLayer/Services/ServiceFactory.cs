namespace PatternBuilder.BusinessLayer.Services
{
    public static class ServiceFactory
    {
        /// <summary>
        /// A new service on every call; nothing is shared or cached.
        /// </summary>
        public static RegexpService CreateRegexpService(bool objectTrackingEnabled)
        {
            return new RegexpService(objectTrackingEnabled);
        }
    }
}
