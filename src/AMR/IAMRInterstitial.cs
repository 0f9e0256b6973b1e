/*
 * Interstitial contracts: load by zone id with a callback object that hears of success by network
 * name, failure by error text, and dismissal; then show or destroy.
 */
using UnityEngine;

namespace AMR
{
	public interface AMRInterstitialViewDelegate 
	{ 
		void didReceiveInterstitial(string networkName);  
		void didFailtoReceiveInterstitial(string error);  
		void didDismissInterstitial();  
	}
	
	public interface IAMRInterstitial
	{ 
		void loadInterstitialForZoneId(string zoneId,  AMRInterstitialViewDelegate delegateObject);		
		void showInterstitial();
		void destroyInterstitial();
	}
}
