/*
 * Scene-navigation handlers for UI buttons. Each one sets up what its target needs (ads, time
 * scale, audio or analytics) and then loads a scene by name or opens an external page. Login state
 * comes from the PlayerPrefs flags "facebook" and "normal", which other screens set and Logout
 * clears.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class BotonesApp : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Starts a game from the menu. It hides the banner and calls AdmobManager's load methods for
    /// the interstitial and rewarded video. It then undoes any pause left behind by
    /// ManagerJuego.Pausa before loading the Juego scene.
    /// </summary>
    public void BototonJugar()
    {
        AdmobManager.manager.EsconderBanner();
        AdmobManager.manager.CargarIntersticial();
        AdmobManager.manager.CargarRewardBasedVideo();
        // A pause leaves the time scale at 0, which would keep the game scene frozen, so it is set
        // back to 1 here.
        Time.timeScale = 1f;
        // Only the exact 0.5 set by a pause is restored. A volume muted to 0 through Volumen stays
        // muted.
        if (AudioListener.volume == 0.5f)
        {
            AudioListener.volume = 1;
        }
        // Each started game is logged with two booleans: signed in through Facebook, and signed in
        // through the normal account. A player with neither sends both as false.
        bool login;
        if (PlayerPrefs.GetInt("facebook") == 1)
            login = true;
        else
            login = false;
        bool normal;
        if (PlayerPrefs.GetInt("normal") == 1)
            normal = true;
        else
            normal = false;
        // Estadísticas de juegos empezados
        Analytics.CustomEvent("Partida", new Dictionary<string, object>
        {
          { "Registrado Facebook", login },
          { "Registro Normal", normal }
        });
        SceneManager.LoadScene("Juego");
    }

    /// <summary>
    /// Same start sequence as BototonJugar, used to restart from the end screen, except that the
    /// banner is left as it is.
    /// </summary>
    public void BotonReplay()
    {
        AdmobManager.manager.CargarIntersticial();
        AdmobManager.manager.CargarRewardBasedVideo();
        Time.timeScale = 1f;
        if (AudioListener.volume == 0.5f)
        {
            AudioListener.volume = 1;
        }
        bool login;
        if (PlayerPrefs.GetInt("facebook") == 1)
            login = true;
        else
            login = false;
        bool normal;
        if (PlayerPrefs.GetInt("normal") == 1)
            normal = true;
        else
            normal = false;
        // Estadísticas de juegos empezados
        Analytics.CustomEvent("Partida", new Dictionary<string, object>
        {
          { "Registrado Facebook", login },
          { "Registro Normal", normal }
        });
        SceneManager.LoadScene("Juego");
    }

	public void BotonRanking(){
		AdmobManager.manager.EsconderBanner ();
		SceneManager.LoadScene ("RankingGeneral");
	}

	public void BotonInstrucciones(){
		AdmobManager.manager.EsconderBanner ();
		SceneManager.LoadScene ("Instrucciones");
	}

    public void BotonMenu()
    {
        if (AudioListener.volume == 0.5f)
        {
            AudioListener.volume = 1;
        }
        SceneManager.LoadScene("Menu");
	}


    public void BotonCompartir()
    {
        Analytics.CustomEvent("Juego Compartido");
        NativeShare share = new NativeShare();
        // Language 0 shares the Spanish text and page; any other value shares the English ones.
        if (PlayerPrefs.GetInt("idioma") == 0)
            share.Share("¡Juega a Skyscraper y construye el rascacielos más alto de la ciudad!", null, "http://games.example/SkyscraperMobile/index.html", "Juega a Skyscraper");
        else
            share.Share("¡Play Skycraper and create the highest building of the city!", null, "http://games.example/SkyscraperMobile/indexEnglish.html", "Play Skyscraper");
    }

    /// <summary>
    /// Signed-in players, with either flag at 1, go straight to the final ranking. Anyone else is
    /// sent to the login screen first.
    /// </summary>
    public void BotonRankingFinal()
    {
        if (PlayerPrefs.GetInt("normal") == 1 || PlayerPrefs.GetInt("facebook") == 1)
        {
            SceneManager.LoadScene("RankingFinal");
        }
        else
        {
            SceneManager.LoadScene("LoginPreRanking");
        }
    }

    public void BotonMasJuegos()
    {
        Application.OpenURL("http://games.example/studio/index.html");
    }
}
