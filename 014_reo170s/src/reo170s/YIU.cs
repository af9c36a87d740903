/*
 * Two-string record whose n and W the second constructor sets.
 */
using reo170s;
namespace reo170s
{
internal sealed class YIU
{
public string n;
public string W;
public YIU(){}
public YIU(string b,string c){n=b;W=c;}
}
}
