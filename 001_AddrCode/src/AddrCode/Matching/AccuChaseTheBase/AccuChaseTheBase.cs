/*
 * Exposes a static match method whose body does no work.
 */
namespace AddrCode.Matching.AccuChaseTheBase
{
    public static class AccuChaseTheBase
    {
        public static void AccuChaseTheBaseMatch()
        {
        }
    }
}
