/*
 * Holds a list of hierarchy nodes and gives it order-independent value equality. Two collections
 * are equal when their nodes can be paired one-to-one, with each pair having the same runtime type
 * and comparing equal through the node's own Equals. The == and != operators route through
 * Equals(object), which narrows to the typed Equals. GetHashCode combines item hashes with XOR, so
 * reordering the list leaves the hash unchanged, in step with the equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PatternBuilder.Core.DefinitionHierarchy
{
    public class HierarchyCollection : List<IHierarchyNode>
    {
        public HierarchyCollection()
        {
        }

        /// <summary>
        /// Each node of this list is matched to the first not-yet-used node of other that has the
        /// same type and is equal to it; used marks taken slots so no node of other pairs twice.
        /// Example: [A, B] against [B, A] pairs A with index 1 and B with index 0, so the result is
        /// true. [A, A] against [A, B] leaves the second A unmatched, so the result is false.
        /// </summary>
        protected bool Equals(HierarchyCollection other)
        {
            if ((object)other == null)
            {
                return false;
            }

            bool result = true;
            bool[] used = new bool[other.Count];
            int thisPrperty = 0;
            int thisWord = 0;
            foreach(var item in this)
            {
                bool flag = false;
                if (item is PropertyNode)
                {
                    thisPrperty += 1;
                }
                else if (item is WordNode)
                {
                    thisWord += 1;
                }

                for (int i = 0; i < other.Count; i++)
                {
                    IHierarchyNode node = other[i];
                    if (!used[i] && item.GetType() == node.GetType() && item.Equals(node))
                    {
                        used[i] = true;
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    result = false;
                    break;
                }
            }

            if (result)
            {
                // Every node here took a distinct slot of other, so equal counts mean other has no
                // unpaired leftovers; [A] against [A, B] fails at this check.
                result = Count == other.Count;
                if (result)
                {
                    int otherPropertyCount = other.Count(e => { return e is PropertyNode; });
                    int otherWordCount = other.Count(e => { return e is WordNode; });
                    result = thisPrperty == otherPropertyCount && thisWord == otherWordCount;
                }
            }

            return result;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this == obj)
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((HierarchyCollection)obj);
        }

        public override int GetHashCode()
        {
            int hashCode = 0;
            foreach (var item in this)
            {
                hashCode ^= item.GetHashCode() * 397;
            }

            return hashCode;
        }

        public static bool operator ==(HierarchyCollection l, HierarchyCollection r)
        {
            // The casts to object force a reference comparison so these checks don't recurse into
            // this operator; two nulls or the same instance count as equal.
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

        public static bool operator !=(HierarchyCollection lhc, HierarchyCollection rhc)
        {
            return !(lhc == rhc);
        }


    }
}
