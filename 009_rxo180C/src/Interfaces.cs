namespace rxo180C {
  /// <summary>An operation: J gives its rsb:info description, k runs it against a request context.</summary>
  internal interface NO {
    string J();
    /// <summary>
    /// When started through NRa.cp or NRa.ff, the defaults that J declares are filled into the
    /// input before k runs.
    /// </summary>
    void k(NRa context);
  }

  /// <summary>Receives each result item an operation emits.</summary>
  internal interface JR {
    /// <summary>
    /// Called once for each emitted item. NRa passes a copy, so the receiver may keep the item
    /// after later emits.
    /// </summary>
    void fn(NYt item);
  }

  /// <summary>Picks the read (sI) and column-listing (sB) operations for a connection.</summary>
  internal interface CuJ {
    NO sI();
    NO sB();
  }

  /// <summary>A workbook library: the write side (CWS, over the workbook engine) or the read-only side (CWJ).</summary>
  internal interface CWu {
    void Rv();
    void Rz();
    void Ry(bool overwrite);
    void RH(string sheetName);
    void Rv(string sheetName);
    string[] sJ();
    NCD<string, string> sc();
    string Rz(string name);
    string sO();
    void sJ(string sheetName);
    int sn();
    int sf();
    string sc(string type);
    string sM();
    string sg();
    void sO(int value);
    void sn(int value);
    void sf(string value);
    void sM(string type);
    void sg(string formula);
    void sA();
    void MR(int start, int count);
    void Ms(int start, int count);
    void Mx(int start, int count);
    void Mp(int start, int count);
  }

  /// <summary>The write-side library (CWS), told of the engine's formula errors (MU).</summary>
  internal interface CWR {
    void MU(int code, string message);
  }
  /// <summary>Marks the read-only library (CWJ).</summary>
  internal interface CWY { }
  /// <summary>Progress listener of a streamed part.</summary>
  internal interface NDu { }
  /// <summary>Element handler of the streaming XML reader.</summary>
  internal interface CbJ {
    void sp(string text);
  }
  /// <summary>Marks a sheet-data handler.</summary>
  internal interface Cbf { }
  /// <summary>Marks a key holder.</summary>
  internal interface CkJ { }
}
