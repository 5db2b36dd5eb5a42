using System;

using Android.Content;
using Android.Gms.Ads;




namespace RENNONEX.Core.AdNetworks.AdMob
{
	/// <summary>
	/// Forwards the ad SDK callbacks as plain .NET events.
	/// </summary>
	internal class adListener : AdListener
	{
		// Events
		public event EventHandler AdLoaded;
		public event EventHandler AdClosed;
		public event EventHandler AdOpend;
		public event EventHandler AdFailedToLoad;


		// AdListener
		public override void OnAdLoaded()
		{
			if (this.AdLoaded != null)
				this.AdLoaded(this, EventArgs.Empty);
		}


		public override void OnAdClosed()
		{
			if (this.AdClosed != null)
				this.AdClosed(this, EventArgs.Empty);
		}


		public override void OnAdOpened()
		{
			if (this.AdOpend != null)
				this.AdOpend(this, EventArgs.Empty);
		}


		public override void OnAdFailedToLoad(int errorCode)
		{
			if (this.AdFailedToLoad != null)
				this.AdFailedToLoad(this, EventArgs.Empty);
		}
	}


	public class AdMobInterstitial
	{
		private static InterstitialAd ad;
		private static adListener listener;

		/// <summary>
		/// Set while a request or a shown ad is pending, so ShowAd does nothing until the ad is
		/// closed or fails to load.
		/// </summary>
		private static bool active = false;
		private static int counter;





		/// <summary>
		/// Initialization
		/// </summary>
		/// <param name="c">Context</param>
		/// <param name="adId">Droid Id des InterstitialAd von AdMob</param>
		public static void Initialize(Context c, string adId)
		{
			ad = new InterstitialAd(c);
			ad.AdUnitId = adId;

			listener = new adListener();
			listener.AdLoaded += new EventHandler(Listener_AdLoaded);
			listener.AdClosed += new EventHandler(listener_AdClosed);
			// A request that fails to load ends as a closed ad does.
			listener.AdFailedToLoad += new EventHandler(listener_AdClosed);

			ad.AdListener = listener;
		}


		private static void listener_AdClosed(object sender, EventArgs e)
		{
			active = false;
		}


		/// <summary>
		/// Wird aufgerufen, nachdem ein anzuzeigendes Ad erfolgreich geladen wurde
		/// </summary>
		private static void Listener_AdLoaded(object sender, EventArgs e)
		{
			// The ad is shown as soon as it is loaded; ShowAd only requests the load.
			if (ad.IsLoaded)
				ad.Show();
		}


		public static void ShowAd()
		{
			if (active)
				return;

			AdRequest.Builder b = new AdRequest.Builder();

			// active is set before LoadAd, so a close or a failed load that the SDK reports at
			// once clears it.
			active = true;
			ad.LoadAd(b.Build());
			counter++;
		}


		public static bool IsActive
		{
			get
			{
				// Reading this property consumes one count: it returns true once per ShowAd call,
				// then false.
				bool r = counter > 0;

				if (counter > 0)
					counter--;

				return r;
			}
		}
	}
}
