using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using UnityEngine.Analytics;

/// <summary>
/// Uploads the stored best score and shows the slice of the ranking returned around the player. If
/// Facebook is linked, it also posts the score there.
/// </summary>
public class RankingFinal : MonoBehaviour {

    /// <summary>
    /// Posición del jugador en el ranking.
    /// </summary>
    [Header("Descarga del ranking")]
    public Text posicion;

    /// <summary>
    /// Nombre del jugador dentro del ranking.
    /// </summary>
    public Text nombre;

    /// <summary>
    /// Puntuación del jugador en el ranking.
    /// </summary>
    public Text puntuacion;

    /// <summary>
    /// Referencia al panel que pide al usuario una puntuación de Facebook.
    /// </summary>
    public GameObject panelFacebook;

    /// <summary>
    /// Referencia al panel de aviso de error inesperado en la petición.
    /// </summary>
    public GameObject panelError;

    /// <summary>
    /// Referencia al panel de carga de datos.
    /// </summary>
    public GameObject carga;

    /// <summary>
    /// Referencia a la lista de objetos que se marcan en la lista de ranking.
    /// </summary>
    public List<GameObject> listaRemarcados;

    /// <summary>
    /// Referencia al objeto que guarda la respuesta a la petición de subir puntuación al ranking.
    /// </summary>
    private RespuestaSubirPuntuacion respuestaSubirPuntuacion;

    /// <summary>
    /// Deletado utilizado en la subida de datos al ranking.
    /// </summary>
    private static FacebookDelegate<IGraphResult> delegadoPuntuacion;

    /// <summary>
    /// Función de Unity utilizada en el comienzo del script.
    /// - Llama a la función que descarga el ranking y lo muestra.
    /// - Crea un evento de visualización del ranking en Unity Analytics.
    /// </summary>
    void Start () {
        Analytics.CustomEvent("Visualización de ranking");
        // The upload runs on start and again from BotonContinuar; each run rebuilds the shown list
        // from scratch.
        StartCoroutine(SubirPuntuacionRanking());
	}
	
	/// <summary>
    /// Función de Unity executada a cada frame del juego.
    /// </summary>
	void Update () {
	
	}

    /// <summary>
    /// Función que se ejecuta en el evento de clic del botón de continuar.
    /// - Lanza la corrutina que descargará las puntuaciones.
    /// </summary>
    public void BotonContinuar()
    {
        StartCoroutine(SubirPuntuacionRanking());
    }

    /// <summary>
    /// Corrutina para subir la puntuación en el ranking web.
    /// </summary>
    /// <returns>Retorna un objeto enumerador.</returns>
    private IEnumerator SubirPuntuacionRanking()
    {
        //Creamos el JSON de peticón que quieres.
        PeticionSubirRanking peticionSubirRanking = new PeticionSubirRanking();
        peticionSubirRanking.user_email = PlayerPrefs.GetString("email");
        peticionSubirRanking.password = PlayerPrefs.GetString("password");
        peticionSubirRanking.game_id = "4";
        // This sends the stored best score, not the last one played. An absent key reads as 0.
        peticionSubirRanking.score = PlayerPrefs.GetInt("maxScore").ToString();
        string requestJsonString = JsonConvert.SerializeObject(peticionSubirRanking);

        //Creamos la variable UTF-8 con el json de l apetición.
        UTF8Encoding encoding = new UTF8Encoding();

        //Hacemos la petición
        WWW subirPuntuacionWWW = new WWW("https://scores.example/webservice.php/mole-game-upload-score", encoding.GetBytes(requestJsonString));

        //Espera a obtener respuesta
        yield return subirPuntuacionWWW;

        //Realiza las acciones dependiendo de la respuesta.
        if (!string.IsNullOrEmpty(subirPuntuacionWWW.error))
        {
            Debug.LogError("Hay algún error al crear usuario. Error: " + subirPuntuacionWWW.error);
            panelError.SetActive(true);
        }
        else
        {
            // ERROR is checked before SUCCESS, so it wins if both appear. A body with neither
            // marker shows nothing and leaves the loading panel up.
            if (subirPuntuacionWWW.text.Contains("ERROR"))
            {
                Debug.Log("Error al subir la puntuación. Asegurate de poner los campos con valores adecuados.");
                // Drops any response kept from an earlier run.
                respuestaSubirPuntuacion = null;
                panelError.SetActive(true);
            }
            else
            {
                if (subirPuntuacionWWW.text.Contains("SUCCESS"))
                {
                    // The list must be built by CrearRankingSubida before RellenarRanking reads
                    // it.
                    Debug.Log("Ranking subido!");

                    //Deserializamos el objeto en JSON para manejar los datos desde la Aplicación
                    respuestaSubirPuntuacion = JsonConvert.DeserializeObject<RespuestaSubirPuntuacion>(subirPuntuacionWWW.text);

                    //Llamamos a la función para crear el ranking de puntuaciones de posiciones
                    CrearRankingSubida();

                    //Rellenamos el ranking con los datos creados
                    RellenarRanking();

                    //Si el usuario ha dado de alta una cuenta de Facebook y acepta enviar la puntuación enviamos los datos a Face.
                    if (PlayerPrefs.GetInt("facebook") == 1)
                    {
                        // Without publish_actions nothing is posted here. The panel offers
                        // LogInFace instead, and its callback posts the score.
                        if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
                        {
                            // This posts the user_score returned by the server, not the local
                            // maxScore.
                            var scoreData = new Dictionary<string, string>() { { "score", respuestaSubirPuntuacion.data.user_score } };
                            FB.API("/me/scores", HttpMethod.POST, delegate (IGraphResult result)
                            {
                                Debug.Log("score submit result" + result);
                            }, scoreData);
                        }
                        else
                        {
                            panelFacebook.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Función que se ejecuta desde el evento de OnClick del botón que pide al usuario conectarse a Facebook.
    /// - Llama a la función de conexión con Facebook.
    /// </summary>
    public void LogInFace()
    {
        // Only publish permission is requested; posting happens in FacebookCallback once login
        // returns.
        var perms = new List<string>() { "publish_actions" };
        FB.LogInWithPublishPermissions(perms, FacebookCallback);
    }

    /// <summary>
    /// Función de Callback en caso de aceptar enviar el post a Facebook.
    /// - Envía los datos a la API de Facebook
    /// </summary>
    /// <param name="result">Resultado de la operación</param>
    private void FacebookCallback(ILoginResult result)
    {
        // A login error skips posting silently. This reads respuestaSubirPuntuacion, so it assumes
        // a successful upload came first.
        if (result.Error == null)
        {
            var scoreData = new Dictionary<string, string>() { { "score", respuestaSubirPuntuacion.data.user_score } };
            FB.API("/me/scores", HttpMethod.POST, delegate (IGraphResult resultado)
            {
                Debug.Log("score submit result" + resultado);
            }, scoreData);
        }
    }

    /// <summary>
    /// Función para actualizar el texto que contiene las puntuaciones del ranking.
    /// </summary>
    private void RellenarRanking()
    {
        // The texts are cleared first because the loops below append, and the method runs again on
        // every retry.
        posicion.text = string.Empty;
        nombre.text = string.Empty;
        puntuacion.text = string.Empty;

        // There are three parallel columns, one line per user, filled in the same order so the
        // rows line up.
        foreach (UsuarioRanking usuario in ArrayPuntuaciones.usuariosMostrar)
        {
            posicion.text += usuario.posicion + "\n";
        }
        foreach (UsuarioRanking usuario in ArrayPuntuaciones.usuariosMostrar)
        {
            // A 20-character name becomes its first 12 characters plus "...", 15 in all. The
            // shortened name is also stored back into the list entry.
            if (usuario.nombre.Length > 12)
            {
                usuario.nombre = usuario.nombre.Substring(0, 12) + "...";
            }
            nombre.text += usuario.nombre + "\n";
        }
        foreach (UsuarioRanking usuario in ArrayPuntuaciones.usuariosMostrar)
        {
            puntuacion.text += usuario.puntuacion + "\n";
        }
        // The loading panel is hidden only here, so it stays visible after any failed upload.
        carga.SetActive(false);
    }

    /// <summary>
    /// Función para crear el ranking según el resultado devuelto por la web.
    /// </summary>
    private void CrearRankingSubida()
    {
        //Limpiamos el array
        ArrayPuntuaciones.usuariosMostrar.Clear();

        // The list runs scores above, then the player's row, then scores below. The player's name
        // comes from PlayerPrefs, not the server. The highlighted entry index equals the count
        // above, e.g. 3 above highlights entry 3, so listaRemarcados needs one more entry than the
        // largest count above.
        if (respuestaSubirPuntuacion.data.scores_above.Count != 0)
        {
            foreach (DatosRespuestaPuntuacion datoPuntuacion in respuestaSubirPuntuacion.data.scores_above)
            {
                //Añadimos la puntuación superior actual.
                ArrayPuntuaciones.usuariosMostrar.Add(new UsuarioRanking(datoPuntuacion.position, datoPuntuacion.user.name, datoPuntuacion.score));
            }
        }

        //Estableemos el panel de remarcado
        listaRemarcados[respuestaSubirPuntuacion.data.scores_above.Count].SetActive(true);

        //Añadimos el nombre del usuario y la puntuación.
        ArrayPuntuaciones.usuariosMostrar.Add(new UsuarioRanking(respuestaSubirPuntuacion.data.position, PlayerPrefs.GetString("nombre"), respuestaSubirPuntuacion.data.user_score));

        // Scores below go after the player's own row; an empty list adds nothing.
        if (respuestaSubirPuntuacion.data.scores_below.Count != 0)
        {
            foreach (DatosRespuestaPuntuacion datoPuntuacion in respuestaSubirPuntuacion.data.scores_below)
            {
                //Añadimos la puntuación inferior actual.
                ArrayPuntuaciones.usuariosMostrar.Add(new UsuarioRanking(datoPuntuacion.position, datoPuntuacion.user.name, datoPuntuacion.score));
            }
        }
    }
}
