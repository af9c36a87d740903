/*
 * Parses namespace declarations, turns RSS and Atom feed XML into flat name/value records, and
 * serves file operations. CFy builds and parses single namespace declarations. CFw is the callback
 * target of its own CBJ parser: start-element events (k) pick the feed dialect, and end-element
 * events (H) flatten each finished item into the owner's current record and pass it to the owner.
 * CLO picks a file service by URI scheme for every call; CLC serves plain paths from the local
 * disk. The remaining classes read a profile file, render records as HTML tables, and forward
 * language-service calls to the application object.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.IO;
using System.Net.Mail;
using System.Management;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace brabetix {
  /// <summary>
  /// Holds one namespace declaration: B is the prefix, L the URI and v the full declaration text.
  /// All three are null when the last input was rejected.
  /// </summary>
  internal sealed class CFy {
    internal string B = null;
    internal string v = null;
    internal string L = null;
    public CFy()
    {
    }

    public CFy(string declaration) => this.M(declaration);

    /// <summary>
    /// Builds the declaration from its parts and returns it. A null or empty prefix or URI leaves
    /// all fields reset and returns null.
    /// </summary>
    public string r(string prefix, string uri)
    {
      this.Reset();
      if ((prefix == null || uri == null) || (prefix.Equals("") || uri.Equals("")))
        return null;
      this.B = prefix;
      this.L = uri;
      this.v = "xmlns:" + prefix + "=\"" + uri + "\"";
      return this.v;
    }

    private void Reset()
    {
      this.B = null;
      this.L = null;
      this.v = null;
    }

    /// <summary>
    /// Parses text of the form xmlns:prefix="uri". Example: for xmlns:a="u" (length 11), 'a' goes
    /// to B; at '=' the next char is a quote, so index skips it and length drops to 10; 'u' goes to
    /// L; the loop stops before the closing quote, giving v = xmlns:a="u".
    /// </summary>
    public void M(string declaration)
    {
      this.Reset();
      if (declaration == null || declaration.Equals(""))
        return;
      int length = declaration.Length;
      // Text of six characters or fewer cannot hold a prefix, so it is rejected before any
      // character is read.
      if (length <= 6 || !CDy.M(declaration, 0, 6).Equals("xmlns:"))
        return;
      bool inPrefix = true;
      int index = 6;
      while (index < length)
      {
        char ch = declaration[index];
        if (ch == '=')
        {
          // Decrementing length with the opening quote drops the last character, which is taken to
          // be the closing quote. Without a quote, everything after '=' goes into L.
          if (declaration[index + 1] == '"')
          {
            ++index;
            --length;
          }
          inPrefix = false;
        }
        else if (inPrefix)
        {
          if (this.B == null)
            this.B = "";
          // Prefix letters are lowercased by adding 32, so "A" becomes "a". Any character that is
          // not a letter or digit ends the scan.
          if (ch >= 'A' && ch <= 'Z')
          {
            this.B = this.B + (char) (ch + 32);
          }
          else
          {
            if ((ch < 'a' || ch > 'z') && (ch < '0' || ch > '9'))
              break;
            this.B = this.B + ch;
          }
        }
        else
        {
          if (this.L == null)
            this.L = "";
          this.L = this.L + ch;
        }
        ++index;
      }
      // A declaration missing either part, for example because a symbol ended the scan inside the
      // prefix, clears all three fields rather than keeping half a result.
      if (this.B == null || this.L == null)
      {
        this.Reset();
      }
      else
      {
        this.v = "xmlns:" + this.B + "=\"" + this.L + "\"";
      }
    }
  }

  internal sealed class CFs {
    internal int M = -1;
    internal string f = null;
    internal string r = null;
    internal bool E = false;
    internal string D = null;
    internal string t = null;
    internal bool i = false;
    internal bool R = false;
    public CFs()
    {
    }
  }

  internal sealed class CFQ {
    internal string m = "";
    public CFQ()
    {
    }
  }

  /// <summary>
  /// Describes one directory entry as CLC.UW fills it: B is the entry name, P and n come from the
  /// entry's L() and P(), O is "file", "dir" or "unknown", y, v and T hold the creation, access and
  /// write times, w holds the attribute summary, and D is set only for files.
  /// </summary>
  internal sealed class CFB {
    public string B;
    public string n;
    public long D;
    public long P;
    public string O;
    public string y;
    public string v;
    public string T;
    public string w;

    public CFB()
    {
    }
  }

  internal sealed class CFN {
    public string s;
    public CGD U;
    public string R;
    public string q;
    public string W;
    public string m;
    public byte[] p;
    public bool M = false;
    public bool c;
    public bool b;
    public string awr;
    public string E;
    public bool aws;
    public string awt;
    public bool e;
    public bool x;
    public bool awu = true;
    public string A;
    public string awv;
    public string j;
    public string aww;
    public string k;
    public string o;
    public string F;
    public string n;
    public string awx;
    public string d;
    public string l;
    public string V;
    public string h;
    public CDU i = new CDU();
    public CDR P = new CDR();
    public string g;
    public bool awy;
    public CPx C = new CPx();

    /// <summary>
    /// Returns a new instance whose scalar fields are assigned from source. The entries of i, P and
    /// C are added one by one to the new instance's own collections, which its field initializers
    /// create. The byte array goes through CKK.M.
    /// </summary>
    public static CFN K(CFN source)
    {
      CFN copy = new CFN();
      copy.s = source.s;
      copy.M = source.M;
      copy.U = source.U;
      copy.R = source.R;
      copy.q = source.q;
      copy.W = source.W;
      copy.m = source.m;
      copy.p = CKK.M(source.p);
      copy.c = source.c;
      copy.b = source.b;
      copy.awr = source.awr;
      copy.E = source.E;
      copy.aws = source.aws;
      copy.awt = source.awt;
      copy.e = source.e;
      copy.x = source.x;
      copy.awu = source.awu;
      copy.A = source.A;
      copy.awv = source.awv;
      copy.j = source.j;
      copy.aww = source.aww;
      copy.k = source.k;
      copy.o = source.o;
      copy.F = source.F;
      copy.n = source.n;
      copy.awx = source.awx;
      copy.d = source.d;
      copy.l = source.l;
      copy.V = source.V;
      copy.h = source.h;
      copy.g = source.g;
      copy.awy = source.awy;
      for (int index = 0; index < source.i.N(); ++index)
        copy.i.P(source.i.M(index));
      CDC enumerator = source.P.r();
      while (enumerator.mD())
      {
        object key = enumerator.mU();
        copy.P.h(key, source.P.A(key));
      }
      copy.C.L((ICollection) source.C);
      return copy;
    }
  }

  internal sealed class CFw : QI {
    private string containerElement;
    private CIB owner;
    private string itemElement;
    private CBJ parser;
    /// <summary>
    /// Filled by Ul with section text keyed by the current element's local name. Cleared after each
    /// item is flattened.
    /// </summary>
    private CDR evdefenValues = new CDR();
    private bool stopped = false;
    private string errorCode = null;
    private string errorMessage = null;
    public string Y = "rss:";
    /// <summary>
    /// -1 until k sees the first channel, feed or entry element; then 1 for RSS and 2 for Atom.
    /// </summary>
    private int feedType = -1;
    private long itemCount = 0;
    /// <summary>
    /// -1 means no item limit. The limit is checked by both L and H.
    /// </summary>
    private long maxItems = -1;
    public bool F = true;

    internal CFw()
    {
      this.owner = null;
      this.parser = new CBJ(this, this);
      this.parser.P(true);
    }

    internal CFw(CIB owner)
    {
      this.owner = owner;
      this.parser = new CBJ(this, this);
      this.parser.P(true);
    }

    /// <summary>
    /// Feeds more feed text to the parser. Nothing happens once the item limit is reached, an error
    /// is recorded or the owner has stopped the feed. A CKN parse failure is stored as an rsb:parse
    /// error that includes the parser's F value.
    /// </summary>
    public void L(string text)
    {
      try
      {
        if ((this.maxItems != -1L && this.itemCount >= this.maxItems) || (this.errorCode != null || this.stopped))
          return;
        this.parser.L(text);
      }
      catch (CKN ex)
      {
        this.errorCode = "rsb:parse";
        this.errorMessage = "Could not parse the incoming feed, error on line :" + this.parser.F + " Error: " + CKN.K(ex);
      }
    }

    /// <summary>
    /// Flattens every child of element into item, each starting with an empty prefix so it gets a
    /// top-level name.
    /// </summary>
    public void x(CUR item, CBC element)
    {
      CPx children = element.u();
      for (int index = 0; index < children.f(); ++index)
      {
        CBC child = (CBC) children.t(index);
        this.AddElement("", item, child);
      }
    }

    /// <summary>
    /// Parses a standalone XML fragment with a separate reader. A root named "entry" switches this
    /// parser into Atom mode with no container element. Any failure, including while flattening,
    /// surfaces as a single rsb:feed_parser JI.
    /// </summary>
    public void h(CUR item, string xml)
    {
      try
      {
        CBJ reader = new CBJ(null, new object());
        reader.P(true);
        reader.L(xml);
        CBC root = reader.N("/");
        if (root.e().Equals("entry"))
        {
          this.feedType = 2;
          this.itemElement = "entry";
          this.containerElement = "";
          this.Y = "atom:";
        }
        this.x(item, root);
      }
      catch (Exception)
      {
        throw new JI("rsb:feed_parser", "MelmeTro feed parser could not parse an item in the feed.");
      }
    }

    /// <summary>
    /// Adds element to item under a flattened name, recursing into its children. Example in Atom
    /// mode: &lt;title type="text"&gt;Hi&lt;/title&gt; gives atom:title@type = text and atom:title
    /// = Hi, and a child &lt;x&gt; of title would be named atom:title_x. Attributes are added
    /// first, then children, then the element's own value.
    /// </summary>
    private void AddElement(string prefix, CUR item, CBC element)
    {
      try
      {
        bool addValue = true;
        string childPrefix = "";
        bool addAttributes = true;
        bool addChildren = true;
        string name = "";
        int colon = element.e().IndexOf(':');
        if (prefix.Equals(""))
        {
          // Unqualified top-level names get the dialect prefix Y ("rss:" or "atom:"). A qualified
          // name is kept as written, and its prefix is registered with the element's namespace.
          if (colon == -1)
          {
            name = this.Y + element.d();
          }
          else
          {
            name = element.e();
            item.WR(CDy.M(name, 0, colon), element.Q());
          }
        }
        else
          name = prefix + element.d();
        string value = element.bkp.ToString();
        childPrefix = name + "_";
        // For Atom content properties, the wrapper adds no value or attributes. Its children get
        // an empty prefix, so they are named like top-level elements.
        if (this.feedType == 2 && name.Equals("atom:content_properties"))
        {
          addValue = false;
          addAttributes = false;
          childPrefix = "";
        }
        for (int index = 0; index < element.V.f(); ++index)
        {
          CBO attribute = (CBO) element.V.w(index);
          string attributeName = attribute.v;
          string attributeValue = attribute.bkn;
          // The first loop only decides whether to suppress this element's value and attributes:
          // Atom content of type application/xml, or an attribute pair matching "null" and "true".
          // Children are still added either way.
          if (this.feedType == 2 && name.Equals("atom:content") && (attributeName.Equals("type") && attributeValue.Equals("application/xml")))
          {
            addValue = false;
            addAttributes = false;
          }
          else if (this.feedType == 2 && CDy.b(attributeName, "null") && CDy.b(attributeValue, "true"))
          {
            addValue = false;
            addAttributes = false;
          }
        }
        for (int index = 0; addAttributes && index < element.V.f(); ++index)
        {
          CBO attribute = (CBO) element.V.w(index);
          string attributeName = attribute.v;
          string attributeValue = attribute.bkn;
          // Attributes with a null name or value are skipped.
          if (attributeName != null && attributeValue != null)
            item.Wm(name + "@" + attributeName, attributeValue);
        }
        CPx children = element.u();
        if (children.f() > 0 && addChildren)
        {
          for (int index = 0; index < children.f(); ++index)
            this.AddElement(childPrefix, item, (CBC) children.t(index));
        }
        if (!addValue)
          return;
        item.Wm(name, value);
      }
      catch (JI)
      {
      }
    }

    public void WH(string text)
    {
    }

    public void Wk(string text)
    {
    }

    /// <summary>
    /// Runs when an element closes, with the closed element in parser.blj. Each call registers the
    /// atom prefix on the owner's current record. A closing item element is flattened and handed to
    /// the owner. Error elements in the operations namespace set the error fields. Direct children
    /// of the container element go to the owner's info record.
    /// </summary>
    public void H(string uri, string localName, string qualifiedName, bool empty)
    {
      CBC element = this.parser.blj;
      CUR item = this.owner.A();
      string name = element.d();
      string namespaceUri = element.Q();
      item.WR("atom", "http://www.w3.org/2005/Atom/");
      if (name.Equals(this.itemElement))
      {
        // The same guard as L: once the limit is reached, an error is set or the feed is stopped,
        // closing items are ignored and itemCount no longer grows.
        if ((this.maxItems != -1L && this.itemCount >= this.maxItems) || (this.errorCode != null || this.stopped))
          return;
        ++this.itemCount;
        CPx children = element.u();
        for (int index = 0; index < children.f(); ++index)
        {
          CBC child = (CBC) children.t(index);
          this.AddElement("", item, child);
        }
        this.evdefenValues.Clear();
        try
        {
          // A CvJ from the owner stops all later items. A JI records its code and message, which
          // also blocks further items through the guard.
          this.owner.cV(item);
        }
        catch (CvJ)
        {
          this.stopped = true;
        }
        catch (JI ex)
        {
          this.errorCode = ex.r();
          this.errorMessage = ex.i();
        }
        try
        {
          // Ck("*") runs after every delivered item whatever cV did, and any JI it throws is
          // ignored.
          item.Ck("*");
        }
        catch (JI)
        {
        }
      }
      else
      {
        // Error elements are matched by both local name and the namespace URI shown. Only then
        // does the text become errorCode or errorMessage.
        if (CDy.b(name, "ecode") && CDy.b(namespaceUri, "http://www.melmetro.example/ns?RsbOps/v2/"))
        {
          this.errorCode = element.bkp.ToString();
        }
        else
        {
          if (CDy.b(name, "emessage") && CDy.b(namespaceUri, "http://www.melmetro.example/ns?RsbOps/v2/"))
          {
            this.errorMessage = element.bkp.ToString();
            return;
          }
          // Only elements whose parent is the container (channel or feed) are kept here. With an
          // empty container, as for a bare Atom entry, a parent would need an empty name to match.
          if (element.O() == null || !element.O().d().Equals(this.containerElement))
            return;
          CUR info = this.owner.N();
          if (element.e().Equals("info"))
            this.AddOperationInfo(info, element);
          else
            this.AddElement("", info, element);
        }
      }
    }

    /// <summary>
    /// Stores each attribute of an info element as info:operation@name. Then, for each input,
    /// output or attr child, it stores five attributes under keys like info:input@name, filling any
    /// that are missing with defaults. Example: &lt;input name="id"/&gt; gives name = id,
    /// description and default empty, xs:type = string and key = false.
    /// </summary>
    private void AddOperationInfo(CUR info, CBC element)
    {
      for (int index = 0; index < element.V.f(); ++index)
      {
        CBO attribute = (CBO) element.V.w(index);
        string attributeName = attribute.v;
        string attributeValue = attribute.bkn;
        info.WE("info:operation@" + attributeName, attributeValue);
      }
      CPx children = element.u();
      for (int index = 0; index < children.f(); ++index)
      {
        CBC child = (CBC) children.t(index);
        if (child.d().Equals("input") || child.d().Equals("output") || child.d().Equals("attr"))
        {
          CDR values = new CDR();
          string key = "info:" + child.d();
          this.AddAttributeValue("name", child.V, "", values, key);
          this.AddAttributeValue("description", child.V, "", values, key);
          this.AddAttributeValue("default", child.V, "", values, key);
          this.AddAttributeValue("xs:type", child.V, "string", values, key);
          this.AddAttributeValue("key", child.V, "false", values, key);
          CDC enumerator = values.r();
          while (enumerator.mD())
          {
            string valueName = (string) enumerator.mU();
            string value = (string) values.A(valueName);
            info.K(valueName, value);
          }
        }
      }
    }

    /// <summary>
    /// Looks up an attribute by name and stores the first match under key@name. If the loop
    /// finishes without a match, index equals the count and defaultValue is stored instead.
    /// </summary>
    private void AddAttributeValue(string name, CPx attributes, string defaultValue, CDR values, string key)
    {
      int index = 0;
      while (index < attributes.f())
      {
        CBO attribute = (CBO) attributes.t(index);
        if (attribute.s().Equals(name))
        {
          values.h(key + "@" + name, attribute.t());
          break;
        }
        ++index;
      }
      if (index < attributes.f())
        return;
      values.h(key + "@" + name, defaultValue);
    }

    public void Wa(string text)
    {
    }

    public void UB(int code, string text)
    {
    }

    public void UG(string name, string[] values)
    {
    }

    public void WE(string text)
    {
    }

    public void WR(string text)
    {
    }

    public void WY(string text)
    {
    }

    /// <summary>
    /// Keeps text only from sections of the matching type, keyed by the enclosing element's local
    /// name.
    /// </summary>
    public void Ul(string sectionType, string text)
    {
      if (!sectionType.Equals("EVDEFEN"))
        return;
      this.evdefenValues.h(this.parser.blj.d(), text);
    }

    /// <summary>
    /// Start-element callback that fixes the feed dialect from the first channel, feed or entry
    /// element. Once feedType is set, later elements are ignored. Elements seen before that, such
    /// as an RSS root, change nothing. For RSS, Y keeps its initial "rss:".
    /// </summary>
    public void k(string uri, string localName, string qualifiedName, bool empty)
    {
      if (this.feedType != -1)
        return;
      if (localName.Equals("channel"))
      {
        this.feedType = 1;
        this.itemElement = "item";
        this.containerElement = "channel";
      }
      else if (localName.Equals("feed"))
      {
        this.feedType = 2;
        this.itemElement = "entry";
        this.containerElement = "feed";
        this.Y = "atom:";
      }
      else
      {
        if (!localName.Equals("entry"))
          return;
        this.feedType = 2;
        this.itemElement = "entry";
        this.containerElement = "";
        this.Y = "atom:";
      }
    }

    public void Uz(string name, string value)
    {
    }

    public string L()
    {
      return this.errorCode;
    }

    public string c()
    {
      return this.errorMessage;
    }
  }

  internal sealed class CFm : CFa {
    private string pattern = "*";

    public CFm()
    {
    }

    public CFm(string pattern) => this.pattern = pattern;

    /// <summary>
    /// Accepts a name when the entry built from the directory passes the w() test, which CLC treats
    /// as a directory, and the name matches the pattern. The default pattern is "*".
    /// </summary>
    public bool jV(CPm directory, string name)
    {
      CPm entry = new CPm(directory.A(), name);
      return entry.w() && CFe.Pi(name, this.pattern);
    }
  }

  internal sealed class CFx : CFa {
    private string pattern = "*";

    public CFx()
    {
    }

    public CFx(string pattern) => this.pattern = pattern;

    /// <summary>
    /// Accepts a name when the entry passes the x() test, which CLC treats as a file, and the name
    /// matches the pattern.
    /// </summary>
    public bool jV(CPm directory, string name)
    {
      CPm entry = new CPm(directory.A(), name);
      return entry.x() && CFe.Pi(name, this.pattern);
    }
  }

  /// <summary>
  /// Forwards every file operation to a service chosen from the path. A new service object is
  /// created on every call, so no state is kept between operations.
  /// </summary>
  internal sealed class CLO : CFz, CFt {
    private CIB app = null;

    public CLO(CIB app) => this.app = app;

    public Stream UU(string path, string mode, bool truncate)
    {
      CFt service = this.Resolve(path);
      return service.UU(path, mode, truncate);
    }

    public Stream UD(string path, string mode, bool truncate)
    {
      CFt service = this.Resolve(path);
      return service.UD(path, mode, truncate);
    }

    /// <summary>
    /// Moves and copies are routed by the source path only.
    /// </summary>
    public void jF(string source, string destination)
    {
      CFt service = this.Resolve(source);
      service.jF(source, destination);
    }

    public void Uj(string source, string destination, string options)
    {
      CFz service = (CFz) this.Resolve(source);
      service.Uj(source, destination, options);
    }

    public void XC(string path)
    {
      CFt service = this.Resolve(path);
      service.XC(path);
    }

    public void Uo(string source, string destination, string options)
    {
      CFz service = (CFz) this.Resolve(source);
      // The destination is resolved only for its check: an unsupported destination scheme throws
      // NotSupportedException before any copy starts. The resolved service itself is discarded.
      this.Resolve(destination);
      service.Uo(source, destination, options);
    }

    public void jI(string path, string options)
    {
      CFz service = (CFz) this.Resolve(path);
      service.jI(path, options);
    }

    public void Xm(string path)
    {
      CFt service = this.Resolve(path);
      service.Xm(path);
    }

    public void jp(string path, string options)
    {
      CFz service = (CFz) this.Resolve(path);
      service.jp(path, options);
    }

    public string XV(string path)
    {
      CFt service = this.Resolve(path);
      return service.XV(path);
    }

    public long XF(string path)
    {
      CFt service = this.Resolve(path);
      return service.XF(path);
    }

    /// <summary>
    /// Paths that are not URIs, relative URIs and file URIs go to the local service. Absolute
    /// http/https, mscs/mscss and s3/s3s URIs each map to their own service. Any other absolute
    /// scheme throws.
    /// </summary>
    private CFt Resolve(string path)
    {
      Uri result;
      if (!Uri.TryCreate(path, UriKind.RelativeOrAbsolute, out result))
        return new CLC(this.app);
      if (result.IsAbsoluteUri && !result.IsFile)
      {
        if (result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps)
          return new CzK();
        if (result.Scheme == "mscs" || result.Scheme == "mscss")
          return new CzB();
        if (result.Scheme == "s3" || result.Scheme == "s3s")
          return new Cza();
        throw new NotSupportedException("URI scheme not supported by File Service");
      }
      return new CLC(this.app);
    }

    public CFB[] UW(string path, string pattern, string kind)
    {
      CFz service = (CFz) this.Resolve(path);
      return service.UW(path, pattern, kind);
    }

    public bool jq(string path, string options)
    {
      CFz service = (CFz) this.Resolve(path);
      return service.jq(path, options);
    }

    public string jH(string path, string options)
    {
      CFz service = (CFz) this.Resolve(path);
      return service.jH(path, options);
    }

    public string XI(string path)
    {
      CFz service = (CFz) this.Resolve(path);
      return service.XI(path);
    }
  }

  /// <summary>
  /// Serves file operations on local paths. Every path first goes through b, which turns absolute
  /// URIs into local paths and passes the result, with the application, to CFe.Pk.
  /// </summary>
  internal sealed class CLC : CFz, CFt {
    internal CIB B = null;

    public CLC(CIB app) => this.B = app;

    /// <summary>
    /// Reads mode letters: 'r' gives read access and shared read, 'w' gives write access and
    /// creates a missing file, '+' opens for append, and 'f' creates the parent directory first.
    /// Example: "rw" opens read-write with FileMode.OpenOrCreate and FileShare.Read. Without 'w', a
    /// missing file makes File.Open fail.
    /// </summary>
    private Stream OpenStream(string path, string mode, bool truncate)
    {
      FileAccess access = (FileAccess) 0;
      FileShare share = FileShare.None;
      FileMode fileMode = FileMode.Open;
      if (mode.IndexOf('r') >= 0)
      {
        access |= FileAccess.Read;
        share |= FileShare.Read;
      }
      if (mode.IndexOf('w') >= 0)
      {
        access |= FileAccess.Write;
        fileMode = FileMode.OpenOrCreate;
      }
      if (mode.IndexOf('+') >= 0)
        fileMode = FileMode.Append;
      if (mode.IndexOf('f') >= 0)
      {
        string parent = new CPm(this.b(path)).s();
        this.Xm(parent);
      }
      Stream stream = File.Open(this.b(path), fileMode, access, share);
      // Truncation only applies when the mode includes 'w'.
      if (truncate && mode.IndexOf('w') >= 0)
        stream.SetLength(0L);
      return stream;
    }

    public void jF(string source, string destination)
    {
      if (!new CPm(this.b(source)).v(new CPm(this.b(destination))))
        throw new JI("file:FileService", "The specified file could not be moved.");
    }

    public void XC(string path)
    {
      if (!new CPm(this.b(path)).f())
        throw new JI("file:FileService", "The specified file could not be deleted.");
    }

    public void Xm(string path)
    {
      if (!new CPm(this.b(path)).y())
        throw new JI("file:FileService", "The specified directory could not be created.");
    }

    public string XV(string path) => new CPm(this.b(path)).Q();

    public long XF(string path)
    {
      CPm file = new CPm(this.b(path));
      if (!file.t())
        throw new JI("file:FileService", "The specified file does not exist.");
      return file.L();
    }

    /// <summary>
    /// Overwrites an existing target only when options contains "f". When the destination is an
    /// existing directory, the source file name is appended, so copying C:\a\x.txt to C:\b gives
    /// C:\b\x.txt.
    /// </summary>
    public void Uo(string source, string destination, string options)
    {
      bool overwrite = true;
      if (options.IndexOf("f") < 0)
        overwrite = false;
      source = this.b(source);
      destination = this.b(destination);
      if (Directory.Exists(destination))
        destination = Path.Combine(destination, Path.GetFileName(source));
      File.Copy(source, destination, overwrite);
    }

    /// <summary>
    /// If the path is an absolute URI, Jz tries to convert it to a local path; on any exception the
    /// original text is kept. The result then goes through CFe.Pk together with the application.
    /// </summary>
    public string b(string path)
    {
      string localPath = path;
      Uri result = null;
      if (Uri.TryCreate(path, UriKind.Absolute, out result))
      {
        try
        {
          localPath = new Jz(path).b();
        }
        catch (Exception)
        {
        }
      }
      return CFe.Pk(this.B, localPath);
    }

    public Stream UU(string path, string mode, bool truncate)
    {
      Stream stream = this.OpenStream(path, mode, truncate);
      return stream;
    }

    public Stream UD(string path, string mode, bool truncate)
    {
      Stream stream = this.OpenStream(path, mode, truncate);
      return stream;
    }

    public void Uj(string source, string destination, string options)
    {
      if (!new CPm(this.b(source)).v(new CPm(this.b(destination))))
        throw new JI("file:FileService", "The specified file could not be moved.");
    }

    public void jI(string path, string options)
    {
      if (!new CPm(this.b(path)).f())
        throw new JI("file:FileService", "The specified file could not be deleted.");
    }

    /// <summary>
    /// Does nothing when the directory already passes w(). Otherwise, without the "f" option, the
    /// parent directory must already exist or a JI is thrown. Xm then creates the directory,
    /// resolving the path again.
    /// </summary>
    public void jp(string path, string options)
    {
      CPm directory = new CPm(this.b(path));
      if (directory.w())
        return;
      string parent = directory.s();
      bool parentExists = false;
      if (parent != null)
        parentExists = new CPm(parent).t();
      if (!parentExists && options.IndexOf("f") <= -1)
        throw new JI("fileService: createDir", "The specified directory \"" + path + "\" could not be created.");
      this.Xm(path);
    }

    /// <summary>
    /// Lists entries of kind "file", "dir", or everything for "all" or "". Any other kind returns
    /// null. Each entry gets its times in the sortable "s" format (yyyy-MM-ddTHH:mm:ss) and an
    /// attribute summary such as "IsReadOnly:False IsHidden:False IsArchive:True IsSystem:False".
    /// </summary>
    public CFB[] UW(string path, string pattern, string kind)
    {
      CPm directory = new CPm(this.b(path));
      string[] names = null;
      if (kind.Equals("file"))
        names = directory.h(new CFx(pattern));
      else if (kind.Equals("dir"))
        names = directory.h(new CFm(pattern));
      else if (kind.Equals("all") || kind.Equals(""))
        names = directory.K();
      if (names == null)
        return null;
      CFB[] entries = new CFB[names.Length];
      for (int i = 0; i < names.Length; ++i)
      {
        entries[i] = new CFB();
        entries[i].B = names[i];
        CPm entry = new CPm(this.b(path), names[i]);
        entries[i].P = entry.L();
        entries[i].n = entry.P();
        FileInfo fileInfo = new FileInfo(entries[i].n);
        entries[i].y = fileInfo.CreationTime.ToString("s");
        entries[i].v = fileInfo.LastAccessTime.ToString("s");
        entries[i].T = fileInfo.LastWriteTime.ToString("s");
        FileAttributes attributes = fileInfo.Attributes;
        bool isReadOnly = (attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
        bool isHidden = (attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
        bool isArchive = (attributes & FileAttributes.Archive) == FileAttributes.Archive;
        bool isSystem = (attributes & FileAttributes.System) == FileAttributes.System;
        entries[i].w = "IsReadOnly:" + isReadOnly.ToString() + " IsHidden:" + isHidden.ToString() + " IsArchive:" + isArchive.ToString() + " IsSystem:" + isSystem.ToString();
        if (entry.x())
        {
          entries[i].O = "file";
          entries[i].D = entry.g();
        }
        else if (entry.w())
          entries[i].O = "dir";
        else
          entries[i].O = "unknown";
      }
      return entries;
    }

    public bool jq(string path, string options) => new CPm(this.b(path)).t();

    public string jH(string path, string options)
    {
      CPm entry = new CPm(this.b(path));
      string type;
      if (entry.x())
        type = "file";
      else if (entry.w())
        type = "dir";
      else
        type = "unknown";
      return type;
    }

    /// <summary>
    /// For a file, returns the full path of its containing directory. For anything else, the input
    /// path is returned unchanged and not resolved through b.
    /// </summary>
    public string XI(string path)
    {
      CPm entry = new CPm(this.b(path));
      if (entry.x())
      {
        path = Path.GetDirectoryName(this.b(path));
        path = Path.GetFullPath(path);
      }
      return path;
    }
  }

  internal sealed class CLH {
    public static string y = "Software\\MelmeTro\\Profile";
    public static string w = "MelmeTro.config";
    private string configPath = null;

    public CLH(string path)
    {
      this.configPath = path;
    }

    /// <summary>
    /// Reads the global profile file in 4096-byte chunks and maps each child of
    /// MelmeTroGlobalProfile to a lowercased name. Any failure is swallowed and returns whatever was
    /// read so far, or an empty map.
    /// </summary>
    public CDR M()
    {
      CDR profile = null;
      CDa stream = null;
      try
      {
        profile = new CDR();
        if (!RO.wX(this.configPath) && new CPm(this.configPath).t())
        {
          CBJ parser = new CBJ(this, this);
          parser.P(true);
          stream = new CDa(this.configPath);
          CKz content = new CKz();
          byte[] buffer = new byte[4096];
          int length;
          while ((length = stream.CD(buffer)) > 0)
            content.A(buffer, 0, length);
          parser.L(CKK.d(content.M()));
          parser.e("/MelmeTroGlobalProfile/");
          for (int index = 1; index <= parser.blj.x(); ++index)
          {
            // Selects the index-th child of the root element; the loop runs from 1 up to the
            // root's x() value. Each child's name is lowercased before it is stored, which makes
            // lookups through K case-insensitive.
            parser.e("/MelmeTroGlobalProfile/[" + index + "]");
            string name = parser.CL();
            string value = parser.CM();
            profile.h(name.ToLower(), value);
            parser.e("/MelmeTroGlobalProfile/");
          }
        }
      }
      catch (Exception)
      {
      }
      finally
      {
        if (stream != null)
        {
          try
          {
            stream.CU();
          }
          catch (Exception)
          {
          }
        }
      }
      return profile;
    }

    /// <summary>
    /// Re-reads and re-parses the whole profile file on every lookup. The name is lowercased to
    /// match the stored keys.
    /// </summary>
    public string K(string name) => (string) this.M().A(name.ToLower());
  }

  internal sealed class CLJ {
    public int U = -1;
    public string X = null;
    public string axc = null;
    public string s = null;
    public string d = null;
    public string v = null;
    public string G = null;
    public int x = 60;
    public string M = null;
    public int H = 0;
    public string Q = null;
    public string W = null;
    public int e = -1;
    public int o = -1;
    public bool axd = false;

    public CLJ()
    {
    }
  }

  internal sealed class CLF : CLR {
    public string XR() => "</body></html>";

    public string jk(CIx item, string[] parameters) => "<html><body>";

    /// <summary>
    /// Builds one row per attribute name, sorted ordinally. Each row shows the first value, fetched
    /// with the "#1" suffix, and both cells pass through CFe.x.
    /// </summary>
    public string Xp(CIx item)
    {
      string html = "<table>";
      string[] names = item.CI();
      Array.Sort<string>(names);
      for (int index = 0; index < names.Length; ++index)
      {
        string value = item.Cn(names[index] + "#1");
        html = html + "<tr><td>" + CFe.x(names[index]) + "</td><td>" + CFe.x(value) + "</td></tr>";
      }
      html += "</table>";
      return html;
    }

    public string XY() => "<rsb:info title='[item.*]' descr='Formats the attributes of an item as a HTML table.'/>";
  }

  internal sealed class CLL : xs {
    /// <summary>
    /// Needs exactly one non-null value. More than one gets an error telling the caller to use
    /// name# for the count or name#1 for a value. An empty array or a null first value is reported
    /// as a missing attribute.
    /// </summary>
    public string DD(string[] values, string[] parameters)
    {
      if (values.Length > 1)
        throw Czs.i("rsb:evaluation", "An array was accessed as a value. Use name# to get the count, or name#1 to reference a value.", new object[0]);
      if (values.Length == 0 || values[0] == null)
        throw Czs.i("rsb:evaluation", "The value of the attribute could not be accessed: The attribute does not exist.", new object[0]);
      return values[0];
    }

    public string oD() => "<rsb:info title='[item.attr]' descr='Gets the value of the attribute specified.'/>";
  }

  internal sealed class CLU : CLv {
    /// <summary>
    /// Renders every attribute of the item's record as a sorted table. An attribute with more than
    /// one value gets a nested table with one row per value; otherwise its single value is read
    /// through item.Cn.
    /// </summary>
    public string ja(CIx item, string[] parameters)
    {
      string html = "<table>";
      CUR record = ((CIt) item).s();
      CPx attributeNames = record.WH("*", false);
      string[] names = new string[attributeNames.f()];
      for (int index = 0; index < attributeNames.f(); ++index)
        names[index] = (string) attributeNames.t(index);
      Array.Sort<string>(names);
      for (int index = 0; index < names.Length; ++index)
      {
        string cell = "";
        CPx values = record.Wp(names[index], false);
        if (values != null && values.f() > 1)
        {
          cell += "<table>";
          for (int valueIndex = 0; valueIndex < values.f(); ++valueIndex)
            cell = cell + "<tr><td>" + CFe.x((string) values.t(valueIndex)) + "</td></tr>";
          cell += "</table>";
        }
        else
          cell = CFe.x(item.Cn(CFe.x(names[index])));
        html = html + "<tr><td>" + CFe.x(names[index]) + "</td><td>" + cell + "</td></tr>";
      }
      html += "</table>";
      return html;
    }

    public string Xn() => "<rsb:info title='[item.*]' descr='Formats the attributes of an item as a HTML table.'/>";
  }

  internal sealed class CLG : CLI {
    private CIB app = null;

    public CLG(CIB app) => this.app = app;

    /// <summary>
    /// Writes the text to the application's output only when ul() returns one, then calls CD on
    /// that output.
    /// </summary>
    public void Xq(string text)
    {
      if (this.app.ul() == null)
        return;
      this.app.ul().Cj(CKK.P(text));
      this.app.ul().CD();
    }

    /// <summary>
    /// Wraps the named record in a CIt with M(true) set. Returns null when the application has no
    /// record by that name.
    /// </summary>
    public CIx XH(string name)
    {
      CIx result = null;
      CUR record = this.app.t(name);
      if (record != null)
      {
        CIt item = new CIt(record);
        item.M(true);
        result = item;
      }
      return result;
    }

    /// <summary>
    /// Formats values with the named value formatter. Returns an empty string when no formatter by
    /// that name exists.
    /// </summary>
    public string UX(string name, string[] values, string[] parameters)
    {
      string result = "";
      xs formatter = this.app.i(name);
      if (formatter != null)
        result = formatter.DD(values, parameters);
      return result;
    }

    /// <summary>
    /// Formats a whole item with the named item formatter. Returns an empty string when none is
    /// registered.
    /// </summary>
    public string UX(string name, CIx item, string[] parameters)
    {
      string result = "";
      CLv formatter = this.app.h(name);
      if (formatter != null)
        result = formatter.ja(item, parameters);
      return result;
    }

    /// <summary>
    /// Still calls app.M with the name, but always throws a Not_Implemented JI afterwards.
    /// </summary>
    public string UX(string name, string feed, string[] parameters)
    {
      this.app.M(name);
      throw new JI("Not_Implemented", "The formatting for a feed has not yet been implemented in the language service.");
    }

    /// <summary>
    /// Hands the item's underlying record to the CH method of the application record returned for
    /// the name.
    /// </summary>
    public void jE(string name, CIx item)
    {
      CUR source = ((CIt) item).s();
      CUR target = this.app.u(name);
      target.CH(source);
    }

    public void US(string name, string value, string options)
    {
      CGD settings = this.app.y();
      settings.Uk(name, value, options);
    }
  }
}
