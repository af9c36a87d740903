/*
 * Tree node whose children form a doubly linked list from firstChild to lastChild, each child
 * pointing back to its parent. The parameterless constructor makes a root with its own item lists
 * and context; the other builds a child that shares the caller's items and has an offset and
 * length. Clone is a shallow MemberwiseClone, so a copy shares links and lists with the original.
 */
namespace rxo180C {
    internal class CuG : CIH {
        private CuG parent;
        private CuG previous;
        private CuG next;
        private CuG firstChild;
        private CuG lastChild;
        private NVt localItems;
        public NVt bwu;
        private NVt childCache;
        public string bwv;

        public int bww, S, l, e;
        private int childCount = 0;
        private bool isRoot;
        private CuO context;

        public CuG() {
            this.localItems = new NVt();
            this.bwu = new NVt();
            context = new CuO();
            isRoot = true;
            bwv = NkV.F;
        }
        public CuG(CuG owner, CuO nodeContext, NVt items, NVt ownItems, int offset, int length) {
            parent = owner;
            context = nodeContext;
            isRoot = false;
            bwu = items;
            this.localItems = ownItems;
            this.bww = offset;
            this.l = length;
            bwv = NkV.F;
        }
        public CuG K() {
            CuG K = parent;
            return K;
        }
        /// <summary>
        /// Always appends after lastChild and makes this node the child's parent.
        /// </summary>
        public void K(CuG child) {
            child.parent = this;
            InsertAfter(lastChild, child);
        }
        /// <summary>
        /// Falls back to Prepend when the list is empty or no anchor is given; childCount rises
        /// either way and childCache is cleared so it cannot hold the old order.
        /// </summary>
        private void InsertAfter(CuG anchor, CuG node) {
            childCount++;
            if (this.firstChild == null || lastChild == null || anchor == null) {
                Prepend(node);
            } else {
                CuG n = anchor.next;
                anchor.next = node;
                node.previous = anchor;
                node.next = n;
                // Inserting after the current tail makes the new node the tail.
                if (n == null) {
                    lastChild = node;
                }
                childCache = null;
            }
        }

        /// <summary>
        /// An empty list makes the node both first and last, with no neighbours.
        /// </summary>
        private void Prepend(CuG node) {
            if (this.firstChild == null) {
                this.firstChild = lastChild = node;
                node.next = null;
                node.previous = null;
            }	else {
                node.next = this.firstChild;
                this.firstChild.previous = node;
                this.firstChild = node;
            }
            childCache = null;
        }
        public string h() {
            return this.bwv.ToString();
        }
        public void a(string text) {
            this.bwv = text;
        }
        public override object Clone() {
            object c = MemberwiseClone();
            return c;
        }
    }
}
