using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvdeFen.Sql {

  /// <summary>
  /// The option values a provider configures (Config(key, values...)) and the engine reads back
  /// with typed getters. One value is kept as given; several values are kept as a string array.
  /// </summary>
  public class DbOptionBuilder {
    private readonly Dictionary<DbOptions, object> _values = new Dictionary<DbOptions, object>();

    public DbOptionBuilder() {
    }

    public DbOptionBuilder Config(DbOptions key, params object[] values) {
      object value;
      if (values == null || values.Length == 0) {
        value = null;
      } else if (values is string[]) {
        value = values;
      } else if (values.Length == 1) {
        // A single value keeps its type, so the bool and int getters can return it without
        // parsing.
        value = values[0];
      } else {
        string[] texts = new string[values.Length];
        for (int i = 0; i < values.Length; i++) {
          // Several values are converted with the invariant culture, e.g. Config(k, 1, 2.5) stores
          // {"1","2.5"}.
          texts[i] = values[i] == null ? null : Convert.ToString(values[i], CultureInfo.InvariantCulture);
        }
        value = texts;
      }
      // The builder may be shared through DbConfig.Current, so every read and write locks the
      // dictionary.
      lock (_values) {
        _values[key] = value;
      }
      return this;
    }

    public DbOption Build() {
      return new DbOption(this);
    }

    public object GetConfigAsObject(DbOptions key) {
      lock (_values) {
        object value;
        return _values.TryGetValue(key, out value) ? value : null;
      }
    }

    public bool GetConfigAsBoolean(DbOptions key) {
      return GetConfigAsBoolean(key, false);
    }

    public bool GetConfigAsBoolean(DbOptions key, bool defaultValue) {
      object value = GetConfigAsObject(key);
      if (value == null) {
        return defaultValue;
      }
      if (value is bool) {
        return (bool)value;
      }
      string text = AsText(value);
      if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || text == "1" || string.Equals(text, "yes", StringComparison.OrdinalIgnoreCase)) {
        return true;
      }
      if (string.Equals(text, "false", StringComparison.OrdinalIgnoreCase) || text == "0" || string.Equals(text, "no", StringComparison.OrdinalIgnoreCase)) {
        return false;
      }
      return defaultValue;
    }

    public int GetConfigAsInteger(DbOptions key) {
      return GetConfigAsInteger(key, 0);
    }

    public int GetConfigAsInteger(DbOptions key, int defaultValue) {
      object value = GetConfigAsObject(key);
      if (value is int) {
        return (int)value;
      }
      int result;
      // Text "12" gives 12, while "1.5", "" or an array joined to "1,2" gives the default.
      return value != null && int.TryParse(AsText(value), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
    }

    public string GetConfigAsString(DbOptions key) {
      return GetConfigAsString(key, null);
    }

    public string GetConfigAsString(DbOptions key, string defaultValue) {
      object value = GetConfigAsObject(key);
      return value == null ? defaultValue : AsText(value);
    }

    public string[] GetConfigAsStringArray(DbOptions key) {
      return GetConfigAsStringArray(key, null);
    }

    /// <summary>The values as an array; a single text value is split at commas.</summary>
    public string[] GetConfigAsStringArray(DbOptions key, string[] defaultValue) {
      object value = GetConfigAsObject(key);
      if (value == null) {
        return defaultValue;
      }
      if (value is string[]) {
        return (string[])value;
      }
      string text = AsText(value);
      // "a, b" gives {"a","b"}; empty parts such as those in "a,,b" are kept as "".
      string[] parts = text.Split(',');
      for (int i = 0; i < parts.Length; i++) {
        parts[i] = parts[i].Trim();
      }
      return parts;
    }

    private static string AsText(object value) {
      if (value is string[]) {
        // Arrays are joined with commas, so the string getter sees {"a","b"} as "a,b".
        return string.Join(",", (string[])value);
      }
      if (value is bool) {
        return ((bool)value) ? "true" : "false";
      }
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
  }

  /// <summary>The capabilities of a data source, taken from a DbOptionBuilder and set by the provider.</summary>
  public class DbOption {
    private readonly DbOptionBuilder _builder;

    public DbOption(DbOptionBuilder builder) {
      // A null builder gives every option its default.
      _builder = builder ?? new DbOptionBuilder();
      // These three are copied once here; later Config calls do not change them, while the two
      // getters below read the builder each time.
      DDLCapabilities = _builder.GetConfigAsString(DbOptions.DDLCapabilities, null);
      DMLCapabilities = _builder.GetConfigAsString(DbOptions.DMLCapabilities, null);
      SupportTransaction = _builder.GetConfigAsBoolean(DbOptions.SupportTransaction, false);
    }

    public string DDLCapabilities { get; set; }

    public string DMLCapabilities { get; set; }

    public bool SupportTransaction { get; set; }

    /// <summary>
    /// This is not read from the builder; it stays false until set.
    /// </summary>
    public bool AllowMultipleConnections { get; set; }

    /// <summary>True when the source works out constant select-list columns itself.</summary>
    public bool GetSourceResolvesConstantColumns() {
      return _builder.GetConfigAsBoolean(DbOptions.SupportNoTableQuery, false);
    }

    /// <summary>True when tables may carry columns beyond their metadata.</summary>
    public bool GetHasDynamicProperty() {
      return _builder.GetConfigAsBoolean(DbOptions.FlexibleSchema, false);
    }
  }

  /// <summary>The query rewrites the engine applies; providers add (name) or remove (-name) some.</summary>
  public static class NormalizationOption {
    public const string DEFAULT_NORMALIZATIONS = "Default";

    public static string AddToDefaultNormalizations(string normalizations) {
      // For example "-X" gives "Default,-X", and null or "" gives "Default".
      return string.IsNullOrEmpty(normalizations) ? DEFAULT_NORMALIZATIONS : DEFAULT_NORMALIZATIONS + "," + normalizations;
    }
  }

  /// <summary>The option set of the current provider.</summary>
  public static class DbConfig {
    private static DbOptionBuilder _current = new DbOptionBuilder();

    public static DbOptionBuilder Current {
      get { return _current; }
      // Null resets to an empty builder, so Current is never null.
      set { _current = value ?? new DbOptionBuilder(); }
    }
  }
}
