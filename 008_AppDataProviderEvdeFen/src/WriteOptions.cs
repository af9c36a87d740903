/*
 * Per-cursor settings: maxRows -1 means no limit, skipRows rows are skipped first, and sheetName
 * carries range text for the SheetWriter bounds.
 */
namespace App.DataProvider.EvdeFen
{
    sealed class WriteOptions
    {
        public string sheetName;
        public int bufferSize = 1024;
        public int maxRows = -1;
        public int skipRows = 0;
        public WriteFlags flags = new WriteFlags();

        public WriteOptions()
        {
        }
    }
}
