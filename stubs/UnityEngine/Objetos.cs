// Stand-in for the Unity engine (UnityEngine.dll): objects, components and the transform, written
// from what the game's scripts call. The host (Motor) runs their lifecycle; it is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike UnityEngine.Object, == is not overridden here, so an object after Destroy still
    /// compares unequal to null.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destruido;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static GameObject Instantiate(GameObject original, Transform parent = null)
        {
            var mapa = new Dictionary<Object, Object>();
            GameObject copia = Copiar(original, mapa);
            copia.name = original.name + "(Clone)";
            // Las referencias a objetos del prefab apuntan a sus copias; las de fuera se quedan.
            foreach (Component c in mapa.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo campo in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (campo.GetValue(c) is Object valor && mapa.TryGetValue(valor, out Object nuevo))
                            campo.SetValue(c, nuevo);
            // The copy keeps the original's world position, because the parent setter preserves
            // it. Unity's Instantiate(original, parent) places the original's local position
            // relative to the new parent instead.
            if (parent != null)
                copia.transform.parent = parent;
            Motor.Registrar(copia);
            return copia;
        }

        static GameObject Copiar(GameObject original, Dictionary<Object, Object> mapa)
        {
            var copia = new GameObject(original.name, false) { tag = original.tag, activo = original.activo };
            copia.transform.position = original.transform.position;
            mapa[original] = copia;
            mapa[original.transform] = copia.transform;
            foreach (Component c in original.componentes)
            {
                var nuevo = (Component)c.MemberwiseClone();
                nuevo.gameObject = copia;
                if (nuevo is MonoBehaviour m)
                {
                    m.despierto = m.iniciado = false;
                    m.corrutinas = new List<IEnumerator>();
                }
                copia.componentes.Add(nuevo);
                mapa[c] = nuevo;
            }
            foreach (Transform hijo in original.transform.hijos.ToList())
                Copiar(hijo.gameObject, mapa).transform.parent = copia.transform;
            return copia;
        }

        /// <summary>
        /// Removal happens at once and no OnDestroy is called, whereas Unity delays destruction
        /// until after the current Update loop and calls OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component c)
                c.gameObject.componentes.Remove(c);
            else if (obj is GameObject go)
            {
                go.transform.parent = null;
                Motor.Quitar(go);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).conservar = true;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> componentes = new List<Component>();
        internal bool activo = true;
        internal bool conservar;
        internal bool prefab;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool registrar)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            if (registrar)
                Motor.objetos.Add(this);
        }

        public bool activeSelf => activo;

        public bool activeInHierarchy => activo && !destruido && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activo = value;
            if (value)
                Motor.Despertar(this);
        }

        /// <summary>
        /// The Transform is not in the component list, so GetComponent&lt;Transform&gt;() gives
        /// null here, where Unity returns the transform.
        /// </summary>
        public T GetComponent<T>() where T : class
        {
            return componentes.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            componentes.Add(c);
            Motor.Despertar(this);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool despierto, iniciado;
        internal List<IEnumerator> corrutinas = new List<IEnumerator>();

        public void StartCoroutine(IEnumerator routine)
        {
            if (Motor.Avanzar(routine))
                corrutinas.Add(routine);
        }

        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)Llamar(methodName));
        }

        // Llama al método del script por su nombre, como hace Unity con Start, Update, los avisos de la física y los botones.
        public object Llamar(string metodo, params object[] argumentos)
        {
            MethodInfo m = GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                return m?.Invoke(this, argumentos);
            }
            catch (TargetInvocationException e)
            {
                Motor.Excepcion(e.InnerException);
                return null;
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        Vector3 local;
        Transform padre;
        internal readonly List<Transform> hijos = new List<Transform>();

        public Vector3 position
        {
            get => padre == null ? local : padre.position + local;
            set => local = padre == null ? value : value - padre.position;
        }

        // Como en Unity, cambiar de padre conserva la posición en el mundo.
        public Transform parent
        {
            get => padre;
            set
            {
                Vector3 actual = position;
                padre?.hijos.Remove(this);
                padre = value;
                padre?.hijos.Add(this);
                position = actual;
            }
        }

        public IEnumerator GetEnumerator() => hijos.ToList().GetEnumerator();
    }
}
