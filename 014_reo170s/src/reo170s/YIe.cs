/*
 * Record of nineteen fields, each initialized so none is null after the parameterless constructor:
 * strings empty, y zero, d a new Iss, N a YIU of two empty strings.
 */
using reo170s;
namespace reo170s
{	
internal sealed class YIe
{
public string x="";
public string s="";
public string K="";
public string C="";
public string Y="";
public long y=0;
public string t="";
public Iss d=new Iss();
public YIU N=new YIU("","");
public string P="";
public string D="";
public string H="";
public string o="";
public string R="";
public string J="";
public string A="";
public string B="";
public string n="";
public string g="";
internal YIe(){}
internal YIe(string b,string c,string e,string f,string i,long k,string l,Iss m,string p,string q,string u,string v,string w,string z,string af,string ag,string ai,string al){
x=b;s=c;K=e;C=f;Y=i;y=k;t=l;d=m;P=p;D=q;H=u;o=v;R=w;J=z;A=af;B=ag;n=ai;g=al;}
public void I(YIU b){N=b;}
}
}
