/*
 * Holds a resource's path, name, base URL and alias, joins the base URL and path into a URL, and
 * checks whether a given full path equals the alias, the path or that joined URL.
 */
using System;
using System.IO;

namespace JsonParsing
{
    internal sealed class ResourceLocator
    {
        public string Path;
        public string Name;
        public string BaseUrl;
        public string Alias;

        public ResourceLocator()
        {
            this.Path = "";
            this.Name = "";
            this.BaseUrl = "";
            this.Alias = "";
        }

        public ResourceLocator(string url)
        {
            this.Path = url;
            this.Name = "";
            this.BaseUrl = "";
            this.Alias = url;
        }

        /// <summary>
        /// The arguments go to fields with different names: url to Name, file to Path, path to
        /// BaseUrl and fullPath to Alias.
        /// </summary>
        public ResourceLocator(string url, string file, string path, string fullPath)
        {
            this.Path = file;
            this.Name = url;
            this.BaseUrl = path;
            this.Alias = fullPath;
        }

        public string BuildUrl()
        {
            var str = this.Path;
            // A slash is added only when BaseUrl is non-empty and lacks one, so "a" and "b.json"
            // give "a/b.json", and an empty BaseUrl yields Path alone.
            if (this.BaseUrl.Length > 0 && !this.BaseUrl.EndsWith("/"))
            {
                str = "/" + str;
            }
            str = this.BaseUrl + str;
            return str;
        }

        /// <summary>
        /// Checks if the alias, the path or the built URL matches the input. If any does, then we've already encountered this file.
        /// </summary>
        public bool Matches(string fullPath)
        {
            var ret = StringUtil.AreEqual(Alias, fullPath) || StringUtil.AreEqual(this.Path, fullPath) || StringUtil.AreEqual(fullPath, this.BuildUrl());
            return ret;
        }
    }
}
