using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets the Image sprite once at start. An idioma of 0 picks castellano, and so does an unset key,
/// which reads 0; any other value picks ingles.
/// </summary>
public class TraduccionImagen : MonoBehaviour {

    /// <summary>
    /// Objeto sprite foto del título del juego y logo.
    /// </summary>
    public Sprite castellano;

    /// <summary>
    /// Objeto sprite foto del título del juego y logo.
    /// </summary>
    public Sprite ingles;

    /// <summary>
    /// Función de Unity usada al inicio de la ejecución.
    /// - Determina el idioma activado y asigna la traducción.
    /// </summary>
    void Start () {
		//Determinación de idioma
        if(PlayerPrefs.GetInt("idioma") == 0)
        {
            GetComponent<Image>().sprite = castellano;
        }
        else
        {
            GetComponent<Image>().sprite = ingles;
        }
	}
	
	/// <summary>
    /// Función de Unity executada a cada frame del juego.
    /// </summary>
	void Update () {
	
	}
}
