using System;
using System.IO;
using gardelio.AddressVerification;
using gardelio.Data;
using gardelio.Data.DataTransformation;

namespace gardelio.Matching.Project
{
	/// <summary>
	/// A data source of a project: how it is read, its imported rows (InputTable), its
	/// transformations and their result (TransformedValuesTable), which the engine matches on
	/// when present.
	/// </summary>
	public class DataSourceInfo : IMatchSource, IDisposable
	{
		private string name;

		public DataSourceInfo(ReaderConfiguration readerConfiguration = null, AddressVerificationSettings addressVerificationSettings = null)
		{
			ReaderConfiguration = readerConfiguration;
			AddressVerificationSettings = addressVerificationSettings ?? new AddressVerificationSettings();
			ColumnTransformationList = new ColumnTransformationList();
			DiagramGenerator = new DiagramGenerator();
		}

		public ReaderConfiguration ReaderConfiguration { get; set; }
		public AddressVerificationSettings AddressVerificationSettings { get; private set; }
		public ColumnTransformationList ColumnTransformationList { get; private set; }
		public DiagramGenerator DiagramGenerator { get; private set; }
		public OnDriveTable InputTable { get; set; }
		public VariableTable TransformedValuesTable { get; private set; }

		/// <summary>
		/// The source's name; without one, its input table's.
		/// </summary>
		public string Name
		{
			get { return name ?? (InputTable == null ? null : InputTable.Name); }
			set { name = value; }
		}

		VariableTable IMatchSource.Table
		{
			// Matching reads the transformed rows once RunTransformation has made them, and the
			// imported rows until then.
			get { return TransformedValuesTable ?? InputTable; }
		}

		/// <summary>
		/// Reads the source again through its connection: the rows are first written under
		/// uncompletePath and moved into dataPath only once all are read, so a failed read leaves
		/// the earlier import in place.
		/// </summary>
		public bool Refresh(string dataPath, string uncompletePath, out string error)
		{
			error = "";
			if (ReaderConfiguration == null)
			{
				error = "data source " + Name + " has no reader configuration";
				return false;
			}
			DbHelper reader = new DbHelper(ReaderConfiguration);
			if (!reader.ReadTable(ReaderConfiguration, true, out error))
			{
				return false;
			}
			OnDriveTable incomplete = ReaderToVariableTableConvertor.Copy(reader, uncompletePath, Name, ref error);
			if (incomplete == null)
			{
				return false;
			}
			string importedFile = incomplete.FileName;
			// The incomplete table is closed, and the old input table too, so both files are free
			// to be moved and replaced.
			incomplete.Dispose();
			if (InputTable != null)
			{
				InputTable.Dispose();
			}
			Directory.CreateDirectory(IO.IOHelper.NormalizePath(dataPath));
			string target = Path.Combine(IO.IOHelper.NormalizePath(dataPath), Path.GetFileName(importedFile));
			// An earlier import of the same name is replaced. File.Delete does nothing when there
			// is no such file.
			File.Delete(target);
			File.Move(importedFile, target);
			OpenImported(dataPath);
			// The transformed rows came from the old import. Dropping them makes matching read the
			// new rows, and Processed false makes RunTransformation compute them again.
			TransformedValuesTable = null;
			DiagramGenerator.DiagramVariableTableHelper.Processed = false;
			return true;
		}

		/// <summary>
		/// Opens the rows imported earlier under dataPath.
		/// </summary>
		public void OpenImported(string dataPath)
		{
			InputTable = new OnDriveTable(dataPath, Name, FileAccess.Read, FileShare.Read, false, true,
				OperationModes.OnDriveFullCaching, false, OnDriveTable.PrioritiesForMemory.None);
		}

		/// <summary>
		/// Builds the diagram from the transformations up to lastTransformation (-1: none, so each
		/// column goes through unchanged; by default all).
		/// </summary>
		public void CreateDiagram(int lastTransformation = int.MaxValue)
		{
			DiagramGenerator.DiagramVariableTableHelper.FirstTransformationDiagram = new TransformationDiagram(InputTable, ColumnTransformationList, lastTransformation);
			// Once the diagram changes, the transformed rows computed before no longer count.
			DiagramGenerator.DiagramVariableTableHelper.Processed = false;
		}

		/// <summary>
		/// Computes the diagram's outputs for every input row into TransformedValuesTable, unless
		/// that was done since the diagram last changed.
		/// </summary>
		public void RunTransformation()
		{
			DiagramVariableTableHelper helper = DiagramGenerator.DiagramVariableTableHelper;
			if (helper.FirstTransformationDiagram == null)
			{
				CreateDiagram();
			}
			if (helper.Processed)
			{
				return;
			}
			DataFlowCollection outputs = helper.FirstTransformationDiagram.Outputs;
			InMemoryTable table = new InMemoryTable(Name, false, false);
			foreach (DataFlow output in outputs)
			{
				// An output with no source passes an input column through and keeps its type.
				// Computed outputs are strings.
				table.AddField(output.Name, output.Source == null ? InputTable.GetColumnType(InputTable.GetColumnIndex(output.Name)) : typeof(string), true);
			}
			for (int row = 0; row < InputTable.RecordCount; row++)
			{
				for (int col = 0; col < outputs.Count; col++)
				{
					table.SetData(outputs[col].GetValue(InputTable, row), row, col);
				}
			}
			TransformedValuesTable = table;
			// Set only after every row is written, so a failure midway leaves the transformation
			// to run again.
			helper.Processed = true;
		}

		public void Dispose()
		{
			if (InputTable != null)
			{
				InputTable.Dispose();
			}
		}
	}
}
