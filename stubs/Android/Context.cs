// Stand-in for the Android host's Android.Content.Context: the handle AdMobInterstitial hands to the
// ad SDK. The desktop build has no Android host; nothing is read from it.
namespace Android.Content
{
	public class Context
	{
	}
}
