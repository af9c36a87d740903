using System;
using System.Collections.Generic;
using System.Text;

namespace gardelio.Data.DataTransformation
{
	public enum TransformationType
	{
		Trim,
		RemoveSpaces,
		RemovePunctuation,
		DigitsOnly
	}

	/// <summary>
	/// One operation on one column: reads InputField and writes OutputField (the same name
	/// replaces the column).
	/// </summary>
	public class ColumnTransformation
	{
		public string InputField { get; set; }
		public string OutputField { get; set; }
		public TransformationType Operation { get; set; }

		public string Apply(string value)
		{
			// Null stays null for every operation.
			if (value == null)
			{
				return null;
			}
			switch (Operation)
			{
				case TransformationType.Trim:
					return value.Trim();
				case TransformationType.RemoveSpaces:
					return keep(value, c => !char.IsWhiteSpace(c));
				case TransformationType.RemovePunctuation:
					// Symbols go too, not only punctuation: "A-1+b$" gives "A1b".
					return keep(value, c => !char.IsPunctuation(c) && !char.IsSymbol(c));
				default:
					// DigitsOnly and any operation not listed. char.IsDigit also keeps decimal
					// digits from other scripts.
					return keep(value, char.IsDigit);
			}
		}

		private static string keep(string value, Func<char, bool> keepChar)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in value)
			{
				if (keepChar(c))
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// A data source's transformations, applied in order.
	/// </summary>
	public class ColumnTransformationList : List<ColumnTransformation>
	{
		/// <summary>
		/// Replaces this list's transformations with those of the other.
		/// </summary>
		public void Copy(ColumnTransformationList other)
		{
			Clear();
			// The same transformation objects are then shared by both lists.
			AddRange(other);
		}
	}

	/// <summary>
	/// A named column on its way through the diagram: an input column, or the result of a
	/// transformation of an earlier flow.
	/// </summary>
	public class DataFlow
	{
		public DataFlow(string name, DataFlow source, ColumnTransformation transformation)
		{
			Name = name;
			Source = source;
			Transformation = transformation;
		}

		public string Name { get; private set; }
		public DataFlow Source { get; private set; }
		public ColumnTransformation Transformation { get; private set; }

		/// <summary>
		/// True when this flow is computed, directly or through other flows, from the given one.
		/// </summary>
		public bool IsAfter(DataFlow other)
		{
			// This compares objects, not names, and starts at Source, so a flow is never after
			// itself.
			for (DataFlow flow = Source; flow != null; flow = flow.Source)
			{
				if (flow == other)
				{
					return true;
				}
			}
			return false;
		}

		public object GetValue(VariableTable input, int row)
		{
			if (Source == null)
			{
				return input.GetData(row, Name);
			}
			object value = Source.GetValue(input, row);
			// Each step in the chain works on text. Non-string values are converted with
			// Convert.ToString, which uses the current culture.
			return Transformation.Apply(value == null ? null : Convert.ToString(value));
		}
	}

	public class DataFlowCollection : List<DataFlow>
	{
		/// <summary>
		/// The flow of that name, or null.
		/// </summary>
		public DataFlow this[string name]
		{
			// The lookup ignores case and returns the first match.
			get { return Find(flow => string.Equals(flow.Name, name, StringComparison.OrdinalIgnoreCase)); }
		}
	}

	/// <summary>
	/// The columns of a data source (Inputs) and the columns after its transformations
	/// (Outputs, in input order, then the new ones).
	/// </summary>
	public class TransformationDiagram
	{
		public TransformationDiagram(VariableTable input, ColumnTransformationList transformations, int lastTransformation)
		{
			Inputs = new DataFlowCollection();
			Outputs = new DataFlowCollection();
			foreach (string column in input.GetColumnNames())
			{
				DataFlow flow = new DataFlow(column, null, null);
				Inputs.Add(flow);
				Outputs.Add(flow);
			}
			// lastTransformation is an inclusive index: 0 applies only the first transformation,
			// and a negative value applies none.
			for (int i = 0; i < transformations.Count && i <= lastTransformation; i++)
			{
				ColumnTransformation transformation = transformations[i];
				// The lookup is in Outputs, so a transformation can read the result of an earlier
				// one. With input A, the list A→A then A→C makes C come from the transformed A.
				DataFlow source = Outputs[transformation.InputField];
				if (source == null)
				{
					throw new ArgumentException("no column " + transformation.InputField + " to transform");
				}
				// A null OutputField writes back to the input column.
				DataFlow result = new DataFlow(transformation.OutputField ?? transformation.InputField, source, transformation);
				int existing = Outputs.FindIndex(flow => string.Equals(flow.Name, result.Name, StringComparison.OrdinalIgnoreCase));
				if (existing >= 0)
				{
					// A replaced column keeps its place, so the outputs stay in input order with
					// new columns at the end.
					Outputs[existing] = result;
				}
				else
				{
					Outputs.Add(result);
				}
			}
		}

		public DataFlowCollection Inputs { get; private set; }
		public DataFlowCollection Outputs { get; private set; }
	}

	/// <summary>
	/// Holds a data source's diagram and whether its transformed values are up to date.
	/// </summary>
	public class DiagramVariableTableHelper
	{
		public bool Processed { get; set; }
		public TransformationDiagram FirstTransformationDiagram { get; set; }
	}

	public class DiagramGenerator
	{
		public DiagramGenerator()
		{
			DiagramVariableTableHelper = new DiagramVariableTableHelper();
		}

		public DiagramVariableTableHelper DiagramVariableTableHelper { get; private set; }
	}
}
