using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;

/// <summary>
/// Loads one interstitial ad when the scene starts; ShowInterstitial only shows it once it has
/// loaded.
/// </summary>
public class ADController : MonoBehaviour {
	public string adUnitId;  
	private InterstitialAd interstitial;

	// Use this for initialization
	void Start () {
		RequestInterstitial();
	}
	public void  RequestInterstitial(){
		// Each call makes a new interstitial, destroying the previous one.
		if (interstitial != null) interstitial.Destroy();
		interstitial = new InterstitialAd(adUnitId);  
		AdRequest request = new AdRequest.Builder().Build(); 
		this.interstitial.LoadAd(request);
	}


	public void ShowInterstitial() {
		if (interstitial.IsLoaded()) {
			interstitial.Show();
		}
	}

	void OnDestroy() {
		interstitial.Destroy();
	}
}
