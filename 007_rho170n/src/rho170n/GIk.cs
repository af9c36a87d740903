using System;

using EvdeFen.ApacheHBase;

namespace rho170n {
  internal class GIk : GIa, Ik {
    public string j() {
      IlX bZ = new IlX();

      bZ.xc("<rsb:info                      desc='Lists all the tables for the specified Dataset.' >");
      bZ.xc(GIa.V);
      bZ.xc(GIa.bqe);

      bZ.xc(GIa.u);

      bZ.xc(GIa.A);

      bZ.xc("<input name='lograwbytes'      desc='Specifies whether to log the raw bytes for debugging purposes.' />");

      bZ.xc("<Output name='name'            desc='The name of the table.' />");

      bZ.xc("</rsb:info>");

      string Y = bZ.ToString();

      return Y;
    }

    public void t(IqM c) {
      bqf = c;
      string responseData = ""; 
      IF response = new IF(bqf.Hl(), GIa.F(c));
      response.h(this);
      response.F(true);
      response.v(GIa.n(bqf.Hl()));
      response.u("application/x-protobuf");
      byte[] responseBytes = null;

      try {
        response.T();

        if (!RG.xW(c.Hl(""))) {
          responseBytes = RG.TR(response.J().Trim());
        } else {
          responseBytes = response.k();
        }

        WW(c, responseBytes);
      } catch (System.Exception MY) {
        throw new kv("ApacheHBaseTablesList", RG.TL(MY));
      } finally {
        response.P();
      }


      GIH TableResponse = null;

      try {
        TableResponse = GIH.h().I(responseBytes);
      } catch (System.Exception MY) {
        throw new kv("ApacheHBaseTablesList", MY.Message);
      }

      Isu rtn = bqf.Hp();
      rtn.HU(true);
      for (int i = 0; i < TableResponse.Y().Count; i++) {
        rtn.pD("name", TableResponse.Y()[i]);
        c.Hc();
      }
    }
  }
}
