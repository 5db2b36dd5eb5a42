/*
 * Checks AdMobInterstitial's show cycle against a test InterstitialAd. ShowAd loads and shows an
 * ad once, further calls do nothing while it is showing, and a closed ad lets the next call load
 * again. A request that gets no fill leaves the next one free to load.
 */
using Android.Content;
using Android.Gms.Ads;
using Xunit;

using RENNONEX.Core.AdNetworks.AdMob;

namespace CashSpin.Tests
{
	public class AdMobInterstitialTests
	{
		[Fact]
		public void ShowAdShowsTheLoadedAdOnceUntilItIsClosed()
		{
			AdMobInterstitial.Initialize(new Context(), "test-unit");
			InterstitialAd ad = InterstitialAd.Current;

			AdMobInterstitial.ShowAd();
			Assert.True(ad.IsShowing);
			Assert.Equal(1, ad.LoadCount);
			// IsActive reads true once and then false, as the paired asserts show.
			Assert.True(AdMobInterstitial.IsActive);
			Assert.False(AdMobInterstitial.IsActive);

			AdMobInterstitial.ShowAd();
			Assert.Equal(1, ad.LoadCount);

			ad.Close();
			AdMobInterstitial.ShowAd();
			Assert.Equal(2, ad.LoadCount);
			Assert.True(ad.IsShowing);

			// a request that gets no ad does not block the next one
			ad.Close();
			ad.NoFill = true;
			AdMobInterstitial.ShowAd();
			Assert.False(ad.IsShowing);
			ad.NoFill = false;
			AdMobInterstitial.ShowAd();
			Assert.Equal(4, ad.LoadCount);
			Assert.True(ad.IsShowing);
		}
	}
}
