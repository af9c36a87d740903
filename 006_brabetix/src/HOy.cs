/*
 * HOy only holds string fields; c, U and j start null and all the others start empty.
 */
using brabetix;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Web;
 
namespace brabetix
{
    internal sealed class HOy
    {
		public string c,U,j,R="",b="",E="",x="",V="",d="",k="",y="",n="",L="",S="",o="",P="",A="",m="",t="",G="",f="",W="";
    }
}
