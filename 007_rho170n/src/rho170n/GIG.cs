/*
 * Describes its inputs as an rsb:info markup block in j, and in t writes one HBase row. t builds a
 * URL from tablename and rowkey plus optional column and timestamp segments, sends a JSON body
 * built from the JSONRequestPath and JSONRequestValue pairs, and picks the call from the operation
 * input. t must set Context before BuildRequestBody runs, because the body is read from that
 * shared field.
 */
using System;
using EvdeFen.ApacheHBase;


namespace rho170n {
  /// <summary>
  /// Saving Data to Apache HBase
  /// </summary>
  internal class GIG : HBaseRestCore, Ik {
    public string j() {
      IlX bZ = new IlX();
      
      bZ.xc("<rsb:info                                desc='Retrieves data from the HBase REST service.' >");
      bZ.xc(HBaseRestCore.NamespaceInfo);
      bZ.xc(HBaseRestCore.ConnectionInputs);
      bZ.xc(HBaseRestCore.ServerInputs);
      bZ.xc("<input name='tablename'                  desc='The name of the table to update data for.' required=true />");
      bZ.xc("<input name='rowkey'                     desc='The key of the row to update.' required=true />");
      bZ.xc("<input name='column'                     desc='The column and/or qualifier (column:qualifier) to update.' />");
      bZ.xc("<input name='timestamp'                  desc='The timestamp of the column to update.' />");
      bZ.xc("<input name='JSONRequestRowKeyPath#'     desc='Collection of JSON RowKey XPaths to be sent in the request, each xpath must have an JSONRequestRowKeyValue matching it.' />");
      bZ.xc("<input name='JSONRequestRowKeyValue#'    desc='Collection of JSON RowKey XPath values, each value must have an JSONRequestRowKeyPath matching it.' />");
      bZ.xc("<input name='JSONRequestPath#'           desc='Collection of JSON XPaths to be sent in the request, each xpath must have an JSONRequestValue matching it.' />");
      bZ.xc("<input name='JSONRequestValue#'          desc='Collection of JSON XPath values, each value must have an JSONRequestPath matching it.' />");
      bZ.xc("<input name='operation'                  desc='The type of operation you wish to perform when submitting the HBase data.' values='INSERT,UPDATE,DELETE' required=true />");
      bZ.xc("<output name='*'                         desc='Entities may be returned with many values.' />");
      bZ.xc("</rsb:info>");

      string Y = bZ.ToString();

      return Y;
    }
    
    public void t(IqM c) {
      Context = c;

      // Segments are joined with slashes, so tablename t1, rowkey r1 and column cf:q give a URL
      // ending in t1/r1/cf:q; a timestamp, when given, is appended after the column segment.
      string url = HBaseRestCore.GetServiceUrl(c.Hl()) + c.Hl("tablename") + "/" + c.Hl("rowkey");
      if (!RG.xW(c.Hl("column"))) {
        url = url + "/" + c.Hl("column");
      }

      if (!RG.xW(c.Hl("timestamp"))) {
        url = url + "/" + c.Hl("timestamp");
      }
    
      IF cbe = new IF(c.Hl(), HBaseRestCore.GetConnectionId(c));
      cbe.h(this);
      cbe.v(url);
      cbe.b("application/json");
      cbe.u("application/json");
      // The body is built before the try block, so a path/value count mismatch throws before any
      // request is sent.
      cbe.C(this.BuildRequestBody());

      try {
        // Only DELETE, in any letter case, takes cbe.n; INSERT, UPDATE and every other value go to
        // cbe.w.
        if ((c.Hl("Operation")).ToUpper().Equals("DELETE")) {
          cbe.n();
        } else {
          cbe.w();
        }

        c.lz("Success", "true");
        c.Hc();
      } catch (System.Exception eY) {
        // Any failure is rethrown as a kv whose message starts with the operation value; Success
        // is set only when the call returned without throwing, and cbe.P in finally runs on both
        // paths.
        throw new kv("ApacheHBaseOpsSendData", c.Hl("Operation") + " failed: " + eY.Message);
      } finally {
        cbe.P();
      }
    }
    
    private string BuildRequestBody() {
      GR aT = new GR();

      // Paths and values are paired by index, so their counts must match; for example, two paths
      // with one value are rejected here.
      if(Context.HS("JSONRequestPath") != Context.HS("JSONRequestValue")) {
        throw new kv("ApacheHBaseOpsSendData", "You must specify an JSONRequestPath for each JSONRequestValue, and vice versa.");
      }

      for(int i = 0;i < Context.HS("JSONRequestPath");i++) {
        aT.m(RG.NN(Context.ly("JSONRequestPath", i), ""), RG.NN(Context.ly("JSONRequestValue", i), ""), IH<Iu>.K);
      }

      string result = aT.ToString();
      
      return result;
    }
  }
}
