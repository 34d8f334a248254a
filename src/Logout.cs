/*
 * Signs the player out by zeroing the PlayerPrefs login, best-score and options flags, logging out
 * of Facebook and switching the options view back to its initial panels.
 */
using UnityEngine;
using UnityEngine.Events;
using Facebook.Unity;
using UnityEngine.SceneManagement;

public class Logout : MonoBehaviour {

    public GameObject panelInicial;
    public GameObject opcionesBien;
    public GameObject opciones;

	// Use this for initialization
	void Start () {
	
	}
	
	
	// Update is called once per frame
	void Update () {
	
	}

    public void LogOut()
    {
        PlayerPrefs.SetInt("normal", 0);
        PlayerPrefs.SetInt("facebook", 0);
        // With maxScore at 0, CambioLogin shows 0 and a later ranking upload sends 0.
        PlayerPrefs.SetInt("maxScore", 0);
        PlayerPrefs.SetInt("opcionesLogin", 0);
        PlayerPrefs.SetInt("opcionesNormales", 0);
        FB.LogOut();
        opciones.SetActive(false);
        opcionesBien.SetActive(true);
        panelInicial.SetActive(true);
    }
}
