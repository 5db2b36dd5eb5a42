// Stand-in for the ad SDK (Android.Gms.Ads) that AdMobInterstitial calls. It serves no ad: a load
// request reports OnAdLoaded at once (OnAdFailedToLoad when NoFill is set), Show reports
// OnAdOpened, and Close (what the ad's user does) reports OnAdClosed.
namespace Android.Gms.Ads
{
	public class AdListener
	{
		public virtual void OnAdLoaded() { }
		public virtual void OnAdClosed() { }
		public virtual void OnAdOpened() { }
		public virtual void OnAdFailedToLoad(int errorCode) { }
	}


	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}


	public class InterstitialAd
	{
		/// <summary>
		/// The ad created last, for the caller that plays its user.
		/// </summary>
		public static InterstitialAd Current { get; private set; }

		public InterstitialAd(Android.Content.Context context)
		{
			Current = this;
		}

		public string AdUnitId { get; set; }
		public AdListener AdListener { get; set; }
		public bool IsLoaded { get; private set; }
		public bool IsShowing { get; private set; }
		public int LoadCount { get; private set; }

		/// <summary>
		/// The network has no ad to give (the caller sets it).
		/// </summary>
		public bool NoFill { get; set; }

		public void LoadAd(AdRequest request)
		{
			LoadCount++;
			if (NoFill)
			{
				if (AdListener != null)
					AdListener.OnAdFailedToLoad(3);
				return;
			}
			IsLoaded = true;
			if (AdListener != null)
				AdListener.OnAdLoaded();
		}

		public void Show()
		{
			IsLoaded = false;
			IsShowing = true;
			if (AdListener != null)
				AdListener.OnAdOpened();
		}

		/// <summary>
		/// The ad's user closes the shown ad.
		/// </summary>
		public void Close()
		{
			IsShowing = false;
			if (AdListener != null)
				AdListener.OnAdClosed();
		}
	}
}
