using System;
using System.Collections.Generic;
using App.Markup;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AppMarkup.Tests {
  [TestClass]
  public class AppMarkupTests {
    /// <summary>Records the tokenizer's events as text.</summary>
    private sealed class Recorder : TokenHandler {
      internal readonly List<string> Events = new List<string>();
      /// <summary>
      /// cw reads the value back through this field, so it has to be assigned before any call
      /// reaches cw. It is set after construction because the tokenizer takes the handler first.
      /// </summary>
      internal HtmlTokenizer Tokenizer;
      public void AY(string text) { Events.Add("text:" + text); }
      public void t(string name, string value) { Events.Add("attr:" + name + "=" + value); }
      public void Aj(string text) { Events.Add("comment:" + text); }
      public void AK(string text) { Events.Add("raw:" + text); }
      /// <summary>
      /// f answers through result[0], not a return value. "amp" decodes to "&amp;"; WebUtility
      /// leaves an unknown name as "&amp;name;".
      /// </summary>
      public void f(string name, string[] result) { result[0] = System.Net.WebUtility.HtmlDecode("&" + name + ";"); }
      /// <summary>
      /// An empty element gets a trailing "/" on its start event and still gets its own end event:
      /// "&lt;br/&gt;" gives "start:br/" and then "end:br".
      /// </summary>
      public void Y(string prefix, string localName, string qualifiedName, bool isEmpty) { Events.Add("start:" + qualifiedName + (isEmpty ? "/" : "")); }
      public void R(string prefix, string localName, string qualifiedName, bool isEmpty) { Events.Add("end:" + qualifiedName); }
      public void cw(string name) { Events.Add("attr:" + name + "=" + Tokenizer.GetValue()); }
      public void Av(string text) { Events.Add("xmldecl:" + text); }
      public void AG(string text) { Events.Add("comment:" + text); }
      public void D(string name, string content) { Events.Add("decl:" + name); }
      public void AX(string text) { Events.Add("doctype:" + text); }
    }

    [TestMethod]
    public void TokenizeMarkupIntoEvents() {
      Recorder recorder = new Recorder();
      HtmlTokenizer tokenizer = new HtmlTokenizer(recorder, null);
      recorder.Tokenizer = tokenizer;
      // Fed in two pieces, split inside a tag, as a stream would deliver it.
      tokenizer.EmitString("<?xml version=\"1.0\" encoding=\"utf-8\"?><root a=\"1\"><!-- note --><item b='x &amp; y'>Tom &lt;3");
      tokenizer.EmitString("</item><br/></root>");
      // Called after the last piece so that nothing still held by the tokenizer is missing from
      // the recorded events.
      tokenizer.FinishPending();
      string events = string.Join("|", recorder.Events.ToArray());
      // "Tom &lt;3" yields three text events: the text before the entity, the decoded entity, and
      // the rest. The comment text keeps its surrounding spaces.
      Assert.AreEqual("xmldecl:xml version=\"1.0\" encoding=\"utf-8\"|start:root|attr:a=1|comment: note |start:item|attr:b=x & y|text:Tom |text:<|text:3|end:item|start:br/|end:br|end:root", events);
    }
  
    [TestMethod]
    public void BrokenCommentStopsTheTokenizer() {
      HtmlTokenizer tokenizer = new HtmlTokenizer(new Recorder(), null);
      MarkupException error = Assert.ThrowsException<MarkupException>(() => tokenizer.EmitString("<a><!-- x --y></a>"));
      // The error comes from EmitString itself, before FinishPending, and the exact code is
      // pinned.
      Assert.AreEqual(204, error.Code);
    }

    [TestMethod]
    public void ProviderSettingsAndPropertyTables() {
      Assert.AreEqual(ProviderSettings.ProductName, ProviderSettings.GetSettingValue("Product"));
      Assert.AreEqual("Excel", ProviderSettings.GetSettingValue("Datasource"));
      // The licence runtime is a refusing stand-in, so the provider reports no licence.
      Assert.AreEqual("No License", ProviderSettings.GetSettingValue("License"));

      ProviderPropertyEnumerator properties = new ProviderPropertyEnumerator("ADO", true);
      Assert.IsTrue(properties.MoveNext());
      Assert.AreEqual("AllowFormula", properties.GetName());
      Assert.AreEqual("Allow Formula", properties.GetDisplayName());
      Assert.AreEqual("Data", properties.GetCategory());
      Assert.AreEqual("bool", properties.GetDataType());
      Assert.AreEqual("true", properties.GetDefaultValue());
      Assert.AreEqual("false", properties.GetIsRequired());
      StringAssert.StartsWith(properties.GetDescription(), "Whether or not to treat values starting with an equals");
      // Starts at 1 because the MoveNext above already consumed the first entry, so 39 counts
      // every entry.
      int count = 1;
      while (properties.MoveNext()) count++;
      Assert.AreEqual(39, count);
      Assert.IsFalse(new ProviderPropertyEnumerator("nosuchproduct", true).MoveNext());

      ConnectionPropertyList list = ProviderSettings.GetConnectionPropertyMetadata();
      // Pins the position of ExcelFile in the metadata list; reordering that list breaks this.
      Assert.AreEqual("ExcelFile", list.RowAt(11).GetValue("PropertyName"));
      Assert.AreEqual("Excel File", list.RowAt(11).GetValue("Name"));
    }

    /// <summary>
    /// Feeds the whole markup in one piece, flushes, and joins the events with "|".
    /// </summary>
    private static string Tokenize(string markup) {
      Recorder recorder = new Recorder();
      HtmlTokenizer tokenizer = new HtmlTokenizer(recorder, null);
      recorder.Tokenizer = tokenizer;
      tokenizer.EmitString(markup);
      tokenizer.FinishPending();
      return string.Join("|", recorder.Events.ToArray());
    }

    [TestMethod]
    public void LastAttributeBeforeTagCloseStartsTheElementOnce() {
      // An unquoted value ended by ">" must still produce a single start event, emitted ahead of
      // its attribute.
      Assert.AreEqual("start:a|attr:b=1|text:x|end:a", Tokenize("<a b=1>x</a>"));
      // Attributes without a value report an empty value, in source order.
      Assert.AreEqual("start:a|attr:c=|attr:b=|text:x|end:a", Tokenize("<a c b>x</a>"));
    }

    [TestMethod]
    public void TextAfterEntityWithoutSemicolonKeepsItsFirstCharacter() {
      // "&amp" without ";" still decodes, and the space after it stays as the first character of
      // the next text event.
      Assert.AreEqual("start:p|text:Tom |text:&|text: Jerry|end:p", Tokenize("<p>Tom &amp Jerry</p>"));
    }

    [TestMethod]
    public void NewConnectionStringDropsOptionsItLeavesOut() {
      System.Data.CData.Excel.ExcelConnectionStringBuilder builder = new System.Data.CData.Excel.ExcelConnectionStringBuilder("Excel File=a.xlsx;Header=false");
      builder.ConnectionString = "Excel File=b.xlsx";
      // Assigning ConnectionString replaces every option, so Header from the first string is gone.
      // Lower-casing makes the comparison ignore how the key is cased.
      Assert.AreEqual("excel file=b.xlsx", builder.ConnectionString.ToLowerInvariant());
      Assert.IsFalse(builder.ShouldSerialize("Header"));
    }
  }
}
