/*
 * Stores a named entry with category, parent path and alias, joins parent and name into a full
 * path, and checks a string against alias, name or that path.
 */
using System;

namespace cco170g
{
	internal sealed class NamedPathEntry
	{
		public NamedPathEntry()
		{
			this.Name = "";
			this.Category = "";
			this.ParentPath = "";
			this.Alias = "";
		}

		public NamedPathEntry(string name)
		{
			this.Name = name;
			this.Category = "";
			this.ParentPath = "";
			this.Alias = name;
		}

		public NamedPathEntry(string category, string name, string parentPath, string alias)
		{
			this.Name = name;
			this.Category = category;
			this.ParentPath = parentPath;
			this.Alias = alias;
		}

		public string GetFullPath()
		{
			string str = this.Name;
			// Parent "a" and name "b" give "a/b"; parent "a/" also gives "a/b"; an empty parent
			// gives just "b".
			bool flag = this.ParentPath.Length > 0 && !this.ParentPath.EndsWith("/");
			if (flag)
			{
				str = "/" + str;
			}
			str = this.ParentPath + str;
			return str;
		}

		public bool Matches(string value)
		{
			return lpH.y(this.Alias, value) || lpH.y(this.Name, value) || lpH.y(value, this.GetFullPath());
		}

		public string Name;

		public string Category;

		public string ParentPath;

		public string Alias;
	}
}
