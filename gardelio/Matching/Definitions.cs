using System;
using System.Collections.Generic;
using gardelio.Data;
using gardelio.Data.DataTransformation;

namespace gardelio.Matching
{
	/// <summary>
	/// One criterion of a match definition: how one field is compared, mapped to that field in
	/// each data source (by source name). A fuzzy criterion passes when the comparison's score
	/// (0 to 1, above 0) reaches Level; any other needs equal values. Fuzzy criteria with the
	/// same GroupId (not -1) pass together: each member must reach MinAllowedLevelInGroup and
	/// their weighted mean GroupLevel. Criteria with the same
	/// CrossColumnGroupId are also compared across their fields (a first name found in the
	/// other record's last name).
	/// </summary>
	public class MatchDefinitionSingle
	{
		/// <summary>
		/// Source names compare without case, and mapping a source again replaces its field.
		/// </summary>
		private readonly Dictionary<string, string> mapping = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public bool Fuzzy { get; set; }
		public bool Exact { get; set; }
		public bool Numeric { get; set; }
		public bool UseMetaphone { get; set; }
		public bool IgnoreCase { get; set; }
		public bool AddWeightToFirstLetter { get; set; }
		public float Level { get; set; }
		public float GroupLevel { get; set; }
		public float MinAllowedLevelInGroup { get; set; }
		/// <summary>
		/// -1 means no group, and MarkTheFirstFieldInEveryGroup never marks such criteria.
		/// </summary>
		public int GroupId { get; set; } = -1;
		public int CrossColumnGroupId { get; set; } = -1;
		public int Weight { get; set; } = 100;
		public int MatchingIndex { get; set; }
		public int AbsoluteMatchingIndex { get; set; }

		/// <summary>
		/// Set by MarkTheFirstFieldInEveryGroup on the criterion that carries its group's test.
		/// </summary>
		public bool IsFirstInGroup { get; set; }

		public void MapField(string tableName, string fieldName)
		{
			mapping[tableName] = fieldName;
		}

		/// <summary>
		/// The field mapped for that source; hasMapped tells whether there is one.
		/// </summary>
		public string GetMappedFieldName(string tableName, ref bool hasMapped)
		{
			string fieldName;
			// An empty field name counts as unmapped.
			hasMapped = mapping.TryGetValue(tableName, out fieldName) && !string.IsNullOrEmpty(fieldName);
			return hasMapped ? fieldName : null;
		}
	}

	/// <summary>
	/// The criterion under the name the project-less set-up uses.
	/// </summary>
	public class MatchCriteria : MatchDefinitionSingle
	{
	}

	public class MatchDefinitionMappedToField
	{
		public string FieldName { get; set; }
		public MatchDefinitionSingle Definition { get; set; }
	}

	/// <summary>
	/// A match definition: a pair matches under it when it passes every criterion.
	/// </summary>
	public class MatchDefinitionsList : List<MatchDefinitionSingle>
	{
		public MatchDefinitionsList(int index)
		{
			Index = index;
		}

		public int Index { get; set; }

		public void MarkTheFirstFieldInEveryGroup()
		{
			HashSet<int> seen = new HashSet<int>();
			foreach (MatchDefinitionSingle criterion in this)
			{
				// Only the first criterion of each group id, in list order, is marked, and every
				// other is cleared. Calling again after reordering resets the marks.
				criterion.IsFirstInGroup = criterion.GroupId != -1 && seen.Add(criterion.GroupId);
			}
		}

		/// <summary>
		/// The fields of the source that these criteria compare (each once); with a table, only
		/// those the table holds.
		/// </summary>
		public List<MatchDefinitionMappedToField> DetermineFieldsToIndex(string sourceName, VariableTable table)
		{
			List<MatchDefinitionMappedToField> result = new List<MatchDefinitionMappedToField>();
			foreach (MatchDefinitionSingle criterion in this)
			{
				bool hasMapped = false;
				string fieldName = criterion.GetMappedFieldName(sourceName, ref hasMapped);
				// Fields compare without case. The first criterion mapping a field keeps it, and
				// later ones on the same field are left out.
				if (hasMapped && (table == null || table.GetColumnIndex(fieldName) >= 0) &&
					!result.Exists(f => string.Equals(f.FieldName, fieldName, StringComparison.OrdinalIgnoreCase)))
				{
					result.Add(new MatchDefinitionMappedToField { FieldName = fieldName, Definition = criterion });
				}
			}
			return result;
		}
	}

	/// <summary>
	/// The criterion list under the name the project-less set-up uses.
	/// </summary>
	public class MatchCriteriaList : MatchDefinitionsList
	{
		public MatchCriteriaList(int index) : base(index)
		{
		}
	}

	/// <summary>
	/// All match definitions of a project; a pair matches when it matches under any of them.
	/// </summary>
	public class MultipleMatchDefinitionsManager : List<MatchDefinitionsList>
	{
		public MultipleMatchDefinitionsManager()
		{
			AvailableFields = new AvailableFields();
		}

		public AvailableFields AvailableFields { get; set; }

		/// <summary>
		/// Numbers the criteria within each list and across all lists.
		/// </summary>
		public void SetAbsoluteIndices()
		{
			// Example: lists of 2 and 3 criteria get MatchingIndex 0,1 and 0,1,2, and
			// AbsoluteMatchingIndex 0,1 and 2,3,4.
			int absolute = 0;
			for (int i = 0; i < Count; i++)
			{
				// List indices are reset to their positions, overriding the values given to the
				// constructor.
				this[i].Index = i;
				for (int j = 0; j < this[i].Count; j++)
				{
					this[i][j].MatchingIndex = j;
					this[i][j].AbsoluteMatchingIndex = absolute++;
				}
			}
		}
	}

	/// <summary>
	/// A field of one source: its table, name and column.
	/// </summary>
	public class FieldMapInfo
	{
		public FieldMapInfo(int tableIndex)
		{
			TableIndex = tableIndex;
		}

		public int TableIndex { get; set; }
		public string FieldName { get; set; }
		public string TableName { get; set; }
		public int FieldIndex { get; set; }

		/// <summary>
		/// Applied to the field's values before they are compared, when set.
		/// </summary>
		public ColumnTransformation ColumnTransformation { get; set; }
	}

	public class AvailableFieldsFromOneTable : List<FieldMapInfo>
	{
		public VariableTable Table { get; set; }
	}

	/// <summary>
	/// The fields that stand for one thing in every source, by source name.
	/// </summary>
	public class MappedFieldsRow
	{
		private readonly Dictionary<string, FieldMapInfo> fields = new Dictionary<string, FieldMapInfo>(StringComparer.OrdinalIgnoreCase);

		public FieldMapInfo this[string tableName]
		{
			get
			{
				FieldMapInfo info;
				// A source with no field here gives null rather than throwing.
				return fields.TryGetValue(tableName, out info) ? info : null;
			}
			set { fields[tableName] = value; }
		}
	}

	/// <summary>
	/// The fields of every source, and the rows that line them up across sources.
	/// </summary>
	public class AvailableFields
	{
		public AvailableFields()
		{
			TableList = new List<AvailableFieldsFromOneTable>();
			MappedFieldsRowList = new List<MappedFieldsRow>();
		}

		public List<AvailableFieldsFromOneTable> TableList { get; private set; }
		public List<MappedFieldsRow> MappedFieldsRowList { get; private set; }

		/// <summary>
		/// The FieldMapInfo of that source's field, or null.
		/// </summary>
		public FieldMapInfo Find(string tableName, string fieldName)
		{
			foreach (AvailableFieldsFromOneTable table in TableList)
			{
				// Matches on the fields' own TableName, ignoring case, across every table's list.
				// The first hit wins.
				FieldMapInfo info = table.Find(f => string.Equals(f.TableName, tableName, StringComparison.OrdinalIgnoreCase) &&
					string.Equals(f.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
				if (info != null)
				{
					return info;
				}
			}
			return null;
		}
	}
}
