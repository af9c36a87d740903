using System;

namespace JsonOperations
{
    /// <summary>
    /// Constructors set unset fields to empty strings, so GetFullPath can read BasePath.Length;
    /// setting BasePath to null later would throw there.
    /// </summary>
    internal sealed class PathRule
    {
        public String RelativePath;
        
        public String Key;
        
        public String BasePath;
        
        public String Pattern;

        public PathRule()
        {
            this.RelativePath = "";
            this.Key = "";
            this.BasePath = "";
            this.Pattern = "";
        }

    /// <summary>
    /// Uses one string as both the relative path and the pattern.
    /// </summary>
    public PathRule(String path)
        {
            this.RelativePath = path;
            this.Key = "";
            this.BasePath = "";
            this.Pattern = path;
        }
        
        public PathRule(String key, String relativePath, String basePath, String pattern)
        {
            this.RelativePath = relativePath;
            this.Key = key;
            this.BasePath = basePath;
            this.Pattern = pattern;
        }
        
        /// <summary>
        /// Joins with one slash: base "a" with "b" gives "a/b", base "a/" also gives "a/b", and an
        /// empty base gives "b".
        /// </summary>
        public String GetFullPath()
        {
            String path = this.RelativePath;
            
            if (this.BasePath.Length > 0 && !this.BasePath.EndsWith("/"))
                path = "/" + path;
            
            path = this.BasePath + path;
            
            return path;
        }
        
        public bool Matches(String path)
        {
            // True if any of three PathHelper.q calls returns true, stopping at the first; the
            // third swaps argument order, passing the full path second.
            return PathHelper.q(this.Pattern, path) || PathHelper.q(this.RelativePath, path) || PathHelper.q(path, this.GetFullPath());
        }
    }
}
