using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace FacebookConnector {
  /// <summary>The settings and the result of one OAuth 2.0 authorization.</summary>
  internal class yyU {
    /// <summary>
    /// The version is "2.0" until R sets another.
    /// </summary>
    private string version = "2.0";
    private string tokenUrl;
    private string successMessage;
    private string failureMessage;
    private string clientId;
    private string clientSecret;
    private string callbackUrl;
    internal string Verifier;
    internal string Scope;
    internal string AuthType;
    internal string AuthorizationUrl;
    private string accessToken;
    private string rawResponse = "";
    private ParameterBag parameters = new ParameterBag();

    /// <summary>Settings from the inputs client_id, client_secret, callback_url, verifier, Scope, auth_type.</summary>
    public static yyU Nc(ParamSource input) {
      yyU config = new yyU();
      config.clientId = input.eo("client_id");
      config.clientSecret = input.eo("client_secret");
      config.callbackUrl = input.eo("callback_url");
      config.Verifier = input.eo("verifier");
      config.Scope = input.eo("Scope");
      config.AuthType = input.eo("auth_type");
      return config;
    }

    public void R(string oauthVersion) { version = oauthVersion; }
    public void O(string url) { tokenUrl = url; }
    internal string TokenUrl { get { return tokenUrl; } }
    public void Mx(string message) { successMessage = message; }
    internal string SuccessMessage { get { return successMessage; } }
    public void MH(string message) { failureMessage = message; }
    internal string FailureMessage { get { return failureMessage; } }

    /// <summary>Extra request parameters, then the parameters of the token reply.</summary>
    public ParameterBag cn() { return parameters; }

    /// <summary>The raw token reply.</summary>
    public string cb() { return rawResponse; }
    internal void SetResponse(string response) { rawResponse = response; }

    public string cH() { return accessToken; }
    internal void SetAccessToken(string token) { accessToken = token; }

    public string U() { return clientId; }
    public string P() { return clientSecret; }
    public string z() { return callbackUrl; }
    public void b(string url) { callbackUrl = url; }
  }

  /// <summary>Runs the OAuth 2.0 code flow: Web mode exchanges the given verifier; App mode opens the browser and takes the code on the callback URL.</summary>
  internal static class yyP {
    public static void X(yyU config, ParamSource input, bool exchange, int mode) {
      if (mode == 1) {
        // Mode 1 takes the code from the local callback, replacing any given verifier.
        config.Verifier = ListenForCode(config);
      }
      // Both modes need a verifier before the token request.
      if (StringUtil.wb(config.Verifier)) {
        throw LocalizedMessages.CreateException("OAuthException", "The input {0} is required for this operation.", "Verifier");
      }
      UploadRequest request = new UploadRequest(input.ec());
      request.t("application/x-www-form-urlencoded");
      // OAuth 2.0 requires redirect_uri to equal the callback URL the dialog was opened with.
      request.n(string.Format("client_id={0}&client_secret={1}&redirect_uri={2}&code={3}", StringUtil.wc(config.U()), StringUtil.wc(config.P()), StringUtil.wc(config.z()), StringUtil.wc(config.Verifier)));
      string response;
      try {
        response = request.E(config.TokenUrl);
      } catch (FacebookException) {
        // The raw reply of the failed request is kept for the error text, and the exception goes
        // on unchanged.
        config.SetResponse(request.H());
        throw;
      }
      config.SetResponse(response);
      // The reply may be JSON or form-encoded. Both land in the same bag, so
      // "access_token=x&expires=60" gives two entries.
      if (response.TrimStart().StartsWith("{")) {
        foreach (KeyValuePair<string, JToken> property in JObject.Parse(response)) {
          config.cn().s(property.Key, property.Value.ToString());
        }
      } else {
        foreach (string pair in response.Split('&')) {
          // The pair is split at the first "=" only, so values keep later "=" signs. A pair
          // without "=" gets "".
          string[] parts = pair.Split(new char[] { '=' }, 2);
          config.cn().s(Uri.UnescapeDataString(parts[0]), parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : "");
        }
      }
      config.SetAccessToken(config.cn().F("access_token"));
      // A reply without access_token is a failure, whatever else it holds.
      if (StringUtil.wb(config.cH())) {
        throw new FacebookException("OAuthException", config.FailureMessage);
      }
    }

    /// <summary>Opens the authorization URL in the browser and waits on the callback URL for the code.</summary>
    private static string ListenForCode(yyU config) {
      HttpListener listener = new HttpListener();
      listener.Prefixes.Add(config.z().EndsWith("/") ? config.z() : config.z() + "/");
      listener.Start();
      try {
        try {
          Process.Start(config.AuthorizationUrl);
        } catch (Exception) {
          // No browser here: the user opens the URL by hand; the listener still waits for the code.
        }
        while (true) {
          HttpListenerContext context = listener.GetContext();
          string code = context.Request.QueryString["code"];
          string error = context.Request.QueryString["error"];
          // Requests with neither code nor error, such as a favicon fetch, get 404 while the
          // listener keeps waiting.
          if (code == null && error == null) {
            context.Response.StatusCode = 404;
            context.Response.Close();
            continue;
          }
          byte[] page = Encoding.UTF8.GetBytes("<html><body>" + (code != null ? config.SuccessMessage : config.FailureMessage) + "</body></html>");
          context.Response.ContentType = "text/html";
          // The page goes out before returning or throwing, so the browser always shows the
          // outcome.
          context.Response.Close(page, true);
          if (code == null) {
            throw new FacebookException("OAuthException", config.FailureMessage + " " + error + " " + context.Request.QueryString["error_description"]);
          }
          return code;
        }
      } finally {
        // The listener is closed on every path, including errors.
        listener.Close();
      }
    }
  }

  /// <summary>Error text of a failed OAuth exchange.</summary>
  internal static class yD {
    public static string f(string response, string format, string prefix, string message, string messagePaths, string codePaths, string[] extra) {
      EntityRecord paths = new EntityRecord();
      paths.rB("ErrorMessagePaths", messagePaths);
      paths.rB("ErrorCodePaths", codePaths);
      // An empty reply, or one yielding no error through the given paths, falls back to message.
      FacebookException error = StringUtil.wb(response) ? null : JsonResultProcessor.ErrorOf(response, paths);
      return error != null ? error.Message : message;
    }
  }

  /// <summary>Builds the URL of the Facebook OAuth dialog (on the GraphURL input's host when it is set).</summary>
  internal class AuthUrlCommand : IOperation {
    public static string BuildUrl(ParamSource input, string callbackUrl) {
      // {0} is the version, {1} the client id, {2} the callback and {3} the host. Trailing slashes
      // are trimmed so the path does not double them.
      string url = string.Format("{3}/v{0}/dialog/oauth?client_id={1}&redirect_uri={2}", StringUtil.ia(input.eo("Version"), "2.2"), StringUtil.wc(input.eo("client_id")), StringUtil.wc(callbackUrl), StringUtil.ia(input.eo("GraphURL"), "https://www.facebook.com").TrimEnd('/'));
      // Optional parameters are added in this fixed order, each only when present.
      foreach (string name in new string[] { "scope", "state", "auth_type" }) {
        if (!StringUtil.wb(input.eo(name))) {
          url += "&" + name + "=" + StringUtil.wc(input.eo(name));
        }
      }
      return url;
    }

    /// <summary>Sets the authorization URL of the App mode.</summary>
    public static void G(yyU config, ParamSource input) {
      config.AuthorizationUrl = BuildUrl(input, StringUtil.ia(config.z(), "http://localhost:33333/"));
    }

    public void Execute(ParamSource input) {
      if (StringUtil.wb(input.eo("client_id"))) {
        // The message names OAuthClientId, the connection property FillInputs copies into
        // client_id.
        throw LocalizedMessages.CreateException("OAuthException", "The input {0} is required for this operation.", "OAuthClientId");
      }
      input.TS("URL", BuildUrl(input, input.eo("callback_url")));
      input.ea();
    }

    public string GetDescription() {
      return "<rsb:info desc='Gets the OAuth authorization URL.'><output name='URL' desc='The authorization URL.'/></rsb:info>";
    }
  }
}
