/*
 * Wraps one workbook with a lazily created CWu library, an open/closed and dirty state, and a
 * cache of CbI sheet maps keyed by the WY.Ak form of the sheet name. Callers open it with b(), get
 * sheet maps with w or q, mark changes with a(true) or flush with P, and close it with S(), which
 * saves a dirty workbook before releasing the library. The methods that use the library call
 * EnsureLibrary first, while P and C do nothing while it is null.
 */
namespace rxo180C
{
    internal class Cbu
    {
        private CWu library;
        private CWk properties;
        private bool isOpen;
        private bool isDirty;
        private bool cacheLookup;
        private NCD<string, CbI> maps = new NCD<string, CbI>();

        public Cbu(CWk properties, bool verdon)
        {
            this.properties = properties;
            isDirty = false;
            // The constructor flag picks which library EnsureLibrary builds, and q() also reports
            // it.
            cacheLookup = verdon;
        }

        public void b()
        {
            EnsureLibrary();
            bool open = isOpen;

            if (open)
            {
                // b() is idempotent: a second call while the workbook is open returns before Rv()
                // runs again.
                return;
            }

            isOpen = true;
            library.Rv();
        }

        public void S()
        {
            EnsureLibrary();
            bool open = isOpen;

            if (!open)
            {
                return;
            }

            open = isDirty;

            if (open)
            {
                // A dirty workbook is written with P(true) before the library is closed. The map
                // cache is emptied so that a reopen builds fresh sheet maps.
                P(true);
            }

            isOpen = false;
            maps.Clear();
            library.Rz();
        }

        public void P(bool update)
        {
            bool null_check = (library == null);

            if (!null_check)
            {
                library.Ry(update);
            }
        }

        public CWk V()
        {
            CWk result = properties;
            return result;
        }

        public bool q()
        {
            bool cacheLookupEnabled = cacheLookup;
            return cacheLookupEnabled;
        }

        public bool F()
        {
            bool open = isOpen;
            return open;
        }

        public void a(bool dirty)
        {
            isDirty = dirty;
            // A change moves the sheet's used range, so the cached sheet maps are built again.
            maps.Clear();
        }

        public CbI w(string name)
        {
            EnsureLibrary();

            CbI map;
            // The cache key is the WY.Ak form of the name, while the validation below compares the
            // name as given against the sheet list.
            string key = WY.Ak(name);

            // Handle the case where we actually specify
            // a sheetname that doesn't exist
            string[] sheets = j();

            if (sheets != null)
            {
                int found = -1;

                for (int i = 0; i < sheets.Length; i++)
                {
                    if (WY.MM(name, sheets[i]))
                    {
                        found = i;
                    }
                }

                // A name that matches no sheet fails here. If the library returns no sheet list,
                // the check is skipped.
                if (found == -1)
                {
                    throw CWV.E("ExcelException", "Sheet is invalid: {0}", name);
                }
            }

            bool isPresent = maps.ContainsKey(key);

            if (isPresent)
            {
                map = maps.w(key);
            }
            else
            {
                map = new CbI(key, library, properties, false);
                maps.o(key, map);
            }

            CbI result = map;
            return result;
        }

        public CbI q(string name)
        {
            EnsureLibrary();

            string key = WY.Ak(name);

            library.RH(name);

            // Unlike w, this always builds a new map and replaces any cached one. It is created
            // with refresh true, so its Define does not call sJ to reset the library after
            // RH(name).
            CbI map = new CbI(key, library, properties, true);
            maps.o(key, map);

            CbI range = map;
            return range;

        }

        public string G(string value)
        {
            EnsureLibrary();

            string workbook = library.Rz(value);
            return workbook;
        }

        public string[] j()
        {
            EnsureLibrary();

            // Return the sheet names
            string[] names = library.sJ();
            return names;
        }

        public NCD<string, string> a()
        {
            EnsureLibrary();

            NCD<string, string> spreadsheetDefinedNames = library.sc();
            return spreadsheetDefinedNames;
        }

        public void C()
        {
            bool null_check = (library == null);

            if (!null_check)
            {
                library.sA();
            }
        }

        private void EnsureLibrary()
        {
            // If pre-existing return immediately
            bool isNew = (library == null);

            if (!isNew)
            {
                return;
            }

            // A true constructor flag selects CWJ over OeD; false selects CWS over Oel.
            bool dirty = cacheLookup;

            if (dirty)
            {
                library = new CWJ(new OeD(), properties);
            }
            else
            {
                library = new CWS(new Oel(), properties);
            }
        }
    }
}
