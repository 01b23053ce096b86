/*
 * Wraps the ad SDK for the game: Awake keeps the instance in a static field, ShowFullScreenAd
 * needs a prior RequestFullScreenAd, and HideBanner does nothing before RequestBanner is called.
 */
using UnityEngine;
using Ads;

public class AdManager : MonoBehaviour
{
    public static AdManager instance;

    public FullScreenAd fullScreenAd;
    private BannerAd banner;

    void Awake()
    {
        instance = this;
    }

    public void RequestFullScreenAd()
    {
        fullScreenAd = new FullScreenAd();
        fullScreenAd.Load();
    }

    public void ShowFullScreenAd()
    {
        fullScreenAd.Show();
    }

    public void RequestBanner()
    {
        banner = new BannerAd();
        banner.Load();
    }

    public void HideBanner()
    {
        if (banner != null)
        {
            banner.Hide();
        }
    }
}
