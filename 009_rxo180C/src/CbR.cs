namespace rxo180C
{
    internal sealed class CbR
    {
        /// <summary>
        /// Get a Workbook instance.
        /// </summary>
        /// <param name="properties"></param>
        /// <returns></returns>
        public static Cbu u(CWk properties, bool open)
        {
            Cbu book = b(properties, open, false);
            return book;
        }

        public static Cbu b(CWk properties, bool open, bool clear)
        {
            bool clean = (properties == null);

            if (clean)
            {
                throw new Ol("ExcelException", "The ExcelOptions is null.");
            }

            // Locate the document (using cache if possible)
            Cbu document = null;
            CWk localProperties = properties;
            bool open_local = open;

            // Try and locate the workbook by the handle if one is
            // specified ..
            clean = WY.Ac(properties.r) || !handles.ContainsKey(properties.r);

            if (!clean)
            {
                // It is cached
                document = handles.w(properties.r);
            }

            // If the object exists and the test above is
            // true then modify the properties in the entry for this ..
            clean = document == null || ((open || !document.q()) && !clear);

            if (!clean)
            {
                // On replacement the old entry's properties are kept and the old workbook is
                // closed and removed.
                localProperties = document.V();
                document = null;
                N(properties);
            }

            clean = (document != null);

            if (!clean)
            {
                document = P(localProperties, open_local);
            }

            clean = WY.Ac(properties.r);

            // The result is stored under the caller's handle even when the old properties were
            // kept.
            if (!clean)
            {
                // Save as a named handle
                handles.o(localProperties.r, document);
            }

            Cbu result = document;
            return result;
        }

        public static bool j(string key)
        {
            bool cached = (!WY.Ac(key) && handles.ContainsKey(key));
            return cached;
        }

        public static void N(CWk properties)
        {
            // If the requested file is in the cache then
            //  we will use that instead.
            bool inCache = j(properties.r);

            if (!inCache)
            {
                return;
            }

            Cbu document = handles.w(properties.r);

            // Close the document if it is still open
            // so any handles are trashed ..
            bool isOpen = document.F();

            if (isOpen)
            {
                // Closing first saves pending changes and releases the library before the entry is
                // dropped.
                document.S();
            }

            // Get rid of the object because
            // Resources have been released in the call above
            handles.V(properties.r);
        }

        /// <summary>
        /// Creates the workbook without opening it; b() opens it later.
        /// </summary>
        public static Cbu P(CWk properties, bool open)
        {
            // It's not opened, get the self-Open/Close
            Cbu document = new Cbu(properties, open);
            return document;
        }

        /// <summary>
        /// Shared by all callers in the process, keyed by handle; access is not synchronized here.
        /// </summary>
        static NCD<string, Cbu> handles = new NCD<string, Cbu>();
    }
}
