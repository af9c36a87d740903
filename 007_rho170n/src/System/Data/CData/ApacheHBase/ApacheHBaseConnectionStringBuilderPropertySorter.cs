using System;

namespace System.Data.CData.ApacheHBase
{
	/// <summary>
	/// Creates custom sorting for ADO.NET Provider Connection properties for data sources.
	/// </summary>
	public class ApacheHBaseConnectionStringBuilderPropertySorter : Attribute
	{
		/// <summary>
		/// Initializes a new instance of theApacheHBaseConnectionStringBuilderPropertySorter class that holds values to display in drop-down list controls.
		/// </summary>
		public ApacheHBaseConnectionStringBuilderPropertySorter(String[] excludedValues) { ExcludedValues = excludedValues; }
		
		/// <summary>
		/// Initializes a new instance of the ApacheHBaseConnectionStringBuilderPropertySorter class  that holds values inclued and not excluded to display in drop-down list controls.
		/// </summary>
		public ApacheHBaseConnectionStringBuilderPropertySorter(String[] excludedValues, String[] candidateValues) { ExcludedValues = excludedValues; CandidateValues = candidateValues; }
		
		/// <summary>
		/// Without arguments both lists stay null, and the converter then filters nothing out.
		/// </summary>
		public ApacheHBaseConnectionStringBuilderPropertySorter() {}
			/// <summary>
			/// Values that should not be added to the ADO.NET Provider Connection string.
			/// </summary>
		public String[] ExcludedValues { get; set; }
		
		/// <summary>
		/// Values that should be added to the ADO.NET Provider Connection string.
		/// </summary>
		public String[] CandidateValues { get; set; }
		
	}
}
