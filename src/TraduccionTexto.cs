using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets the Text once in Start, so a later change to idioma has no effect until the object starts
/// again. A value of 0 or an unset key gives castellano; anything else gives ingles.
/// </summary>
public class TraduccionTexto : MonoBehaviour {

	/// <summary>
    /// Cadena de texto que contiene el texto en castellano ||Spanish text.
    /// </summary>
    [Header("castellano")]
    [Multiline]
    public string castellano;

    /// <summary>
    /// Cadena de texto que contiene el texto en inglés ||English text.
    /// </summary>
    [Header("inglés")]
    [Multiline]
    public string ingles;

    /// <summary>
    /// Función de Unity usada al inicio de la ejecución.
    /// - Determina el idioma activado y asigna la traducción.
    /// </summary>
    void Start () {

        //Determinación de idioma
        if(PlayerPrefs.GetInt("idioma") == 0)
        {
            GetComponent<Text>().text = castellano;
        }
        else
        {
            GetComponent<Text>().text = ingles;
        }
		
	}
	
	/// <summary>
    /// Función de Unity executada a cada frame del juego.
    /// </summary>
	void Update () {
	
	}
}
