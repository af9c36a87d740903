/*
 * HON keeps the CIx settings passed to jG in field D.
 */
using brabetix;
using EvdeFen.Sql;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Web;
 
namespace brabetix
{
    internal sealed class HON : Gy
    {
		public CIx D;
		public void jG(CIx settings)
		{
			this.D = settings;
		}
    }
}
