/*
 * A hierarchy node for a vocabulary word, holding an Output string and a SuggestionOptions value.
 * Its equality, hash and operators follow the same shape as RegexpNode: Output plus the base
 * comparison decide equality, while SuggestionType is left out of both Equals and GetHashCode. The
 * exact-type check in Equals(object) means it never equals a RegexpNode, even though the two share
 * ImageIndex 2 and the same comparison fields.
 */
using System;
using PatternBuilder.Core.Entities;

namespace PatternBuilder.Core.DefinitionHierarchy
{
    public class VocabularyWordNode : BaseNode
    {
        private string _output;
        private SuggestionOptions _options;

        public VocabularyWordNode(int uiId, string name)
            : base(uiId, name)
        {
        }

        public VocabularyWordNode(Guid dbId, string name)
            : base(dbId, name)
        {
        }

        public VocabularyWordNode(int uiId, Guid dbId, Guid ruleId, string name)
            : base(uiId, dbId, ruleId, name)
        {

        }

        /// <summary>
        /// Output is compared with the static string.Equals, which is ordinal and null-safe on both
        /// sides.
        /// </summary>
        protected bool Equals(VocabularyWordNode other)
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
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((VocabularyWordNode)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the base hash with the hash of Output, using 0 for a null Output, so
                // nodes that are equal under Equals get the same value.
                return (base.GetHashCode() * 397) ^ (Output != null ? Output.GetHashCode() : 0);
            }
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
            get
            {
                return _output;
            }

            set
            {
                _output = value;
            }
        }       

        public override string TypeName
        {

            get
            {
                return TreeViewTypeNames.VocabularyNode;
            }
        }

        public SuggestionOptions SuggestionType
        {
            get { return _options; }
            set { _options = value; }
        }


        #region == and != operators

        public static bool operator ==(VocabularyWordNode lvw, VocabularyWordNode rvw)
        {
            // Casting to object avoids calling this operator recursively; the same reference,
            // including both being null, counts as equal.
            if ((object)lvw == (object)rvw)
            {
                return true;
            }
            if ((object)lvw == null && (object)rvw != null || (object)lvw != null && (object)rvw == null)
            {
                return false;
            }
            return lvw.Equals(rvw);
        }

        #endregion

        #region != operator

        public static bool operator !=(VocabularyWordNode lvw, VocabularyWordNode rvw)
        {
            return !(lvw == rvw);
        }

        #endregion

    }
}
