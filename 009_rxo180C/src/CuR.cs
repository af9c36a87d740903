using EvdeFen.Sql;

namespace rxo180C {
  /// <summary>
  /// The operation base that Cul, CuQ, CuD and Cut are written against. It is the same class as
  /// ExcelOperationBase (rx1907.cs) under its short member names: C the request context, K the
  /// parameter preparation, P the provider selector, e the connection and byc the parsed query.
  /// </summary>
  internal class CuR : ExcelOperationBase {
    protected internal NRa C {
      get { return this.context; }
      set { this.context = value; }
    }

    protected internal void K(NYt parameters) {
      this.PrepareParameters(parameters);
    }

    protected internal Selector P {
      // Each read builds a new Selector over this instance; it keeps only the owner, so two
      // Selectors see the same connection and provider selector.
      get { return new Selector(this); }
    }

    protected internal IDataConnection e {
      get { return this.connection; }
    }

    protected internal SqlParser byc {
      get { return this.parser; }
    }

    /// <summary>L picks the read and column-listing operations for the prepared query.</summary>
    protected internal sealed class Selector {
      private readonly CuR owner;

      internal Selector(CuR owner) {
        this.owner = owner;
      }

      public CuJ L() {
        // Changes held in memory under the connection's handle are read through the workbook (CWf), not from the file.
        ul held = owner.connection as ul;
        // All three must hold: a connection of another type, an unchanged one, or one without the
        // handle property goes to the provider selector.
        if (held != null && held.Changed && held.GetConnectionProperty("_excelFileHandle") != null) return new FormulaOperationProvider();
        return owner.providerSelector.SelectProvider();
      }
    }
  }
}
