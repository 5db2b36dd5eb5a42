namespace RENNONEX.Core.Net
{
	/// <summary>
	/// The answer ICasinoClient hands to its callbacks.
	/// </summary>
	public class CasinoClientResponse
	{
	}
}
