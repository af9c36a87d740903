/*
 * Defines the RTF entry that CuH's static constructor registers through VJ.j.
 */
using EvdeFen.Sql;

namespace rxo180C 
{
	sealed internal class Cup: RN
	{
		public Cup()
			: base("RTF", 16, 1, 1)
		{
		}
	}
}
