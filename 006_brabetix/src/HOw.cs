/*
 * HOw stores settings.Cn("serverversion") in field r when jG is called.
 */
using brabetix;
using EvdeFen.Sql;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Web;
 
namespace brabetix
{
    internal sealed class HOw : Gy
    {
		public string r;
		public void jG(CIx settings)
		{
			r = settings.Cn("serverversion");
		}
    }
}
