/*
 * Holds an immutable pairing of a window frame option type with its expression, both fixed at
 * construction.
 */
namespace EvdeFen.Sql {
    public sealed class WinFrameOption {

        private readonly WinFrameOptionType _type;
        private readonly SqlExpression _expr;

        public WinFrameOption(WinFrameOptionType type, SqlExpression expr) {
            _type = type;
            _expr = expr;
        }

        /// <summary>
        /// Hides Object.GetType, so it returns the option type only when called through a
        /// WinFrameOption reference.
        /// </summary>
        public WinFrameOptionType GetType() {
            return _type;
        }

        public SqlExpression GetExpr() {
            return _expr;
        }

    }
}
