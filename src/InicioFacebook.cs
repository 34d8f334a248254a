/*
 * Logs the player in with the Facebook SDK, then registers them with the game web service and
 * records the access. BotonLoginFacebook asks for read permissions. FaceBookCallback then sends
 * two Graph requests, one for the profile and one for the picture, and each reply fills part of
 * the shared usuario. Whichever of graphCallback and GetPicture finishes second starts
 * RegistrarUsuarioFacebook. If that succeeds, or the account already exists, it saves session
 * values in PlayerPrefs and starts AccesoUsuario, which either updates the menu or loads the
 * ranking scene. Failure paths log an analytics event and show the login panels again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Analytics;
using Facebook.Unity;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InicioFacebook : MonoBehaviour {

    public GameObject panelInicial;
    public GameObject panelLogin;
    public GameObject panelError;
    public GameObject opciones;
    public GameObject opcionesBueno;
    
    /// <summary>
    /// Set per scene: when true, a successful access loads the RankingFinal scene instead of
    /// switching the options menu and showing the banner.
    /// </summary>
    public bool esRanking;

    /// <summary>
    /// Filled in parts by graphCallback and GetPicture; its id and imagen fields tell each callback
    /// whether the other reply has already arrived.
    /// </summary>
    private UsuarioFacebook usuario;
    /// <summary>
    /// Access token from the login result; it is copied into usuario.token when the profile arrives
    /// and is sent to the server as the password.
    /// </summary>
    private string facebookToken;

    /// <summary>
    /// FB.Init runs asynchronously with no callbacks, so a tap on login before it finishes takes
    /// the else branch of BotonLoginFacebook and only shows the panels again.
    /// </summary>
    void Start() {
        if(!FB.IsInitialized) {
            FB.Init(null, null, null);
        }
    }

    void Update() {
    }

    /// <summary>
    /// Both panels are hidden before the SDK call and stay hidden while the login is pending;
    /// failure paths further on switch them back on.
    /// </summary>
    public void BotonLoginFacebook() {
        panelInicial.SetActive(false);
        panelLogin.SetActive(false);

        Analytics.CustomEvent("Intento login Facebook");

        //Verificar si facebook SDK se ha inicializado
        if(FB.IsInitialized) {
            var perms = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(perms, FaceBookCallback);
        } else {
            panelInicial.SetActive(true);
            panelLogin.SetActive(true);
        }
    }

    /// <summary>
    /// An SDK error shows only the start panel again; the IsLoggedIn check below still runs and
    /// decides whether the Graph requests go out.
    /// </summary>
    private void FaceBookCallback(ILoginResult result) {

        if(result.Error != null) {

            Analytics.CustomEvent("Intento login Facebook fallido");

            panelInicial.SetActive(true);
        }

        //Verificar si el usuario se registrá
        if(FB.IsLoggedIn) {

            facebookToken = result.AccessToken.TokenString;
            // A new object for each login means id and imagen start null, so neither Graph
            // callback can start registration until both replies of this attempt are in.
            usuario = new UsuarioFacebook();

            //Solicitar información del usuario
            FB.API("/me?fields=first_name,last_name,email,id", HttpMethod.GET, graphCallback);

            //foto de usuario
            FB.API("/me/picture?type=large", HttpMethod.GET, GetPicture);
        } else {

            Analytics.CustomEvent("Intento login Facebook fallido");

            panelInicial.SetActive(true);
            panelLogin.SetActive(true);
        }
    }

    /// <summary>
    /// Fills email, name, id and token from the /me reply. On error it returns before id is set, so
    /// GetPicture will not start registration either.
    /// </summary>
    private void graphCallback(IGraphResult result) {
        if(result.Error != null) {

            Analytics.CustomEvent("Intento login Facebook fallido");

            panelInicial.SetActive(true);
            panelLogin.SetActive(true);
            return;
        }

        if(!result.ResultDictionary.ContainsKey("email")) {
            
            usuario.email = result.ResultDictionary["id"].ToString() + "@facebook.com";
        } else
            usuario.email = result.ResultDictionary["email"].ToString();

        // The display name is first_name and last_name joined by one space.
        usuario.nombre = result.ResultDictionary["first_name"].ToString() + " " + result.ResultDictionary["last_name"].ToString();
        usuario.id = result.ResultDictionary["id"].ToString();
        usuario.token = facebookToken;

        //La foto puede llegar antes que la información del usuario
        if(usuario.imagen != null)
            StartCoroutine(RegistrarUsuarioFacebook());
    }

    /// <summary>
    /// The picture is sent as a base64 string of its PNG bytes so it fits in the JSON icon field.
    /// If usuario.id is already set, this reply was the second to arrive and starts registration;
    /// an error here means registration never starts for this attempt.
    /// </summary>
    void GetPicture(IGraphResult result) {
        if(result.Error == null) {

            byte[] imagenJugador = result.Texture.EncodeToPNG();

            usuario.imagen = System.Convert.ToBase64String(imagenJugador);
            
            if(usuario.id != null)
                StartCoroutine(RegistrarUsuarioFacebook());
        } else {

            Analytics.CustomEvent("Intento login Facebook fallido");

            panelInicial.SetActive(true);
            panelLogin.SetActive(true);
        }
    }

    /// <summary>
    /// Posts the collected profile as UTF-8 JSON; WWW with a body sends a POST, and the yield waits
    /// for the reply. The reply is sorted by substring: transport error first, then ERROR, then
    /// SUCCESS, so a body with neither marker changes nothing.
    /// </summary>
    public IEnumerator RegistrarUsuarioFacebook() {

        //Voy a rellenar los datos pertinentes de nuestro "struct" para pasarlo a json y enviarlo al servidor
        PeticionCreacionUsuarioFacebook peticion = new PeticionCreacionUsuarioFacebook();
        peticion.email = usuario.email;
        peticion.name = usuario.nombre;
        peticion.facebook_id = usuario.id;
        peticion.password = usuario.token;
        peticion.icon = usuario.imagen;
        peticion.code = "towers";
        // Token stored under "token" by the Firebase messaging handler; GetString returns an empty
        // string if none has been received yet.
        peticion.firebase_token = PlayerPrefs.GetString("token");

        string peticionJsonString = JsonConvert.SerializeObject(peticion);

        UTF8Encoding encoding = new UTF8Encoding();

        WWW facebookWWW = new WWW("https://games-api.example/webservice.php/register-facebook-user", encoding.GetBytes(peticionJsonString));
        yield return facebookWWW;

        if(!string.IsNullOrEmpty(facebookWWW.error)) {
            Debug.LogError("Hay algún error al crear usuario en Facebook. Error: " + facebookWWW.error);

            panelError.SetActive(true);

            panelInicial.SetActive(true);
            panelLogin.SetActive(true);

            Analytics.CustomEvent("Intento login Facebook fallido");
        } else if(facebookWWW.text.Contains("ERROR")) {

            //Comprobar si el usuario ya existe
            if(facebookWWW.text.Contains("El usuario ya existe")) {
                
                // An existing account is handled like a new one: the same session values are saved
                // and the access call follows.
                Debug.Log("El usuario ya existe");
                
                //Guardar los datos en playerPrefs
                PlayerPrefs.SetString("email", usuario.email);
                PlayerPrefs.SetString("nombre", usuario.nombre);
                PlayerPrefs.SetString("id", usuario.id);
                PlayerPrefs.SetString("password", usuario.token);
                
                // Started by method name, here and in the SUCCESS branch, so renaming
                // AccesoUsuario breaks these calls at run time, not at compile time.
                StartCoroutine("AccesoUsuario");
            } else {

                Analytics.CustomEvent("Intento login Facebook fallido");

                Debug.LogError("Hay algún error al crear usuario en Facebook. Error: " + facebookWWW.text);

                panelInicial.SetActive(true);
                panelLogin.SetActive(true);
            }
        } else if(facebookWWW.text.Contains("SUCCESS")) {
            Debug.Log("Usuario de facebook creado");

            //Guardar los datos de sesión en los playerPrefs
            PlayerPrefs.SetString("email", usuario.email);
            PlayerPrefs.SetString("nombre", usuario.nombre);
            PlayerPrefs.SetString("id", usuario.id);
            PlayerPrefs.SetString("password", usuario.token);

            StartCoroutine("AccesoUsuario");
        }
    }

    /// <summary>
    /// Logs the access with the same email and Facebook token sent at registration. Only a SUCCESS
    /// reply records the login type and moves on; the other outcomes show the login panels again.
    /// </summary>
    IEnumerator AccesoUsuario() {

        RegistrarAccesoUsuario peticion = new RegistrarAccesoUsuario();
        peticion.user_email = usuario.email;
        peticion.password = usuario.token;
        peticion.code = "towers";

        string peticionJsonString = JsonConvert.SerializeObject(peticion);

        UTF8Encoding encoding = new UTF8Encoding();

        WWW accesoWWW = new WWW("https://games-api.example/webservice.php/log-user-access", encoding.GetBytes(peticionJsonString));
        yield return accesoWWW;

        if(!string.IsNullOrEmpty(accesoWWW.error)) {

            Analytics.CustomEvent("Intento login Facebook fallido");

            panelError.SetActive(true);

            Debug.LogError("Hay algún error al verificar el acceso del usuario. Error: " + accesoWWW.error);

            panelInicial.SetActive(true);
            panelLogin.SetActive(true);
        } else if(accesoWWW.text.Contains("ERROR")) {

            Analytics.CustomEvent("Intento login Facebook fallido");

            Debug.LogError("Hay algún error al verificar el acceso del usuario. Error: " + accesoWWW.text);

            panelInicial.SetActive(true);
            panelLogin.SetActive(true);
        } else if(accesoWWW.text.Contains("SUCCESS")) {

            // These flags record that the session came from Facebook; the email-and-password flow
            // in WebServices stores the opposite pair.
            PlayerPrefs.SetInt("normal", 0);
            PlayerPrefs.SetInt("facebook", 1);

            Analytics.CustomEvent("Intento login Facebook satisfactorio");

            if(!esRanking) {
                opciones.SetActive(false);
                opcionesBueno.SetActive(true);

                AdmobManager.manager.MostrarBanner();
                panelInicial.SetActive(true);
            } else {
                SceneManager.LoadScene("RankingFinal");
            }
        }
    }
}

//Clase con los datos apuntados de momento del usuario
public class UsuarioFacebook {

    public string nombre;
    public string email;
    public string id;
    /// <summary>
    /// Facebook access token; it is saved and sent in the password fields.
    /// </summary>
    public string token;
    /// <summary>
    /// Base64 PNG of the profile picture; null until GetPicture succeeds.
    /// </summary>
    public string imagen;
}

//Clases para la serialización de las peticiones para la serialización en Json
public class PeticionCreacionUsuarioFacebook {

    /// <summary>
    /// Field names become the JSON keys sent to the register endpoint, since JsonConvert serializes
    /// public fields under their own names.
    /// </summary>
    public string email;
    public string name;
    public string facebook_id;
    public string password;
    public string icon;
    public string code;
    public string firebase_token;
}

/// <summary>
/// Shape of a JSON reply with a code and a data object holding an id.
/// </summary>
public class RespuestaCreacionUsuarioFacebook {

    public string code;
    public DatosRespuestaCreacionUsuarioFacebook data;
}

public class DatosRespuestaCreacionUsuarioFacebook {

    public string id;
}
