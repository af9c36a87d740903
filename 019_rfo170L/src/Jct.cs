/*
 * Holds five public string fields and has no behavior.
 */
using EvdeFen.Sql;

namespace rfo170L {
    internal sealed class Jct {
        public string g;

        public string h;

        public string A;

        public string F;

        public string N;
    }
}
