using UnityEngine;
using Firebase.Messaging;

/// <summary>
/// Single instance kept across scene loads: the first copy becomes the shared manager, and any
/// later copy destroys its own game object.
/// </summary>
public class FirebaseManager : MonoBehaviour {

    public static FirebaseManager manager;
    private string tokenUsuario;

    // Use this for initialization
    void Awake() {

        //Comprobar si es nulo
        if(manager == null) {
            DontDestroyOnLoad(gameObject);
            manager = this;
        } else if(manager != this) {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// This method will start the firebase manager, receiving the token and messages
    /// </summary>
    void Start() {
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
    }

    /// <summary>
    /// This method will be called when a new token is generated and we will save it
    /// </summary>
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token) {
        Debug.Log("Recibido token de registro");

        tokenUsuario = token.Token;
        // Saved under "token" so the registration and login requests can read it back from
        // PlayerPrefs, also after a restart.
        PlayerPrefs.SetString("token", tokenUsuario);
    }

    /// <summary>
    /// This method will receive the messages of firebase and show them
    /// </summary>
    public void OnMessageReceived(object sender, MessageReceivedEventArgs e) {
        // Notification is null for data-only messages; the null-conditional keeps these logs from
        // throwing.
        Debug.Log("Titulo: " + e.Message.Notification?.Title);
        Debug.Log("Body: " + e.Message.Notification?.Body);
        Debug.Log("Tag: " + e.Message.Notification?.Tag);
        Debug.Log("Datos mensaje...");

        var data = e.Message.Data;

        foreach(var pair in data) {

            Debug.Log("Clave: " + pair.Key + "          Valor: " + pair.Value);
        }
    }

    /// <summary>
    /// This method will return the user token
    /// </summary>
    public string GetTokenUsuario() {
        // Null until OnTokenReceived has run in this session.
        return tokenUsuario;
    }
}
