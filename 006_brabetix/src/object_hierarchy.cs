/*
 * Represents parsed XML as a tree of elements, each holding attribute and namespace declarations,
 * and finds elements in it with simple path expressions. XMLElement keeps its children in a doubly
 * linked list with a running count, and children join it only through AppendChild. SelectElement
 * takes one path step at a time and recurses into the element it finds. It resolves prefixes
 * through LookupNamespace, which climbs parent links, and it tests names with MatchesName and
 * attributes with HasAttribute. RemoveChild and InsertAfter share the DetachedChildren list, so
 * the order in which they are called on an element changes whether it can be appended.
 */
using System;

namespace brabetix
{
    /**
	 * XMLAttribute represents an attribute of an element.
	 */
    internal sealed class XMLAttribute : CKL
    {
        internal string Name;
        /// <summary>
        /// Equals compares NameL together with Name; Prefix and Value take no part in that
        /// comparison.
        /// </summary>
        internal string NameL;
        internal string Prefix;
        internal string Value;

        public XMLAttribute(string name, string nameL, string nameP, string value)
        {
            this.Name = name;
            this.NameL = nameL;
            this.Prefix = nameP;
            this.Value = value;
        }

        /// <summary>
        /// Every field starts as an empty string, so ToString and NameEquals can read Prefix and
        /// Name on a default instance without meeting null.
        /// </summary>
        public XMLAttribute()
        {
            this.Name = "";
            this.NameL = "";
            this.Prefix = "";
            this.Value = "";
        }

        /**
	 * Get attribute name.
	 */
        public string GetName()
        {
            string name = Name;
            return name;
        }

        /**
	 * Get prefix of attribute name.
	 */
        public string GetPrefix()
        {
            string prefix = Prefix;
            return prefix;
        }

        /**
	 * Get attribute value.
	 */
        public string GetValue()
        {
            string value = Value;
            return value;
        }

        /**
	 * Compare attribute name.
	 */
        public bool NameEquals(string qualifiedName)
        {
            // A colon past the first character makes the argument a qualified name, matched
            // against Prefix + ":" + Name; otherwise only the local Name is compared, whatever the
            // prefix. For example, "xl:href" matches Prefix "xl" and Name "href", and so does
            // plain "href". ":href" has its colon at index 0, so it is compared whole against
            // Name.
            if (qualifiedName.IndexOf(':') > 0)
                return qualifiedName.Equals(Prefix + ":" + Name);
            else
                return qualifiedName.Equals(Name);
        }

        /**
	 * Compare attribute.
	 */
        public override bool Equals(Object o)
        {
            // A string argument is treated as a name to match, so an attribute can be found in a
            // collection by passing its name.
            if (o is string)
            {
                return NameEquals((string)o);
            }
            else if (o is XMLAttribute)
            {
                var attr = (XMLAttribute)o;
                // Two attributes count as equal when NameL and Name both match, even if their
                // values differ.
                return this.NameL.Equals(attr.NameL) && Name.Equals(attr.Name);
            }
            else
            {
                return base.Equals(o);
            }
        }

        /**
	 * Get hashcode.
	 */
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /**
	 * Get string representation.
	 */
        public override string ToString()
        {
            CDB builder = new CDB();

            // The prefix piece goes to the builder only when Prefix is non-empty, so an unprefixed
            // attribute gets no leading colon.
            if (Prefix.Length > 0)
                builder.mI(Prefix + ":");

            // The quote character is chosen from the value. If the value holds a double quote,
            // single quotes wrap it, so Value `a"b` gives Name='a"b'; otherwise double quotes are
            // used.
            char quote = (Value.IndexOf('"') >= 0) ? '\'' : '"';
            builder.mI(Name + "=" + quote + Value + quote);

            string text = builder.ToString();
            return text;
        }

        public override object Clone()
        {
            // Every field is a string, so the member-wise copy is fully independent of the
            // original.
            object copy = this.MemberwiseClone();
            return copy;
        }
    }

    /**
	 * This class represents a real XML element.
	 */
    internal sealed class XMLElement : CKL
    {
        /// <summary>
        /// parent, previous, next, firstChild and lastChild form the tree. Siblings are a doubly
        /// linked list that is reached from the parent's firstChild and lastChild.
        /// </summary>
        XMLElement parent;
        XMLElement previous;
        XMLElement next;
        XMLElement firstChild;
        XMLElement lastChild;
        internal CPx Namespaces;
        internal CPx Attributes;
        internal int LineStart;
        internal int StartColumn;
        internal int LineEnd;
        internal int EndColumn;
        internal int Offset;
        /// <summary>
        /// Kept equal to the number of linked children by InsertAfter and RemoveChild.
        /// GetChildCount and the range check for numeric path predicates read it.
        /// </summary>
        private int childCount;
        private bool ownsName;
        private CBR name;
        /// <summary>
        /// Holds children that RemoveChild was asked to remove while they pointed to this element
        /// as parent but were not linked. InsertAfter refuses any element listed here.
        /// </summary>
        internal CPx DetachedChildren = new CPx();
        internal CDB Text = new CDB(16);
        internal object Tag = null;
        internal CBJ ValueTable = null;

        /**
	 * Construct empty element.
	 */

        public XMLElement()
        {
            // Attributes, Namespaces and the name all start as new, empty objects, so lookups on
            // an empty element work without null checks.
            this.Namespaces = new CPx();
            this.Attributes = new CPx();
            this.name = new CBR();
            this.ownsName = true;
        }

        /**
	 * Construct new element.
	 */

        public XMLElement(XMLElement parent, string name, string nameP, string nameL, string nameS, CPx cAttr, CPx cNs, int lineStart, int lineEnd, CBJ vt, int offset)
        {
            this.parent = parent;
            this.name = new CBR(nameL, nameS, name, nameP);
            this.ownsName = true;
            this.Attributes = cAttr;
            this.Namespaces = cNs;
            this.LineStart = lineStart;
            this.LineEnd = lineEnd;
            this.ValueTable = vt;
            this.Offset = offset;
        }

        /**
	 * Construct new element
	 */

        internal XMLElement(XMLElement parent, CBR name, CPx cAttr, CPx cNs, int lineStart, int lineEnd, CBJ vt, int offset)
        {
            this.parent = parent;
            // The given CBR object is stored by reference, so elements built from the same object
            // share one name instance.
            this.name = name;
            this.ownsName = false;
            this.Attributes = cAttr;
            this.Namespaces = cNs;
            this.LineStart = lineStart;
            this.LineEnd = lineEnd;
            this.Offset = offset;
            this.ValueTable = vt;
        }

        /**
	 * Check whether the element is a child of this element.
	 */
        public bool HasChild(XMLElement child)
        {
            // Compares by reference, walking the sibling list from firstChild, so the cost grows
            // with the number of children.
            XMLElement current = this.firstChild;
            while (current != null)
            {
                if (child == current)
                    return true;

                current = current.next;
            }

            return false;
        }

        /**
	 * Get element name.
	 */
        public string GetName()
        {
            string elementName = name.V;
            return elementName;
        }

        /**
	 * Get element namespace.
	 */
        public string GetNamespace()
        {
            string elementNamespace = name.j;
            return elementNamespace;
        }

        /**
	 * Get element prefix
	 */
        public string GetPrefix()
        {
            string prefix = name.n;
            return prefix;
        }

        /**
	 * Get element path.
	 */
        public string GetPath()
        {
            // Builds the path from the root down by recursing through parent links. For an element
            // "b" under a root "a", the result is "/a/b".
            string parentPath = "";
            if (this.parent != null)
                parentPath = this.parent.GetPath();
            string path = parentPath + "/" + GetName();
            return path;
        }

        /**
	 * Get parent element.
	 */
        public XMLElement GetParent()
        {
            XMLElement result = this.parent;
            return result;
        }

        /**
	 * Set parent
	 */
        public void SetParent(XMLElement newParent)
        {
            // Only the parent link changes. The element is neither linked into nor removed from
            // any child list, so use AppendChild to attach it.
            this.parent = newParent;
        }

        /**
	 * Get number of children.
	 */
        public int GetChildCount()
        {
            int count = childCount;
            return count;
        }

        /**
	 * Get children.
	 */
        public CPx GetChildren()
        {
            // The result is a new collection filled in sibling order. Adding to it or removing
            // from it does not change the tree's links.
            CPx children = new CPx(childCount);
            XMLElement current = firstChild;
            while (current != null)
            {
                children.Add(current);
                current = current.next;
            }

            CPx result = children;
            return result;
        }

        /**
	 * Look up the namespace corresponding to the specified prefix.
	 */
        public string LookupNamespace(string prefix)
        {
            // A declaration matches when the argument equals its prefix or its URI, so passing a
            // declared URI returns that URI.
            for (int i = 0; i < Namespaces.f(); i++)
            {
                var ns = (XMLNamespace)Namespaces.w(i);


                if (ns.GetPrefix().Equals(prefix) || ns.GetNamespaceUri().Equals(prefix))
                    return ns.GetNamespaceUri();
            }

            // Undeclared prefixes are looked up in ancestors, nearest first. An empty string means
            // no declaration was found at any level, and SelectElement treats that as failure.
            if (this.parent != null)
                return this.parent.LookupNamespace(prefix);

            return "";
        }

        /**
	 * Get element by path
	 * @param selfInclusive true if the current step is evaluated against this element.
	 */
        public XMLElement SelectElement(CDH path, bool selfInclusive)
        {
            var found = ((XMLElement)(null));

            // When selfInclusive is true, the step is tested against this element itself;
            // otherwise its children are searched. The chosen element then handles the rest of the
            // path.
            string step = path.e();

            // "." keeps the current element and ".." moves to its parent. Neither step is tested
            // for a name or predicate.
            if (step.Equals("."))
                found = this;
            else if (step.Equals(".."))
                found = this.parent;
            else
            {
                int index = 0;
                int end = 0;
                string predicate = "";
                // A step containing '[' is split at that position and at the next ']' after it,
                // into a name part and a bracketed predicate.
                if ((index = step.IndexOf('[')) > -1)
                {
                    end = step.IndexOf(']', index);
                    predicate = CDy.M(step, index + 1, end).Trim();
                    step = CDy.M(step, 0, index).Trim();
                }

                // A prefixed step is rewritten as the namespace URI, given a trailing "/",
                // followed by the local name. With prefix "x" bound to URI "ns", "x:item" becomes
                // "ns/item". An unbound prefix makes the whole selection null.
                if ((index = step.IndexOf(':')) != -1)
                {
                    string ns = this.LookupNamespace(CDy.M(step, 0, index).Trim());
                    if (ns.Length == 0)
                        return null;

                    if (!ns.EndsWith("/"))
                        ns = ns + "/";
                    step = ns + CDy.v(step, index + 1).Trim();
                }

                // An empty step matches any element, as MatchesName also shows.
                if (selfInclusive && step.Length > 0 && !MatchesName(step))
                {
                    return null;
                }

                {
                    // Predicates are evaluated only when this element has children. For a
                    // childless element the predicate is skipped, and the branch without a
                    // predicate runs instead.
                    if (predicate.Length > 0 && firstChild != null)
                    {
                        if (IsNumber(predicate))
                        {
                            // The number is checked against the count of all children, not only
                            // those with a matching name. So "a[5]" under three children returns
                            // null before any search.
                            index = ParseNumber(predicate);
                            if (index < 1 || index > childCount)
                                return null;

                            // Counts down once for each child whose name matches and stops at
                            // zero. For children a, b, a, "a[2]" stops on the third child. If too
                            // few children match, found ends as null.
                            if (!selfInclusive)
                            {
                                found = firstChild;
                                while (found != null)
                                {
                                    if (found.MatchesName(step))
                                        index--;

                                    if (index == 0)
                                        break;

                                    found = found.next;
                                }
                            }
                            else if (index != 1)
                            {
                                // In self-inclusive mode the element is the only candidate, so
                                // only the position [1] can match it.
                                return null;
                            }
                        }
                        else if (predicate.StartsWith("@"))
                        {
                            string attrName = "";
                            string attrValue = "";
                            // The search for '=' starts at index 1, and a result above 1 means at
                            // least one character of name follows the '@'. "@id=7" gives the name
                            // "id" and a value starting after the '='.
                            if ((index = predicate.IndexOf('=', 1)) > 1)
                            {
                                attrName = CDy.M(predicate, 1, index).Trim();
                                index++;
                                end = predicate.Length - 1;
                                char quote = predicate[end];
                                // If the predicate ends in a quote, leading copies of that quote
                                // after '=' and trailing copies at the end are skipped. "@id='7'"
                                // yields the value 7.
                                if (quote == '"' || quote == '\'')
                                {
                                    while (predicate[index] == quote)
                                        index++;
                                    quote = predicate[end];
                                    if (quote == '"' || quote == '\'')
                                    {
                                        while (predicate[end] == quote)
                                            end--;
                                    }
                                }
                                attrValue = CDy.M(predicate, index, end + 1).Trim();
                            }
                            else
                            {
                                // Without '=', everything after '@' is the attribute name and
                                // attrValue stays empty.
                                attrName = CDy.v(predicate, 1).Trim();
                            }

                            // Picks the first child, in document order, whose name and attribute
                            // both match.
                            if (!selfInclusive)
                            {
                                found = this.firstChild;
                                while (found != null)
                                {
                                    if (found.MatchesName(step))
                                        if (found.HasAttribute(attrName, attrValue))
                                            break;
                                    found = found.next;
                                }
                            }
                            else if (!HasAttribute(attrName, attrValue))
                            {
                                return null;
                            }
                        }
                        else if (predicate.StartsWith("last()"))
                        {
                            int fromEnd = 0;
                            // "last()-n" counts n matching children back from the end. An offset
                            // that is not all digits makes the selection null.
                            if ((index = predicate.IndexOf('-')) > -1)
                            {
                                string offsetText = CDy.v(predicate, index + 1).Trim();
                                if (!IsNumber(offsetText))
                                    return null;
                                else
                                    fromEnd = ParseNumber(offsetText);
                            }

                            // Walks backward from lastChild, counting only children whose name
                            // matches. For children a, b, a, c, "a[last()-1]" skips c, counts the
                            // second a, skips b and stops on the first a.
                            found = this.lastChild;
                            while (found != null)
                            {
                                if (found.MatchesName(step))
                                {
                                    if (fromEnd == 0)
                                        break;
                                    else
                                        fromEnd--;
                                }

                                found = found.previous;
                            }
                        }
                        else
                        {
                            // Any other predicate form is unsupported and yields null.
                            return null;
                        }
                    }
                    else
                    {
                        // Without a usable predicate, the first child with a matching name is
                        // chosen.
                        if (!selfInclusive)
                        {
                            found = this.firstChild;
                            while (found != null)
                            {
                                if (found.MatchesName(step))
                                    break;

                                found = found.next;
                            }
                        }
                    }
                }
            }

            // In self-inclusive mode the step has already been checked against this element, so
            // the result is the element itself.
            if (selfInclusive)
                found = this;

            // The next step is evaluated among the found element's children. A null result at any
            // level ends the walk.
            if (path.d() && found != null)
                return found.SelectElement(path, false);
            else
                return found;
        }

        /**
	 * Test if element satisfies the name
	 * @param name element name or node-test expression
	 */
        public bool MatchesName(string test)
        {
            // An empty test or "*" matches every element before the name object is consulted.
            if (test.Length == 0 || test.Equals("*"))
                return true;

            return this.name.x(test);
        }

        private static bool IsNumber(string text)
        {
            // Returns true for an empty string. Callers in this class check that the text is
            // non-empty, or pass text that follows a '-'.
            for (int i = 0; i < text.Length; i++)
            {
                if (!char.IsDigit(text[i]))
                    return false;
            }

            return true;
        }

        private static int ParseNumber(string text)
        {
            int number = 0;
            for (int i = 0; i < text.Length; i++)
            {
                // Accumulates decimal digits left to right, so "12" gives 1*10+2 = 12. Input that
                // is too long wraps around in the default unchecked context instead of raising an
                // error.
                number = number * 10 + (text[i] - '0');
            }

            int result = number;
            return result;
        }

        /**
	 * Search this element for an attribute whose name and value match with the specified name pair.
	 */
        public bool HasAttribute(string attrName, string attrValue)
        {
            string prefix = "";
            // A qualified name such as "xml:lang" is split into a prefix and a local name. A
            // leading colon leaves the prefix empty.
            int colon = attrName.IndexOf(':');
            if (colon >= 0)
            {
                prefix = CDy.M(attrName, 0, colon);
                attrName = CDy.v(attrName, colon + 1);
            }

            for (int i = 0; i < Attributes.f(); i++)
            {
                var attr = (XMLAttribute)Attributes.t(i);
                // The prefix filter applies only when a prefix was given, so an unprefixed name
                // matches attributes with any prefix. Name and value must both be equal exactly.
                if (prefix.Length > 0 && !attr.GetPrefix().Equals(prefix))
                    continue;

                if (attr.GetName().Equals(attrName) && attr.GetValue().Equals(attrValue))
                    return true;
            }

            return false;
        }

        /**
	 * Attach a child element to the tail of element.
	 * @param ch Child element to attach.
	 */
        public void AppendChild(XMLElement child)
        {
            // The parent is set before InsertAfter runs its detached check, so a rejected child
            // still points to this element.
            child.parent = this;
            InsertAfter(lastChild, child);
        }

        /**
	 * Attach a child element after another child element.
	 * @param prev Previous child element
	 * @param ch Child element to attach.
	 */
        private void InsertAfter(XMLElement prev, XMLElement ch)
        {
            // An element recorded by RemoveChild before it was ever linked stays blocked, and
            // later appends of it are ignored.
            if (DetachedChildren.IndexOf(ch) != -1)
                return;
            childCount++;
            // An empty list or a null prev means the child goes to the head, which is how
            // AppendChild on a childless element adds the first child.
            if (firstChild == null || lastChild == null || prev == null)
            {
                InsertFirst(ch);
            }
            else
            {
                // The child is spliced in after prev, and lastChild moves to it when prev was the
                // tail.
                var following = prev.next;
                prev.next = ch;
                ch.previous = prev;
                ch.next = following;
                if (following == null)
                    lastChild = ch;
            }
        }

        /**
	 * Attach a child to the head of the children.
	 * @param ch Child element to attach.
	 */
        private void InsertFirst(XMLElement ch)
        {
            // For an empty list both ends point to the new child and its sibling links are
            // cleared, which removes any stale links from an earlier list.
            if (firstChild == null)
            {
                firstChild = lastChild = ch;
                ch.next = null;
                ch.previous = null;
            }
            else
            {
                ch.next = firstChild;
                firstChild.previous = ch;
                firstChild = ch;
            }
        }

        /**
	 * Detach child element.
	 * @param ch Child element to detach.
	 */
        public void RemoveChild(XMLElement child)
        {
            // Children of other parents are ignored, so calling this on the wrong parent has no
            // effect.
            if (child.parent != this)
                return;

            // The element names this one as parent but is not linked, for example after
            // construction and before AppendChild. It is recorded so that a later append is
            // refused.
            if (!HasChild(child))
            {
                DetachedChildren.Add(child);
                return;
            }

            // Unlinks the child and moves firstChild or lastChild when it was at an end. The
            // removed child keeps its own parent and sibling references.
            childCount--;
            var prev = child.previous;
            var following = child.next;
            if (prev == null)
                firstChild = following;
            else
                prev.next = following;
            if (following == null)
                lastChild = prev;
            else
                following.previous = prev;
        }

        /**
	 * Get a child by index.
	 */
        public XMLElement GetChild(int index)
        {
            var current = firstChild;
            // Zero-based position. An index at or past the child count returns null, and a
            // negative index returns the first child.
            while (index-- > 0 && current != null)
                current = current.next;
            XMLElement result = current;
            return result;
        }

        /**
	 * Get text value contained in this element.
	 */
        public string GetText()
        {
            // Returns the element's accumulated text as a string.
            string text = Text.ToString();
            return text;
        }

        public override object Clone()
        {
            // The copy shares Attributes, Namespaces, Text, DetachedChildren, the name object and
            // every parent, sibling and child link with the original. Changes through either copy
            // show in both.
            object copy = this.MemberwiseClone();
            return copy;
        }
    }

    /**
	 * XMLNamespace represents a namespace defined in a element.
	 */
    internal sealed class XMLNamespace : CKL
    {
        /// <summary>
        /// A prefix of "" or "xmlns" is treated as a default declaration by ToString.
        /// LookupNamespace matches a lookup key against either of these fields.
        /// </summary>
        private string namespaceUri;
        private string prefix;

        /**
	 * Construct empty namespace
	 */
        public XMLNamespace() : this("", "") { }

        /**
	 * Construct namespace from specified namespace URI and prefix
	 */
        public XMLNamespace(string uri, string nsPrefix) { namespaceUri = uri; prefix = nsPrefix; }

        /**
	 * Get namespace URI.
	 */
        public string GetNamespaceUri()
        {
            string uri = namespaceUri;
            return uri;
        }

        /**
	 * Get prefix of the namespace.
	 */
        public string GetPrefix()
        {
            string result = prefix;
            return result;
        }

        /**
	 * Compare namespaces.
	 */
        public override bool Equals(Object o)
        {
            if (o is string)
            {
                var s = (string)o;
                // Both branches end up comparing s with the namespace URI, because the same prefix
                // is put before each side of the comparison.
                if (s.IndexOf(':') > 0)
                    return (prefix + ":" + s).Equals(prefix + ":" + namespaceUri);
                else
                    return s.Equals(namespaceUri);
            }
            else
            {
                return base.Equals(o);
            }
        }

        /**
	 * Get hashcode.
	 */
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /**
	 * Get string representation.
	 */
        public override string ToString()
        {
            CDB builder = new CDB();

            builder.mI("xmlns");

            // A declaration with prefix "x" and URI "u" gives the pieces xmlns, :x and ="u". An
            // empty prefix or "xmlns" leaves out the middle piece, giving a default declaration.
            if (!prefix.Equals("xmlns") && !prefix.Equals(""))
                builder.mI(":" + prefix);
            builder.mI("=\"" + namespaceUri + "\"");

            string text = builder.ToString();
            return text;
        }

        public override object Clone()
        {
            // Both fields are strings, so the member-wise copy is independent of the original.
            object copy = this.MemberwiseClone();
            return copy;
        }
    }
}
