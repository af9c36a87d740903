using System;

namespace EvdeFen.Sql {

  /// <summary>
  /// This object is used when XML is submitted as the query
  /// </summary>
  public class SqlXmlStatement : SqlStatement {
    private String xml;

    /// <summary>
    /// Creates a statement that has been specified as xml.
    /// </summary>
    /// <param name="xmlString">The xml that defines the statement</param>
    /// <param name="dialectProcessor">The Dialect for which the query is executed</param>
    public SqlXmlStatement(String xmlString, Dialect dialectProcessor) : base(dialectProcessor) {
      this.xml = xmlString;
    }

    /// <summary>
    /// Used only by Clone, which sets every field through Copy right after construction.
    /// </summary>
    private SqlXmlStatement(Dialect dialectProcessor) : base(dialectProcessor) {
    }

    /// <summary>
    /// This is the XML string from the specification.
    /// </summary>
    /// <returns>Returns the xml string of this statement</returns>
    public String GetXmlString() {
      return this.xml;
    }

    /// <summary>
    /// Inherited from SqlStatement
    /// </summary>
    /// <param name="visitor">The visitor object</param>
    public override void Accept(ISqlQueryVisitor visitor) {
    }

    /// <summary>
    /// Inherited from SqlStatement
    /// </summary>
    /// <returns>A clone of this object</returns>
    public override Object Clone() {
      // Constructs with a null dialect, since Copy below fills in all state, including the
      // base-class state, from the source statement.
      SqlXmlStatement statement = new SqlXmlStatement((Dialect)null);
      statement.Copy(this);
      return statement;
    }

    /// <summary>
    /// Inherited from SqlStatement
    /// </summary>
    /// <param name="obj">The object to copy from</param>
    protected override void Copy(SqlStatement obj) {
      base.Copy(obj);
      // The cast throws InvalidCastException if obj is not a SqlXmlStatement, so Copy only works
      // between statements of this type.
      SqlXmlStatement sqlXmlStatement = (SqlXmlStatement)obj;
      // Strings are immutable, so sharing the reference keeps the clone independent of the source.
      this.xml = sqlXmlStatement.xml;
    }
  }
}
