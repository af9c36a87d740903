using System;
using EvdeFen.Internal.Services;
using EvdeFen.Internal.System;

namespace EvdeFen.SugarCRM
{
	// The rows a REST query keeps; an empty item (the only form the handlers use) keeps every row.
	internal class FilterItem
	{
	}

	// Reads rows out of a JSON reply: each path of the query gives a row per node, and each
	// member of the node a column (names as in the reply). The "url" is the reply's JSON itself,
	// as the table's "fields" extra info holds it.
	internal class SugarcrmRESTQuery
	{
		private FilterItem _filter;
		private ArrayList<string> _paths;
		private bool _allMembers;
		private string _url;

		public SugarcrmRESTQuery(WSOperationData opData)
		{
		}

		public void setQuery(FilterItem filter, ArrayList<string> paths, bool allMembers)
		{
			_filter = filter;
			_paths = paths;
			_allMembers = allMembers;
		}

		public void setUrl(string url)
		{
			_url = url;
		}

		public ArrayList<HashMap<string, string>> query()
		{
			// A new reader per call, so query can run again on another url.
			lr reader = new lr(new lIV());
			llA<string> paths = new llA<string>();
			paths.AddRange(_paths);
			reader.B(false);
			reader.b(null, paths, _allMembers);
			try
			{
				reader.K(_url);
			}
			catch (AE e)
			{
				// A failure while reading is rethrown as a SugarcrmException with the same
				// message.
				throw new SugarcrmException("SugarCRMError", e.Message);
			}
			ArrayList<HashMap<string, string>> rows = new ArrayList<HashMap<string, string>>();
			foreach (lHs node in reader.N())
			{
				// Unlike WSOperationData rows, this map matches names by exact case.
				HashMap<string, string> row = new HashMap<string, string>();
				foreach (string name in node.OC("*"))
				{
					row.put(name, node.OT(name));
				}
				rows.Add(row);
			}
			return rows;
		}
	}
}
