/*
 * Keeps one ad controller alive across scene loads. The first instance to wake becomes the static
 * manager, loads a bottom banner and subscribes to the shared rewarded video's open, reward and
 * close events, while any later copy destroys its own object. The interstitial and the rewarded
 * video each need their load call before their show call, which otherwise does nothing. The video
 * events only set the three public flags to true, and nothing in this class sets them back.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdmobManager : MonoBehaviour {

    public static AdmobManager manager;

    //Estado del vídeo con recompensa, lo lee Limite para la segunda oportunidad
    public bool videoAbierto;
    public bool videoCerrado;
    public bool videoVisto;

    private const string idBanner = "id-banner-towers";
    private const string idIntersticial = "id-intersticial-towers";
    private const string idVideo = "id-video-recompensa-towers";

    private BannerView banner;
    private InterstitialAd intersticial;
    private RewardBasedVideoAd video;

    // Use this for initialization
    void Awake() {

        //Comprobar si es nulo
        if(manager == null) {
            // Only the first instance subscribes the video handlers, so building the Menu scene
            // again does not subscribe them twice.
            DontDestroyOnLoad(gameObject);
            manager = this;

            //Banner abajo de la pantalla
            banner = new BannerView(idBanner, AdSize.Banner, AdPosition.Bottom);
            banner.LoadAd(new AdRequest.Builder().Build());

            video = RewardBasedVideoAd.Instance;
            video.OnAdOpening += OnVideoAbierto;
            video.OnAdRewarded += OnVideoRecompensa;
            video.OnAdClosed += OnVideoCerrado;
        } else if(manager != this) {
            Destroy(gameObject);
        }
    }

    public void MostrarBanner() {
        banner.Show();
    }

    public void EsconderBanner() {
        banner.Hide();
    }

    public void CargarIntersticial() {
        intersticial = new InterstitialAd(idIntersticial);
        intersticial.LoadAd(new AdRequest.Builder().Build());
    }

    public void MostrarIntersticial() {
        if(intersticial != null && intersticial.IsLoaded()) {
            intersticial.Show();
        }
    }

    public void CargarRewardBasedVideo() {
        video.LoadAd(new AdRequest.Builder().Build(), idVideo);
    }

    public void MostrarRecompensa() {
        if(video.IsLoaded()) {
            video.Show();
        }
    }

    public bool VideoCargado() {
        return video.IsLoaded();
    }

    public void OnVideoAbierto(object sender, EventArgs args) {
        videoAbierto = true;
    }

    /// <summary>
    /// videoVisto is set only by the reward event. A video that is closed before its end sets just
    /// videoCerrado.
    /// </summary>
    public void OnVideoRecompensa(object sender, Reward args) {
        videoVisto = true;
    }

    public void OnVideoCerrado(object sender, EventArgs args) {
        videoCerrado = true;
    }
}
