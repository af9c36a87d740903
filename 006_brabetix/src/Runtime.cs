using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace brabetix
{
    /// <summary>An operation (verb) of the runtime: T() its info text, a(context) runs it.</summary>
    internal interface CJ
    {
        string T();
        void a(CvN p);
    }

    /// <summary>Receives the objects a response parser produces.</summary>
    internal interface HHC
    {
        void VV(object o);
    }

    /// <summary>Receives the rows a sub-operation emits.</summary>
    internal interface Gy
    {
        void jG(CIx row);
    }

    /// <summary>A record that can give a snapshot of itself.</summary>
    internal interface CIt
    {
        CUR s();
    }

    /// <summary>Translates a message (HRQ).</summary>
    internal interface CI
    {
    }

    /// <summary>HTTP transfer events and status events of a request handler (HLG).</summary>
    internal interface CO { }
    internal interface z { }

    /// <summary>
    /// Record / option store of the runtime: named values in order, names ignoring case, a name may hold several
    /// values (WG/CB/UH). c() gives the values and v() the name-to-index map, mU/mD set them back.
    /// </summary>
    internal class CIx : CIt
    {
        protected internal readonly List<string> names = new List<string>();
        protected internal readonly List<object> values = new List<object>();

        /// <summary>
        /// Returns the index of the n-th name that matches ignoring case, counting from 0, or -1
        /// when there are fewer. e.g. with names a, B, A, Find("a", 1) gives 2.
        /// </summary>
        private int Find(string name, int n)
        {
            for (int i = 0; i < names.Count; i++)
            {
                if (string.Equals(names[i], name, StringComparison.OrdinalIgnoreCase))
                {
                    if (n == 0) return i;
                    n--;
                }
            }
            return -1;
        }

        public string Cn(string name)
        {
            int i = Find(name, 0);
            // Formats with the invariant culture, so a number reads the same whatever the current
            // culture.
            return i < 0 || values[i] == null ? null : Convert.ToString(values[i], System.Globalization.CultureInfo.InvariantCulture);
        }
        public string M(string name) { return Cn(name); }
        public object Get(string name) { int i = Find(name, 0); return i < 0 ? null : values[i]; }
        public void Wl(string name, object value)
        {
            int i = Find(name, 0);
            // Only the first value under a name is replaced. Later duplicates stay as they are.
            if (i < 0) { names.Add(name); values.Add(value); }
            else values[i] = value;
        }
        /// <summary>
        /// Unlike Cn, this formats with the current culture.
        /// </summary>
        public string WG(string name, int n) { int i = Find(name, n); return i < 0 || values[i] == null ? null : Convert.ToString(values[i]); }
        public int CB(string name) { int c = 0; while (Find(name, c) >= 0) c++; return c; }
        public void UH(string name, object value, int n)
        {
            int i = Find(name, n);
            // An n beyond the existing values appends a new entry at the end rather than at
            // position n.
            if (i < 0) { names.Add(name); values.Add(value); }
            else values[i] = value;
        }
        /// <summary>Adds another value under the name.</summary>
        public void WH(string name, object value) { names.Add(name); values.Add(value); }
        /// <summary>Copies every value of the given store into this one.</summary>
        public void Cz(CIx from)
        {
            // This goes through Wl, so several values under one name in the source collapse into
            // one entry, and the last one wins.
            for (int i = 0; i < from.names.Count; i++)
                Wl(from.names[i], from.values[i]);
        }
        public string[] CI() { return names.ToArray(); }
        public int Count { get { return names.Count; } }
        public string Name(int i) { return names[i]; }
        public object Value(int i) { return values[i]; }
        public CPx c() { CPx p = new CPx(); foreach (object v in values) p.Add(v); return p; }
        /// <summary>
        /// Each name maps to its first index. Later duplicates are left out of the map.
        /// </summary>
        public CDR v() { CDR d = new CDR(); for (int i = 0; i < names.Count; i++) if (!d.ContainsKey(names[i])) d.h(names[i], i); return d; }
        /// <summary>Sets the names from a name-to-index map.</summary>
        public void mU(CDR map)
        {
            names.Clear();
            CDC k = map.r();
            while (k.mD())
            {
                string n = (string)k.mU();
                int i = (int)map.A(n);
                while (names.Count <= i) names.Add(null);
                // Positions the map skips keep null names. Values are padded to the name count but
                // never trimmed.
                names[i] = n;
            }
            while (values.Count < names.Count) values.Add(null);
        }
        /// <summary>Sets the values by position.</summary>
        public void mD(CPx row)
        {
            values.Clear();
            // Extra values get generated names, e.g. a fourth value beside three names is named
            // "col3".
            for (int i = 0; i < row.f(); i++) values.Add(row.w(i));
            while (names.Count < values.Count) names.Add("col" + names.Count);
            while (values.Count < names.Count) values.Add(null);
        }
        /// <summary>
        /// With false, nothing changes.
        /// </summary>
        public void mT(bool clear) { if (clear) { names.Clear(); values.Clear(); } }
        /// <summary>
        /// The lists are new but the value objects are shared, so a change to a mutable value shows
        /// in both.
        /// </summary>
        public CUR s() { CUR r = new CUR(); r.names.AddRange(names); r.values.AddRange(values); return r; }
        public CIx Copy() { CIx r = new CIx(); r.names.AddRange(names); r.values.AddRange(values); return r; }
    }

    /// <summary>A snapshot of a record.</summary>
    internal sealed class CUR : CIx
    {
        /// <summary>The record's contents.</summary>
        public CIx b() { return Copy(); }
        /// <summary>Takes over the contents of another record.</summary>
        public void A(CIx from) { Cz(from); }
    }

    /// <summary>
    /// The context an operation runs in: its inputs (CC, WT/CX(name) for multi-valued ones, CS the store),
    /// the objects handed over (Cq), its output row (WU sets a value, CX() emits the row) and calls of
    /// sub-operations (UF: rows to a handler, Wj: rows passed on, Wo: rows collected).
    /// </summary>
    internal abstract class CvN
    {
        public abstract string CC(string name);
        public abstract CIx CS();
        public abstract object Cq(string name);
        public abstract CIx Cj();
        public abstract CIx CW();
        public abstract void WU(string name, object value);
        public abstract void WD(string name, object value);
        public abstract void WS(string name, object value);
        public abstract string WT(string name, int i);
        public abstract void CX();
        public abstract int CX(string name);
        public abstract void UF(CJ verb, CIx input, object handler);
        public abstract void Wj(CJ verb, CIx input);
    }

    /// <summary>The context the runtime creates (see CvN).</summary>
    internal sealed class Cvw : CvN
    {
        private readonly CIx input;
        private readonly Hashtable objects;
        private readonly Action<CIx> sink;
        private CIx row = new CIx();

        public Cvw(CIx input, Hashtable objects, Action<CIx> sink)
        {
            // A null input becomes an empty store. WS writes into this same store, which CS and Cj
            // return.
            this.input = input ?? new CIx();
            this.objects = objects ?? new Hashtable();
            this.sink = sink;
        }

        public override string CC(string name) { return input.Cn(name); }
        public override CIx CS() { return input; }
        public override object Cq(string name) { return objects[name]; }
        public override CIx Cj() { return input; }
        public override CIx CW() { return row; }
        public override void WU(string name, object value) { row.Wl(name, value); }
        public override void WD(string name, object value) { row.Wl(name, value); CX(); }
        public override void WS(string name, object value) { input.Wl(name, value); }
        public override string WT(string name, int i) { return input.WG(name, i); }
        public override int CX(string name) { return input.CB(name); }
        public override void CX()
        {
            // The row is swapped before the sink runs, so values set afterwards go into the next
            // row, not the emitted one.
            CIx done = row;
            row = new CIx();
            // With no sink the row is dropped, but a new row still starts.
            if (sink != null)
                sink(done);
        }

        /// <summary>Runs a sub-operation over a copy of the input; its rows go to a Gy, an HHC or are dropped.</summary>
        public override void UF(CJ verb, CIx input, object handler)
        {
            Action<CIx> to = null;
            if (handler is Gy) to = ((Gy)handler).jG;
            else if (handler is HHC) to = r => ((HHC)handler).VV(r);
            // The copy keeps the sub-operation's WS from changing the caller's input, while the
            // object table is shared. A handler that is neither Gy nor HHC drops the rows.
            verb.a(new Cvw(input == null ? new CIx() : input.Copy(), objects, to));
        }

        /// <summary>Runs a sub-operation whose rows are emitted by this context.</summary>
        public override void Wj(CJ verb, CIx input)
        {
            // Rows go to this context's sink, not into its current row. With no sink they are
            // dropped.
            verb.a(new Cvw(input == null ? new CIx() : input.Copy(), objects, r => { if (sink != null) sink(r); }));
        }

        /// <summary>Runs a sub-operation and gives back its rows.</summary>
        public CIx[] Wo(CJ verb, CIx input)
        {
            List<CIx> rows = new List<CIx>();
            // Rows are collected in the order they are emitted.
            verb.a(new Cvw(input == null ? new CIx() : input.Copy(), objects, rows.Add));
            return rows.ToArray();
        }
    }
}
