/*
 * While Escape, which is the Android back button, is held, the app's activity is sent to the
 * background through moveTaskToBack instead of being closed.
 */
using UnityEngine;

public class MinimizarApp : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call<bool>("moveTaskToBack", true);

        }

    }
}
