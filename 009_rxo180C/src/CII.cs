/*
 * Caches tables by source and name, creating missing ones through the abstract Mv. o searches the
 * list for the key text and, only on a miss, builds a CIf from offset and limit and asks Mv for
 * the table. F closes every cached table and empties the cache.
 */
namespace rxo180C
{
  internal abstract class CII
  {
    private readonly NCu<CII.Entry> entries = new NCu<CII.Entry>();

    private sealed class Entry
    {
      public CII.EntryKey Key;

      public CIk Value;
    }

    private sealed class EntryKey
    {
      public readonly string Text;

      public EntryKey(string source, string name)
      {
        this.Text = source + "_" + name;
      }
    }
    public abstract CIk Mv(string name, CIf settings);

    public CIk o(string source, string name, int offset, int limit)
    {
      CII.Entry found = null;
      // The key text joins source and name with "_", so source "a_b" with name "c" and source "a"
      // with name "b_c" both give "a_b_c".
      CII.EntryKey key = new CII.EntryKey(source, name);
      int num = 0;
      while (true)
      {
        bool flag = num < this.entries.w();
        if (flag)
        {
          flag = WY.MM(key.Text, this.entries.Mp(num).Key.Text);
          if (flag)
          {
            found = this.entries.Mp(num);
          }
          num++;
          continue;
        }
        break;
      }
      CIk result;
      bool flag2 = found != null;
      // A cached table is returned as it is, so offset and limit only take effect on the call that
      // created it.
      if (flag2)
      {
        result = found.Value;
      }
      else
      {
        CIf settings = new CIf();
        settings.h = limit;
        settings.K = offset;
        found = new CII.Entry();
        found.Key = key;
        found.Value = this.Mv(name, settings);
        this.entries.Add(found);
        result = found.Value;
      }
      return result;
    }
    public void F()
    {
      int num = 0;
      while (true)
      {
        bool flag = num < this.entries.w();
        if (flag)
        {
          CII.Entry entry = this.entries.Mp(num);
          entry.Value.st();
          // Tables that are CIM also get X after st.
          flag = !(entry.Value is CIM);
          if (!flag)
          {
            CIM reader = (CIM)entry.Value;
            reader.X();
          }
          num++;
          continue;
        }
        break;
      }
      this.entries.Clear();
    }
    public static class aH
    {
      /// <summary>
      /// Picks CIx when CIl.K returns a definition for the name and CIe otherwise; both read
      /// through the given CIC.
      /// </summary>
      public static CIk K(CIC reader, string name, CIf settings)
      {
        CIl definition = CIl.K(name);
        bool flag = definition != null;
        CIk result;
        if (flag)
        {
          result = new CIx(definition, settings, reader);
        }
        else
        {
          result = new CIe(name, settings, reader);
        }
        return result;
      }
    }
  }
}
