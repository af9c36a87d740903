/*
 * Holds a path node's name, id, parent path and alias, joins parent and name into a full path, and
 * matches values against alias, name and full path.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Runtime.CompilerServices;
namespace dvo170p {
	internal sealed class PathEntry {
		public string Name;
		public string Id;
		public string ParentPath;
		public string Alias;
		public PathEntry() {
			Name = "";
			Id = "";
			ParentPath = "";
			Alias = "";
		}
		public PathEntry(string name) {
			Name = name;
			Id = "";
			ParentPath = "";
			Alias = name;
		}
		public PathEntry(string id,string name,string parentPath,string alias) {
			Name = name;
			Id = id;
			ParentPath = parentPath;
			Alias = alias;
		}
		public string GetFullPath () {
			string path=Name;
			string result;
			// A slash is added only for a non-empty parent lacking one: parent "a" with name "b"
			// gives "a/b", parent "a/" gives "a/b", empty parent gives "b".
			bool hasSeparator=ParentPath.Length<=0 || ParentPath.EndsWith("/");
			if (!hasSeparator) {
				path = "/" + path;
			}
			path = ParentPath + path;
			result = path;
			return result;
		}
		public bool Matches(string value) {
			// Value is the first argument only in the full-path check.
			bool result=PAM.I(Alias, value) || PAM.I(Name, value) || PAM.I(value, GetFullPath());
			return result;
		}
	}
}
