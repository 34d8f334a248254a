// Stand-in for the Google Mobile Ads plug-in (the ad service): the types that src/GoogleMobileAds
// uses and lacks, and the members that AdmobManager calls. No ad is fetched: a banner shows and
// hides, a loaded ad answers IsLoaded, an interstitial shown is used up, and a rewarded video shown
// waits for its viewer (the host calls Ver).
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class Reward : EventArgs
    {
    }

    public class BannerView
    {
        // Lo que el host enseña en pantalla.
        public static bool visible;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request) { }

        public void Show() => visible = true;

        public void Hide() => visible = false;
    }

    public class InterstitialAd
    {
        public static int mostrados;
        bool cargado;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) => cargado = true;

        public bool IsLoaded() => cargado;

        public void Show()
        {
            if (!cargado)
                return;
            cargado = false;
            mostrados++;
            Console.WriteLine("Anuncio intersticial mostrado");
        }
    }

    public class RewardBasedVideoAd
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        bool cargado, abierto;

        public void LoadAd(AdRequest request, string adUnitId) => cargado = true;

        public bool IsLoaded() => cargado;

        public void Show()
        {
            if (!cargado)
                return;
            cargado = false;
            abierto = true;
            Console.WriteLine("Vídeo con recompensa abierto");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
        }

        // El espectador lo ve hasta el final (recompensa y cierre) o lo cierra antes (solo el cierre).
        public void Ver(bool hastaElFinal)
        {
            if (!abierto)
                return;
            abierto = false;
            if (hastaElFinal)
                OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
