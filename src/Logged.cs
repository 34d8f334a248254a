/*
 * On load, shows the banner and, for a signed-in player, reports an access to the web service by
 * POSTing the stored email and password as JSON. The request runs as a coroutine, so frames keep
 * going while it waits. ReintentarConexion lets a button start it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine.Events;
using Facebook.Unity;
using Newtonsoft.Json;


public class Logged : MonoBehaviour {

    
	// Use this for initialization
	void Awake () {
        AdmobManager.manager.MostrarBanner();
		if(PlayerPrefs.GetInt("normal") == 1 || PlayerPrefs.GetInt("facebook") == 1)
        {
            StartCoroutine(AccesoUsuario());
        }
	}

    // Update is called once per frame
    void Update () {
	
	}

    public void ReintentarConexion()
    {
        StartCoroutine(AccesoUsuario());
    }

    //https://github.com/JamesNK/Newtonsoft.Json
    private IEnumerator AccesoUsuario()
    {
        RegistrarAccesoUsuario registrarAcceso = new RegistrarAccesoUsuario();
        registrarAcceso.user_email = PlayerPrefs.GetString("email");
        registrarAcceso.password = PlayerPrefs.GetString("password");
        registrarAcceso.code = "towers";
        // Newtonsoft writes each public field under its own name, so these field names are the
        // JSON keys the service receives.
        string peticionJsonString = JsonConvert.SerializeObject(registrarAcceso);

        UTF8Encoding encoding = new UTF8Encoding();
        // Giving WWW a body makes it a POST request. Yielding it resumes the coroutine once the
        // reply or a transport error has arrived.
        WWW accesoWWW = new WWW("https://api.example/webservice.php/log-user-access", encoding.GetBytes(peticionJsonString));
        yield return accesoWWW;

        if (!string.IsNullOrEmpty(accesoWWW.error))
        {
            Debug.LogError("Hay algún error al verificar el acceso del usuario. Error: " + accesoWWW.error);
        }
        else
        {
            // Transport errors and replies containing ERROR are only logged. Nothing retries
            // unless ReintentarConexion is called.
            if (accesoWWW.text.Contains("ERROR"))
            {
                Debug.LogError("Hay algún error al verificar el acceso del usuario. Error: " + accesoWWW.text);
            }
            else if (accesoWWW.text.Contains("SUCCESS"))
            {
            }
        }
    }
    
}
