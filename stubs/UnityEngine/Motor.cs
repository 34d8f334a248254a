// Stand-in for the Unity engine's player loop: it is not Unity. The host (the example) registers a
// builder for each scene, loads the first one and runs the frames, 60 a second; each frame calls
// Start, moves the 2D bodies, calls Update and resumes the coroutines, then loads a scene asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Motor
    {
        public const float paso = 1f / 60f;
        public static readonly List<GameObject> objetos = new List<GameObject>();
        public static readonly Dictionary<string, Action> escenas = new Dictionary<string, Action>();
        public static string escena;
        internal static string escenaPendiente;

        public static void Fotograma()
        {
            Time.time += paso * Time.timeScale;
            Time.realtimeSinceStartup += paso;
            foreach (MonoBehaviour m in Scripts())
                if (!m.iniciado && Vivo(m))
                {
                    m.iniciado = true;
                    m.Llamar("Start");
                }
            if (Time.timeScale != 0)
                Fisica.Paso(paso * Time.timeScale);
            foreach (MonoBehaviour m in Scripts())
                if (m.iniciado && Vivo(m))
                    m.Llamar("Update");
            foreach (MonoBehaviour m in Scripts())
                foreach (IEnumerator corrutina in m.corrutinas.ToList())
                    if (Vivo(m) && !Avanzar(corrutina))
                        m.corrutinas.Remove(corrutina);
            if (escenaPendiente != null)
                Cargar(escenaPendiente);
        }

        // Como en Unity, al cargar una escena se destruye todo lo que no se conserva con DontDestroyOnLoad.
        public static void Cargar(string nombre)
        {
            escenaPendiente = null;
            foreach (GameObject go in objetos.Where(o => o.transform.parent == null && !o.conservar).ToList())
                Object.Destroy(go);
            escena = nombre;
            escenas[nombre]();
        }

        // Un prefab no recibe fotogramas: solo sirve para copiarlo con Instantiate.
        public static GameObject Prefab(GameObject go)
        {
            foreach (GameObject o in Jerarquia(go))
            {
                o.prefab = true;
                objetos.Remove(o);
            }
            return go;
        }

        internal static IEnumerable<GameObject> Jerarquia(GameObject go)
        {
            return new[] { go }.Concat(go.transform.hijos.SelectMany(h => Jerarquia(h.gameObject)));
        }

        static List<MonoBehaviour> Scripts()
        {
            return objetos.Where(o => o.activeInHierarchy).SelectMany(o => o.componentes.OfType<MonoBehaviour>()).ToList();
        }

        static bool Vivo(MonoBehaviour m)
        {
            return m.enabled && m.gameObject.activeInHierarchy && m.gameObject.componentes.Contains(m);
        }

        internal static void Registrar(GameObject go)
        {
            foreach (GameObject o in Jerarquia(go))
                objetos.Add(o);
            Despertar(go);
        }

        internal static void Quitar(GameObject go)
        {
            foreach (GameObject o in Jerarquia(go).ToList())
            {
                o.destruido = true;
                objetos.Remove(o);
            }
        }

        // Awake se llama una vez, cuando el componente está en un objeto activo de la escena.
        internal static void Despertar(GameObject go)
        {
            foreach (GameObject o in Jerarquia(go).ToList())
                foreach (MonoBehaviour m in o.componentes.OfType<MonoBehaviour>().ToList())
                    if (!m.despierto && !o.prefab && o.activeInHierarchy)
                    {
                        m.despierto = true;
                        m.Llamar("Awake");
                    }
        }

        // Sigue la corrutina hasta su siguiente yield; lo que devuelva (un WWW ya respondido o null) se espera un fotograma.
        internal static bool Avanzar(IEnumerator corrutina)
        {
            try
            {
                return corrutina.MoveNext();
            }
            catch (Exception e)
            {
                Excepcion(e);
                return false;
            }
        }

        internal static void Excepcion(Exception e)
        {
            Console.WriteLine("[excepción] " + e.GetType().Name + ": " + e.Message);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Motor.escenaPendiente = sceneName;
        }
    }
}

// Tres scripts importan este espacio de nombres sin usar nada de él.
namespace UnityEngine.Events
{
}
