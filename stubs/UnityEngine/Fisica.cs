// Stand-in for Unity's 2D physics, plain: box colliders, no rotation, no toppling. Each frame in
// which time runs, a body that is not kinematic falls; it enters the triggers that its box crosses
// and comes to rest on the first solid box below it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        internal float velocidad;
        internal Collider2D apoyo;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 size;
        public bool isTrigger;
    }

    public class Collision2D
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;
    }

    static class Fisica
    {
        const float gravedad = 9.81f;
        /// <summary>
        /// A pair stays in this set for the rest of the run, so a box that leaves a trigger and
        /// crosses it again gets no second OnTriggerEnter2D, and OnTriggerExit2D is never sent;
        /// Unity calls enter on each new overlap.
        /// </summary>
        static readonly HashSet<(Collider2D, Collider2D)> dentro = new HashSet<(Collider2D, Collider2D)>();

        internal static void Paso(float dt)
        {
            List<Collider2D> colliders = Motor.objetos.Where(o => o.activeInHierarchy).SelectMany(o => o.componentes.OfType<Collider2D>()).ToList();
            foreach (Rigidbody2D cuerpo in Motor.objetos.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody2D>()).Where(c => c != null && !c.isKinematic).ToList())
            {
                Collider2D propio = cuerpo.GetComponent<Collider2D>();
                if (propio == null || !propio.enabled || !cuerpo.gameObject.activeInHierarchy)
                    continue;
                if (cuerpo.apoyo != null && colliders.Contains(cuerpo.apoyo) && cuerpo.apoyo.enabled)
                    continue;
                cuerpo.apoyo = null;
                List<GameObject> suyos = Motor.Jerarquia(cuerpo.gameObject).ToList();
                Vector3 pos = cuerpo.transform.position;
                float abajo = pos.y - propio.size.y / 2;
                cuerpo.velocidad -= gravedad * dt;
                float nuevoAbajo = abajo + cuerpo.velocidad * dt;
                foreach (Collider2D otro in colliders.Where(c => c.enabled && !c.isTrigger && !suyos.Contains(c.gameObject) && Solapa(propio, pos, c)))
                {
                    float arriba = otro.transform.position.y + otro.size.y / 2;
                    if (abajo >= arriba - 0.001f && nuevoAbajo < arriba)
                    {
                        nuevoAbajo = arriba;
                        cuerpo.apoyo = otro;
                    }
                }
                cuerpo.transform.position = new Vector3(pos.x, nuevoAbajo + propio.size.y / 2, pos.z);
                // Los triggers que la caja ha cruzado en este paso avisan una vez a los dos objetos.
                foreach (Collider2D otro in colliders.Where(c => c.enabled && c.isTrigger && !suyos.Contains(c.gameObject) && Solapa(propio, pos, c)))
                {
                    float centro = otro.transform.position.y;
                    if (nuevoAbajo <= centro + otro.size.y / 2 && abajo + propio.size.y >= centro - otro.size.y / 2 && dentro.Add((propio, otro)))
                    {
                        Avisar(otro.gameObject, "OnTriggerEnter2D", propio);
                        Avisar(cuerpo.gameObject, "OnTriggerEnter2D", otro);
                    }
                }
                if (cuerpo.apoyo != null)
                {
                    cuerpo.velocidad = 0;
                    GameObject suelo = cuerpo.apoyo.gameObject;
                    Avisar(cuerpo.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = suelo });
                    Avisar(suelo, "OnCollisionEnter2D", new Collision2D { gameObject = cuerpo.gameObject });
                }
            }
        }

        static bool Solapa(Collider2D propio, Vector3 pos, Collider2D otro)
        {
            // Only horizontal spans are compared, so no body is stopped from the side, unlike
            // Unity.
            return System.Math.Abs(otro.transform.position.x - pos.x) < (propio.size.x + otro.size.x) / 2;
        }

        static void Avisar(GameObject go, string metodo, object argumento)
        {
            foreach (MonoBehaviour m in go.componentes.OfType<MonoBehaviour>().ToList())
                m.Llamar(metodo, argumento);
        }
    }
}
