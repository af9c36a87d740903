/*
 * Holds an asset's name, category, base path and source, joins base path and name into one path,
 * and tests a string against source, name and that path.
 */
namespace AssetPaths {
   internal sealed class AssetPath
   {
      public string Name;
      public string Category;
      public string BasePath;
      public string Source;
      public AssetPath() { Name = ""; Category = ""; BasePath = ""; Source = ""; }
      /// <summary>
      /// The name also serves as the source.
      /// </summary>
      public AssetPath(string name) { Name = name; Category = ""; BasePath = ""; Source = name; }
      public AssetPath(string category, string name, string basePath, string source) { Name = name; Category = category; BasePath = basePath; Source = source; }
      public string BuildPath()
      {
         string path = Name;
         string result;
         // A slash is added only when a base exists without one: "tex" and "a.png" give
         // "tex/a.png", and an empty base gives "a.png".
         bool noSeparator = ((BasePath.Length <= 0) || BasePath.EndsWith("/"));
         if (!noSeparator) path = ("/" + path);
         path = (BasePath + path);
         result = path;
         return result;
      }
      public bool Matches(string value)
      {
         // In the third check the value is passed first and the built path second.
         bool result = ((StringHelper.H(Source, value) || StringHelper.H(Name, value)) || StringHelper.H(value, BuildPath()));
         return result;
      }
   }

}
