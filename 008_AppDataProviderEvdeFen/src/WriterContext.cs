/*
 * Carries the reader and three tables from SheetWriter.ToContext into another writer's
 * LoadContext, so both writers share them.
 */
namespace App.DataProvider.EvdeFen
{
    class WriterContext
    {
        internal StyleTable styles;
        internal ScalarReader reader;
        internal SharedStringTable sharedStrings;
        internal NumberFormatTable numberFormats;

        public WriterContext()
        {
        }
    }
}
