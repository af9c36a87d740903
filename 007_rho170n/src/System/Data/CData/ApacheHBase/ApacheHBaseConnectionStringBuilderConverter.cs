/*
 * Supplies the drop-down choices a property grid shows for a connection property. It reads the
 * sorter attribute on the property being edited and narrows the inherited standard values using
 * that attribute's excluded and candidate lists.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace System.Data.CData.ApacheHBase
{
	/// <summary>
	/// Provides a String converter that is used to convert ApacheHBase Connection properties from string values. 
	/// </summary>
	#region ApacheHBaseConnectionStringBuilderConverter

	public class ApacheHBaseConnectionStringBuilderConverter : StringConverter
	{
		public ApacheHBaseConnectionStringBuilderConverter() : base() {}



		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (context == null)
				return null;
			ApacheHBaseConnectionStringBuilderPropertySorter sorter = (ApacheHBaseConnectionStringBuilderPropertySorter)context.PropertyDescriptor.Attributes[typeof(ApacheHBaseConnectionStringBuilderPropertySorter)];
			String[] rs = new String[]{};
			// Matching ignores case by upper-casing both sides. An empty or null candidate list
			// keeps every value that is not excluded; for example, excluded {"none"} drops "NONE".
			if (sorter != null)
				return new StandardValuesCollection(base.GetStandardValues(context).Cast<string>()
					.Where(x => !Array.Exists(sorter.ExcludedValues ?? rs, y => y.ToUpperInvariant() == x.ToUpperInvariant()))
					.Where(x =>  sorter.CandidateValues == null || sorter.CandidateValues.Length == 0 || Array.Exists(sorter.CandidateValues, y => y.ToUpperInvariant() == x.ToUpperInvariant()))
					.ToList());
			return base.GetStandardValues(context);	
		}
		

	}

	#endregion
}
