/*
 * A hierarchy node that carries per-property settings (weight, required, special, disabled,
 * excluded, order) and a comma-joined list of the distinct definitions of its vocabulary-word and
 * regexp children. Value equality covers Weight, IsRequired, IsSpecial and Order plus whatever the
 * base node compares; IsDisabled and ExcludeProperty take no part. GetHashCode mixes the same four
 * values, so equal nodes hash alike. The definition list is rebuilt only when
 * GenerateDefinitionListFromChildNodes is called, so it reflects ChildNodes as they were at that
 * call.
 */
using System;
using System.Text;

namespace PatternBuilder.Core.DefinitionHierarchy
{
    public class PropertyNode : BaseNode
    {
        /// <summary>
        /// A reused buffer that is cleared and refilled on each regeneration rather than replaced.
        /// </summary>
        private readonly StringBuilder _definitions = new StringBuilder();
        private int _weight;
        private bool _isRequired;
        private bool _isSpecial;
        private bool _isDisabled;
        private bool _excludeProperty;
        private int _order;

        public PropertyNode(int uiId, string name = null)
            : base(uiId, name)
        {
        }

        public PropertyNode(Guid id, string name = null)
            : base(id, name)
        {
        }

        public PropertyNode(int uiId, Guid dbId, Guid ruleId, string name = null)
            :base(uiId, dbId, ruleId, name)
        {

        }

        /// <summary>
        /// This class's own fields are checked first, and only then does the method defer to the
        /// base comparison; a mismatch on Weight, the flags or Order returns false without it.
        /// </summary>
        protected bool Equals(PropertyNode other)
        {
            if ((object)other == null)
            {
                return false;
            }

            if (Weight == other.Weight && IsRequired.Equals(other.IsRequired) && IsSpecial.Equals(other.IsSpecial) &&
                Order == other.Order)
            {
                return base.Equals(other);
            }

            return false;           
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The operands have different static types here, so this is a reference check, not the
            // PropertyNode operator.
            if (this == obj)
            {
                return true;
            }

            // Exact type match: an instance of a subclass never equals a plain PropertyNode, and
            // vice versa.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((PropertyNode)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-XOR chain wrap on overflow instead of throwing in
            // checked builds.
            unchecked
            {
                int hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ Weight;
                hashCode = (hashCode * 397) ^ IsRequired.GetHashCode();
                hashCode = (hashCode * 397) ^ IsSpecial.GetHashCode();
                hashCode = (hashCode * 397) ^ Order;
                return hashCode;
            }
        }

        public int Weight
        {
            get { return _weight; }
            set { _weight = value; }
        }

        public bool IsRequired
        {
            get { return _isRequired; }
            set { _isRequired = value; }
        }

        public bool IsSpecial
        {
            get { return _isSpecial; }
            set { _isSpecial = value; }
        }

        public bool IsDisabled
        {
            get { return _isDisabled; }
            set { _isDisabled = value; }
        }


        /// <summary>
        /// Fixed at 1 for every property node; RegexpNode and VocabularyWordNode return 2, and
        /// WordNode returns 3.
        /// </summary>
        public override long ImageIndex
        {
            get
            {
                return 1;
            }
        }

        public bool ExcludeProperty
        {
            get { return _excludeProperty; }
            set { _excludeProperty = value; }
        }

        public int Order
        {
            get
            {
                return _order;
            }

            set
            {
                _order = value;
            }
        }

        /// <summary>
        /// Collects definitions from VocabularyWordNode and RegexpNode children only and skips null
        /// or empty ones. A SortedDictionary both drops duplicates and orders the result by the
        /// default string comparer. Example: children with definitions "b", "a", "b" and an empty
        /// one give "a, b".
        /// </summary>
        public void GenerateDefinitionListFromChildNodes()
        {
            _definitions.Clear();
            System.Collections.Generic.SortedDictionary<string, string> definitionsDic = new System.Collections.Generic.SortedDictionary<string, string>();
            foreach (var t in this.ChildNodes.Values)
            {
                if (t is VocabularyWordNode || t is RegexpNode)
                {
                    if (!string.IsNullOrEmpty(t.Definitions) && !definitionsDic.ContainsKey(t.Definitions))
                    {
                        definitionsDic[t.Definitions] = t.Definitions;
                    }
                }
            }
            foreach (string s in definitionsDic.Values)
            {
                // A separator goes before every entry except the first, so no trailing comma is
                // left.
                if (_definitions.Length > 0)
                {
                    _definitions.Append(", ");
                }

                _definitions.Append(s);
            }
        }

        public static bool operator ==(PropertyNode l, PropertyNode r)
        {
            if ((object)l == (object)r)
            {
                return true;
            }
            // Exactly one null side means unequal; this check runs before l.Equals, so l is never
            // null there.
            if ((object)l == null && (object)r != null || (object)l != null && (object)r == null)
            {
                return false;
            }
            return l.Equals(r);
        }

        public static bool operator !=(PropertyNode lp, PropertyNode rp)
        {
            return !(lp == rp);
        }
    }
}
