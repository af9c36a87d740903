/*
 * HOa stores two strings and a string array; the single-value constructor wraps its value in a
 * one-element array.
 */
using brabetix;
using EvdeFen.Sql;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Web;
 
namespace brabetix
{
    internal class HOa
    {
		public readonly string l;
		public readonly string A;
		public readonly string[] t;
		public HOa(string first,string second,string[] values)
		{
			l = first;
			A = second;
			t= values;
		}
		public HOa(string first, string second, string value)
		{
			l = first;
			A = second;
			t = new string[]{value};
		}
    }
}
