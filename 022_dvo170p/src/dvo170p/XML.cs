/*
 * Opens and writes XML through numeric handles. XmlOpen picks a mode from its inputs, gets a
 * handle from YPP.D and returns it as the handle output. XmlSet looks up a writer by that handle
 * with YPP.I, turns its type input into a node code, and passes the collected name, value and
 * namespace lists to YPP.D. Each p returns a fixed descriptor of the inputs and outputs that its e
 * method reads and writes. XmlSet expects a handle produced by XmlOpen, so the open call has to
 * come first.
 */
using System;

namespace dvo170p {
internal class XmlOpen: PN {
    public string p() {
        return "<rsb:info desc=\u0027Begin reading or writing an XML document. \u0027> <input name=\u0027uri\u0027 desc=\u0027An XML file URI. \u0027 /><input name=\u0027text\u0027 desc=\u0027XML text. \u0027 /><input name=\u0027mode\u0027 desc=\u0027Indicates whether the file can be read or written.\u0027 values=\u0027READ,WRITE\u0027 default=\u0027READ\u0027 required=\u0027true\u0027 /><output name=\u0027handle\u0027 desc=\u0027The handle of the specified XML reader or writer.\u0027 /><output name=\u0027warning#\u0027 desc=\u0027The warnings of the specified XML reader or writer.\u0027 /></rsb:info>";
    }
    public void e(PvS context) {
        string uri = context.lJ("uri");
        string text = context.lJ("text");
        string handle = null;
        // Fails before any YPP call when oU.Pd holds for both uri and text; when both are given,
        // uri wins and the text branch below is not taken.
        if (oU.Pd(uri) && oU.Pd(text)) {
            throw new IM("Open", "URI or Text must be supplied.");
        }
        if (!(oU.Pd(uri))) {
            // Mode codes passed to YPP.D: exactly "READ" gives 1, and any other value, such as
            // "WRITE" or "read", gives 2 because Equals is case-sensitive; the text branch always
            // passes 3.
            int mode = (context.lJ("mode").Equals("READ")) ? 1 : 2;
            handle = YPP.D(mode, context.lJ("uri"), context.lJ("schemafile"), context);
        }
        else {
            if (!(oU.Pd(text))) {
                handle = YPP.D(3, text, context.lJ("schemafile"), context);
            }}
        context.QB("handle", handle);
        context.lJ();
    }
}
internal class XmlSet: PN {
    public string p() {
        return "<rsb:info desc=\u0027Puts values to an XML document. \u0027> <input name=\u0027uri\u0027 desc=\u0027An XML file URI. \u0027 /><input name=\u0027handle\u0027 desc=\u0027The handle of the specified XML reader.\u0027 /><input name=\u0027type\u0027 desc=\u0027The input type.\u0027 values=\u0027ELEMENT,ENDELEMENT,ATTRIBUTE,STRING,EVDEFEN,COMMENT,RAW\u0027 default=\u0027ELEMENT\u0027/><input name=\u0027name#\u0027 desc=\u0027The name of the ELEMENT or ATTRIBUTE.\u0027/><input name=\u0027value#\u0027 desc=\u0027The value of the ELEMENT or ATTRIBUTE.  Or, the value of the EVDEFEN, COMMENT, or RAW type.  A value of ELEMENT means a simple XML element with no attributes and the specified value between the opening and closing tags.\u0027/><input name=\u0027namespace#\u0027 desc=\u0027The namespace of the ELEMENT or ATTRIBUTE.\u0027/><output name=\u0027edi:warning#\u0027 desc=\u0027The warnings from the specified XML writer.\u0027 /></rsb:info>";
    }
    public void e(PvS context) {
        YPR writer = YPP.I(context, context.lJ("handle"));
        try {
            string type = context.lJ("type");
            // Turns the type input into the node code for YPP.D: ELEMENT 1, ENDELEMENT 2,
            // ATTRIBUTE 3, STRING 4, EVDEFEN 5, COMMENT 6, RAW 7. Matching is case-sensitive, so
            // "element" reaches the Ib exception.
            int nodeType = -1;
            if (type.Equals("ELEMENT")) {
                nodeType = 1;
            }
            else {
                if (type.Equals("ENDELEMENT")) {
                    nodeType = 2;
                }
                else {
                    if (type.Equals("ATTRIBUTE")) {
                        nodeType = 3;
                    }
                    else {
                        if (type.Equals("STRING")) {
                            nodeType = 4;
                        }
                        else {
                            if (type.Equals("EVDEFEN")) {
                                nodeType = 5;
                            }
                            else {
                                if (type.Equals("COMMENT")) {
                                    nodeType = 6;
                                }
                                else {
                                    if (type.Equals("RAW")) {
                                        nodeType = 7;
                                    }
                                    else {
                                        throw new Ib("Unknown input type.");
                                    }}}}}}}
            // Names, values and namespaces are gathered independently, each by its own count, with
            // no check here that the counts match; two names and one value give lists of length 2
            // and 1.
            PCZ<string> names = new PCZ<string>();
            int count = context.li("name");
            for(int index = 0; index < count; ++index) { names.Add((context.Qp("name", index))); }
            PCZ<string> values = new PCZ<string>();
            count = context.li("value");
            for(int index = 0; index < count; ++index) { values.Add((context.Qp("value", index))); }
            PCZ<string> namespaces = new PCZ<string>();
            count = context.li("namespace");
            for(int index = 0; index < count; ++index) { namespaces.Add((context.Qp("namespace", index))); }
            YPP.D(writer, nodeType, names, values, namespaces);
        }
        finally {
            // writer.k runs only when writer is non-null and oU.Pd holds for the handle input; it
            // sits in finally, so it also runs when the type check or YPP.D throws.
            if (!(writer == null || !oU.Pd(context.lJ("handle"))))
            {
                writer.k();
            }}
    }
}
}
