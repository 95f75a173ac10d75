using UnityEngine;  
using GoogleMobileAds;  
using GoogleMobileAds.Api;  

public class MainMenuADController:MonoBehaviour  
{  
	public string adUnitId;
	private BannerView bannerView;
	// Use this for initialization  
	void Start(){
		RequestBanner();
	}
	private void RequestBanner(){
		if (bannerView == null) {
			// The banner is created once and reused on later calls.
			bannerView = new BannerView (adUnitId, AdSize.Banner, AdPosition.TopRight);
			AdRequest request = new AdRequest.Builder ().Build ();
			bannerView.LoadAd (request);
			bannerView.Show();
				}else {
			AdRequest request = new AdRequest.Builder().Build(); 
			bannerView.LoadAd(request);
			bannerView.Show();
				}
		}
	void OnDestroy(){
		// The banner is destroyed with this object, so a later visit does not leave it behind.
		bannerView.Destroy();
	}
}  
