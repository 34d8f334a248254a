using UnityEngine;

public class DetectarIdioma : MonoBehaviour {

	// Use this for initialization
	void Start () {
	   // Only Spanish maps to 0; every other system language falls back to 1.
	   if(Application.systemLanguage == SystemLanguage.Spanish)
        {
            PlayerPrefs.SetInt("idioma", 0); //Castellano
        }
        else
        {
            PlayerPrefs.SetInt("idioma", 1); //Inglés
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
