/*
 * Runs the brick-stacking game as a string-keyed state machine driven from Update. A three-second
 * countdown comes first. Then it loops: spawn a brick, lower it under the crane, wait for a tap to
 * release it, and raise the camera by one brick height. Only the newest seven bricks are kept in
 * listaBloques; older ones are destroyed, and lower ones lose their Rigidbody2D. Other scripts
 * steer the loop: SumarPiso adds to the score, Pausa and Reanudar gate Update, and EsperarVideo
 * and SegundaOportunidad hold the loop and restart it with an empty tower.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using System.Collections.Generic;


public class ManagerJuego : MonoBehaviour
{
    //CAMARA
    public GameObject camaraJuego;

    //SPAWNEO DE LADRILLOS Y LISTA
    public GameObject prefabLadrillo;
    /// <summary>
    /// The brick just spawned and its Ladrillo component. Bajar and Lanzar act on them until the
    /// next spawn replaces both.
    /// </summary>
    GameObject objetoLadrillo;
    Ladrillo ladrillo;
    /// <summary>
    /// Holds one of "inicio", "spawn", "bajar", "soltar", "moverCamara" or "esperar"; any other
    /// value makes Update do nothing.
    /// </summary>
    string estado;
    /// <summary>
    /// Floors scored so far, mirrored to PlayerPrefs "score" on every change.
    /// </summary>
    public int contadorLadrillos;
    public Transform posicionSpawn;
    public Transform posSpawnFinal;
    /// <summary>
    /// Moved to 2 units below the oldest kept brick each time a spawn finds seven bricks already
    /// kept, so it climbs with the tower.
    /// </summary>
    public GameObject colliderDerrota;

    //GRUA
    public Transform grua;
    public SpriteRenderer imagenGrua;
    public Sprite gruaAbierta;
    public Sprite gruaCerrada;

    //INTERFAZ
    public Text textoPuntos;
    public Text textoPuntosFinales;
    public Text textoCuenta;

    //MOVIMIENTO CAMARA
    float yObjetivoCamara;

    //LISTA
    List<GameObject> listaBloques;

    //VARIABLES PAUSA
    bool pausa;

    //VARIABLES INICIO
    float tiempoInicio;

    //VARIABLES VIDEO
    string estadoPrevio;

    //VARIABLES SEGUNDA OPORTUNIDAD
    public GameObject prefabResureccion;
    public Transform spawnResurección;

    //-------------------------------------------------------------------------------------------------------

    // Use this for initialization
    void Start()
    {
        estado = "inicio";
        contadorLadrillos = 0;
        // Resets the stored score at the start of each round, before any floor is counted.
        PlayerPrefs.SetInt("score", contadorLadrillos);
        listaBloques = new List<GameObject>();

        pausa = false;

        // Countdown origin: CuentaAtras measures elapsed time from this moment.
        tiempoInicio = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (!pausa)
        {
            // Every state except "inicio" and "esperar" refreshes the score labels first. "spawn"
            // lasts one frame. "bajar" and "moverCamara" last until their target is reached. Each
            // state switches to the next one itself.
            switch (estado)
            {
                case "inicio":
                    CuentaAtras();
                    break;
                case "spawn":
                    ActualizarInterfaz();
                    SpawnLadrillo();
                    break;
                case "bajar":
                    ActualizarInterfaz();
                    Bajar();
                    break;
                case "soltar":
                    ActualizarInterfaz();
                    MoverGrua();
                    Lanzar();
                    break;
                case "moverCamara":
                    ActualizarInterfaz();
                    MoverCamara();
                    break;
                case "esperar":
                    //espera a que aparezca el anuncio
                    break;
            }
        }
    }

    void CuentaAtras()
    {
        // Shows the remaining whole seconds by truncation. At 0.4 s elapsed, 3 - 0.4 = 2.6 shows
        // as 2; at 2.5 s, 0.5 shows as 0. Once no time is left, the text is pinned at 0.
        if (3 - (Time.time - tiempoInicio) <= 0)
            textoCuenta.text = "0";
        else
            textoCuenta.text = "" + (int)(3 - (Time.time - tiempoInicio));
        // After three seconds the countdown text is hidden and the first brick spawns on the next
        // frame.
        if (Time.time - tiempoInicio >= 3)
        {
            textoCuenta.gameObject.SetActive(false);
            estado = "spawn";
        }
    }

    void ActualizarInterfaz()
    {
        textoPuntos.text = "" + contadorLadrillos;
        textoPuntosFinales.text = "" + contadorLadrillos;
    }

    void Lanzar()
    {
        // Only a touch that begins this frame releases the brick, and only when it is not over a
        // UI element.
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                if (IsPointerOverUIObject() == false)
                {
                    ladrillo.SoltarLadrillo();
                    imagenGrua.sprite = gruaAbierta;
                    // The camera target is one brick height above the camera's current y, taken
                    // from the prefab's renderer bounds, so the view climbs one floor per release.
                    yObjetivoCamara = camaraJuego.transform.position.y + prefabLadrillo.GetComponent<Renderer>().bounds.size.y;
                    estado = "moverCamara";
                }
            }
        }
    }

    //NO TOCAR
    private bool IsPointerOverUIObject()
    {
        // Raycasts against all UI at the current pointer position and reports true if anything was
        // hit.
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
    //NO TOCAR

    void SpawnLadrillo()
    {
        objetoLadrillo = Instantiate(prefabLadrillo);
        objetoLadrillo.transform.position = posicionSpawn.position;
        // The crane sits 1.8 units above the new brick and shows its closed sprite while holding
        // it.
        grua.position = new Vector3(posicionSpawn.position.x, posicionSpawn.position.y + 1.8f, grua.position.z);
        imagenGrua.sprite = gruaCerrada;

        // This check runs before the add. With seven bricks already kept, the collider goes 2
        // units below the oldest one, which this same call then destroys.
        if (listaBloques.Count >= 7)
        {
            colliderDerrota.transform.position = new Vector2(listaBloques[0].transform.position.x, listaBloques[0].transform.position.y - 2f);
        }

        listaBloques.Add(objetoLadrillo);

        // After the add the list holds at most eight. At seven, the second brick loses its
        // Rigidbody2D. At eight, the second brick loses it too, and the oldest is removed and
        // destroyed. Trace: 6 kept + 1 = 7, strip [1]; next spawn 7 + 1 = 8, strip [1], drop [0],
        // leaving 7.
        if (listaBloques.Count >= 7)
        {
            if (listaBloques.Count == 8)
            {
                Destroy(listaBloques[1].GetComponent<Rigidbody2D>());
                GameObject ladrilloDestruir = listaBloques[0];
                listaBloques.Remove(ladrilloDestruir);
                Destroy(ladrilloDestruir);
            }
            else
            {
                Destroy(listaBloques[1].GetComponent<Rigidbody2D>());
            }
            
        }

        ladrillo = objetoLadrillo.GetComponent<Ladrillo>();
        // Integer division steps the speed every five floors: 12 floors gives 12 / 5 = 2, so 0.02.
        // The cap below stops growth at 0.07.
        float velocidad = (contadorLadrillos / 5) * 0.01f;
        if (velocidad > 0.07f)
        {
            velocidad = 0.07f;
        }
        ladrillo.SetVelocidad(velocidad);
        ladrillo.AsignarManager(this);
        estado = "bajar";
    }

    void Bajar()
    {
        // Lowers the newest brick 0.1 units per frame until it reaches posSpawnFinal. The crane
        // follows its x and drops by the same step. The rate is per frame, not per second.
        if(listaBloques[listaBloques.Count - 1].transform.position.y > posSpawnFinal.position.y)
        {
            listaBloques[listaBloques.Count - 1].transform.position = new Vector3(listaBloques[listaBloques.Count - 1].transform.position.x, listaBloques[listaBloques.Count - 1].transform.position.y - 0.1f, listaBloques[listaBloques.Count - 1].transform.position.z);
            grua.position = new Vector3(listaBloques[listaBloques.Count - 1].transform.position.x, grua.position.y - 0.1f, grua.position.z);
        }
        else
        {

            // Hands the brick over to its own movement, then waits for a tap in the "soltar"
            // state.
            ladrillo.EmpezarMover();
            estado = "soltar";
        }
    }

    void MoverGrua()
    {
        // Keeps the crane over the moving brick every frame, so the brick is released from under
        // the crane.
        grua.position = new Vector3(listaBloques[listaBloques.Count - 1].transform.position.x, grua.position.y, grua.position.z);
    }

    void MoverCamara()
    {
        // The camera rises 0.05 per frame and the crane 0.1, so the crane gains height relative to
        // the view until the target is reached and the next brick spawns.
        if (camaraJuego.transform.position.y < yObjetivoCamara)
        {
            camaraJuego.transform.position = new Vector3(camaraJuego.transform.position.x, camaraJuego.transform.position.y + 0.05f, camaraJuego.transform.position.z);
            grua.position = new Vector3(grua.position.x, grua.position.y + 0.1f, grua.position.z);
        }
        else
            estado = "spawn";
    }

    /// <summary>
    /// Pauses in two ways: the pausa flag stops the state machine, and a time scale of 0 stops
    /// physics and time-based motion. Volume is halved only from exactly 1, so a muted game stays
    /// at 0. This also lets Reanudar and the menu buttons recognise 0.5 as a pause.
    /// </summary>
    public void Pausa()
    {
        pausa = true;
        if (AudioListener.volume == 1)
        {
            AudioListener.volume = 0.5f;
        }
        Time.timeScale = 0f;
    }

    public void Reanudar()
    {
        pausa = false;
        if (AudioListener.volume == 0.5f)
        {
            AudioListener.volume = 1;
        }
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Called by SumadorPuntos when a brick enters its trigger. Each call adds one floor and writes
    /// the total to PlayerPrefs.
    /// </summary>
    public void SumarPiso()
    {
        contadorLadrillos = contadorLadrillos + 1;
        PlayerPrefs.SetInt("score", contadorLadrillos);
    }

    /// <summary>
    /// Parks the loop in "esperar", where Update does nothing, and keeps the interrupted state in
    /// estadoPrevio.
    /// </summary>
    public void EsperarVideo()
    {
        estadoPrevio = estado;
        estado = "esperar";
    }

    /// <summary>
    /// Restarts with no bricks, so the seven-brick window starts over from zero. contadorLadrillos
    /// is kept, so the score carries on. The resurrection object is moved to its spawn point and
    /// shown, and time scale is set back to 1 in case it was 0.
    /// </summary>
    public void SegundaOportunidad()
    {
        LimpiarBloques();
        prefabResureccion.transform.position = spawnResurección.position;
        prefabResureccion.SetActive(true);
        estado = "spawn";
        Time.timeScale = 1f;
        Debug.Log("Hecho");
    }

    public void LimpiarBloques()
    {
        // Walks backwards so that each removal does not shift the entries still to be visited.
        for (int i = listaBloques.Count - 1; i >= 0; i--)
        {
            GameObject ladrilloDestruir = listaBloques[i];
            listaBloques.Remove(ladrilloDestruir);
            Destroy(ladrilloDestruir);
        }
    }
}
