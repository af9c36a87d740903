using System.Collections.Generic;
using System.IO;
using System.Linq;
using gardelio.Data;
using gardelio.Matching;

namespace DataMatching.Matching
{
	/// <summary>
	/// A match without a project: the tables, definitions and source pairs, and where the
	/// results go (TempPath/Name).
	/// </summary>
	public class MatchSettings
	{
		public MatchSettings()
		{
			Tables = new List<OnDriveTable>();
			SourcePairs = new List<MatchEngine.DataSourceIndexPair>();
		}

		public string DataPath { get; set; }
		public string TempPath { get; set; }
		public string Name { get; set; }
		public MultipleMatchDefinitionsManager MatchDefinitionManager { get; set; }
		public List<OnDriveTable> Tables { get; private set; }
		public List<MatchEngine.DataSourceIndexPair> SourcePairs { get; private set; }
		public OnDriveTable FinalScoresGroupsTable { get; internal set; }
		public OnDriveTable PairsScoresTable { get; internal set; }
	}

	/// <summary>
	/// Runs a whole match (index, match, groups) on the settings' tables; each table is a
	/// source named by its table name.
	/// </summary>
	public class MatchManager
	{
		private class TableSource : IMatchSource
		{
			public string Name { get; set; }
			public VariableTable Table { get; set; }
		}

		private readonly MatchSettings settings;

		public MatchManager(MatchSettings settings)
		{
			this.settings = settings;
		}

		public void FindMatches()
		{
			// Each table's name is also its source name, so criteria must map fields under table
			// names.
			List<IMatchSource> sources = settings.Tables.Select(t => (IMatchSource)new TableSource { Name = t.Name, Table = t }).ToList();
			MatchEngine engine = new MatchEngine(sources, settings.MatchDefinitionManager, settings.SourcePairs,
				Path.Combine(gardelio.IO.IOHelper.NormalizePath(settings.TempPath), settings.Name));
			engine.DoIndex();
			engine.DoMatch(1, true);
			engine.ProcessFinalResults(true);
			// The engine's result tables are handed to the settings, where the caller reads them
			// after FindMatches returns.
			settings.FinalScoresGroupsTable = engine.FinalScoresGroupsTable;
			settings.PairsScoresTable = engine.PairsScoresTable;
		}
	}
}
