using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using gardelio.AddressVerification;
using gardelio.Data;
using gardelio.Data.DataTransformation;

namespace gardelio.Matching.Project
{
	public class ProjectInfoCore : IDisposable
	{
		public string ProjectName { get; protected set; }

		public virtual void Dispose()
		{
		}
	}

	/// <summary>
	/// Export settings a task applies to the project's final results, kept as the table they
	/// are stored in.
	/// </summary>
	public class FinalExportSettings
	{
		public DataTable Table { get; private set; }

		public void FromTable(DataTable table)
		{
			// A copy, so later changes to the caller's table do not reach these settings.
			Table = table.Copy();
		}
	}

	/// <summary>
	/// Builds the project's match definitions and lines up the fields of its sources.
	/// </summary>
	public class MatchDefinitionBuilder
	{
		private readonly ProjectInfo project;

		public MatchDefinitionBuilder(ProjectInfo project)
		{
			this.project = project;
			MultipleMatchDefinitionsManager = new MultipleMatchDefinitionsManager();
		}

		public MultipleMatchDefinitionsManager MultipleMatchDefinitionsManager { get; private set; }

		public AvailableFields AvailableFields
		{
			get { return MultipleMatchDefinitionsManager.AvailableFields; }
		}

		/// <summary>
		/// Lists every field of every source and lines them up in rows: the fields one criterion
		/// compares share a row, then other fields of the same name share one (in the order the
		/// names first appear). Then numbers the criteria and marks the first of each group.
		/// </summary>
		public void InitialMapping()
		{
			AvailableFields fields = new AvailableFields();
			// Fields are keyed by source name and field name joined with a newline, ignoring case.
			Dictionary<string, MappedFieldsRow> rowOfField = new Dictionary<string, MappedFieldsRow>(StringComparer.OrdinalIgnoreCase);
			for (int t = 0; t < project.DataSourceCount; t++)
			{
				DataSourceInfo source = project[t];
				AvailableFieldsFromOneTable table = new AvailableFieldsFromOneTable { Table = source.InputTable };
				string[] columns = source.InputTable == null ? new string[0] : source.InputTable.GetColumnNames();
				for (int c = 0; c < columns.Length; c++)
				{
					table.Add(new FieldMapInfo(t) { FieldName = columns[c], TableName = source.Name, FieldIndex = c });
				}
				fields.TableList.Add(table);
			}
			foreach (MatchDefinitionsList list in MultipleMatchDefinitionsManager)
			{
				foreach (MatchDefinitionSingle criterion in list)
				{
					List<FieldMapInfo> compared = new List<FieldMapInfo>();
					foreach (AvailableFieldsFromOneTable table in fields.TableList)
					{
						bool hasMapped = false;
						// All fields of one table carry that source's name, so the first field
						// gives it. An empty table maps nothing.
						string fieldName = table.Count == 0 ? null : criterion.GetMappedFieldName(table[0].TableName, ref hasMapped);
						FieldMapInfo info = hasMapped ? fields.Find(table[0].TableName, fieldName) : null;
						// A field already placed by an earlier criterion stays in its row.
						if (info != null && !rowOfField.ContainsKey(info.TableName + "\n" + info.FieldName))
						{
							compared.Add(info);
						}
					}
					if (compared.Count > 0)
					{
						// The fields one criterion compares across sources share one new row.
						place(fields, rowOfField, new MappedFieldsRow(), compared);
					}
				}
			}
			Dictionary<string, MappedFieldsRow> rowOfName = new Dictionary<string, MappedFieldsRow>(StringComparer.OrdinalIgnoreCase);
			foreach (AvailableFieldsFromOneTable table in fields.TableList)
			{
				foreach (FieldMapInfo info in table)
				{
					MappedFieldsRow row;
					if (rowOfField.ContainsKey(info.TableName + "\n" + info.FieldName))
					{
						continue;
					}
					// A remaining field joins the row of its name unless that row already holds a
					// field of this source, as with two names differing only in case. In that case
					// a new row starts for the name.
					if (!rowOfName.TryGetValue(info.FieldName, out row) || row[info.TableName] != null)
					{
						rowOfName[info.FieldName] = row = new MappedFieldsRow();
					}
					place(fields, rowOfField, row, new List<FieldMapInfo> { info });
				}
			}
			MultipleMatchDefinitionsManager.AvailableFields = fields;
			MultipleMatchDefinitionsManager.SetAbsoluteIndices();
			foreach (MatchDefinitionsList list in MultipleMatchDefinitionsManager)
			{
				list.MarkTheFirstFieldInEveryGroup();
			}
		}

		private static void place(AvailableFields fields, Dictionary<string, MappedFieldsRow> rowOfField, MappedFieldsRow row, List<FieldMapInfo> infos)
		{
			// A reused row is listed only once.
			if (!fields.MappedFieldsRowList.Contains(row))
			{
				fields.MappedFieldsRowList.Add(row);
			}
			foreach (FieldMapInfo info in infos)
			{
				row[info.TableName] = info;
				rowOfField[info.TableName + "\n" + info.FieldName] = row;
			}
		}
	}

	/// <summary>
	/// A matching project, read from a .dmeproj file (XML):
	/// &lt;Project Name&gt; holding &lt;DataSource Name DataSourceType ConnectionString
	/// TableName SelectCmd&gt; elements (each with &lt;Transformation InputField OutputField
	/// Operation/&gt; children), &lt;MatchDefinition&gt; elements of &lt;Criterion&gt; elements (attributes
	/// named as MatchDefinitionSingle's properties, with &lt;Map Table Field/&gt; children) and
	/// &lt;Pair First Second/&gt; elements naming the sources to compare by index. In connection
	/// strings |DataDirectory| stands for the project file's folder.
	/// </summary>
	public class ProjectInfo : ProjectInfoCore
	{
		private readonly List<DataSourceInfo> dataSources = new List<DataSourceInfo>();
		private readonly List<MatchEngine.DataSourceIndexPair> pairs = new List<MatchEngine.DataSourceIndexPair>();

		public ProjectInfo()
		{
			MatchDefinitionBuilder = new MatchDefinitionBuilder(this);
			FinalExportSettings = new FinalExportSettings();
		}

		public MatchDefinitionBuilder MatchDefinitionBuilder { get; private set; }
		public FinalExportSettings FinalExportSettings { get; private set; }
		public MatchEngine MatchEngine { get; private set; }

		/// <summary>
		/// The folder the sources are imported into: the project's name under DataPath.
		/// </summary>
		public string DataPath
		{
			// A missing setting or name counts as empty, since Path.Combine rejects null.
			get { return Path.Combine(ApplicationSettings.DataPath ?? "", ProjectName ?? ""); }
		}

		public string TempDataPath
		{
			get { return Path.Combine(ApplicationSettings.TempDataPath ?? "", ProjectName ?? ""); }
		}

		public int DataSourceCount
		{
			get { return dataSources.Count; }
		}

		public DataSourceInfo this[int index]
		{
			get { return dataSources[index]; }
		}

		public void Add(DataSourceInfo dataSource)
		{
			dataSources.Add(dataSource);
		}

		/// <summary>
		/// Reads the project and imports its sources (or, with useImportedData, opens the rows
		/// imported before when there are any); with createMatchEngine, also creates the engine.
		/// </summary>
		public void Load(string fileName, bool createMatchEngine, bool useImportedData, Action<string> progress = null)
		{
			readProject(fileName);
			foreach (DataSourceInfo source in dataSources)
			{
				string error;
				// Imported rows are reused only when asked for and when the file exists. Otherwise
				// the source is read again, and a failed read stops the load.
				if (useImportedData && File.Exists(Path.Combine(DataPath, source.Name + ".odt")))
				{
					source.OpenImported(DataPath);
				}
				else if (!source.Refresh(DataPath, Path.Combine(DataPath, "uncomplete"), out error))
				{
					throw new InvalidDataException("data source " + source.Name + ": " + error);
				}
				if (progress != null)
				{
					progress("data source " + source.Name + ": " + source.InputTable.RecordCount + " rows");
				}
			}
			// This runs after all sources are open, since the mapping reads their columns.
			MatchDefinitionBuilder.InitialMapping();
			if (createMatchEngine)
			{
				CreateMatchEngine();
			}
		}

		/// <summary>
		/// Reads the project's settings without importing its data; false when the file can't be
		/// read (or, with throwOnError, the error).
		/// </summary>
		public bool LoadInfoSimple(string fileName, bool throwOnError)
		{
			try
			{
				readProject(fileName);
				return true;
			}
			catch (Exception)
			{
				if (throwOnError)
				{
					throw;
				}
				return false;
			}
		}

		private void readProject(string fileName)
		{
			fileName = IO.IOHelper.NormalizePath(fileName);
			XElement root = XDocument.Load(fileName).Root;
			// Without a Name attribute, the project is named after its file, and a data source
			// after its TableName.
			ProjectName = (string)root.Attribute("Name") ?? Path.GetFileNameWithoutExtension(fileName);
			// The folder ends with a separator, so |DataDirectory| followed by a file name gives a
			// full path.
			string folder = Path.GetDirectoryName(Path.GetFullPath(fileName)) + Path.DirectorySeparatorChar;
			foreach (XElement element in root.Elements("DataSource"))
			{
				ReaderConfiguration configuration = setProperties(new ReaderConfiguration(), element);
				if (configuration.ConnectionString != null)
				{
					configuration.ConnectionString = configuration.ConnectionString.Replace("|DataDirectory|", folder);
				}
				DataSourceInfo source = new DataSourceInfo(configuration, new AddressVerificationSettings());
				source.Name = (string)element.Attribute("Name") ?? configuration.TableName;
				foreach (XElement transformation in element.Elements("Transformation"))
				{
					source.ColumnTransformationList.Add(setProperties(new ColumnTransformation(), transformation));
				}
				dataSources.Add(source);
			}
			foreach (XElement definition in root.Elements("MatchDefinition"))
			{
				MatchDefinitionsList list = new MatchDefinitionsList(MatchDefinitionBuilder.MultipleMatchDefinitionsManager.Count);
				foreach (XElement element in definition.Elements("Criterion"))
				{
					MatchDefinitionSingle criterion = setProperties(new MatchDefinitionSingle(), element);
					foreach (XElement map in element.Elements("Map"))
					{
						criterion.MapField((string)map.Attribute("Table"), (string)map.Attribute("Field"));
					}
					list.Add(criterion);
				}
				MatchDefinitionBuilder.MultipleMatchDefinitionsManager.Add(list);
			}
			// Sources, definitions and pairs are appended to those already held. First and Second
			// must both be present, and they index the sources in file order.
			foreach (XElement pair in root.Elements("Pair"))
			{
				pairs.Add(new MatchEngine.DataSourceIndexPair((int)pair.Attribute("First"), (int)pair.Attribute("Second")));
			}
		}

		// Sets the object's properties named by the element's attributes.
		private static T setProperties<T>(T target, XElement element)
		{
			foreach (XAttribute attribute in element.Attributes())
			{
				// Name is not a property setting; readProject reads it itself.
				if (attribute.Name == "Name")
				{
					continue;
				}
				PropertyInfo property = typeof(T).GetProperty(attribute.Name.LocalName);
				// An unknown or read-only setting fails the load rather than being ignored.
				if (property == null || !property.CanWrite)
				{
					throw new InvalidDataException("unknown setting " + attribute.Name + " in " + element.Name);
				}
				// Enum names are matched case-sensitively. Other values are read in the invariant
				// culture, so "0.8" means the same on every machine.
				object value = property.PropertyType.IsEnum
					? Enum.Parse(property.PropertyType, attribute.Value)
					: Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture);
				property.SetValue(target, value, null);
			}
			return target;
		}

		/// <summary>
		/// Transforms every source.
		/// </summary>
		public void RunTransformation(Action<string> progress)
		{
			foreach (DataSourceInfo source in dataSources)
			{
				source.RunTransformation();
				if (progress != null)
				{
					progress("data source " + source.Name + " transformed");
				}
			}
		}

		/// <summary>
		/// A new engine over the project's sources and definitions. It compares the pairs the
		/// project names, or else each source with itself and with every later one.
		/// </summary>
		public MatchEngine CreateMatchEngine()
		{
			// The old engine is disposed, which closes its result tables.
			if (MatchEngine != null)
			{
				MatchEngine.Dispose();
			}
			// A copy, so the default pairs added below stay out of the project's own list. The
			// defaults include each source paired with itself, to find duplicates within it.
			List<MatchEngine.DataSourceIndexPair> enginePairs = new List<MatchEngine.DataSourceIndexPair>(pairs);
			if (enginePairs.Count == 0)
			{
				for (int a = 0; a < dataSources.Count; a++)
				{
					for (int b = a; b < dataSources.Count; b++)
					{
						enginePairs.Add(new MatchEngine.DataSourceIndexPair(a, b));
					}
				}
			}
			// The engine writes its results under TempDataPath, in a folder of its own.
			MatchEngine = new MatchEngine(dataSources.Cast<IMatchSource>().ToList(), MatchDefinitionBuilder.MultipleMatchDefinitionsManager,
				enginePairs, TempDataPath);
			return MatchEngine;
		}

		public override void Dispose()
		{
			if (MatchEngine != null)
			{
				MatchEngine.Dispose();
				MatchEngine = null;
			}
			foreach (DataSourceInfo source in dataSources)
			{
				source.Dispose();
			}
		}
	}
}
