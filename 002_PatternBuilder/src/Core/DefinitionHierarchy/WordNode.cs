/*
 * A hierarchy node for one word, tied to a product item by ProductItemId and positioned by
 * RealPosition, WordIndex and Index, with a list of suggestion ids. Equality and hashing combine
 * the base node's comparison with those four values; Suggestions plays no part in either. The
 * constructors that take a dbId set RealPosition to -1, while the uiId-only constructor leaves it
 * at 0.
 */
using System;
using System.Collections.Generic;

namespace PatternBuilder.Core.DefinitionHierarchy
{
    public class WordNode : BaseNode
    {
        private Guid _productItemId;
        private int _realPosition;
        private int _wordIndex;
        private int _index;
        private List<Guid> _suggestions;

        /// <summary>
        /// RealPosition keeps its default of 0 here, so such a node is unequal to an otherwise
        /// identical node built with a dbId, whose RealPosition starts at -1.
        /// </summary>
        public WordNode(int uiId, string name = null)
            : base(uiId, name)
        {
            Suggestions = new List<Guid>();
        }

        public WordNode(Guid productItemId, Guid dbId, string name)
            : base(dbId, name)
        {
            ProductItemId = productItemId;
            RealPosition = -1;
            Suggestions = new List<Guid>();
        }

        
        public WordNode(int uiId, Guid dbId, Guid ruleId, string name = null)
            : base(uiId, dbId, ruleId, name)
        {
            RealPosition = -1;
        }

        /// <summary>
        /// Compares the base fields first, then the product item and the three position values;
        /// Equals(object) has already ruled out null and a different type before calling this.
        /// </summary>
        protected bool Equals(WordNode other)
        {
            return base.Equals(other) && ProductItemId == other.ProductItemId && RealPosition == other.RealPosition && WordIndex == other.WordIndex && Index == other.Index;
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
            
            // Exact type match: subclasses are never equal to a plain WordNode.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((WordNode)obj);
        }

        public override int GetHashCode()
        {
            // Mixes the same four values that Equals compares, in the same shape as the other
            // nodes' hashes; unchecked lets the multiplications wrap.
            unchecked
            {
                int hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ ProductItemId.GetHashCode();
                hashCode = (hashCode * 397) ^ RealPosition;
                hashCode = (hashCode * 397) ^ WordIndex;
                hashCode = (hashCode * 397) ^ Index;
                return hashCode;
            }
        }

        public Guid ProductItemId
        {
            get
            {
                return _productItemId;
            }

            set
            {
                _productItemId = value;
            }
        }

        public int RealPosition
        {
            get { return _realPosition; }
            set { _realPosition = value; }
        }

        public int WordIndex
        {
            get { return _wordIndex; }
            set { _wordIndex = value; }
        }

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public override long ImageIndex
        {
            get
            {
                // Always 3 for a word node, distinct from the 1 of PropertyNode and the 2 of the
                // regexp and vocabulary nodes.
                return 3;
            }
        }

        public List<Guid> Suggestions
        {
            get
            {
                return _suggestions;
            }

            set
            {
                _suggestions = value;
            }
        }

        public static bool operator ==(WordNode l, WordNode r)
        {
            if ((object)l == (object)r)
            {
                return true;
            }
            // Exactly one null side means unequal; the case of both being null was already caught
            // by the reference check above.
            if ((object)l == null && (object)r != null || (object)l != null && (object)r == null)
            {
                return false;
            }
            return l.Equals(r);
        }

        public static bool operator !=(WordNode l, WordNode r)
        {
            return !(l == r);
        }
    }
}
