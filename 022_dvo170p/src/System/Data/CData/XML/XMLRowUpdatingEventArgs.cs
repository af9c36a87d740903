/*
 * Defines the provider's row-updating and row-updated event argument types, which add nothing to
 * their base classes and only forward the row, command, statement type and table mapping.
 */
using System.Data.Common;
using System.Data.CData.XML;

namespace System.Data.CData.XML {
  internal sealed class TemplateRowUpdatingEventArgs : RowUpdatingEventArgs {
    public TemplateRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) : base(row, command, statementType, tableMapping) {}

  }

  internal sealed class TemplateRowUpdatedEventArgs : RowUpdatedEventArgs {
    public TemplateRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) : base(row, command, statementType, tableMapping) {}
    
  }
}
