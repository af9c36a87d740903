/*
 * Uploads a photo or video to the Graph API. Execute reads the source and settles MediaType,
 * probing the content through an UploadRequest when the type is not supplied. It then builds the
 * endpoint URL and sends one of two bodies: a multipart body in BufferWriter for local files, or
 * form text in DescriptionBuilder for remote URLs. AddField writes each optional field into
 * whichever of the two is active, so IsMultipart must be set before any field is added.
 * DetectMediaKind sets MediaType from the leading bytes' signature and then calls M on the probe
 * request held in Request2.
 */
using System;
using System.Text;

namespace FacebookConnector {
  internal class MediaUploadOperation : GraphPostOperationBase, IOperation, IDataSink, IMediaSink {

    internal DescriptionBuilder DescriptionBuilder = new DescriptionBuilder();
    internal BufferWriter BufferWriter = new BufferWriter();
    internal bool IsMultipart = false;
    internal string MediaType = "";

    internal UploadRequest Request2 = null;

    public void Execute(ParamSource d) {
      base.Request = d;
      string f = d.eo("Source");

      if (StringUtil.wb(f)) {
        throw LocalizedMessages.CreateException("", "Invalid media source: {0}", new object[] { f });
      }

      MediaType = d.eo("MediaType");

      if (StringUtil.wb(MediaType)) {
        ProbeMediaType(f);

        // If probing still leaves MediaType failing this check, Execute returns with no upload and
        // no error.
        if (StringUtil.wb(MediaType)) {
          return;
        }
      }

      // Videos go to the graph-video host and every other type to graph.facebook.com, with {0}
      // taken from Version.
      string n = (StringUtil.id(MediaType, "videos")) ? "https://graph-video.facebook.com/v{0}/" : "https://graph.facebook.com/v{0}/";
      string r = d.eo("Target");

      // With no Target the upload goes to the "me" path.
      if (StringUtil.wb(r)) {
        r = "me";
      }

      string w = string.Format(n, d.eo("Version")) + r + "/" + MediaType + "?access_token=" + d.eo("AccessToken");

      // IsLocalPath treats anything that is not http or https as a file, which is read whole and
      // sent as multipart.
      if (IsLocalPath(f)) {
        f = StripFileScheme(f);
        // This flag must be set here, before AddField runs, so that the later fields become form
        // parts and not query pairs.
        IsMultipart = true;
        FileReader z = null;

        LocalFile ad = new LocalFile(f);
        byte[] af = new byte[ad.K()];

        try {
          z = new FileReader(ad);
          z.eg(af);

          string ah = GetContentType(MediaType, f);

          // The part header starts with CRLF and the boundary line. The raw file bytes follow it
          // directly, and the path in f is sent as the filename.
          string ai = StringUtil.@is("\r\n--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n", Boundary, "source", f, ah);
          byte[] ak = Encoding.UTF8.GetBytes(ai);

          BufferWriter.yp(ak, 0, ak.Length);
          BufferWriter.yp(af, 0, af.Length);
        } catch (Exception ao) {
          throw new FacebookException("", StringUtil.XR(ao));
        }
      } else {
        // Remote sources are sent by reference: photos in a url field and videos in file_url. This
        // first pair has no leading & because AddField prefixes one to each later pair.
        string ap = "url";

        if (StringUtil.id(MediaType, "videos")) {
          ap = "file_url";
        }

        DescriptionBuilder.DQ(ap + "=" + StringUtil.wc(f));
      }

      string ar = d.eo("caption");

      if (!StringUtil.wb(ar)) {
        AddField("caption", ar);
      }

      if (!StringUtil.id(MediaType, "videos")) {
        // Non-video uploads always get a published field, written as the bool's string form, e.g.
        // "True".
        bool @as = StringUtil.s(d.eo("published"), true);
        AddField("published", @as + "");
      }

      string at = d.eo("description");

      if (!StringUtil.wb(at)) {
        AddField("description", at);
      }

      string au = d.eo("title");

      if (!StringUtil.wb(au)) {
        AddField("title", au);
      }

      // The closing boundary ends in "--" and must follow every AddField part. The finished bytes
      // become FileContent, in place of the endpoint text.
      if (IsMultipart) {
        string av = "\r\n--" + Boundary + "--\r\n";
        byte[] bd = Encoding.UTF8.GetBytes(av);

        BufferWriter.yp(bd, 0, bd.Length);
        base.FileContent = BufferWriter.j();
      } else {
        this.SetEndpoint(DescriptionBuilder.ToString());
      }

      SendRequest(d, w);
    }

    private static string StripFileScheme(string d) {
      d = StringUtil.wL(d);

      if (StringUtil.wh(StringSlicer.t(d, 0, 7)).StartsWith("file://")) {
        d = StringSlicer.I(d, 7);
      }

      return d;
    }

    /// <summary>
    /// Runs an UploadRequest over the source with this object registered, so MediaType is set as a
    /// side effect. A WrappedException whose text matches "Interrupted." ends the probe quietly;
    /// any other one is rethrown.
    /// </summary>
    private void ProbeMediaType(string d) {
      try {
        Request2 = new UploadRequest(Request.ec());
        Request2.U(this);
        Request2.L(d);
        Request2.O();
      } catch (WrappedException e) {
        if (StringUtil.id(StringUtil.wL(StringUtil.XR(e)), "Interrupted.")) {
          return;
        }

        throw e;
      }
    }

    /// <summary>
    /// Decides from the extension alone, and photo wins over video, so gif, which is in both lists,
    /// resolves to photos. A local path with neither kind gives notlocalmedia, and a URL gives "".
    /// </summary>
    public static string ResolveMediaType(string d) {
      if (IsPhotoFile(d)) {
        return "photos";
      }

      if (IsVideoFile(d)) {
        return "videos";
      }

      if (IsLocalPath(d)) {
        return "notlocalmedia";
      }

      return "";
    }

    private static bool IsVideoFile(string d) {
      string f = GetFileExtension(d);
      // The list is tested with string.Contains, so any substring of the list text matches, e.g.
      // "p4" as well as "mp4".
      if ("3g2, 3gp, 3gpp, asf, avi, dat, divx, dv, f4v, flv, gif, m2ts, m4v, mkv, mod, mov, mp4, mpe, mpeg, mpeg4, mpg, mts, nsv, ogm, ogv, qt, tod, ts, vob, wmv".Contains(StringUtil.wh(f))) {
        return true;
      } else {
        return false;
      }
    }

    public static bool IsPhotoFile(string d) {
      string f = GetFileExtension(d);
      if (StringUtil.wb(f)) {
        return false;
      } else if ("jpeg,jpg,png,gif,tiff,bmp".Contains(StringUtil.wh(f))) {
        return true;
      } else {
        return false;
      }
    }

    public static string GetFileExtension(string d) {
      if (IsLocalPath(d)) {
        return StringUtil.b(d).Substring(1);
      } else {
        return GetUrlExtension(d);
      }
    }

    /// <summary>
    /// Searches start at the last slash. When a '?' exists and the dot comes after it, as in
    /// ".../a?x=1.5", the result is null. With no '?', the text after the dot runs to the end.
    /// </summary>
    public static string GetUrlExtension(string d) {
      int f = d.LastIndexOf('/');
      int n = d.IndexOf('?', f);
      int r = d.IndexOf('.', f);

      if (r > n && n != -1) {
        return null;
      }

      if (n == -1) {
        return StringSlicer.I(d, r + 1);
      }

      return StringSlicer.t(d, r + 1, n);
    }

    /// <summary>
    /// The MIME type is "video/" for videos and "image/" for every other type, followed by the text
    /// taken from the file path.
    /// </summary>
    private string GetContentType(string d, string f) {
      string n = StringUtil.b(f).Substring(1);

      if (StringUtil.id(d, "videos")) {
        return "video/" + n;
      }

      return "image/" + n;
    }

    public static bool IsLocalPath(string d) {
      d = StringUtil.wL(d);
      if (d.StartsWith("http://") || d.StartsWith("https://")) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Writes one field in the active encoding: a form-data part after a boundary line when
    /// multipart, otherwise an "&amp;name=value" pair appended to the form text.
    /// </summary>
    private void AddField(string d, string f) {
      if (IsMultipart) {
        string n = "\r\n--" + Boundary + "\r\n";
        string r = n + StringUtil.@is("Content-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}", d, f);

        byte[] w = StringUtil.FU(r);
        BufferWriter.yp(w, 0, w.Length);
      } else {
        DescriptionBuilder.DQ("&" + d + "=" + StringUtil.wc(f));
      }
    }

    /// <summary>
    /// Returns null, so this operation provides no description text.
    /// </summary>
    public override string GetDescription() {
      string d = null;
      return d;
    }

    /// <summary>
    /// These sink callbacks take no action; DetectMediaKind is the only one with a body.
    /// </summary>
    public void OnIntegerText(int d, string f) {
    }

    public void OnTextIntegerText(string d, int f, string n) {
    }

    public void OnIntegerTextDetail(int d, string f) {
    }

    public void OnInteger(int d) {
    }

    public void OnIntegerValue(int d, string f) {
    }

    public void OnTextPair(string d, string f) {
    }

    public void OnIntegerTextPair(int d, string f, string n) {
    }

    public void OnTextFlags(string d, bool[] f) {
    }

    public void OnSixFields(string d, string f, string n, string r, string w, bool z) {
    }

    public void OnBinaryFields(byte[] d, string f, string n, string r, bool[] w) {
    }

    public void OnText(string d) {
    }

    public void OnIntegerOnly(int d) {
    }

    public void OnTextIntegerTextValue(string d, int f, string n) {
    }

    /// <summary>
    /// Only when d is 1 are up to 21 bytes (indexes 0 to 20) turned into text for signature
    /// matching. Otherwise the text stays empty, no type is set, and M is still called on Request2,
    /// which ProbeMediaType must have created.
    /// </summary>
    public void DetectMediaKind(int d, long f, int n, byte[] r) {
      string w = "";

      if (d == 1) {
        for (int z = 0; z <= 20; z++) {
          if (z >= r.Length) {
            break;
          }

          w += StringUtil.M(StringUtil.GY(new byte[] {
            r[z]
          }, 0, 1), 1, true);
        }
      }

      try {
        // Errors in matching are swallowed so that Request2.M() always runs.
        DetectFromSignature(w);
      } catch (Exception) {
      }

      Request2.M();
    }

    private void DetectFromSignature(string d) {
      // The photo signatures are compared from the start of the text. The GIF and BM prefixes go
      // through the same conversion as the bytes, so both sides compare in the same form.
      if (d.StartsWith("FFD8FF") || d.StartsWith("89504E470D0A1A0A") || d.StartsWith("4D4D002A") || d.StartsWith("49492A00") || d.StartsWith(StringUtil.M(StringUtil.GY(StringUtil.FU("GIF87a"), 0, 6), 6, true)) || d.StartsWith(StringUtil.M(StringUtil.GY(StringUtil.FU("GIF89a"), 0, 6), 6, true)) || d.StartsWith(StringUtil.M(StringUtil.GY(StringUtil.FU("BM"), 0, 2), 2, true))) {
        MediaType = "photos";
      } else {
        // Two video signatures are matched against the text returned by StringSlicer.I, the third
        // against the full text. If none matches, MediaType keeps its earlier value.
        string f = StringSlicer.I(d, 8);
        if (f.StartsWith("667479704D534E56") || f.StartsWith("6D6F6F76") || d.StartsWith("3026B2758E66CF11A6D900AA0062CE6C")) {
          MediaType = "videos";
        }
      }
    }

  }

}
