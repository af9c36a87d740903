namespace gardelio.AddressVerification
{
	/// <summary>
	/// Address verification settings of a data source. No caller turns verification on, so a
	/// data source with these settings imports its rows unchanged.
	/// </summary>
	public class AddressVerificationSettings
	{
	}
}
