/*
 * Describes its inputs in j, and in t reads one HBase row or a scanner page as protobuf and turns
 * it into output rows and, optionally, a schema. t first seeds the schema M and the encoding map w
 * from the SchemaColumnName, SchemaType and SchemaEncoding inputs, then picks the URL: the url
 * input for a later page, a new scanner when row_key is empty, or a direct row path. u walks each
 * row's cells, emitting rows at once or buffering them while the schema is gathered, and
 * PushBufferedRows writes the schema and then the buffer once, clearing R so later rows stream
 * directly.
 */
using System;
using System.Data;
using EvdeFen.ApacheHBase;


namespace rho170n {
  /// <summary>
  /// Getting Table Data from the Apache HBase REST API
  /// </summary>
  internal class GII : HBaseRestCore, Ik {
    /// <summary>
    /// The schema definition.
    /// </summary>
    protected internal ky M;

    /// <summary>
    /// A dictionary of field encodings.
    /// </summary>
    protected internal IIH<string, string> w;

    /// <summary>
    /// Specifies whether it is simply checking for the schema.
    /// </summary>
    protected internal bool bqg;

    /// <summary>
    /// Specifies whether the schema is pushed before the rows.
    /// </summary>
    protected internal bool R;
    
    /// <summary>
    /// The type detection scheme (1 when rows are scanned).
    /// </summary>
    protected internal int o = 0;

    /// <summary>
    /// The number of rows to scan for schema detection.
    /// </summary>
    protected internal int S;

    /// <summary>
    /// The url.
    /// </summary>
    protected internal string C;

    protected internal bool h;
    public string j() {
      IlX bZ = new IlX();
      
      bZ.xc("<rsb:info                                desc='Retrieves data from the HBase REST service.' >");
      bZ.xc(HBaseRestCore.NamespaceInfo);
      bZ.xc(HBaseRestCore.ConnectionInputs);
      bZ.xc(HBaseRestCore.ServerInputs);

      bZ.xc(HBaseRestCore.PageSizeInput);
      
      bZ.xc("<input name='tablename'                  desc='The name of the table to retrieve data for.' />");
      bZ.xc("<input name='row_key'                    desc='The key of the row to select.' />");
      bZ.xc("<input name='columns#'                   desc='The columns and/or qualifiers (column:qualifier) to retrieve.' />");
      bZ.xc("<input name='timestamp'                  desc='The timestamp of the column to retrieve.' />");
      bZ.xc("<input name='schemaonly'                 desc='Specifies whether to retrieve and push the schema only.'  values='TRUE,FALSE' default='FALSE' />");
      bZ.xc("<input name='pushschema'                 desc='Specifies whether to push the schema.'  values='TRUE,FALSE' default='FALSE' />");
      bZ.xc("<input name='rowscandepth'               desc='The number of rows to scan for schema generation.' />");
      bZ.xc("<input name='scannerfilter'              desc='The filter to be used when scanning the table.' />");
      bZ.xc("<input name='typedetectionscheme'        desc='Specifies whether data types should be determined.' />");
      bZ.xc("<input name='url'                        desc='The url to connect to.  This is used primarily to retrieve next page of results.' />");
      bZ.xc("<input name='pagesize'                   desc='The number of rows to retrieve in the request.' />");
      
      bZ.xc("<input name='SchemaColumnName#'          desc='The column schema name.' />");
      bZ.xc("<input name='SchemaType#'                desc='The column schema data type.' />");
      bZ.xc("<input name='SchemaEncoding#'            desc='The column schema encoding.' />");

      bZ.xc("<input name='lograwbytes'                desc='Specifies whether to log the raw bytes for debugging purposes.' />");

      bZ.xc("<output name='nexturl'                   desc='Identifies the URL to use to retrieve the next page of results.' />");
      bZ.xc("<output name='*'                         desc='Entities may be returned with many values.' />");

      bZ.xc("</rsb:info>");
      
      string Y = bZ.ToString();

      return Y;
    }
    
    public void t(IqM c) {
      Context = c;
      bool parse = RG.Z(c.Hl("ParseResponse"), true);
      bool useBulk = RG.Z(c.Hl("UseBulk"), false);
      bqg = RG.Z(c.Hl("schemaonly"), false);
      R = RG.Z(c.Hl(""), false);

      // Schema-only mode forces R, because the schema is then the only output.
      if (bqg) {
        R = true;
      }

      string typeScheme = RG.NN(c.Hl("typedetectionscheme"), "None");
      // Only a value that Ild.A matches against RowScan turns on value-based type detection;
      // anything else, including None, sets o to 0.
      if (Ild.A(typeScheme, "RowScan")) {
        o = 1;
      } else {
        o = 0;
      }

      S = RG.P(c.Hl("rowscandepth"), 100);
      string responseJson = RG.NN(c.Hl("ResponseJSON"), "");
      int pageSize = RG.P(c.Hl("pagesize"), 10000);

      M = new ky(
        false,
        false,
        true,
        true,
        true,
        true,
        true
      );
      
      w = new IIH<string, string>();

      int fieldTypeIdx = 0;
      // Column names are lowercased before they are compared with the row key name and stored, so
      // a name differing only in case matches it; the row key is skipped here because u emits it
      // separately.
      while (fieldTypeIdx < Context.HS("SchemaColumnName")) {
        string schemaType = Context.ly("SchemaColumnName", fieldTypeIdx).ToLower();
        if (!schemaType.Equals(HBaseRestCore.RowKeyName)) {
          M.O(schemaType, Context.ly("SchemaType", fieldTypeIdx));
          w.b(schemaType, Context.ly("SchemaEncoding", fieldTypeIdx));
        }
        fieldTypeIdx++;
      }

      // h marks URLs that can be reused for the next page: it stays true for a given url or a new
      // scanner, so each row gets a url output, and is cleared for a direct row lookup.
      h = true;
      C = RG.NN(c.Hl("url"), "");
      if (RG.xW(C)) {
        if (RG.xW(c.Hl("row_key"))) {
          C = base.CreateScanner(c);
        } else {
          C = HBaseRestCore.GetServiceUrl(c.Hl()) + c.Hl("tablename") + "/" + c.Hl("row_key");
          for (int i = 0; i < c.HS("columns"); i++) {
            // The first column follows a slash and the rest follow commas, so columns a and b:q
            // give /a,b:q.
            C = C + (i == 0 ? "/" : ",") + c.ly("columns", i);
          }

          if (!RG.xW(c.Hl("timestamp"))) {
            C = C + "/" + c.Hl("timestamp");
          }
          h = false;
        }
      }

      string url = C;

      // In schema-only mode only rowscandepth rows are requested, which is all u will inspect.
      if (bqg) {
        url += "?n=" + S;  
      } else {
        url += "?n=" + pageSize;
      }

      Http = new IF(c.Hl(), HBaseRestCore.GetConnectionId(c));
      Http.h(this);
      Http.F(true);
      Http.v(url);
      Http.u("application/x-protobuf");
      byte[] responseBytes = null;

      try {
        Http.T();

        if (!RG.xW(c.Hl(""))) {
          responseBytes = RG.TR(Http.J().Trim().Replace("~end~",""));
          if (bqg && responseBytes == null)  {
            responseBytes = new byte[]{};
          }
        } else {
          responseBytes = Http.k();
        }

        LogData(c, responseBytes);
      } catch (kv cSE) {
        // Only kv failures are rewrapped with this code; other exceptions pass through, and Http.P
        // always runs first.
        throw new kv("ApacheHBaseOpsReceiveData", cSE.I());
      } finally {
        Http.P();
      }

      if (Error != null) {
        throw Error;
      }

      if (!parse) {
        // When ParseResponse is false, the output is the ResponseJSON input value rather than the
        // fetched bytes.
        c.lz("responsedata", responseJson);
        c.Hc();
      } else {
        try {
          if(responseBytes != null)
            u(GIz.J().I(responseBytes));
        } catch (System.Exception eX) {
          throw new kv("ApacheHBaseOpsReceiveData", eX.Message);
        }

        // When Http.v() returns 204, or in schema-only mode, Http.n() is called and any exception
        // from it is ignored, so rows already emitted stand.
        if (Http.v() == 204 || bqg)
        {
          try
          {
              Http.n();
          }
          catch (System.Exception)
          {
          }
        }
      }
    }

    public void u(GIz be) {
      IIq<Isu> cB = new IIq<Isu>();
      Isu cA = Context.Hp();
      cA.HU(true);

      int rowset = be.Y().Count;
      // Schema-only mode caps the rows read at S; for example, S of 100 with 250 returned rows
      // reads 100.
      if (bqg && S < rowset) {
        rowset = S;
      }

      for (int i = 0; i < rowset; i++) {
        if (R && !bqg) { 
          cA = RR.k(Context, cA, true);
        }

        if (!bqg) {
          cA.pG(HBaseRestCore.RowKeyName, be.Y()[i].h().v());
        }

        for (int j = 0; j < be.Y()[i].u().Count; j++) {
          string hc = be.Y()[i].u()[j].h().v();
          string cg = "";

          // A cell is decoded only when it is emitted or needed for type detection; a column whose
          // encoding in w is base64 is converted with RG.TJ from its raw bytes, and any other
          // column is taken as text.
          if(!bqg || o == 1) {
            if (RG.NN(w.R(hc.ToLower()), "").ToLower().Equals("base64")) {
              cg = RG.TJ(be.Y()[i].u()[j].X().R());
            } else {
              cg = be.Y()[i].u()[j].X().v();
            }

            if (!bqg) {
              cA.pG(hc.ToLower(), cg);
            }
          }

          // Columns from rows 0 through S feed the schema, so S of 100 inspects 101 rows; an
          // unseen column is typed from its value under row scan or set to string otherwise, and a
          // known column is refined only under row scan.
          if (R && i <= S) {
            if (!M.A(hc)) {
              if (o == 1) {
                M.P(hc, cg);
              } else {
                M.O(hc, "string");
              }
            } else {
              if (o == 1) {
                M.P(hc, cg);
              }
            }
          }
        }

        if (!bqg && h) {
          cA.pG("url", C);
        }

        // Without a pending schema, each row is handed to RG.a with a fresh Context.Hp() record
        // and pushed at once.
        if (!R) {
          RG.a(cA, Context.Hp(), false);
          Context.Hc();
        } else {
          if(!bqg) {
            cB.Add(cA);

            // At row S the buffer is flushed, which clears R, so every later row takes the
            // immediate branch and no longer changes the schema.
            if (i == S) {
              PushBufferedRows(cB);
            }
          }
        }
      }

      // This final flush covers result sets shorter than S+1 rows and schema-only mode, where the
      // buffer is empty; if the buffer was already flushed, R is false and the call returns at
      // once.
      PushBufferedRows(cB);
    }
    
    /// <summary>
    /// Writes the schema, then copies each buffered row into a new Context.Hp() record and pushes
    /// it; clearing R at the end makes every later call a no-op.
    /// </summary>
    private void PushBufferedRows(IIq<Isu> cB) {
      if (!R) {
        return;
      }

      WriteSchemaColumns(Context, M);

      if (cB.Y() > 0) {
        for (int i = 0; i < cB.Y(); i++) {
          Isu cA = Context.Hp();
          cA.HU(true);
          RG.a(cB.WB(i), cA, false);
          Context.Hc();
        }
      }

      R = false;
    }
  }
}
