/*
 * A hierarchy node for a regular-expression entry, holding an Output string plus MatchCase and
 * Action settings. Equality and hashing use Output together with the base node's comparison, so
 * two regexp nodes that differ only in MatchCase or Action count as equal. The typed operators
 * fall back to Equals after handling null and identical references.
 */
using System;
using PatternBuilder.Core.Entities;

namespace PatternBuilder.Core.DefinitionHierarchy
{
    public class RegexpNode : BaseNode
    {
        private bool _matchCase;
        private string _output;
        private int _action;

        public RegexpNode(Guid dbId, string name)
            : base(dbId, name)
        {
        }

        public RegexpNode(int uiId, string name)
            : base(uiId, name)
        {
        }

        public RegexpNode(int uiId, Guid dbId, Guid ruleId, string name)
            : base(uiId, dbId, ruleId, name)
        {

        }

        /// <summary>
        /// Output is compared with the static string.Equals, which is ordinal and treats two null
        /// Outputs as equal.
        /// </summary>
        protected bool Equals(RegexpNode other)
        {
            if ((object)other == null)
            {
                return false;
            }

            return string.Equals(Output, other.Output) && base.Equals(other);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so a RegexpNode never equals a
            // VocabularyWordNode even when both have the same Output.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((RegexpNode)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null Output contributes 0, which matches string.Equals treating two nulls as
                // equal.
                return (base.GetHashCode() * 397) ^ (Output != null ? Output.GetHashCode() : 0);
            }
        }

        public bool MatchCase
        {
            get { return _matchCase; }
            set { _matchCase = value; }
        }

        public override long ImageIndex
        {
            get
            {
                return 2;
            }
        }

        public override string Output
        {
            get { return _output; }
            set { _output = value; }
        }

        public int Action
        {
            get { return _action; }
            set { _action = value; }
        }

        public override string TypeName
        {

            get
            {
                // The type name comes from the shared TreeViewTypeNames constants rather than from
                // the class name.
                return TreeViewTypeNames.RegexpNode;
            }
        }

        public static bool operator ==(RegexpNode l, RegexpNode r)
        {

            if ((object)l == (object)r)
            {
                return true;
            }
            if ((object)l == null && (object)r != null || (object)l != null && (object)r == null)
            {
                return false;
            }
            return l.Equals(r);
        }

        public static bool operator !=(RegexpNode lrn, RegexpNode rrn)
        {
            return !(lrn == rrn);
        }
    }

}
