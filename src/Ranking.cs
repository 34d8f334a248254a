/*
 * Shows a leaderboard from one of two sources. The general ranking is a chain of two JSON POSTs.
 * First the stored best score is uploaded, which returns the player's id, position and score. Then
 * the top list is downloaded, and if the player is not in it, the last row becomes the player's
 * own. The friends ranking comes from the Facebook Graph API and is open only to Facebook users.
 * Both paths fill the static ArrayPuntuaciones list, which RellenarRanking writes into three text
 * columns.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Facebook.Unity;
using Facebook.MiniJSON;
using System;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;

public class Ranking : MonoBehaviour
{
    // Description:
    // Obtiene el ranking de los 10 primeros puesto del juego e imprime los datos por pantalla

    [Header("Descarga del ranking")]
    public Text posicion;
    public Text nombre;
    public Text puntuacion;

    /// <summary>
    /// Parsed upload reply, set to null when the service answers ERROR.
    /// </summary>
    private RespuestaTopRanking respuestaTopRanking;
    private RespuestaSubirPuntuacion respuestaSubirPuntuacion;

    /// <summary>
    /// Filled from the upload reply. CrearRankingDescarga matches top-list rows by this id and
    /// falls back to jugador when the player is missing.
    /// </summary>
    private string idJugador;
    private UsuarioRanking jugador;

    [Header("Interfaz")]
    public GameObject carga;
    public Button flechaDerecha;
    public GameObject panelError;
    public Button flechaIzquierda;
    public Sprite botonSeleccionado;
    public Sprite botonNegro;
    /// <summary>
    /// One highlight per row, in display order. A top-list entry's index selects its highlight, so
    /// the list needs at least as many entries as rows returned.
    /// </summary>
    public List<GameObject> listaRemarcados;

    // Use this for initialization
    void Start()
    {
        Analytics.CustomEvent("Visualización de ranking");
        StartCoroutine(SubirPuntuacionRanking());
        // Without a Facebook login the friends button is disabled, leaving only the general
        // ranking.
        if (PlayerPrefs.GetInt("facebook") == 0)
        {
            flechaDerecha.interactable = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Reselects the general tab and reruns the whole upload-then-download chain rather than
    /// reusing the last list.
    /// </summary>
    public void BotonGeneral()
    {
        carga.SetActive(true);
        flechaDerecha.image.sprite = botonNegro;
        flechaIzquierda.image.sprite = botonSeleccionado;
        StartCoroutine(SubirPuntuacionRanking());
    }

    public void BotonAmigos()
    {
        carga.SetActive(true);
        flechaDerecha.image.sprite = botonSeleccionado;
        flechaIzquierda.image.sprite = botonNegro;
        // Highlights are cleared because the friends list marks no row.
        foreach (GameObject objeto in listaRemarcados)
        {
            objeto.SetActive(false);
        }
        PedirRankingFacebook();
    }

    // subirPuntuacionRanking y descargarRankingGeneral están conectados en cadena
    private IEnumerator SubirPuntuacionRanking()
    {
        PeticionSubirRanking subirPuntuacion = new PeticionSubirRanking();
        subirPuntuacion.user_email = PlayerPrefs.GetString("email");
        subirPuntuacion.password = PlayerPrefs.GetString("password");
        subirPuntuacion.game_id = "4";
        // All request fields are strings, so the best score is converted; an unset maxScore
        // uploads "0".
        subirPuntuacion.score = PlayerPrefs.GetInt("maxScore").ToString();
        string requestJsonString = JsonConvert.SerializeObject(subirPuntuacion);

        // Crear un request del tipo POST https://msdn.microsoft.com/es-es/library/system.text.utf8encoding(v=vs.110).aspx
        UTF8Encoding encoding = new UTF8Encoding();
        // A WWW with a body is sent as POST. The coroutine resumes once the reply or a transport
        // error arrives.
        WWW subirPuntuacionWWW = new WWW("https://api.example/webservice.php/mole-game-upload-score", encoding.GetBytes(requestJsonString));
        yield return subirPuntuacionWWW;

        if (!string.IsNullOrEmpty(subirPuntuacionWWW.error))
        {
            Debug.LogError("Hay algún error al crear usuario. Error: " + subirPuntuacionWWW.error);
            panelError.SetActive(true);
        }
        else
        {
            // The reply is classified by substring. A body containing ERROR shows the error panel,
            // and one containing SUCCESS is parsed. Any other body changes nothing and starts no
            // download.
            if (subirPuntuacionWWW.text.Contains("ERROR"))
            {
                Debug.Log("Error al subir la puntuación. Asegurate de poner los campos con valores adecuados.");
                respuestaSubirPuntuacion = null;
                panelError.SetActive(true);
            }
            else if (subirPuntuacionWWW.text.Contains("SUCCESS"))
            {
                Debug.Log("Ranking subido!");
                respuestaSubirPuntuacion = JsonConvert.DeserializeObject<RespuestaSubirPuntuacion>(subirPuntuacionWWW.text);

                idJugador = respuestaSubirPuntuacion.data.user_id;
                // The player's own row combines the locally stored name with the position and
                // score returned by the server.
                jugador = new UsuarioRanking(respuestaSubirPuntuacion.data.position, PlayerPrefs.GetString("nombre"), respuestaSubirPuntuacion.data.user_score);
                // The download is started only from here, so the general ranking is never fetched
                // after a failed upload.
                StartCoroutine(DescargarRankingGeneral());
            }
        }
    }

    private IEnumerator DescargarRankingGeneral()
    {
        PeticionTopRanking ranking = new PeticionTopRanking();
        ranking.user_email = PlayerPrefs.GetString("email");
        ranking.game_id = "4";
        ranking.password = PlayerPrefs.GetString("password");
        ranking.top_ranking = "true";
        string peticionJsonString = JsonConvert.SerializeObject(ranking);

        UTF8Encoding encoding = new UTF8Encoding();
        WWW topRankingWWW = new WWW("https://api.example/webservice.php/mole-game-ranking", encoding.GetBytes(peticionJsonString));
        yield return topRankingWWW;

        if (!string.IsNullOrEmpty(topRankingWWW.error))
        {
            panelError.SetActive(true);
            Debug.LogError("Hay algún error al descargar el ranking. Error: " + topRankingWWW.error);
        }
        else
        {
            // Success and an empty list are matched as exact text, so "code":"SUCCESS" and
            // "data":[] must appear without spaces around the colon.
            if (topRankingWWW.text.Contains("\"code\":\"SUCCESS\""))
            {
                if (!topRankingWWW.text.Contains("\"data\":[]"))
                {
                    respuestaTopRanking = JsonConvert.DeserializeObject<RespuestaTopRanking>(topRankingWWW.text);
                    CrearRankingVacioDescarga();
                    CrearRankingDescarga();
                }
                else
                {
                    // An empty data array shows a single "no scores yet" row at position 0.
                    CrearRankingVacioDescarga();
                }
                RellenarRanking();
            }
            else
            {
                Debug.Log("Error al descargar el ranking");
                panelError.SetActive(true);
            }
        }
    }

    public void PedirRankingFacebook()
    {
        if (PlayerPrefs.GetInt("facebook") == 1)
        {
            // Requests the app's scores with each entry's user, and the reply arrives later in
            // ScoresCallback. For a player not signed in through Facebook nothing is requested, so
            // the loading indicator turned on by BotonAmigos stays visible.
            FB.API("/app/scores?fields=score,user.limit(10)", HttpMethod.GET, ScoresCallback);
        }
    }

    private void ScoresCallback(IGraphResult result)
    {
        // A Graph error shows the error panel and leaves the previous list untouched.
        if (result.Error != null)
        {
            panelError.SetActive(true);
            return;
        }
        ArrayPuntuaciones.usuariosMostrar.Clear();
        // MiniJSON returns nested dictionaries and lists. Each entry's user object supplies the
        // name, and the score becomes a string by concatenation.
        Dictionary<string, object> responseObject = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
        List<object> dataArray = (List<object>)responseObject["data"];
        // Rows are numbered 1, 2, 3 and so on in the order the API returns them.
        int i = 1;
        foreach (object scoreEntry in dataArray)
        {
            Dictionary<string, object> entry = scoreEntry as Dictionary<string, object>;
            Dictionary<string, object> user = entry["user"] as Dictionary<string, object>;
            ArrayPuntuaciones.usuariosMostrar.Add(new UsuarioRanking(i, "" + user["name"], "" + entry["score"]));

            i++;
        }
        RellenarRanking();
    }

    private void CrearRankingDescarga()
    {
        ArrayPuntuaciones.usuariosMostrar.Clear();
        bool jugadorEncontradoEnArray = false;
        int numListaRemarcados = 0;
        // Each top-list entry becomes a row. numListaRemarcados counts rows, so the player's
        // highlight has the same index as the player's row.
        foreach (PuntuacionTopDatosRespuesta datoPuntuacion in respuestaTopRanking.data.scores)
        {
            ArrayPuntuaciones.usuariosMostrar.Add(new UsuarioRanking(datoPuntuacion.position, datoPuntuacion.user.name, datoPuntuacion.score));
            if (datoPuntuacion.user.id == idJugador)
            {
                jugadorEncontradoEnArray = true;
                listaRemarcados[numListaRemarcados].SetActive(true);
            }
            numListaRemarcados++;
        }
        // When the player is absent, the last row is replaced by the player's own entry and the
        // last highlight is lit. With ten rows and the player at position 25, rows 1 to 9 stay and
        // the tenth row shows position 25.
        if (jugadorEncontradoEnArray == false)
        {
            ArrayPuntuaciones.usuariosMostrar.RemoveAt(ArrayPuntuaciones.usuariosMostrar.Count - 1);
            ArrayPuntuaciones.usuariosMostrar.Add(jugador);
            listaRemarcados[listaRemarcados.Count - 1].SetActive(true);
        }
    }

    private void CrearRankingVacioDescarga()
    {
        // Placeholder shown when the service has no scores: one row with position 0 and score "0".
        ArrayPuntuaciones.usuariosMostrar.Clear();
        ArrayPuntuaciones.usuariosMostrar.Add(new UsuarioRanking(0, "No hay puntuaciones aún.", "0"));
    }

    private void RellenarRanking()
    {
        // The three columns are rebuilt from empty with one line per row, so the nth line of each
        // column belongs to the same entry.
        posicion.text = string.Empty;
        nombre.text = string.Empty;
        puntuacion.text = string.Empty;
        foreach (UsuarioRanking usuario in ArrayPuntuaciones.usuariosMostrar)
        {
            posicion.text = posicion.text + usuario.posicion + "\n";
        }
        foreach (UsuarioRanking usuario in ArrayPuntuaciones.usuariosMostrar)
        {
            // Names over 12 characters are cut to 12 plus "...", so a 15-character name still
            // shows as 15 characters (12 + 3). The cut name is written back into the shared entry.
            if (usuario.nombre.Length > 12)
            {
                usuario.nombre = usuario.nombre.Substring(0, 12) + "...";
            }
            nombre.text = nombre.text + usuario.nombre + "\n";
        }
        foreach (UsuarioRanking usuario in ArrayPuntuaciones.usuariosMostrar)
        {
            puntuacion.text = puntuacion.text + usuario.puntuacion + "\n";
        }
        // The loading indicator is hidden only here, after a list has been written.
        carga.SetActive(false);
    }

}

/// <summary>
/// One leaderboard row. Scores from both sources are stored as text.
/// </summary>
public class UsuarioRanking
{
    public int posicion;
    public string nombre;
    public string puntuacion;

    public UsuarioRanking(int posicion, string nombre, string puntuacion)
    {
        this.posicion = posicion;
        this.nombre = nombre;
        this.puntuacion = puntuacion;
    }
}

/// <summary>
/// Static list shared by every Ranking instance and kept for the life of the app. Each builder
/// clears it before adding rows.
/// </summary>
public class ArrayPuntuaciones
{
    public static List<UsuarioRanking> usuariosMostrar = new List<UsuarioRanking>();
}

/// <summary>
/// Request and reply shapes for Newtonsoft.Json: the field names are the JSON keys, and reply keys
/// with no matching field are ignored.
/// </summary>
public class PeticionTopRanking
{
    public string user_email;
    public string password;
    public string game_id;
    /// <summary>
    /// Sent as the string "true", not as a JSON boolean.
    /// </summary>
    public string top_ranking;
}

public class RespuestaTopRanking
{
    public string code;
    public DatosRespuestaTopRanking data;
}

public class DatosRespuestaTopRanking
{
    public List<PuntuacionTopDatosRespuesta> scores;
}

public class PuntuacionTopDatosRespuesta
{
    /// <summary>
    /// The position is numeric while the score is text, matching how CrearRankingDescarga copies
    /// them into UsuarioRanking.
    /// </summary>
    public int position;
    public string score;
    public UsuariosTopDatosRespuesta user;
}

public class UsuariosTopDatosRespuesta
{
    /// <summary>
    /// Compared with idJugador to find the player in the top list.
    /// </summary>
    public string id;
    public string name;
    public string icon;
}

public class PeticionSubirRanking
{
    public string user_email;
    public string password;
    public string game_id;
    public string score;
}

/// <summary>
/// Reply to the score upload. Ranking reads only data.position, user_score and user_id.
/// </summary>
public class RespuestaSubirPuntuacion
{
    public string code;
    public DatosRespuestaSubirPuntuacion data;
}

public class DatosRespuestaSubirPuntuacion
{
    // Posición del jugador
    public int position;

    // Puntuación del jugador
    public string user_score;

    // ID del jugador
    public string user_id;

    // Lista de puntuaciones que están por encima del jugador
    public List<DatosRespuestaPuntuacion> scores_above;

    // Lista de puntuaciones que están por debajo del jugador
    public List<DatosRespuestaPuntuacion> scores_below;
}

public class DatosRespuestaPuntuacion
{
    public int position;
    public string score;
    public DatosRespuestaPuntuacionUsuarios user;
}

public class DatosRespuestaPuntuacionUsuarios
{
    public string id;
    public string name;
    public string icon;
}
