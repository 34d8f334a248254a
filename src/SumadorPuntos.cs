using UnityEngine;

public class SumadorPuntos : MonoBehaviour {


    /*SumadorPuntos
     * El script calcula el número de plantas del rascacielos
     */

    public ManagerJuego managerJuego;
    /// <summary>
    /// Each trigger counts once; later bricks touching it add no floors.
    /// </summary>
    bool sumar;

	// Use this for initialization
	 
	void Start () {
        sumar = true;
	}
    
	// Update is called once per frame
	
	void Update () {
        
	}

    public void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "ladrillo" && sumar == true)
        {
            sumar = false;
            managerJuego.SumarPiso();
        }
    }
}
