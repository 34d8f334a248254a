/*
 * Ends the round when a brick hits this limit, or offers one second chance through a rewarded
 * video. On contact with a "ladrillo" it stops the music and freezes time. If the conditions
 * allow, it clears the blocks, starts a 5-second real-time countdown and shows the second-chance
 * panel; if not, it ends the game at once. Update polls the video flags on AdmobManager every
 * frame. A watched video resumes play, while a timeout or a video closed without reward records
 * the best score, shows the final panel and an interstitial.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Limite : MonoBehaviour {

	public ManagerJuego managerJuego;

	public GameObject panelFinal;
    public GameObject panelSegundoIntento;
	public Text contadorSegundoIntento;

    public AudioSource musicaJuego;

    /// <summary>
    /// Set once a second chance has been offered, so a later collision in the same round goes
    /// straight to game over.
    /// </summary>
    private bool resucitado;
    /// <summary>
    /// Deadline in real seconds since startup; real time is used because Time.timeScale is 0 while
    /// the panel is shown.
    /// </summary>
    private float tiempoEspera;
    private bool contar;
    /// <summary>
    /// Set once a video outcome has been handled, which stops all later checks in Update.
    /// </summary>
    private bool yaHecho;

    /// <summary>
    /// Resets the ad flags on the shared manager so values left from an earlier video do not
    /// trigger Update in this scene.
    /// </summary>
    void Start () {
        resucitado = false;
        contar = false;
        yaHecho = false;
        AdmobManager.manager.videoAbierto = false;
        AdmobManager.manager.videoCerrado = false;
        AdmobManager.manager.videoVisto = false;
    }
	
	void Update () {

        if(!yaHecho) {

            if(resucitado) {
                Debug.Log("abierto " + AdmobManager.manager.videoAbierto);
                Debug.Log("visto " + AdmobManager.manager.videoVisto);
                Debug.Log("cerrado " + AdmobManager.manager.videoCerrado);
            }

            // A watched video resumes the round through SegundaOportunidad and hides the offer
            // panel.
            if(resucitado && AdmobManager.manager.videoVisto) {
                yaHecho = true;
                contar = false;
                musicaJuego.Play();

                managerJuego.SegundaOportunidad();
                panelSegundoIntento.SetActive(false);
            }

            // Once the video opens the countdown stops, so time spent watching cannot expire the
            // offer.
            if(AdmobManager.manager.videoAbierto) {
                contar = false;
            }

            if(contar) {
                // Shows whole seconds left, truncated: with a deadline of 105.2 and a clock of
                // 101.0 it shows 4.
                contadorSegundoIntento.text = "" + (int)(tiempoEspera - Time.realtimeSinceStartup);

                if(Time.realtimeSinceStartup > tiempoEspera) {
                    Debug.Log("pierdes porque va mal el contador");
                    panelSegundoIntento.SetActive(false);
                    contar = false;
                    resucitado = false;
                    managerJuego.enabled = false;

                    //verificar el score
                    if(PlayerPrefs.GetInt("score") > PlayerPrefs.GetInt("maxScore")) {
                        // Keeps the best score: a score of 12 over a maxScore of 9 stores 12; an
                        // equal score leaves it unchanged.
                        PlayerPrefs.SetInt("maxScore", PlayerPrefs.GetInt("score"));
                    }

                    panelFinal.SetActive(true);
                    AdmobManager.manager.MostrarIntersticial();
                }
            }
            
            // Closing the video without the watched flag ends the round the same way as a timeout.
            if(AdmobManager.manager.videoCerrado && !AdmobManager.manager.videoVisto) {
                Debug.Log("Pierdes por charlie");
                yaHecho = true;
                panelSegundoIntento.SetActive(false);
                contar = false;
                resucitado = false;
                managerJuego.enabled = false;

                //verificar el score
                if(PlayerPrefs.GetInt("score") > PlayerPrefs.GetInt("maxScore")) {
                    PlayerPrefs.SetInt("maxScore", PlayerPrefs.GetInt("score"));
                }

                panelFinal.SetActive(true);
                AdmobManager.manager.MostrarIntersticial();
            }
        }
    }

	public void OnCollisionEnter2D(Collision2D other) {


		//cojer el objeto y verificar que es un ladrillo
		if(other.gameObject.tag == "ladrillo") {

            musicaJuego.Stop();

            Debug.Log("Has pérdido! " + other.gameObject);

            //Parar el juego momentaneamente
            Time.timeScale = 0f;
            
            // A second chance needs a loaded rewarded video, none offered yet this round, and at
            // least 5 bricks counted by the game manager.
            if(AdmobManager.manager.VideoCargado() && !resucitado && managerJuego.contadorLadrillos >= 5) {

                //Limpiar bloques de la primera mano
                managerJuego.LimpiarBloques();

                //Comenzar el contador para terminarse la segunda oportunidad
                tiempoEspera = Time.realtimeSinceStartup + 5;
                contar = true;
                resucitado = true;
                managerJuego.EsperarVideo();
                panelSegundoIntento.SetActive(true);
            } else {
                managerJuego.enabled = false;

                //verificar el score
                if(PlayerPrefs.GetInt("score") > PlayerPrefs.GetInt("maxScore")) {
                    PlayerPrefs.SetInt("maxScore", PlayerPrefs.GetInt("score"));
                }

                panelFinal.SetActive(true);
                AdmobManager.manager.MostrarIntersticial();
            }
        }
	}

    /// <summary>
    /// Clears the blocks and requests the rewarded video; the outcome comes back through the
    /// manager flags polled in Update.
    /// </summary>
    public void MostrarVideo() {

        //Limpiar los bloques de la primera mano
        managerJuego.LimpiarBloques();

        AdmobManager.manager.MostrarRecompensa();
    }
}
