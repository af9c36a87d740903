using System;
using EvdeFen.Internal.Services;

namespace EvdeFen.SugarCRM
{
	// One call of a registry operation: its name, its values (inputs, and the row a handler
	// writes before HandleResults), what it works with (interaction values such as "connection")
	// and the result rows.
	internal class WSOperationData
	{
		private string _operation;
		/// <summary>
		/// Names ignore case, so "Module" and "module" are one value.
		/// </summary>
		private HashMap<string, string> _values = new HashMap<string, string>(StringComparer.OrdinalIgnoreCase);
		private HashMap<string, object> _interaction = new HashMap<string, object>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Rows are appended and never cleared, so a second run adds to the first run's rows.
		/// </summary>
		private ArrayList<HashMap<string, string>> _results = new ArrayList<HashMap<string, string>>();

		public WSOperationData(string operation)
		{
			_operation = operation;
		}

		// The operation's name.
		public string getOperationValue()
		{
			return _operation;
		}

		public string getOperationValue(string name)
		{
			return _values.get(name);
		}

		public void putOperationValue(string name, string value)
		{
			_values.put(name, value);
		}

		public object getInteractionValue(string name)
		{
			return _interaction.get(name);
		}

		public void putInteractionValue(string name, object value)
		{
			_interaction.put(name, value);
		}

		// Adds the current values as a result row.
		public void HandleResults()
		{
			// A copy, so later putOperationValue calls do not change a row already added.
			HashMap<string, string> row = new HashMap<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var value in _values)
			{
				row.put(value.Key, value.Value);
			}
			_results.Add(row);
		}

		// Runs the handler's REST operation with the service info and the operation's values as
		// inputs; each row it writes becomes a result row.
		public void HandledOperation(IOperationHandler handler, WSServiceInfo serviceInfo)
		{
			lIV request = new lIV();
			// Service settings are given first, then the operation's values.
			foreach (var setting in serviceInfo)
			{
				request.OW().Qd(setting.Key, setting.Value);
			}
			foreach (var value in _values)
			{
				request.OW().Qd(value.Key, value.Value);
			}
			handler.CreateOperation(this).n(request);
			// Each output row becomes a result row with every member the reply has, with names
			// ignoring case.
			foreach (lHs output in request.Rows())
			{
				HashMap<string, string> row = new HashMap<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (string name in output.OC("*"))
				{
					row.put(name, output.OT(name));
				}
				_results.Add(row);
			}
		}

		public ArrayList<HashMap<string, string>> getResults()
		{
			return _results;
		}
	}
}
