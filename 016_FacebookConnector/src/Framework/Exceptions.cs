using System;
using System.Globalization;

namespace FacebookConnector {
  /// <summary>An error of a Facebook operation, with its code.</summary>
  internal class FacebookException : Exception {
    private string code;

    public FacebookException(string code, string message) : base(message) { this.code = code; }

    public FacebookException(string code, string message, Exception inner) : base(message, inner) { this.code = code; }

    public string GetCode() { return code; }
  }

  /// <summary>Carries an error out of an operation with its message unchanged.</summary>
  internal class WrappedException : FacebookException {
    /// <summary>
    /// The code of an inner FacebookException is kept, and other exceptions get "". The message is
    /// the inner one, and a null inner throws NullReferenceException.
    /// </summary>
    public WrappedException(Exception inner) : base(inner is FacebookException ? ((FacebookException)inner).GetCode() : "", inner.Message, inner) {
    }

    public WrappedException(string message) : base("", message) {
    }
  }

  /// <summary>Base of the message tables.</summary>
  internal class eF {
  }

  /// <summary>Builds localized exceptions.</summary>
  internal static class Sj {
    /// <summary>The language whose texts LocalizedMessages holds.</summary>
    public static string r = "ja";

    public static FacebookException L(LocalizedMessages messages, string code, string message, object[] args) {
      // The lookup uses the UI culture's two-letter code, such as "en". Texts go through
      // string.Format only when args are given, so braces in a text without args stay as written.
      string text = messages.Localize(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, message);
      return new FacebookException(code, args == null || args.Length == 0 ? text : string.Format(text, args));
    }
  }

  /// <summary>The language service a host may give the operations ("language.service").</summary>
  internal class LanguageService {
  }
}
