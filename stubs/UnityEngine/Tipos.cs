// Stand-in for the Unity engine's plain types and services (UnityEngine.dll), written from what the
// game's scripts call: vectors, time, saved preferences, sound, the device, input and sprites.
// What Unity would show or send to the device is printed on standard output instead.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Renderer : Component
    {
        /// <summary>
        /// A plain field that stays zero-sized unless set; Unity computes a renderer's bounds from
        /// what it draws.
        /// </summary>
        public Bounds bounds;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Sprite : Object
    {
    }

    // Una textura en blanco de ese tamaño: el marcador de la imagen que falta.
    public class Texture2D : Object
    {
        readonly int ancho, alto;

        public Texture2D(int width, int height)
        {
            ancho = width;
            alto = height;
        }

        public byte[] EncodeToPNG()
        {
            // Cada fila: el filtro 0 y los píxeles RGBA en blanco.
            byte[] fila = Enumerable.Repeat((byte)255, 1 + ancho * 4).ToArray();
            fila[0] = 0;
            var filas = new MemoryStream();
            using (var z = new ZLibStream(filas, CompressionLevel.Optimal, true))
                for (int y = 0; y < alto; y++)
                    z.Write(fila);
            var cabecera = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(cabecera, ancho);
            BinaryPrimitives.WriteInt32BigEndian(cabecera.AsSpan(4), alto);
            cabecera[8] = 8;
            cabecera[9] = 6;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Trozo(png, "IHDR", cabecera);
            Trozo(png, "IDAT", filas.ToArray());
            Trozo(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Trozo(Stream png, string tipo, byte[] datos)
        {
            byte[] contenido = Encoding.ASCII.GetBytes(tipo).Concat(datos).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in contenido)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
            }
            var numero = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(numero, datos.Length);
            png.Write(numero);
            png.Write(contenido);
            BinaryPrimitives.WriteUInt32BigEndian(numero, ~crc);
            png.Write(numero);
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float time;
        public static float realtimeSinceStartup;
    }

    // En memoria mientras dura el programa.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> valores = new Dictionary<string, object>();

        public static int GetInt(string key) => valores.TryGetValue(key, out object v) && v is int i ? i : 0;

        public static void SetInt(string key, int value) => valores[key] = value;

        public static string GetString(string key) => valores.TryGetValue(key, out object v) && v is string s ? s : "";

        public static void SetString(string key, string value) => valores[key] = value;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        public void Play() => Console.WriteLine("Sonido " + gameObject.name + ": Play");

        public void Stop() => Console.WriteLine("Sonido " + gameObject.name + ": Stop");
    }

    public enum SystemLanguage
    {
        English,
        Spanish,
        Unknown
    }

    public static class Application
    {
        // El idioma de la interfaz de la máquina (LANG).
        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "es" ? SystemLanguage.Spanish
            : CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "en" ? SystemLanguage.English : SystemLanguage.Unknown;

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("[error] " + message);
    }

    public static class Random
    {
        static readonly System.Random azar = new System.Random();

        public static int Range(int min, int max) => azar.Next(min, max);
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class MultilineAttribute : Attribute
    {
    }

    // El dispositivo: cada llamada que recibe se imprime.
    public class AndroidJavaObject
    {
        protected readonly string nombre;

        public AndroidJavaObject(string nombre) => this.nombre = nombre;

        public T Call<T>(string methodName, params object[] args)
        {
            Console.WriteLine("Android: " + nombre + "." + methodName + "(" + string.Join(", ", args) + ")");
            // Gives default(T), such as null or 0, where Unity returns what the Java method
            // returns.
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        /// <summary>
        /// The new AndroidJavaObject is cast to T, so a T such as int or string throws
        /// InvalidCastException; Unity reads the Java static field's value.
        /// </summary>
        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject(nombre + "." + fieldName);
    }

    public enum KeyCode
    {
        Escape
    }

    public enum TouchPhase
    {
        Began
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    // El host pone los toques y las teclas de cada fotograma.
    public static class Input
    {
        public static readonly List<Touch> toques = new List<Touch>();
        public static readonly HashSet<KeyCode> teclas = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        public static int touchCount => toques.Count;

        public static Touch GetTouch(int index) => toques[index];

        public static bool GetKey(KeyCode key) => teclas.Contains(key);
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            Console.WriteLine("Analytics: " + customEventName + (eventData == null ? "" : " {" + string.Join(", ", eventData.Select(d => d.Key + ": " + d.Value)) + "}"));
        }
    }
}
