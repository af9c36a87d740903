/*
 * Pairs a capability name, kept in its original casing, with the text value read for it.
 */
using System.Runtime.CompilerServices;

namespace App.DataProvider.EvdeFen
{
	internal sealed class CapabilityEntry
	{
		public CapabilityEntry(string text, string text2)
		{
			this.Name = text;
			this.Value = text2;
		}

		public readonly string Name;

		public readonly string Value;
	}
}
