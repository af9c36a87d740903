/*
 * Serves cursors and named values from a workbook file path. Every CreateWriter opens a fresh
 * SheetWriter on the path. After the first one, each writer is built from the saved WriterContext,
 * so later writers reuse the first writer's reader and tables instead of creating their own.
 */
namespace App.DataProvider.EvdeFen
{
    sealed class FileValueProvider : ValueProvider
    {
        private readonly string path;
        private WriterContext context;

        public FileValueProvider(string path)
        {
            this.path = path;
            context = null;
        }

        public override RowCursor CreateWriter(string table, WriteOptions options)
        {
            SheetWriter writer;
            if (context == null)
            {
                writer = new SheetWriter(path);
            }
            else
            {
                writer = new SheetWriter(path, context);
            }
            // The context is refreshed from each new writer; when a context was passed in, these
            // are the same tables again.
            context = writer.ToContext();
            writer.SetOptions(options.flags);
            writer.SetBoundsFromText(options.sheetName);
            return ValueProvider.CursorFactory.Create(writer, table, options);
        }

        public override string ReadValue(string name)
        {
            ScalarReader reader;
            if (context == null)
            {
                SheetWriter writer = null;
                // When no context exists yet, a temporary writer is opened only to capture its
                // context. It is released in the finally block even if capturing the context
                // fails.
                try
                {
                    writer = new SheetWriter(path);
                    context = writer.ToContext();
                    reader = context.reader;
                }
                finally
                {
                    if (writer != null)
                    {
                        writer.Release();
                    }
                }
            }
            else
            {
                reader = context.reader;
            }
            return reader.o(name);
        }
    }
}
