/*
 * Labels and drives the music toggle. Update rewrites the button text every frame from the
 * listener volume and the "idioma" language setting, and Mute switches the volume between on and
 * off.
 */
using UnityEngine;
using UnityEngine.UI;

public class Volumen : MonoBehaviour
{
    public Text textoBoton;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Only an exact 1 reads as on; both 0 and the 0.5 of a pause show "no".
        if (AudioListener.volume == 1)
        {
            if (PlayerPrefs.GetInt("idioma") == 0)
            {
                textoBoton.text = "Música: sí";
            }
            else
            {
                textoBoton.text = "Music: yes";
            }

        }
        else
        {
            if (PlayerPrefs.GetInt("idioma") == 0)
            {
                textoBoton.text = "Música: no";
            }
            else
            {
                textoBoton.text = "Music: no";
            }
        }
    }

    public void Mute()
    {
        // Any value other than 1 turns sound on, so pressing the toggle while the volume is at 0.5
        // from a pause jumps to full volume.
        if (AudioListener.volume == 1)
        {
            AudioListener.volume = 0f;
        }
        else
        {
            AudioListener.volume = 1;
        }
    }
}
