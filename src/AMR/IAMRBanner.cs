/*
 * Banner contracts: load for a zone id at a screen position with a callback told of success by
 * network name or failure by error text, then show or hide.
 */
using UnityEngine;

namespace AMR
{
	public interface AMRBannerViewDelegate 
	{ 
		void didReceiveBanner(string networkName);  
		void didFailtoReceiveBanner(string error);  
	}
	
	public interface IAMRBanner
	{ 
		void loadBannerForZoneId(string zoneId, Enums.AMRSDKBannerPosition position, AMRBannerViewDelegate delegateObject);
		void showBanner();
		void hideBanner();
	}
}
