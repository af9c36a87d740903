using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace EvdeFen.Sql {

  /// <summary>A parsed query handed to a data access layer, with its query type.</summary>
  public class SQLQuery {
    private readonly SqlParser _parser;
    private readonly int _queryType;

    public SQLQuery(SqlParser parser) : this(parser, (int)QUERY_TYPE.UNKNOWN) {
    }

    public SQLQuery(SqlParser parser, int queryType) {
      _parser = parser;
      _queryType = queryType;
    }

    public SQLQuery(SqlParser parser, QUERY_TYPE queryType) : this(parser, (int)queryType) {
    }

    public SqlParser GetQuery() {
      return _parser;
    }

    public int GetQueryType() {
      return _queryType;
    }

    public override string ToString() {
      // This is the parser's original text, not a rebuilt one. Without a parser it is "".
      return _parser == null ? "" : _parser.GetOriginal();
    }
  }

  /// <summary>A value bound to a parameter marker of a query.</summary>
  public class QueryParameter {
    private readonly string _name;
    private readonly int _dataType;
    private readonly int _direction;
    private object _value;
    private string[] _dateFormats;

    public QueryParameter(string name, int dataType, int direction, object value) {
      _name = name;
      _dataType = dataType;
      _direction = direction;
      _value = value;
    }

    /// <summary>
    /// Direction defaults to Input.
    /// </summary>
    public QueryParameter(string name, int dataType, object value) : this(name, dataType, (int)ParameterDirection.Input, value) {
    }

    public string GetName() {
      return _name;
    }

    /// <summary>The DbType of the value, as an int.</summary>
    public int GetDataType() {
      return _dataType;
    }

    public int GetDirection() {
      return _direction;
    }

    public object GetOriginalValue() {
      return _value;
    }

    /// <summary>The formats a date value is written in (the first is used).</summary>
    public void SetPreferredDateFormats(string[] formats) {
      _dateFormats = formats;
    }

    public string GetValueAsString() {
      // Null and DBNull both give null, not an empty string.
      if (_value == null || _value is DBNull) {
        return null;
      }
      // DateTime is IFormattable, so it must be tested before the general case to get its own
      // format. The fallback writes year-month-day and a 24-hour time.
      if (_value is DateTime) {
        string format = (_dateFormats != null && _dateFormats.Length > 0) ? _dateFormats[0] : "yyyy-MM-dd HH:mm:ss";
        return ((DateTime)_value).ToString(format, CultureInfo.InvariantCulture);
      }
      if (_value is bool) {
        // These are lowercase, unlike bool.ToString(), which gives "True" and "False".
        return ((bool)_value) ? "true" : "false";
      }
      IFormattable formattable = _value as IFormattable;
      if (formattable != null) {
        // Invariant culture keeps a dot as the decimal point whatever the current culture: 1.5
        // gives "1.5", never "1,5".
        return formattable.ToString(null, CultureInfo.InvariantCulture);
      }
      return _value.ToString();
    }
  }

  /// <summary>The parameters of a command.</summary>
  public class QueryParameterCollection : IEnumerable<QueryParameter> {
    private readonly List<QueryParameter> _items = new List<QueryParameter>();

    public QueryParameterCollection() {
    }

    /// <summary>
    /// Nothing is checked for null or a repeated name. Items keep the order in which they were
    /// added.
    /// </summary>
    public void Add(QueryParameter parameter) {
      _items.Add(parameter);
    }

    public int Count {
      get { return _items.Count; }
    }

    public int Size() {
      return _items.Count;
    }

    public IEnumerator<QueryParameter> GetEnumerator() {
      return _items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return _items.GetEnumerator();
    }
  }
}
