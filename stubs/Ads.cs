// Stand-ins for the ad services: they show no ad and print that they were called.
using System;
using UnityEngine;

namespace GssAdSdk
{
	public static class TenlogixAds
	{
		public static void logScreen (string screen) => Console.WriteLine ("Ads stand-in: logScreen " + screen);
	}
}

public static class AlternateAdCall
{
	public static void CallInterstitialAd (string placement) => Console.WriteLine ("Ads stand-in: interstitial " + placement);
}

// The receiver on the object named "UnityAds".
public class UnityAdsVideo : MonoBehaviour
{
	public void ShowUnityVideo () => Console.WriteLine ("Ads stand-in: ShowUnityVideo");
}
