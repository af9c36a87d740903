/*
 * Describes its inputs in j, and in t lists the tables at the service URL. t reads the response as
 * protobuf bytes, closes the connection, parses the bytes into a GIH, and pushes one output record
 * per table with its name. Both the request and the parsing wrap any failure in a kv with the
 * ApacheHBaseTablesList code.
 */
using System;

using EvdeFen.ApacheHBase;

namespace rho170n {
  internal class GIk : HBaseRestCore, Ik {
    public string j() {
      IlX bZ = new IlX();

      bZ.xc("<rsb:info                      desc='Lists all the tables for the specified Dataset.' >");
      bZ.xc(HBaseRestCore.NamespaceInfo);
      bZ.xc(HBaseRestCore.ServerInputs);

      bZ.xc(HBaseRestCore.PageSizeInput);

      bZ.xc(HBaseRestCore.PageTokenInput);

      bZ.xc("<input name='lograwbytes'      desc='Specifies whether to log the raw bytes for debugging purposes.' />");

      bZ.xc("<Output name='name'            desc='The name of the table.' />");

      bZ.xc("</rsb:info>");

      string Y = bZ.ToString();

      return Y;
    }

    public void t(IqM c) {
      Context = c;
      string responseData = ""; 
      IF response = new IF(Context.Hl(), HBaseRestCore.GetConnectionId(c));
      response.h(this);
      response.F(true);
      response.v(HBaseRestCore.GetServiceUrl(Context.Hl()));
      response.u("application/x-protobuf");
      byte[] responseBytes = null;

      try {
        response.T();

        if (!RG.xW(c.Hl(""))) {
          responseBytes = RG.TR(response.J().Trim());
        } else {
          responseBytes = response.k();
        }

        LogData(c, responseBytes);
      } catch (System.Exception MY) {
        throw new kv("ApacheHBaseTablesList", RG.TL(MY));
      } finally {
        response.P();
      }


      GIH TableResponse = null;

      try {
        // Parsing happens only after response.P has run, so the connection is already closed even
        // when the bytes are malformed.
        TableResponse = GIH.h().I(responseBytes);
      } catch (System.Exception MY) {
        throw new kv("ApacheHBaseTablesList", MY.Message);
      }

      // One record is reused for every table: its name is set again before each c.Hc push.
      Isu rtn = Context.Hp();
      rtn.HU(true);
      for (int i = 0; i < TableResponse.Y().Count; i++) {
        rtn.pD("name", TableResponse.Y()[i]);
        c.Hc();
      }
    }
  }
}
