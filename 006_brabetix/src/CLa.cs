/*
 * Streams a JSON listing of named entries. XB(string) opens the array in one of three shapes
 * chosen by comparing Y with CLs values. UR adds one element per qualifying entry, and XG closes
 * the shape. writtenCount is shared across UR calls so that separators fall only between elements.
 */
using System.Security.Cryptography.X509Certificates;
using brabetix;

namespace brabetix {
  internal sealed class CLa : CLw {
    private int writtenCount = 0;
    public override void UR(CIB context, CUR entry) {
      if (!e)
        u(context);
      // Null entries, entries whose name RO.wX flags, and FunctionImport kinds write nothing, but
      // XY(context) still runs.
      if (entry != null && !RO.wX(entry.M("odata:name")) && !CFe.w(entry.M("odata:kind"), "FunctionImport")) {
        // Commas go before every element but the first, so the third written entry starts with
        // ",".
        if (writtenCount > 0)
          axn.mI(",");
        // The url field repeats the name.
        if (Y > CLs.r)
          axn.mI("{\"name\":\"" + CLx.i(entry.M("odata:name")) + "\",\"kind\":\"" + CLx.i(entry.M("odata:kind")) + "\",\"url\":\"" + CLx.i(entry.M("odata:name")) + "\"}");
        else if (Y > CLs.axg)
          axn.mI("{\"name\":\"" + CLx.i(entry.M("odata:name")) + "\",\"url\":\"" + CLx.i(entry.M("odata:name")) + "\"}");
        else
          axn.mI("\"").mI(CLx.i(entry.M("odata:name"))).mI("\"");
        writtenCount++;
      }
      XY(context);
    }

    protected internal override bool XB()
    {
      return true;
    }

    protected internal override string XR(CIB context)
    {
      return "application/json;charset=utf-8";
    }

    protected internal override void XB(string value)
    {
      if (Y >= CLs.w)
        axn.mI("{\"@odata.context\":\"" + m + "$metadata\",\"value\":[");
      else if (Y > CLs.axg)
        axn.mI("{\"odata.metadata\":\"" + m + "$metadata\",\"value\":[");
      else
      {
        // This fallback nests the array inside "d" and "EntitySets", so XG's else branch closes
        // three levels.
        axn.mI("{\r\n");
        axn.mI("\"d\" : {\r\n");
        axn.mI("\"EntitySets\" : [\r\n");
      }
    }

    protected internal override void XG()
    {
      if (Y > CLs.axg)
      {
        axn.mI("]}");
      }
      else
      {
        axn.mI("\r\n]");
        axn.mI("\r\n}");
        axn.mI("\r\n}");
      }
    }
  }
}
