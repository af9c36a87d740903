using System;
using System.Collections.Generic;

namespace PatternBuilder.Core.DefinitionHierarchy
{
    /// <summary>
    /// What the hierarchy nodes share: a screen id, a database id, the id of the rule the node
    /// belongs to, a name and the child nodes. Equality compares the database id, the rule id and
    /// the name; the screen id and the children play no part.
    /// </summary>
    public abstract class BaseNode : IHierarchyNode
    {
        /// <summary>
        /// Dictionary enumeration order is not guaranteed, so children must be read by key to keep
        /// their order.
        /// </summary>
        private readonly Dictionary<int, BaseNode> _childNodes = new Dictionary<int, BaseNode>();
        private int _uiId;
        private Guid _dbId;
        private Guid _ruleId;
        private string _name;

        /// <summary>
        /// DbId and RuleId stay Guid.Empty here. Because equality ignores UiId, two such nodes of
        /// the same type and name are equal.
        /// </summary>
        protected BaseNode(int uiId, string name)
        {
            _uiId = uiId;
            _name = name;
        }

        /// <summary>
        /// UiId stays 0 and RuleId stays Guid.Empty.
        /// </summary>
        protected BaseNode(Guid dbId, string name)
        {
            _dbId = dbId;
            _name = name;
        }

        protected BaseNode(int uiId, Guid dbId, Guid ruleId, string name)
        {
            _uiId = uiId;
            _dbId = dbId;
            _ruleId = ruleId;
            _name = name;
        }

        /// <summary>
        /// other must not be null; the public Equals checks for null before calling this.
        /// </summary>
        protected bool Equals(BaseNode other)
        {
            return _dbId == other._dbId && _ruleId == other._ruleId && string.Equals(_name, other._name);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Types must match exactly, so a node never equals an instance of another class, even
            // one with the same fields.
            return obj != null && obj.GetType() == GetType() && Equals((BaseNode)obj);
        }

        /// <summary>
        /// Uses the same three fields as Equals. Name is settable and is hashed, so a node must not
        /// be renamed while it is a hash key.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the multiplications wrap instead of throwing on overflow.
            unchecked
            {
                int hashCode = _dbId.GetHashCode();
                hashCode = (hashCode * 397) ^ _ruleId.GetHashCode();
                hashCode = (hashCode * 397) ^ (_name != null ? _name.GetHashCode() : 0);
                return hashCode;
            }
        }

        public int UiId
        {
            get { return _uiId; }
        }

        public Guid DbId
        {
            get { return _dbId; }
        }

        public Guid RuleId
        {
            get { return _ruleId; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The children, keyed by their place under this node.
        /// </summary>
        public Dictionary<int, BaseNode> ChildNodes
        {
            get { return _childNodes; }
        }

        /// <summary>
        /// The text a node contributes to its parent's definition list: its name (the word or the
        /// expression).
        /// </summary>
        public virtual string Definitions
        {
            // Virtual, so subclasses may build the text differently.
            get { return _name; }
        }

        public abstract long ImageIndex { get; }

        public virtual string Output { get; set; }

        public virtual string TypeName
        {
            get { return GetType().Name; }
        }
    }
}
