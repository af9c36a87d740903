/*
 * Serves every cursor from one SheetWriter, built on the stream when the provider is created.
 * CreateWriter reconfigures that shared writer and always returns a StreamingRowCursor, so named
 * ranges are not resolved here. ReadValue asks the writer's reader.
 */
namespace App.DataProvider.EvdeFen
{
    sealed class StreamValueProvider : ValueProvider
    {
        private readonly StreamSource source;
        private readonly SheetWriter writer;

        public StreamValueProvider(StreamSource source)
        {
            this.source = source;
            writer = new SheetWriter(this.source);
        }

        public override RowCursor CreateWriter(string table, WriteOptions options)
        {
            writer.SetOptions(options.flags);
            writer.SetBoundsFromText(options.sheetName);
            return new StreamingRowCursor(table, options, writer);
        }

        public override string ReadValue(string name)
        {
            WriterContext context = writer.ToContext();
            return context.reader.o(name);
        }
    }
}
