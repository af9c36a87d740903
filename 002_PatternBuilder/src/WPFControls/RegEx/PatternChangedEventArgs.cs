/*
 * Carries a changed Regexp pattern and its list of relation items as event data; the constructor
 * sets both, and the properties are read-only.
 */
using System;
using PatternBuilder.Storage.MsSqlStorage;

namespace PatternBuilder.WPFControls.RegEx
{
  public class PatternChangedEventArgs : EventArgs
  {
    public PatternChangedEventArgs(Regexp trigger,
      System.Collections.Generic.List<PatternBuilder.BusinessLayer.RegularExpression.RegexpRelationItem> relations)
    {
      Pattern = trigger;
      // The list reference is stored as passed, so later changes made through the caller's list
      // appear in Relations.
      Relations = relations;
    }

    public Regexp Pattern { get; }
    public System.Collections.Generic.List<PatternBuilder.BusinessLayer.RegularExpression.RegexpRelationItem> Relations { get; }
  }
}
