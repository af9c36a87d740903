using System;

namespace App.DataProvider.EvdeFen
{
    /// <summary>
    /// Holds entries decoded from Source by Load; WriteEntryPath then fills Output, Renderer and
    /// Path from the entry whose Number matches.
    /// </summary>
    internal sealed class EntryLoader
    {
        public int Version = 0;

        public int Id = 0;

        public EntryList Entries = new EntryList();

        public DataStore Source = new DataStore();

        public DataStore Output = new DataStore();

        public DataStore Renderer = new DataStore();

        public DataStore Path = new DataStore();

        public void Load()
        {
            // Source is inflated as a whole before reading, so the header and the entries all come
            // from the decompressed bytes.
            ByteReader reader = new ByteReader(Inflater.Inflate(Source.ToArray()));

            Version = reader.ReadInt32();
            // Id is read before the loop because each entry's Read is given it.
            Id = reader.ReadInt32();

            // Entries are read until no bytes remain.
            while (reader.Remaining() > 0)
            {
                Entry entry = new Entry();
                entry.Read(Id, reader);

                Entries.Add(entry);
            }
        }

        public void WriteEntryPath(int n)
        {
            int i, j;
            Entry entry;

            // An empty Source leaves Output, Renderer and Path unchanged, as does a Number with no
            // match.
            if (Source.Length() > 0)
            {
                for (i = 0; i < Entries.Count(); i++)
                {
                    entry = (Entry)Entries.Get(i);

                    // Only the first entry with a matching Number is used, because of the break.
                    if (n == entry.Number)
                    {
                        Output.Set(entry.Name.Data(), entry.Name.Length());

                        Renderer.Assign(entry.Style);
                        Path.Clear();

                        for (j = 0; j < entry.PartCount; j++)
                        {
                            // The separator goes only between parts, so parts a, b, c give
                            // "a/b/c".
                            if (j != 0)
                                Path.Append("/");

                            Path.Append(entry.Parts.Get(j));
                        }

                        break;
                    }
                }
            }
        }
    }
}
