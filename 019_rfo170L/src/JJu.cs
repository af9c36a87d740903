/*
 * Sends a metadata SOAP call whose method and body come from the "method" and "soapbody" inputs,
 * and reports createMetadata errors as an mw exception. V reuses sessionid and metadataServerUrl
 * only when neither is flagged by po.eX, and otherwise calls y(j). OR stores the error code and
 * message, and V throws once parsing ends if a code was stored.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace rfo170L
{
	internal class JJu : Jcd, cm, cG
	{
    private object errorCode = null;
    private string errorMessage = null;
	public void V(cQo j)
	{
	    this.a = j;
	    this.S = new Jmw(j);
	    if(po.eX(j.WY("sessionid")) || po.eX(j.WY("metadataServerUrl")))
			y(j);
	    else
	    {
	        this.h = j.WY("sessionid");
	        this.bta = j.WY("metadataServerUrl");
	    }
	    
	    S.U("xsi", "http://www.w3.org/2001/XMLSchema-instance");
	    S.M("http://soap.sforce.com/2006/04/metadata");
	    S.y(j.WY("method"));
     	S.Z(bta);
	    S.c("<SessionHeader xmlns=\"http://soap.sforce.com/2006/04/metadata\"><sessionId>" + h + "</sessionId></SessionHeader>");
	    S.b(j.WY("soapbody"));
	    S.N("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result");
	    S.h();
	    
	    String s = S.x();
	    Jx p0 = new Jx(j);
	    
	    crt cmap = new crt();
		cmap.N("/soapenv:Envelope/soapenv:Body/createMetadataResponse/result/errors/statusCode", "errorcode");
		cmap.N("/soapenv:Envelope/soapenv:Body/createMetadataResponse/result/errors/message", "exceptionMessage");
	    
	    p0.U(this);
	    p0.r(s, cmap, "/soapenv:Envelope/soapenv:Body/", false);
		
		if (this.errorCode != null)
        	throw new mw("DDL Operation :", this.errorMessage);
	}
	public void OK(ccY<cSp> pqueue)
	{
	}
	public void OR(cQo j)
	{
		cSp child = j.Wj();
		   // Each element with an errorcode overwrites the stored pair, so the last one parsed is
		   // reported; e.g. code "C" with a message po.eX flags yields "Failed to apply the DDL
		   // operationC".
		   if (child.FO("errorcode") != null)
		   {
			   this.errorCode = child.FO("errorcode");
               this.errorMessage = child.FO("exceptionMessage");
               
               if (po.eX(this.errorMessage))
                   this.errorMessage = "Failed to apply the DDL operation" + this.errorCode;
		   }
	}
	public string R()
	{
		string rc = "";
		return rc;
	}
}
}
