/*
 * Holds a named entry with schema, folder and alias, and tests an identifier against its alias,
 * name or folder-qualified path.
 */
namespace rho170n {
	internal sealed class PathEntry {

		public string Name;

public string Schema;

public string Folder;

public string Alias;

public PathEntry() {
			Name = "";
			Schema = "";
			Folder = "";
			Alias = "";
		}

		public PathEntry(string name) {
			Name = name;
			Schema = "";
			Folder = "";
			Alias = name;
		}

		public PathEntry(string schema,string name,string folder,string alias) {
			Name = name;
			Schema = schema;
			Folder = folder;
			Alias = alias;
		}

		public string GetFullPath() {
			string path = Name;
			string result;
			// Adds a slash only when Folder is non-empty and lacks a trailing one: folder "a" with
			// name "b" gives "a/b", and folder "a/" also gives "a/b".
			bool noSeparator = Folder.Length <= 0 || Folder.EndsWith("/");
			if (!noSeparator) {
			    path = "/" + path;
			}
			path = Folder + path;
			result = path;
			return result;
		}

		public bool Matches(string identifier) {
			// The path check passes the identifier first, unlike the other two.
			bool result = Ild.A(Alias, identifier) || Ild.A(Name, identifier) || Ild.A(identifier, this.GetFullPath());
			return result;
		}
	}
}
