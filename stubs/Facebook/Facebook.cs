// Stand-in for the Facebook SDK for Unity (the sign-in service): Facebook.Unity and
// Facebook.MiniJSON, written from the game's calls. The login dialog signs in the account that the
// host puts in it (FB.CuentaDelDialogo), or is cancelled when there is none; the Graph API answers
// from the signed-in account and the scores posted to it, all in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface ILoginResult
    {
        string Error { get; }
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        Texture2D Texture { get; }
        string RawResult { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken;
        public string TokenString;
        public List<string> Permissions;
    }

    class Resultado : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public AccessToken AccessToken { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public Texture2D Texture { get; set; }
        public string RawResult { get; set; } = "{}";

        public override string ToString() => Error ?? RawResult;
    }

    public class CuentaFacebook
    {
        public string id, nombre, apellido, email;
        public string token = Guid.NewGuid().ToString("N");
        public List<string> permisos = new List<string>();
        public long? puntos;
    }

    public static class FB
    {
        static readonly Dictionary<string, CuentaFacebook> cuentas = new Dictionary<string, CuentaFacebook>();
        static CuentaFacebook dialogo, sesion;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => sesion != null;

        // La cuenta con la que el diálogo de login iniciará sesión (ninguna sin id); la misma id es la misma cuenta.
        public static void CuentaDelDialogo(string id, string nombre, string apellido, string email)
        {
            dialogo = null;
            if (id == null)
                return;
            if (!cuentas.TryGetValue(id, out dialogo))
                dialogo = cuentas[id] = new CuentaFacebook { id = id };
            dialogo.nombre = nombre;
            dialogo.apellido = apellido;
            dialogo.email = email;
        }

        /// <summary>
        /// This stub calls onInitComplete at once and ignores onHideUnity and authResponse, whereas
        /// the SDK calls onHideUnity whenever its own interface takes over the screen.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) => IniciarSesion(permissions, callback);

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) => IniciarSesion(permissions, callback);

        /// <summary>
        /// Read and publish logins share this path and grant every requested permission without
        /// asking, while the SDK shows a dialog in which the user may decline them.
        /// </summary>
        static void IniciarSesion(IEnumerable<string> permisos, FacebookDelegate<ILoginResult> callback)
        {
            var resultado = new Resultado { RawResult = "{\"cancelled\":true}" };
            if (dialogo != null)
            {
                sesion = dialogo;
                sesion.permisos = sesion.permisos.Union(permisos).ToList();
                AccessToken.CurrentAccessToken = new AccessToken { TokenString = sesion.token, Permissions = sesion.permisos };
                resultado.AccessToken = AccessToken.CurrentAccessToken;
                resultado.RawResult = JsonConvert.SerializeObject(new { access_token = sesion.token, granted_permissions = sesion.permisos });
            }
            callback(resultado);
        }

        public static void LogOut()
        {
            sesion = null;
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Graph calls are answered before API returns, from in-memory accounts, unlike the SDK's
        /// network requests. /me/picture gives a blank 200 by 200 texture instead of the profile
        /// photo, and any path not handled gives an error text.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            var resultado = new Resultado();
            if (sesion == null)
                resultado.Error = "No hay sesión iniciada en Facebook";
            else if (query.StartsWith("/me?fields="))
            {
                var campos = new Dictionary<string, object> { { "id", sesion.id }, { "first_name", sesion.nombre }, { "last_name", sesion.apellido }, { "name", sesion.nombre + " " + sesion.apellido }, { "email", sesion.email } };
                foreach (string campo in query.Substring(11).Split(','))
                    if (campos.TryGetValue(campo, out object valor) && valor != null)
                        resultado.ResultDictionary[campo] = valor;
                resultado.RawResult = JsonConvert.SerializeObject(resultado.ResultDictionary);
            }
            else if (query.StartsWith("/me/picture"))
                resultado.Texture = new Texture2D(200, 200);
            else if (query == "/me/scores" && method == HttpMethod.POST)
            {
                if (sesion.permisos.Contains("publish_actions"))
                {
                    sesion.puntos = long.Parse(formData["score"]);
                    resultado.RawResult = "{\"success\":true}";
                }
                else
                    resultado.Error = "Falta el permiso publish_actions";
            }
            else if (query.StartsWith("/app/scores"))
            {
                var datos = cuentas.Values.Where(c => c.puntos != null).OrderByDescending(c => c.puntos).Take(10)
                    .Select(c => new { score = c.puntos, user = new { id = c.id, name = c.nombre + " " + c.apellido } });
                resultado.RawResult = JsonConvert.SerializeObject(new { data = datos });
            }
            else
                resultado.Error = "Ruta desconocida: " + query;
            callback(resultado);
        }
    }
}

namespace Facebook.MiniJSON
{
    // Lee el JSON con Newtonsoft.Json en diccionarios, listas, números y cadenas.
    public static class Json
    {
        public static object Deserialize(string json) => Convertir(JToken.Parse(json));

        static object Convertir(JToken token)
        {
            if (token is JObject objeto)
                return objeto.Properties().ToDictionary(p => p.Name, p => Convertir(p.Value));
            if (token is JArray lista)
                return lista.Select(Convertir).ToList();
            return ((JValue)token).Value;
        }
    }
}
