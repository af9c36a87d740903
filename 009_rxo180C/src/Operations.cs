using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace rxo180C {
  /// <summary>
  /// An attribute item of the operation engine: named string values (names ignore case), indexed
  /// values (name#1, name#2 ...), and, in row mode, a positional row with a name-to-slot map.
  /// </summary>
  internal class NYt {
    /// <summary>
    /// Keeps the order names were first set for et(), which the dictionaries do not guarantee.
    /// </summary>
    private readonly List<string> names = new List<string>();
    private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, List<string>> indexed = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
    private bool rowMode;
    private NkO rowMap;
    private NVt row;

    /// <summary>Sets a value; a name ending in '#' adds the next indexed value.</summary>
    public void fz(string name, string value) {
      // A trailing '#' appends rather than overwrites. fz("a#","x") then fz("a#","y") stores "x"
      // and "y", read back by fv("a",0) and fv("a",1).
      if (name.EndsWith("#")) {
        string key = name.Substring(0, name.Length - 1);
        List<string> list;
        if (!indexed.TryGetValue(key, out list)) { list = new List<string>(); indexed[key] = list; if (!names.Contains(key)) names.Add(key); }
        list.Add(value);
        return;
      }
      // names is also checked ignoring case, so setting "Col" after "col" replaces the value but
      // keeps the first spelling in the list.
      if (!values.ContainsKey(name) && !names.Exists(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase))) names.Add(name);
      values[name] = value;
    }

    /// <summary>The value of a name (the first indexed value for an indexed name), or null.</summary>
    public string et(string name) {
      string value;
      // Lookup order is: plain values, then the row slot by key, then row keys ignoring case, then
      // the first indexed value. A plain value therefore shadows a row column of the same name.
      if (values.TryGetValue(name, out value)) return value;
      if (rowMode && rowMap != null && row != null && rowMap.ContainsKey(name)) {
        object cell = row.X((int)rowMap.V(name));
        return cell == null ? null : Convert.ToString(cell);
      }
      // Runs only when ContainsKey missed, matching row keys ignoring case as the other lookups
      // do.
      if (rowMode && rowMap != null && row != null) {
        NkG keys = rowMap.S();
        while (keys.WW()) {
          string key = (string)keys.We();
          if (string.Equals(key, name, StringComparison.OrdinalIgnoreCase)) { object cell = row.X((int)rowMap.V(key)); return cell == null ? null : Convert.ToString(cell); }
        }
      }
      List<string> list;
      // TrimEnd lets "a#" and "a" read the same list.
      return indexed.TryGetValue(name.TrimEnd('#'), out list) && list.Count > 0 ? list[0] : null;
    }

    /// <summary>All names, in the order they were first set (row-mode names last).</summary>
    public string[] et() {
      List<string> all = new List<string>(names);
      if (rowMode && rowMap != null) {
        NkG keys = rowMap.S();
        while (keys.WW()) { string key = (string)keys.We(); if (!all.Contains(key)) all.Add(key); }
      }
      return all.ToArray();
    }

    /// <summary>Number of indexed values of a name.</summary>
    public int eI(string name) {
      List<string> list;
      return indexed.TryGetValue(name.TrimEnd('#'), out list) ? list.Count : 0;
    }

    /// <summary>Indexed value i (0-based) of a name, or null.</summary>
    public string fv(string name, int index) {
      List<string> list;
      return indexed.TryGetValue(name.TrimEnd('#'), out list) && index >= 0 && index < list.Count ? list[index] : null;
    }

    /// <summary>Sets indexed value i (0-based) of a name.</summary>
    public void cQ(string name, string value, int index) {
      string key = name.TrimEnd('#');
      List<string> list;
      if (!indexed.TryGetValue(key, out list)) { list = new List<string>(); indexed[key] = list; if (!names.Contains(key)) names.Add(key); }
      while (list.Count <= index) list.Add(null);
      list[index] = value;
    }

    /// <summary>Names matching a wildcard pattern ("*" gives all).</summary>
    public string[] eB(string pattern) {
      // Only * and ? are wildcards. Regex.Escape makes every other character literal, so "a.b"
      // matches only "a.b", ignoring case.
      Regex regex = new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
      return Array.FindAll(et(), n => regex.IsMatch(n));
    }

    /// <summary>Switches row mode on or off.</summary>
    public void ev(bool value) { rowMode = value; }
    /// <summary>The name-to-slot map of row mode.</summary>
    public void ez(NkO map) { rowMap = map; }
    /// <summary>The current row of row mode.</summary>
    public void WJ(NVt values) { row = values; }

    /// <summary>
    /// Leaves rowMode and rowMap alone, so an emitting context keeps its column map between rows.
    /// Only the current row is dropped.
    /// </summary>
    internal void Clear() {
      names.Clear();
      values.Clear();
      indexed.Clear();
      row = null;
    }

    internal NYt Copy() {
      // Rebuilt through fz and cQ so the copy owns its lists. The row map and the row are shared
      // references, not copies.
      NYt copy = new NYt();
      foreach (string name in names) {
        string value;
        if (values.TryGetValue(name, out value)) copy.fz(name, value);
        List<string> list;
        if (indexed.TryGetValue(name, out list)) for (int i = 0; i < list.Count; i++) copy.cQ(name, list[i], i);
      }
      copy.rowMode = rowMode; copy.rowMap = rowMap; copy.row = row;
      return copy;
    }
  }

  /// <summary>Item factory: P() a new item, fp(item) a copy.</summary>
  internal static class MH {
    public static NYt P() { return new NYt(); }
    /// <summary>
    /// A null item gives an empty item instead of null.
    /// </summary>
    public static NYt fp(NYt item) { return item == null ? new NYt() : item.Copy(); }
  }

  /// <summary>Running child operations: cp with a row handler, ff forwarding the rows to this context's handler.</summary>
  internal interface NRl {
    void cp(NO operation, NYt input, JR handler);
    void ff(NO operation, NYt input);
  }

  /// <summary>Language service of the engine: Ap gives a named item (the connection item "_connection").</summary>
  internal class NuR {
    private readonly Dictionary<string, NYt> items = new Dictionary<string, NYt>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// An unknown name gives a fresh empty item, which is not stored.
    /// </summary>
    public NYt Ap(string name) { NYt item; return items.TryGetValue(name, out item) ? item : new NYt(); }
    internal void Put(string name, NYt item) { items[name] = item; }
  }

  /// <summary>
  /// The request context of one operation run: its input item, shared objects (connection, query,
  /// file stream...), the current output item and the handler that receives emitted items.
  /// </summary>
  internal class NRa : NRl {
    private readonly NYt input;
    private readonly Dictionary<string, object> objects;
    private readonly Dictionary<string, object> services;
    private readonly JR handler;
    private NYt output = new NYt();

    internal NRa(NYt input, Dictionary<string, object> objects, Dictionary<string, object> services, JR handler) {
      // A null input becomes an empty item, so lookups need no null checks.
      this.input = input ?? new NYt();
      this.objects = objects;
      this.services = services;
      this.handler = handler;
    }

    /// <summary>A string input.</summary>
    public string eg(string name) {
      // The input item is read first. An object input counts only when it is a string; otherwise
      // the result is null.
      string value = input.et(name);
      if (value == null) { object o; if (objects.TryGetValue(name, out o) && o is string) value = (string)o; }
      return value;
    }

    /// <summary>An object input (falls back to the string input).</summary>
    public object ex(string name) {
      // Objects are read first, the reverse of eg, so a value set with fA shadows an input
      // attribute of the same name.
      object value;
      if (objects.TryGetValue(name, out value)) return value;
      return input.et(name);
    }

    /// <summary>Sets an object input shared with child operations.</summary>
    public void fA(string name, object value) { objects[name] = value; }

    /// <summary>Sets an attribute of the current output item.</summary>
    public void fO(string name, string value) { output.fz(name, value); }

    /// <summary>Sets indexed output value i of an attribute.</summary>
    public void cx(string name, string value, int index) { output.cQ(name, value, index); }

    /// <summary>Emits a copy of the current output item to the handler and clears its values (row mode and its column map stay).</summary>
    public void eU() {
      // Copies before clearing, since Clear would empty the item the handler receives. With no
      // handler the item is dropped, but the output is still cleared.
      NYt item = output.Copy();
      output.Clear();
      if (handler != null) handler.fn(item);
    }

    public NYt eR() { return input; }
    public NYt es() { return output; }
    public object es(string name) { object service; return services.TryGetValue(name, out service) ? service : null; }

    /// <summary>Emits the current output item of an operation that ends with a message (kept in the log), as appending, updating and deleting rows do.</summary>
    public void fn(string title, string message) {
      object log;
      // When present, the log service must be a List<string>. Without it the message is not kept,
      // but the item is still emitted.
      if (services.TryGetValue("log", out log)) ((List<string>)log).Add(title + ": " + message);
      eU();
    }

    /// <summary>Fills the inputs an operation's rsb:info gives a default for, when they are not set.</summary>
    internal static NYt Defaults(NO operation, NYt childInput) {
      // Changes and returns the item passed in, not a copy. Only names the input lacks are filled,
      // so a given value, even an empty one, wins. Defaults must be single-quoted: default='10' is
      // used, default="10" is not.
      NYt input = childInput ?? new NYt();
      string info = operation.J();
      if (string.IsNullOrEmpty(info)) return input;
      foreach (Match tag in Regex.Matches(info, "<input\\s[^>]*>", RegexOptions.IgnoreCase)) {
        Match name = Regex.Match(tag.Value, "name\\s*=\\s*['\"]?([^'\"\\s/>]+)", RegexOptions.IgnoreCase);
        Match value = Regex.Match(tag.Value, "default\\s*=\\s*'([^']*)'", RegexOptions.IgnoreCase);
        if (name.Success && value.Success && input.et(name.Groups[1].Value) == null) input.fz(name.Groups[1].Value, value.Groups[1].Value);
      }
      return input;
    }

    public void cp(NO operation, NYt childInput, JR childHandler) {
      childInput = Defaults(operation, childInput);
      // The child gets its own case-insensitive copy of objects, so its fA calls never reach this
      // context. Services are shared, so its log lines land in the same list.
      NRa child = new NRa(childInput, new Dictionary<string, object>(objects, StringComparer.OrdinalIgnoreCase), services, new Relay(this, childHandler));
      operation.k(child);
    }

    public void ff(NO operation, NYt childInput) {
      childInput = Defaults(operation, childInput);
      // The same as cp, except the child emits straight to this context's handler. Its items
      // bypass Relay and leave this output untouched.
      NRa child = new NRa(childInput, new Dictionary<string, object>(objects, StringComparer.OrdinalIgnoreCase), services, handler);
      operation.k(child);
    }

    /// <summary>Makes an item a child emitted the parent's current output, then calls the handler.</summary>
    private sealed class Relay : JR {
      private readonly NRa parent;
      private readonly JR inner;

      internal Relay(NRa parent, JR inner) { this.parent = parent; this.inner = inner; }

      public void fn(NYt item) {
        // With no inner handler the item is dropped, and the parent's output stays as it was.
        if (inner == null) return;
        // Set before the call, so fO inside the handler writes into the child's item in place.
        parent.output = item;
        inner.fn(item);
      }
    }
  }
}
