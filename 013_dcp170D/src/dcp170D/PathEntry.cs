/*
 * Holds an entry with a name, id, prefix and alias, and joins the prefix and name into a full path
 * with a single slash between them.
 */
namespace dcp170D
{
   internal sealed class PathEntry
   {
      public string Name;

      public string Id;

      public string Prefix;

      public string Alias;

      public PathEntry()
      {
         Name = "";
         Id = "";
         Prefix = "";
         Alias = "";
      }

      /// <summary>
      /// The alias defaults to the name.
      /// </summary>
      public PathEntry(string name)
      {
         Name = name;
         Id = "";
         Prefix = "";
         Alias = name;
      }

      public PathEntry(string id, string name, string prefix, string alias)
      {
         Name = name;
         Id = id;
         Prefix = prefix;
         Alias = alias;
      }

      public string GetFullPath()
      {
         string text = Name;
         
         // Example: prefix "a" with name "b" gives "a/b"; prefix "a/" also gives "a/b"; an empty
         // prefix leaves just "b".
         bool flag = Prefix.Length <= 0 || Prefix.EndsWith("/");
         if (!flag)
         {
            text = "/" + text;
         }
         text = Prefix + text;
         string result = text;
         return result;
      }

      public bool Matches(string value)
      {
         // Tries the alias, then the name, then the full path, and stops at the first true result.
         return NHk.X(Alias, value) || NHk.X(Name, value) || NHk.X(value, GetFullPath());
      }
   }
}
