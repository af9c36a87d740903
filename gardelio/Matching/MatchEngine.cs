using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using gardelio.Data;
using gardelio.Utility;

namespace gardelio.Matching
{
	/// <summary>
	/// A data source as the engine reads it: its name (the one criteria are mapped to) and the
	/// table of its current values.
	/// </summary>
	public interface IMatchSource
	{
		string Name { get; }
		VariableTable Table { get; }
	}

	/// <summary>
	/// Finds the records that match across the pairs of sources it is given. DoIndex reads the
	/// sources and prepares each criterion's values; DoMatch scores the candidate pairs (those
	/// sharing the values of every exact criterion of a definition); ProcessFinalResults groups
	/// the matched records and writes FinalScoresGroupsTable and PairsScoresTable.
	/// </summary>
	public class MatchEngine : IDisposable
	{
		public class DataSourceIndexPair
		{
			public DataSourceIndexPair(int first, int second)
			{
				First = first;
				Second = second;
			}

			public int First { get; private set; }
			public int Second { get; private set; }
		}

		private class MatchedPair
		{
			public int SourceA, RowA, SourceB, RowB;
			public double Score;
		}

		private class SourceIndex
		{
			public int RowCount;
			// Prepared value per criterion (flat, across lists) per row; null when unmapped.
			public string[][] Values;
			// Per definition list: rows by the joined values of its exact criteria; null when
			// the list is not mapped for this source.
			public Dictionary<string, List<int>>[] Blocks;
		}

		/// <summary>
		/// The columns every FinalScoresGroupsTable row starts with; the fields follow by name.
		/// </summary>
		public static readonly string[] GroupColumns =
		{
			"IsMaster", "GroupId", "SourceName", "SourceIndex", "Score", "RecordIndex", "MatchedSourceIndex", "MatchedRecordIndex"
		};

		private readonly IList<IMatchSource> sources;
		private readonly MultipleMatchDefinitionsManager definitions;
		private readonly string resultsFolder;
		private readonly List<DataSourceIndexPair> pairsToMatch = new List<DataSourceIndexPair>();
		private readonly List<MatchDefinitionSingle> criteria = new List<MatchDefinitionSingle>();
		private readonly List<List<int>> listCriteria = new List<List<int>>();
		private readonly Dictionary<long, List<MatchedPair>> matchedBySourcePair = new Dictionary<long, List<MatchedPair>>();
		private readonly List<int> cachedSources = new List<int>();
		private SourceIndex[] indexes;
		private List<MatchedPair> matchedPairs = new List<MatchedPair>();

		internal MatchEngine(IList<IMatchSource> sources, MultipleMatchDefinitionsManager definitions,
			IEnumerable<DataSourceIndexPair> pairs, string resultsFolder)
		{
			this.sources = sources;
			this.definitions = definitions;
			// A folder of its own, so clearing it touches nothing else.
			this.resultsFolder = Path.Combine(resultsFolder, "Results");
			pairsToMatch.AddRange(pairs);
			AllRecordsInGoupMustBeSimilar = true;
		}

		/// <summary>
		/// True: a record joins a group only when it matched every record already in it. False:
		/// records matched through others are grouped too.
		/// </summary>
		public bool AllRecordsInGoupMustBeSimilar { get; set; }

		/// <summary>
		/// The index is always held in memory by this engine.
		/// </summary>
		public bool LoadAllInMemory { get; set; }

		public OnDriveTable FinalScoresGroupsTable { get; private set; }
		public OnDriveTable PairsScoresTable { get; private set; }

		public void ClearPairToMatchList()
		{
			pairsToMatch.Clear();
		}

		/// <summary>
		/// Compares source a with source b; a source with itself finds duplicates within it.
		/// </summary>
		public void AddPairToMatchList(int sourceA, int sourceB)
		{
			pairsToMatch.Add(new DataSourceIndexPair(sourceA, sourceB));
		}

		/// <summary>
		/// Sources whose data do not change between runs: with continuous matching, pairs of two
		/// such sources keep the matches found before.
		/// </summary>
		public void SetCachedDataSources(List<int> sourceIndexes)
		{
			cachedSources.Clear();
			cachedSources.AddRange(sourceIndexes);
		}

		public void DoIndex()
		{
			// Criteria are numbered flat across all definition lists. listCriteria[l] holds the
			// numbers of list l's criteria, and SourceIndex.Values is indexed by those numbers.
			criteria.Clear();
			listCriteria.Clear();
			foreach (MatchDefinitionsList list in definitions)
			{
				List<int> positions = new List<int>();
				foreach (MatchDefinitionSingle criterion in list)
				{
					positions.Add(criteria.Count);
					criteria.Add(criterion);
				}
				listCriteria.Add(positions);
			}
			indexes = new SourceIndex[sources.Count];
			// Cached matches refer to the rows of the old indexes, so they are dropped when the
			// indexes are rebuilt.
			matchedBySourcePair.Clear();
			for (int i = 0; i < sources.Count; i++)
			{
				indexes[i] = buildIndex(sources[i]);
			}
		}

		/// <summary>
		/// Reads one source again, after its rows changed.
		/// </summary>
		public void ReindexSingleDataSource(int sourceIndex)
		{
			indexes[sourceIndex] = buildIndex(sources[sourceIndex]);
			// Every cached match that involves this source, on either side, refers to its old rows
			// and is dropped. Other pairs keep their matches.
			foreach (long key in matchedBySourcePair.Keys.ToList())
			{
				// Unpacks the key the way DoMatch packs it, so the two must change together.
				if (key >> 16 == sourceIndex || (key & 0xFFFF) == sourceIndex)
				{
					matchedBySourcePair.Remove(key);
				}
			}
		}

		private SourceIndex buildIndex(IMatchSource source)
		{
			VariableTable table = source.Table;
			SourceIndex index = new SourceIndex { RowCount = table.RecordCount, Values = new string[criteria.Count][] };
			for (int k = 0; k < criteria.Count; k++)
			{
				bool hasMapped = false;
				string fieldName = criteria[k].GetMappedFieldName(source.Name, ref hasMapped);
				int col = hasMapped ? table.GetColumnIndex(fieldName) : -1;
				// A field that is mapped for the source but missing from its table is a
				// configuration error. An unmapped criterion only leaves Values[k] null.
				if (hasMapped && col < 0)
				{
					throw new InvalidDataException("unknown field " + fieldName + " in Criterion: data source " + source.Name + " has no such field");
				}
				if (col < 0)
				{
					continue;
				}
				FieldMapInfo info = definitions.AvailableFields == null ? null : definitions.AvailableFields.Find(source.Name, fieldName);
				index.Values[k] = new string[table.RecordCount];
				for (int row = 0; row < table.RecordCount; row++)
				{
					index.Values[k][row] = prepare(criteria[k], info, table.GetData(row, col));
				}
			}
			index.Blocks = new Dictionary<string, List<int>>[listCriteria.Count];
			for (int l = 0; l < listCriteria.Count; l++)
			{
				// A definition with any criterion unmapped for this source gets no blocks, so the
				// source takes no part in it.
				if (listCriteria[l].Exists(k => index.Values[k] == null))
				{
					continue;
				}
				// Only exact criteria outside groups and cross-column groups must be equal as they
				// stand, so only they split rows into blocks. The other criteria are scored later.
				// With no such criteria, every row's key is the empty string and all rows share
				// one block, so every pair becomes a candidate.
				List<int> blocking = listCriteria[l].Where(k => !criteria[k].Fuzzy && criteria[k].GroupId == -1 && criteria[k].CrossColumnGroupId == -1).ToList();
				Dictionary<string, List<int>> blocks = new Dictionary<string, List<int>>();
				for (int row = 0; row < index.RowCount; row++)
				{
					// An empty value matches nothing, so its row is left out of the definition.
					if (blocking.Exists(k => index.Values[k][row].Length == 0))
					{
						continue;
					}
					string key = string.Join("\u0001", blocking.Select(k => criteria[k].Numeric ? normalizeNumber(index.Values[k][row]) : index.Values[k][row]));
					List<int> rows;
					if (!blocks.TryGetValue(key, out rows))
					{
						blocks.Add(key, rows = new List<int>());
					}
					rows.Add(row);
				}
				index.Blocks[l] = blocks;
			}
			return index;
		}

		private static string prepare(MatchDefinitionSingle criterion, FieldMapInfo info, object value)
		{
			// The steps run in this order: transformation, trim, case, Metaphone. A null value
			// becomes empty, and an empty value never matches. Numeric criteria skip Metaphone so
			// their values still parse.
			string text = value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
			if (info != null && info.ColumnTransformation != null)
			{
				text = info.ColumnTransformation.Apply(text);
			}
			text = text.Trim();
			if (criterion.IgnoreCase)
			{
				text = text.ToUpperInvariant();
			}
			if (criterion.UseMetaphone && !criterion.Numeric)
			{
				text = StringSimilarity.Metaphone(text);
			}
			return text;
		}

		private static string normalizeNumber(string text)
		{
			double number;
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number.ToString("R", CultureInfo.InvariantCulture) : text;
		}

		/// <summary>
		/// The score (0 to 1) of two prepared values under a criterion. An empty value scores 0.
		/// Numbers score by their relative difference, fuzzy text by edit distance, and other
		/// criteria 1 for equal values, else 0.
		/// </summary>
		public static double Compare(MatchDefinitionSingle criterion, string a, string b)
		{
			if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
			{
				return 0;
			}
			if (criterion.Numeric)
			{
				double x, y;
				if (!double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x) ||
					!double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
				{
					return 0;
				}
				// Equal values return 1 before the division, which also covers two zeros. Example:
				// 90 and 100 give 1 - 10/100 = 0.9. -5 and 5 give 1 - 10/5 = -1, which is clamped
				// to 0. Exact numeric criteria score 0 for any difference.
				if (x == y)
				{
					return 1;
				}
				return criterion.Fuzzy ? Math.Max(0, 1 - Math.Abs(x - y) / Math.Max(Math.Abs(x), Math.Abs(y))) : 0;
			}
			if (!criterion.Fuzzy)
			{
				return a == b ? 1 : 0;
			}
			double score = StringSimilarity.Similarity(a, b);
			// This averages the edit similarity with a first-letter match. A similarity of 0.8
			// becomes 0.9 when the first letters agree and 0.4 when they don't. a[0] and b[0]
			// exist because empty values returned above.
			if (criterion.AddWeightToFirstLetter)
			{
				score = (score + (a[0] == b[0] ? 1 : 0)) / 2;
			}
			return score;
		}

		/// <summary>
		/// Scores the candidate pairs of every source pair. threads bounds how many records are
		/// compared at once. With continuous matching (noContinuousMatching false), a pair of
		/// cached sources keeps the matches of the run before.
		/// </summary>
		public void DoMatch(int threads, bool noContinuousMatching, int eventIndex = 0)
		{
			if (indexes == null)
			{
				throw new InvalidOperationException("DoIndex must run before DoMatch");
			}
			// Rebuilt on every call from each pair's cached or new matches, in pairsToMatch order.
			matchedPairs = new List<MatchedPair>();
			foreach (DataSourceIndexPair pair in pairsToMatch)
			{
				// The first source index goes above bit 16 and the second into the low 16 bits.
				long key = ((long)pair.First << 16) | (long)pair.Second;
				List<MatchedPair> found;
				// Earlier matches are reused only when continuous matching is on, both sources are
				// cached and this pair was matched since the last index. Otherwise the pair is
				// scored again and the result stored.
				if (noContinuousMatching || !cachedSources.Contains(pair.First) || !cachedSources.Contains(pair.Second) ||
					!matchedBySourcePair.TryGetValue(key, out found))
				{
					found = matchSources(pair.First, pair.Second, Math.Max(1, threads));
					matchedBySourcePair[key] = found;
				}
				matchedPairs.AddRange(found);
			}
		}

		private List<MatchedPair> matchSources(int a, int b, int threads)
		{
			// A set, so a pair found through several definitions is scored once. Sorted, so
			// results come out by rowA, then rowB, in the same order every run.
			SortedSet<long> candidates = new SortedSet<long>();
			for (int l = 0; l < listCriteria.Count; l++)
			{
				Dictionary<string, List<int>> blocksA = indexes[a].Blocks[l], blocksB = indexes[b].Blocks[l];
				if (blocksA == null || blocksB == null)
				{
					continue;
				}
				foreach (KeyValuePair<string, List<int>> block in blocksA)
				{
					List<int> rowsB;
					if (!blocksB.TryGetValue(block.Key, out rowsB))
					{
						continue;
					}
					foreach (int rowA in block.Value)
					{
						foreach (int rowB in rowsB)
						{
							// Within one source only rowB > rowA is kept, so each unordered pair
							// appears once and no row is paired with itself.
							if (a != b || rowB > rowA)
							{
								// rowA goes in the high 32 bits and rowB in the low 32. rowB is
								// cast to uint so sign extension cannot overwrite rowA.
								candidates.Add(((long)rowA << 32) | (uint)rowB);
							}
						}
					}
				}
			}
			long[] list = candidates.ToArray();
			double[] scores = new double[list.Length];
			Parallel.For(0, list.Length, new ParallelOptions { MaxDegreeOfParallelism = threads }, i =>
			{
				// A pair's score is its best over all definitions, or -1 when it fails every one.
				// Each iteration writes only its own slot, so no locking is needed.
				scores[i] = -1;
				for (int l = 0; l < listCriteria.Count; l++)
				{
					scores[i] = Math.Max(scores[i], scoreUnderList(l, a, (int)(list[i] >> 32), b, (int)(list[i] & 0xFFFFFFFF)));
				}
			});
			List<MatchedPair> found = new List<MatchedPair>();
			for (int i = 0; i < list.Length; i++)
			{
				if (scores[i] >= 0)
				{
					found.Add(new MatchedPair { SourceA = a, RowA = (int)(list[i] >> 32), SourceB = b, RowB = (int)(list[i] & 0xFFFFFFFF), Score = scores[i] });
				}
			}
			return found;
		}

		/// <summary>
		/// The weighted score of a pair under one definition, or -1 when it fails a criterion
		/// or a group.
		/// </summary>
		private double scoreUnderList(int l, int a, int rowA, int b, int rowB)
		{
			// A pair found through one definition's blocks is also tried under the other
			// definitions, which a source may not map.
			if (indexes[a].Blocks[l] == null || indexes[b].Blocks[l] == null)
			{
				return -1;
			}
			Dictionary<int, double> scores = new Dictionary<int, double>();
			double total = 0, weights = 0;
			foreach (int k in listCriteria[l])
			{
				MatchDefinitionSingle criterion = criteria[k];
				string value = indexes[a].Values[k][rowA];
				double score = Compare(criterion, value, indexes[b].Values[k][rowB]);
				// In a cross-column group, A's value is also compared, with this criterion's
				// settings, to B's value under every other criterion of the group. The best score
				// counts, so values placed in swapped columns still match.
				if (criterion.CrossColumnGroupId != -1)
				{
					foreach (int other in listCriteria[l])
					{
						if (other != k && criteria[other].CrossColumnGroupId == criterion.CrossColumnGroupId)
						{
							score = Math.Max(score, Compare(criterion, value, indexes[b].Values[other][rowB]));
						}
					}
				}
				// A score of 0 (an empty value, or nothing alike) never passes; values compared
				// exactly must be equal, fuzzy ones reach the level.
				double required = !criterion.Fuzzy ? 1 : (criterion.GroupId == -1 ? criterion.Level : criterion.MinAllowedLevelInGroup);
				if (score <= 0 || score < required)
				{
					return -1;
				}
				scores[k] = score;
				total += criterion.Weight * score;
				weights += criterion.Weight;
			}
			// Every criterion has a score here, since any failure returned above. A group passes
			// on the weighted mean of its members. Example: weights 2 and 1 with scores 0.9 and
			// 0.6 give (1.8 + 0.6) / 3 = 0.8, which is checked against the first member's
			// GroupLevel.
			foreach (int first in listCriteria[l].Where(k => criteria[k].IsFirstInGroup))
			{
				List<int> members = listCriteria[l].Where(k => criteria[k].GroupId == criteria[first].GroupId).ToList();
				double groupWeights = members.Sum(k => (double)criteria[k].Weight);
				double groupScore = groupWeights == 0 ? 0 : members.Sum(k => criteria[k].Weight * scores[k]) / groupWeights;
				if (groupScore < criteria[first].GroupLevel)
				{
					return -1;
				}
			}
			// When all weights are zero, the pair still matches, with score 0.
			return weights == 0 ? 0 : total / weights;
		}

		/// <summary>
		/// Groups the matched records and writes the result tables under the results folder;
		/// with relatedFilesInExpiredFolderDeleted, the folder's earlier files go first.
		/// </summary>
		public void ProcessFinalResults(bool relatedFilesInExpiredFolderDeleted)
		{
			// The previous tables are closed first, so their files are free before the folder is
			// cleared and rewritten.
			disposeResults();
			if (relatedFilesInExpiredFolderDeleted)
			{
				IO.IOHelper.RemoveAllFiles(resultsFolder);
			}
			Dictionary<long, Dictionary<long, double>> links = new Dictionary<long, Dictionary<long, double>>();
			foreach (MatchedPair pair in matchedPairs)
			{
				// Links go both ways. A pair found more than once, e.g. through both the A-B and
				// B-A source pairs, keeps its best score.
				link(links, key(pair.SourceA, pair.RowA), key(pair.SourceB, pair.RowB), pair.Score);
				link(links, key(pair.SourceB, pair.RowB), key(pair.SourceA, pair.RowA), pair.Score);
			}
			List<List<long>> groups = AllRecordsInGoupMustBeSimilar ? similarGroups(links) : linkedGroups(links);
			foreach (List<long> group in groups)
			{
				// Members are sorted, then groups by their first member, so group ids stay stable
				// across runs. The first member, with the lowest source and row, becomes the
				// master.
				group.Sort();
			}
			groups.Sort((x, y) => x[0].CompareTo(y[0]));

			List<string> fieldNames;
			List<string[]> sourceFields = resultFields(out fieldNames);
			FinalScoresGroupsTable = newTable("FinalScoresGroups");
			foreach (string column in GroupColumns)
			{
				FinalScoresGroupsTable.AddField(column, typeof(object), true);
			}
			foreach (string field in fieldNames)
			{
				FinalScoresGroupsTable.AddField(field, typeof(object), true);
			}
			int row = 0;
			for (int g = 0; g < groups.Count; g++)
			{
				foreach (long record in groups[g])
				{
					int source = (int)(record >> 32), recordRow = (int)(record & 0xFFFFFFFF);
					// Every grouped record came from links and has a partner inside its group, so
					// neither links[record] nor First() fails.
					long partner = bestPartner(record, groups[g], links[record]);
					// The order must follow GroupColumns.
					object[] values =
					{
						record == groups[g][0], g + 1, sources[source].Name, source, links[record][partner], recordRow,
						(int)(partner >> 32), (int)(partner & 0xFFFFFFFF)
					};
					for (int col = 0; col < values.Length; col++)
					{
						FinalScoresGroupsTable.SetData(values[col], row, col);
					}
					VariableTable table = sources[source].Table;
					for (int f = 0; f < fieldNames.Count; f++)
					{
						int col = sourceFields[source][f] == null ? -1 : table.GetColumnIndex(sourceFields[source][f]);
						// A source without this field, or a null value, gives an empty cell.
						FinalScoresGroupsTable.SetData(col < 0 ? "" : (table.GetData(recordRow, col) ?? ""), row, GroupColumns.Length + f);
					}
					row++;
				}
			}
			FinalScoresGroupsTable.Flush();

			PairsScoresTable = newTable("PairsScores");
			foreach (string column in new[] { "SourceIndexA", "RecordIndexA", "SourceIndexB", "RecordIndexB", "Score" })
			{
				PairsScoresTable.AddField(column, typeof(object), true);
			}
			// Row i holds matchedPairs[i], so this table lists every match, including records left
			// out of the groups.
			for (int i = 0; i < matchedPairs.Count; i++)
			{
				MatchedPair pair = matchedPairs[i];
				object[] values = { pair.SourceA, pair.RowA, pair.SourceB, pair.RowB, pair.Score };
				for (int col = 0; col < values.Length; col++)
				{
					PairsScoresTable.SetData(values[col], i, col);
				}
			}
			PairsScoresTable.Flush();
		}

		private static long key(int source, int row)
		{
			return ((long)source << 32) | (uint)row;
		}

		private static void link(Dictionary<long, Dictionary<long, double>> links, long from, long to, double score)
		{
			Dictionary<long, double> partners;
			if (!links.TryGetValue(from, out partners))
			{
				links.Add(from, partners = new Dictionary<long, double>());
			}
			double known;
			partners[to] = partners.TryGetValue(to, out known) ? Math.Max(known, score) : score;
		}

		/// <summary>
		/// The partner in the group a record matched best, preferring one from another source.
		/// </summary>
		private static long bestPartner(long record, List<long> group, Dictionary<long, double> partners)
		{
			// Same-source partners sort last. Ties go to the higher score, then to the lower key,
			// so the choice is deterministic.
			return group.Where(partners.ContainsKey)
				.OrderByDescending(p => (p >> 32) != (record >> 32))
				.ThenByDescending(p => partners[p])
				.ThenBy(p => p)
				.First();
		}

		// Records matched directly or through other records.
		private static List<List<long>> linkedGroups(Dictionary<long, Dictionary<long, double>> links)
		{
			List<List<long>> groups = new List<List<long>>();
			HashSet<long> seen = new HashSet<long>();
			// Starting in key order makes the groups come out the same each run. Records are
			// marked seen when pushed, so each is added once. Every record has a partner, so each
			// group has at least two members.
			foreach (long start in links.Keys.OrderBy(k => k))
			{
				if (!seen.Add(start))
				{
					continue;
				}
				List<long> group = new List<long>();
				Stack<long> stack = new Stack<long>();
				stack.Push(start);
				while (stack.Count > 0)
				{
					long record = stack.Pop();
					group.Add(record);
					foreach (long partner in links[record].Keys)
					{
						if (seen.Add(partner))
						{
							stack.Push(partner);
						}
					}
				}
				groups.Add(group);
			}
			return groups;
		}

		// Best pairs first; a record joins a group only when it matched all its members.
		private static List<List<long>> similarGroups(Dictionary<long, Dictionary<long, double>> links)
		{
			// l.Key < p.Key takes each two-way link once.
			var pairs = links.SelectMany(l => l.Value.Where(p => l.Key < p.Key).Select(p => new { A = l.Key, B = p.Key, Score = p.Value }))
				.OrderByDescending(p => p.Score).ThenBy(p => p.A).ThenBy(p => p.B);
			Dictionary<long, List<long>> groupOf = new Dictionary<long, List<long>>();
			List<List<long>> groups = new List<List<long>>();
			foreach (var pair in pairs)
			{
				List<long> groupA, groupB;
				groupOf.TryGetValue(pair.A, out groupA);
				groupOf.TryGetValue(pair.B, out groupB);
				if (groupA == null && groupB == null)
				{
					List<long> group = new List<long> { pair.A, pair.B };
					groups.Add(group);
					groupOf[pair.A] = groupOf[pair.B] = group;
				}
				else if (groupA == null || groupB == null)
				{
					long newcomer = groupA == null ? pair.A : pair.B;
					List<long> group = groupA ?? groupB;
					if (group.All(member => links[newcomer].ContainsKey(member)))
					{
						group.Add(newcomer);
						groupOf[newcomer] = group;
					}
				}
			}
			return groups;
		}

		/// <summary>
		/// The result's field columns: one per row of mapped fields (named by the first source
		/// that has it), or, without mapped rows, every column name of the sources. Gives each
		/// source's field per column (null when it has none).
		/// </summary>
		private List<string[]> resultFields(out List<string> names)
		{
			names = new List<string>();
			List<List<string>> perSource = sources.Select(s => new List<string>()).ToList();
			List<MappedFieldsRow> mapped = definitions.AvailableFields == null ? new List<MappedFieldsRow>() : definitions.AvailableFields.MappedFieldsRowList;
			if (mapped.Count > 0)
			{
				// Each mapped row becomes one column, named by the first source in source order
				// that has a field in it. A row with no field in any source gives no column.
				// perSource[s][f] lines up with names[f].
				foreach (MappedFieldsRow mappedRow in mapped)
				{
					FieldMapInfo[] infos = sources.Select(s => mappedRow[s.Name]).ToArray();
					FieldMapInfo first = infos.FirstOrDefault(info => info != null);
					if (first == null)
					{
						continue;
					}
					names.Add(first.FieldName);
					for (int s = 0; s < sources.Count; s++)
					{
						perSource[s].Add(infos[s] == null ? null : infos[s].FieldName);
					}
				}
			}
			else
			{
				// Without mapped rows, the columns are the union of all sources' column names.
				// Names are compared ignoring case, and the first spelling is kept. Every source
				// looks up every name, and a missing name leaves its cells empty.
				foreach (IMatchSource source in sources)
				{
					foreach (string column in source.Table.GetColumnNames())
					{
						if (!names.Exists(n => string.Equals(n, column, StringComparison.OrdinalIgnoreCase)))
						{
							names.Add(column);
						}
					}
				}
				foreach (List<string> fields in perSource)
				{
					fields.AddRange(names);
				}
			}
			return perSource.Select(fields => fields.ToArray()).ToList();
		}

		private OnDriveTable newTable(string name)
		{
			return new OnDriveTable(resultsFolder, name, FileAccess.ReadWrite, FileShare.Read, true, true,
				OperationModes.OnDriveFullCaching, false, OnDriveTable.PrioritiesForMemory.None);
		}

		private void disposeResults()
		{
			if (FinalScoresGroupsTable != null)
			{
				FinalScoresGroupsTable.Dispose();
				FinalScoresGroupsTable = null;
			}
			if (PairsScoresTable != null)
			{
				PairsScoresTable.Dispose();
				PairsScoresTable = null;
			}
		}

		public void Dispose()
		{
			disposeResults();
		}
	}
}
