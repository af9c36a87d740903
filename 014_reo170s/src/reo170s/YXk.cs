/*
 * Maps an index to one of five fixed words, and forwards a call to mm.
 */
using Microsoft.Win32;

namespace reo170s
{
	internal partial class YXk
	{
		private static string Tp(int index)
		{
			string[] array = new string[]
			{
				"delete",
				"persist",
				"off",
				"truncate",
				"memory"
			};
			// An index equal to Kq's result for the array gives null instead of an element.
			return (index == Kq<string>(array)) ? null : array[index];
		}

		private static void mw(YXk.@in target, YXk.AO first, YXk.AO second, int unused, int mode)
		{
			// The int parameter named unused is not passed on; null fills mm's fourth argument.
			YXk.mm(target, first, second, null, mode);
		}
	}
}
