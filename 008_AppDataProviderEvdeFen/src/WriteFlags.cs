namespace App.DataProvider.EvdeFen
{
    /// <summary>
    /// ParseNumbers true keeps numeric cells as raw text.
    /// </summary>
    sealed class WriteFlags
    {
        public bool ParseNumbers = true;

        public WriteFlags()
        {
        }
    }
}
