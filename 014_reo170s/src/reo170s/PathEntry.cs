/*
 * Holds a path entry with key, name, base path and alias, joins base path and name into a full
 * path, and tests a value against alias, name and full path through Irc.k.
 */
using System;


namespace reo170s
{
    sealed class PathEntry
	{
        public string Name;
        public string Key;
        public string BasePath;
        public string Alias;
        public PathEntry()
        {
            this.Name = "";
            this.Key = "";
            this.BasePath = "";
            this.Alias = "";
        }
        /// <summary>
        /// The alias starts out equal to the name.
        /// </summary>
        public PathEntry(string name)
        {
            this.Name = name;
            this.Key = "";
            this.BasePath = "";
            this.Alias = name;
        }
        public PathEntry(string key, string name, string basePath, string alias)
        {
            this.Name = name;
            this.Key = key;
            this.BasePath = basePath;
            this.Alias = alias;
        }
        public string GetFullPath() 
		{  
			string path = Name;
				
			// A slash is added only when BasePath is non-empty and lacks one: "a" and "b" give
			// "a/b", "a/" and "b" give "a/b", and an empty BasePath gives "b".
			if(BasePath.Length>0&&!BasePath.EndsWith("/"))path = "/" + path;
			path = BasePath + path;
			
			return path;
		}
        public bool Matches(string value)
        {
			// Checks stop at the first true result; the full path is passed as the second
			// argument, unlike the other two checks.
			bool matches = Irc.k(Alias, value) || Irc.k(Name, value) || Irc.k(value, GetFullPath());
			return matches;
		}
    }
}
