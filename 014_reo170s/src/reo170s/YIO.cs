using reo170s;
namespace reo170s
{
/// <summary>
/// Part record. Unlike YIv and YIe, its string fields stay null until they are assigned.
/// </summary>
internal sealed class YIO
{
public string V;
public long X;
public string j;
public string bpy;
public string D;
public YIO(){}
internal YIO(string b,long c,string d,string e){
V=b;X=c;j=d;bpy=e;}
/// <summary>
/// D is set apart from the constructor and stays null if this is never called.
/// </summary>
internal void I(string b){D=b;}
}
}
