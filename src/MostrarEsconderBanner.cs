using UnityEngine;

public class MostrarEsconderBanner : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void EsconderBanner()
    {
        AdmobManager.manager.EsconderBanner();
    }

    public void MostrarBanner()
    {
        AdmobManager.manager.MostrarBanner();
    }
}
