using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine.SceneManagement;

/// <summary>
/// Email registration and login against the web service; both paths end in AccesoUsuario, which
/// logs the access and switches the menu.
/// </summary>
public class WebServices : MonoBehaviour {

    [Header("Campos Registro")]
    public InputField nombreRegistro;
    public InputField emailRegistro;
    public InputField contraseñaRegistro;
    public GameObject panelRegistro;

    [Header("Campos Login")]
    public InputField emailVerificar;
    public InputField contraseñaVerificar;
    public GameObject panelLogin;

    [Header("Error")]
    public GameObject panelError;
    public GameObject panelInicio;
    public GameObject panelOpciones;
    public GameObject opciones;
    public GameObject opcionesBueno;

    public Sprite campoErroneo;
    public Sprite campoBueno;

    public bool esRanking;

    void Start() {
    }

    void Update() {
    }

    /// <summary>
    /// Este método se llamá cuando se pulsa en el botón de registrar
    /// </summary>
    public void BotonRegistrar() {

        // Invalid input only marks the fields; no request is sent and the panels stay visible.
        if(CamposValidos()) {

            panelRegistro.SetActive(false);
            panelInicio.SetActive(false);
            panelOpciones.SetActive(false);

            Analytics.CustomEvent("Intento registro");

            //Comenzar la corutina del registro de usuario
            StartCoroutine(RegistrarUsuarioNormal());
        }
    }

    /// <summary>
    /// Este método se llamá cuando se pulsa en el botón de login
    /// </summary>
    public void BotonLogin() {

        panelLogin.SetActive(false);
        panelInicio.SetActive(false);
        panelOpciones.SetActive(false);

        Analytics.CustomEvent("Intento login normal");

        // No local checks for login; the response decides.
        StartCoroutine(VerificarUsuarioNormal());
    }

    /// <summary>
    /// Este método se encarga de comprobar si los campos son válidos y cambiar su color a rojo en caso de no serlo.
    /// </summary>
    /// <returns>Devolverá true en caso de que todos los campos estén bien o false en caso de que no lo estén</returns>
    private bool CamposValidos() {

        //Verificar si el email tiene algún caracter, estos no tienen porque ser correctos
        if(emailRegistro.text != string.Empty && 
           nombreRegistro.text != string.Empty &&
           contraseñaRegistro.text != string.Empty) {

            //Verificar con más precisión el email, estos deben ser correctos
            if(emailRegistro.text.Contains("@") && 
               emailRegistro.text.Contains(".") &&
               !emailRegistro.text.Contains(" ")) {

                //Comprobar que la contraseña no tenga espacios en él
                if(!contraseñaRegistro.text.Contains(" ")) {

                    //Verificar que el nombre no comienza por un espacio
                    if(nombreRegistro.text[0] != ' ')
                        return true;
                    else {
                        // Any failed check marks all three fields, not only the offending one.
                        nombreRegistro.image.sprite = campoErroneo;
                        emailRegistro.image.sprite = campoErroneo;
                        contraseñaRegistro.image.sprite = campoErroneo;

                        return false;
                    }
                } else {
                    nombreRegistro.image.sprite = campoErroneo;
                    emailRegistro.image.sprite = campoErroneo;
                    contraseñaRegistro.image.sprite = campoErroneo;

                    return false;
                }
            } else {
                nombreRegistro.image.sprite = campoErroneo;
                emailRegistro.image.sprite = campoErroneo;
                contraseñaRegistro.image.sprite = campoErroneo;

                return false;
            }
        } else {
            nombreRegistro.image.sprite = campoErroneo;
            emailRegistro.image.sprite = campoErroneo;
            contraseñaRegistro.image.sprite = campoErroneo;

            return false;
        }
    }

    /// <summary>
    /// Este método se encarga del del registro de un usuario
    /// </summary>
    /// <returns>IEnumerator</returns>
    IEnumerator RegistrarUsuarioNormal() {

        //Rellenar los datos correspondientes del struct para pasarlo a json y enviarlo al servidor
        PeticionCrearUsuario peticion = new PeticionCrearUsuario();
        peticion.email = emailRegistro.text;
        peticion.name = nombreRegistro.text;
        peticion.password = contraseñaRegistro.text;
        // Email accounts have no icon; Newtonsoft writes it as a JSON null.
        peticion.icon = null;
        peticion.code = "towers";
        // Token saved by FirebaseManager; GetString returns its default when none was stored.
        peticion.firebase_token = PlayerPrefs.GetString("token");

        string requestJsonString = JsonConvert.SerializeObject(peticion);

        UTF8Encoding encoding = new UTF8Encoding();

        // Passing a body makes WWW send a POST.
        WWW registrarWWW = new WWW("https://games-api.example/webservice.php/register-user", encoding.GetBytes(requestJsonString));
        yield return registrarWWW;

        // Transport failures show the error panel; errors reported in the body only mark the
        // fields.
        if(!string.IsNullOrEmpty(registrarWWW.error)) {

            Analytics.CustomEvent("Intento registro fallido");

            panelError.SetActive(true);

            panelRegistro.SetActive(true);
            panelInicio.SetActive(true);
            panelOpciones.SetActive(true);
        } else if(registrarWWW.text.Contains("ERROR")) {

            //Comprobar si el usuario ya existe
            if(registrarWWW.text.Contains("El usuario ya existe")) {

                //Si el usuario ya existe entonces apuntar que el correo ya está en uso
                Analytics.CustomEvent("Intento registro fallido");

                Debug.Log("El usuario ya existe");
                panelRegistro.SetActive(true);
                panelInicio.SetActive(true);
                panelOpciones.SetActive(true);
                nombreRegistro.image.sprite = campoErroneo;
                emailRegistro.image.sprite = campoErroneo;
                contraseñaRegistro.image.sprite = campoErroneo;
            } else {

                Analytics.CustomEvent("Intento registro fallido");

                Debug.LogError("Hay algún error al crear usuario. Error: " + registrarWWW.text);
                panelRegistro.SetActive(true);
                panelInicio.SetActive(true);
                panelOpciones.SetActive(true);
                nombreRegistro.image.sprite = campoErroneo;
                emailRegistro.image.sprite = campoErroneo;
                contraseñaRegistro.image.sprite = campoErroneo;
            }
        } else if(registrarWWW.text.Contains("SUCCESS")) {

            Debug.Log("Registro satisfactorio");

            Analytics.CustomEvent("Intento registro satisfactorio");

            // The SUCCESS body is also parsed as JSON to read the id the server assigned.
            RespuestaCrearUsuario respuestaRegistro = JsonConvert.DeserializeObject<RespuestaCrearUsuario>(registrarWWW.text);

            //Guardar los datos de sesión en los playerPrefs
            PlayerPrefs.SetString("email", emailRegistro.text);
            PlayerPrefs.SetString("nombre", nombreRegistro.text);
            PlayerPrefs.SetString("id", respuestaRegistro.data.id);
            // Stored as the MD5 hex digest, the same form VerificarUsuarioNormal saves, so
            // AccesoUsuario can send it unchanged.
            PlayerPrefs.SetString("password", Md5Sum(contraseñaRegistro.text));

            //Una vez se ha registrado, hacer acceso de logueo
            StartCoroutine(AccesoUsuario());
        }
    }

    /// <summary>
    /// Este método se encarga de comprobar que los datos para el acceso son correctos y verdaderos
    /// </summary>
    /// <returns>IEnumerator</returns>
    IEnumerator VerificarUsuarioNormal() {
        
        PeticionVerificarUsuario peticion = new PeticionVerificarUsuario();
        peticion.user_email = emailVerificar.text;
        // Login sends the digest, matching what is kept in PlayerPrefs afterwards.
        peticion.password = Md5Sum(contraseñaVerificar.text);
        peticion.code = "towers";
        peticion.firebase_token = PlayerPrefs.GetString("token");

        string peticionJsonString = JsonConvert.SerializeObject(peticion);

        UTF8Encoding encoding = new UTF8Encoding();

        WWW verificarWWW = new WWW("https://games-api.example/webservice.php/verify-user", encoding.GetBytes(peticionJsonString));
        yield return verificarWWW;

        if(!string.IsNullOrEmpty(verificarWWW.error)) {

            Analytics.CustomEvent("Intento login normal fallido");

            panelError.SetActive(true);

            panelLogin.SetActive(true);
            panelInicio.SetActive(true);
            panelOpciones.SetActive(true);
            Debug.LogError("Hay algún error al verificar usuario. Error: " + verificarWWW.error);
            emailVerificar.image.sprite = campoErroneo;
            contraseñaVerificar.image.sprite = campoErroneo;
        } else if(verificarWWW.text.Contains("ERROR")) {

            Analytics.CustomEvent("Intento login normal fallido");

            Debug.LogError("Hay algún error al verificar usuario. Error: " + verificarWWW.text);
            panelLogin.SetActive(true);
            emailVerificar.image.sprite = campoErroneo;
            contraseñaVerificar.image.sprite = campoErroneo;
            panelInicio.SetActive(true);
            panelOpciones.SetActive(true);
        } else if(verificarWWW.text.Contains("SUCCESS")) {

            Analytics.CustomEvent("Intento login normal satisfactorio");

            Debug.Log("Usuario verificado");

            RespuestaVerificarUsuario respuestaVerificarUsuario = JsonConvert.DeserializeObject<RespuestaVerificarUsuario>(verificarWWW.text);

            //Guardar los datos de sesión en los playerPrefs
            PlayerPrefs.SetString("email", respuestaVerificarUsuario.data.email);
            PlayerPrefs.SetString("nombre", respuestaVerificarUsuario.data.name);
            PlayerPrefs.SetString("id", respuestaVerificarUsuario.data.id);
            PlayerPrefs.SetString("password", Md5Sum(contraseñaVerificar.text));

            //Una vez se ha logueado, hacer acceso de logueo
            StartCoroutine(AccesoUsuario());
        }
    }

    /// <summary>
    /// Este método se encarga de realizar el acceso del usuario una vez
    /// </summary>
    /// <returns>IEnumerator</returns>
    IEnumerator AccesoUsuario() {

        RegistrarAccesoUsuario peticion = new RegistrarAccesoUsuario();
        peticion.user_email = PlayerPrefs.GetString("email");
        peticion.password = PlayerPrefs.GetString("password"); //Se pone directamente desde playerPrefs porque ahí ya está guardada en md5
        peticion.code = "towers";

        string peticionJsonString = JsonConvert.SerializeObject(peticion);

        UTF8Encoding encoding = new UTF8Encoding();

        WWW accesoWWW = new WWW("https://games-api.example/webservice.php/log-user-access", encoding.GetBytes(peticionJsonString));
        yield return accesoWWW;

        // A transport error shows the error panel, and every failure restores the login screen so
        // the user can retry.
        if(!string.IsNullOrEmpty(accesoWWW.error)) {
            panelError.SetActive(true);

            Debug.LogError("Hay algún error al verificar el acceso del usuario. Error: " + accesoWWW.error);
            panelLogin.SetActive(true);
            panelInicio.SetActive(true);
            panelOpciones.SetActive(true);
        } else if(accesoWWW.text.Contains("ERROR")) {

            Debug.LogError("Hay algún error al verificar el acceso del usuario. Error: " + accesoWWW.text);
            panelLogin.SetActive(true);
            panelInicio.SetActive(true);
            panelOpciones.SetActive(true);
        } else if(accesoWWW.text.Contains("SUCCESS")) {

            // These two flags record which login path owns the saved session.
            PlayerPrefs.SetInt("normal", 1);
            PlayerPrefs.SetInt("facebook", 0);
            // In the ranking scene a successful login goes straight to RankingFinal instead of
            // restoring the menu.
            if(!esRanking) {
                opciones.SetActive(false);
                opcionesBueno.SetActive(true);
                panelInicio.SetActive(true);
                AdmobManager.manager.MostrarBanner();
            } else {
                SceneManager.LoadScene("RankingFinal");
            }

        }
    }

    /// <summary>
    /// Este método se encarga de devolver el md5 correspondiente del string recibido por parámetro
    /// </summary>
    /// <param name="strToEncrypt">String qué se recibe para convertirlo a md5</param>
    /// <returns>Devolverá el string md5 del texto pasado por parámetro</returns>
    string Md5Sum(string strToEncrypt) {
        // Hashes the UTF-8 bytes of the text. Example: any input gives 16 hash bytes written as 32
        // lowercase hex characters.
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hashed bytes to a string (base 16)
        string hashString = "";

        for(int i = 0; i < hashBytes.Length; i++) {
            // PadLeft keeps each byte at two digits: 10 becomes "0a", not "a".
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }
}

//Clases para la serialización de las peticiones para la serialización en Json
public class PeticionVerificarUsuario {

    /// <summary>
    /// Field names are the JSON keys sent to the server, so renaming one changes the request.
    /// </summary>
    public string user_email;
    public string password;
    public string code;
    public string firebase_token;
}

public class RespuestaVerificarUsuario {
    
    public string code;
    public DatosRespuestaVerificarUsuario data;
}

public class DatosRespuestaVerificarUsuario {
    /// <summary>
    /// Filled by Newtonsoft from the reply's data object, matched by field name.
    /// </summary>
    public string id;
    public string name;
    public string email;
    public string icon;
}

public class PeticionCrearUsuario {

    public string email;
    public string name;
    public string password;
    public string icon;
    public string code;
    public string firebase_token;
}

public class RespuestaCrearUsuario {

    public string code;
    public DatosRespuestaCrearUsuario data;
}

public class DatosRespuestaCrearUsuario {

    public string id;
}

/// <summary>
/// Body for log-user-access, shared by both login paths; password carries whatever the caller
/// saved.
/// </summary>
public class RegistrarAccesoUsuario {

    public string user_email;
    public string password;
    public string code;
}
