// Stand-in for the ad network's SDK, which is not rebuilt: no network, a requested ad counts as loaded,
// and showing or hiding an ad writes a line to the console.
using System;

namespace Ads
{
    public class FullScreenAd
    {
        bool loaded;

        public void Load() => loaded = true;
        public bool IsLoaded() => loaded;

        public void Show()
        {
            Console.WriteLine("[ad] full-screen ad shown");
            loaded = false;
        }
    }

    public class BannerAd
    {
        public void Load() => Console.WriteLine("[ad] banner shown");
        public void Hide() => Console.WriteLine("[ad] banner hidden");
    }
}
