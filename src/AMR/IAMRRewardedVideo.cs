/*
 * Rewarded video contracts: load for a zone id with a callback object told of receipt by network
 * name, failure by error text, completion and dismissal; then show or destroy.
 */
using UnityEngine;

namespace AMR
{
	public interface AMRRewardedVideoViewDelegate 
	{ 
		void didReceiveRewardedVideo(string networkName);  
		void didFailtoReceiveRewardedVideo(string error);  
		void didCompleteRewardedVideo(); 
		void didDismissRewardedVideo(); 
	}
	
	public interface IAMRRewardedVideo 
	{
		void loadRewardedVideoForZoneId(string zoneId, AMRRewardedVideoViewDelegate delegateObject);	
		void showRewardedVideo();
		void destroyRewardedVideo();
	}   
}
