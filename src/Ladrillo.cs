using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Brick that slides sideways until released, then falls under physics and snaps onto a brick below
/// when nearly aligned.
/// </summary>
public class Ladrillo : MonoBehaviour {

    //Atributo manager con el que este suma puntos
    public SumadorPuntos sumadorPuntos;

    public List<Sprite> imagenes;
    public SpriteRenderer imagenBloque;
    public GameObject prefabParticulas;
    public AudioSource sonido;

    private bool caer;
    private bool direccion;
    private bool alinear;
    private bool sumar;
    private bool mover;

    public float velocidad = 0.03f;
    public float margenAlineado = 0.15f;
    
    void Start() {

        caer = false;
        alinear = true;
        sumar = true;
        mover = false;

        // The int overload excludes the upper bound, so lado is 0 or 1 and each starting direction
        // is equally likely.
        int lado = Random.Range(0, 2);

        if(lado == 0) {
            direccion = false;
        } else {
            direccion = true;
        }

        //Escoger color aleatorio
        int indiceImagen = Random.Range(0, imagenes.Count);
        // imagenes must not be empty; the index always falls in 0..Count-1.
        imagenBloque.sprite = imagenes[indiceImagen];
    }

    void Update() {
        // The step is per frame, not scaled by time, so the timeScale check is what freezes the
        // brick during a pause.
        if(!caer && Time.timeScale != 0 && mover) {
            MoverLadrillo();
        }
    }

    public void EmpezarMover() {
        mover = true;
    }

    public void SetVelocidad(float suma) {

        // Adds to the current speed; repeated calls accumulate.
        velocidad += suma;
    }

    private void MoverLadrillo() {

        //Comprobar dirección
        if(direccion == false) {
            //Si no ha llegado al limite derecha
            transform.position = new Vector2(transform.position.x + velocidad, transform.position.y);

            // Turns at x = ±1.9; the brick can pass the edge by up to one step before turning.
            if(transform.position.x >= 1.9f) {
                direccion = true;
            }
        } else {
            //Si no ha llegado al límite izquierda

            transform.position = new Vector2(transform.position.x - velocidad, transform.position.y);

            if(transform.position.x <= -1.9f) {
                direccion = false;
            }
        }
    }

    //Soltar el bloque que te tocá
    public void SoltarLadrillo() {
        caer = true;
        // Physics and collisions are only enabled on release.
        gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
        gameObject.GetComponent<Collider2D>().enabled = true;
    }

    public void OnCollisionEnter2D(Collision2D other) {

        //Verificar si ha chocado con otro ladrillo para alinearlo con él
        if(alinear) {
            // Only the first contact is handled, so later bumps neither replay the sound nor
            // realign.
            alinear = false;

            sonido.Play();

            if(other.gameObject.tag == "ladrillo") {

                //Verificar si la distancia entre ambos bloques es pequeña para poder alinearlos
                float distancia = other.transform.position.x - this.transform.position.x;

                if(distancia < 0) {
                    distancia = -distancia;
                }

                // Example: with a 0.15 margin, bricks at x 0.1 and 0.2 are 0.1 apart and snap
                // together.
                if(distancia < margenAlineado) {
                    Debug.Log("alineado");
                    //alinear
                    transform.position = new Vector3(other.transform.position.x, transform.position.y, transform.position.z);

                    //Crear particulas
                    GameObject particulas = Instantiate(prefabParticulas, this.transform);
                    // Particles are parented to the brick and placed 0.6 below its centre.
                    particulas.transform.position = new Vector3(transform.position.x, transform.position.y - 0.6f, transform.position.z);
                }
            }
        }
    }

    /// <summary>
    /// Este método se encarga de asignarle el manager a cada ladrillo
    /// </summary>
    /// <param name="manager">ManagerJuego que contiene algunas variables para identificar su posición y por lo tanto luego poder sumarlo</param>
    public void AsignarManager(ManagerJuego manager) {
        sumadorPuntos.managerJuego = manager;
    }
}
