using System;
using System.Collections.Generic;

namespace FacebookConnector {
  /// <summary>An operation the registry runs: the run method and its rsb:info description.</summary>
  internal interface IOperation {
    void Execute(ParamSource input);
    string GetDescription();
  }

  /// <summary>Receives the rows of an operation that a query operation ran.</summary>
  internal interface IOperationInfo {
    void AddRow(EntityRecord record);
  }

  /// <summary>Receives each row the JSON processor reads, in place of pushing it.</summary>
  internal interface IOperationHandler {
    void AddResult(ParamSource input);
  }

  /// <summary>Runs an operation with a record of inputs.</summary>
  internal interface IRequestExecutor {
    void l(IOperation operation, EntityRecord parameters, IOperationInfo info, EntityRecord output);
    EntityRecord[] Tk(IOperation operation, EntityRecord parameters);
    void Tr(IOperation operation, EntityRecord parameters);
  }

  /// <summary>A record seen as a result row.</summary>
  internal interface IRowAdapter {
    ResultItem K();
  }

  /// <summary>Told the first bytes of a response body (media type probing).</summary>
  internal interface IDataSink {
    void DetectMediaKind(int d, long f, int n, byte[] r);
  }

  /// <summary>Marks a sink of media probing events.</summary>
  internal interface IMediaSink {
  }

  /// <summary>
  /// The context an operation runs in: its inputs, the objects of the query (connection, query,
  /// parameters) and the sink its output rows go to.
  /// </summary>
  internal class ParamSource : IRequestExecutor {
    private EntityRecord inputs;
    private KeyValueStore<string, object> objects;
    private Action<EntityRecord> sink;
    private EntityRecord output = new EntityRecord();

    public ParamSource(EntityRecord inputs, KeyValueStore<string, object> objects, Action<EntityRecord> sink) {
      // Null inputs and objects become empty so the getters below never dereference null. The sink
      // may stay null, and then ea drops each row.
      this.inputs = inputs ?? new EntityRecord();
      this.objects = objects ?? new KeyValueStore<string, object>();
      this.sink = sink;
    }

    public string eo(string name) { return inputs.eZ(name); }
    public object ex(string name) { return objects.d(name); }
    public object eh(string name) { return objects.d(name); }
    public EntityRecord eJ() { return new EntityRecord(); }
    public EntityRecord ec() { return inputs; }
    public EntityRecord eu() { return output; }
    public int eu(string name) { return inputs.H(name); }
    /// <summary>
    /// The index is 0-based and n is 1-based, so index 0 reads the first value of the name.
    /// </summary>
    public string Ti(string name, int index) { return inputs.n(name, index + 1); }
    public void TS(string name, string value) { output.rB(name, value); }

    /// <summary>Pushes the output row and starts a new one.</summary>
    public void ea() {
      // The new row is started before the sink runs, so a sink that keeps the pushed row never
      // sees later TS writes land in it.
      EntityRecord row = output;
      output = new EntityRecord();
      if (sink != null) {
        sink(row);
      }
    }

    private void Run(IOperation operation, EntityRecord parameters, Action<EntityRecord> rows) {
      // The child works on a copy of the parameters, so writes to its inputs never reach the
      // caller's record. The objects store is the same instance, shared with the child.
      ParamSource child = new ParamSource(new EntityRecord(parameters), objects, rows);
      operation.Execute(child);
    }

    public void l(IOperation operation, EntityRecord parameters, IOperationInfo info, EntityRecord output) {
      // With no info, the rows the operation pushes are dropped.
      Run(operation, parameters, info == null ? (Action<EntityRecord>)null : info.AddRow);
    }

    public EntityRecord[] Tk(IOperation operation, EntityRecord parameters) {
      List<EntityRecord> rows = new List<EntityRecord>();
      Run(operation, parameters, rows.Add);
      return rows.ToArray();
    }

    public void Tr(IOperation operation, EntityRecord parameters) {
      // Rows of the nested operation go straight to this context's own sink, as if this operation
      // had pushed them.
      Run(operation, parameters, sink);
    }
  }
}
