/*
 * Two-string record; the two-argument constructor sets s, then U.
 */
using reo170s;
namespace reo170s
{	
internal sealed class YIv
{
public string s="";
public string U="";
internal YIv(){}
internal YIv(string b,string c){s=b;U=c;}
}
}
