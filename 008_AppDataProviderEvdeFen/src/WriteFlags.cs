namespace App.DataProvider.EvdeFen
{
    /// <summary>
    /// ParseNumbers true keeps numeric cells as raw text.
    /// </summary>
    sealed class WriteFlags
    {
        public bool ParseNumbers = true;
        // The same flag under the name the header command sets.
        public bool Q { get { return ParseNumbers; } set { ParseNumbers = value; } }

        public WriteFlags()
        {
        }
    }
}
