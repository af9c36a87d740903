namespace brabetix
{
    /// <summary>
    /// Ignores the http argument and builds its own HFD with HFD.d for the HLL.i handler.
    /// </summary>
    class HFR : HFJ
    {
        protected internal override HLL CreateHandler(HFD http)
        {
            HLL handler = HLL.i(this.s, HFD.d(this));
            return handler;
        }
    }
}
