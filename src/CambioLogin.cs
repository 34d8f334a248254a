/*
 * Keeps the options panel and the ranking buttons in step with the login state stored in
 * PlayerPrefs. Start reopens whichever options panel was left open, using the "opcionesLogin" and
 * "opcionesNormales" flags that AbrirOpciones sets and CerrarOpciones clears. Update polls the
 * login flags every frame, so a login or logout elsewhere shows up without reloading the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class CambioLogin : MonoBehaviour {
    public Text score;
    public GameObject botonRanking;
    public GameObject botonCompetir;
    public GameObject panelCerrado;
    public GameObject panelAbierto;
    public GameObject panelAbiertoLogin;
    // Use this for initialization
    void Start () {

        
        if (PlayerPrefs.GetInt("opcionesLogin")==1) {
            panelCerrado.SetActive (false);
            panelAbiertoLogin.SetActive (true);
        }
        if (PlayerPrefs.GetInt("opcionesNormales")==1) {
            panelCerrado.SetActive (false);
            panelAbierto.SetActive (true);
        }
    }
	
	// Update is called once per frame
	void Update () {
        // The best score is rewritten every frame, so a change made elsewhere appears at once; an
        // unset key shows 0.
        score.text = "" + PlayerPrefs.GetInt("maxScore");
        if (PlayerPrefs.GetInt("normal") == 1 || PlayerPrefs.GetInt("facebook") == 1)
        {
            botonRanking.SetActive(true);
            botonCompetir.SetActive(false);
        }
        else {
            botonRanking.SetActive(false);
            botonCompetir.SetActive(true);
        }
    }

    /// <summary>
    /// Opens the panel variant that matches the login state and saves which one is open, so Start
    /// can restore it on the next load.
    /// </summary>
    public void AbrirOpciones() {
        if (PlayerPrefs.GetInt("normal") == 1 || PlayerPrefs.GetInt("facebook") == 1)
        {
            panelCerrado.SetActive(false);
            panelAbiertoLogin.SetActive(true);
            PlayerPrefs.SetInt("opcionesLogin", 1);
        }
        else {
            panelCerrado.SetActive(false);
            panelAbierto.SetActive(true);
            PlayerPrefs.SetInt("opcionesNormales", 1);
        }
    }

    public void CerrarOpciones() {
        panelCerrado.SetActive(true);
        panelAbierto.SetActive(false);
        panelAbiertoLogin.SetActive(false);
        PlayerPrefs.SetInt("opcionesLogin", 0);
        PlayerPrefs.SetInt("opcionesNormales", 0);
    }
}
