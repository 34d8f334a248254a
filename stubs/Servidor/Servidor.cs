// Sustituto del servidor web del juego (webservice.php): guarda usuarios y
// puntuaciones en memoria, para ejecuciones locales y pruebas.
// Uso: dotnet run --project stubs/Servidor -- 8080
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servidor {

    // Un usuario registrado
    class Usuario {
        public string Id;
        public string Nombre;
        public string Email;
        public string Password;
        public string Icono;
        public string TokenFirebase;
        public string FacebookId; // solo los usuarios de Facebook
        public int Accesos;
    }

    // La mejor puntuación de un usuario en un juego
    class Puntuacion {
        public Usuario Usuario;
        public int Valor;
        public long Orden; // cuándo se alcanzó, para desempatar
    }

    static class Programa {
        static Dictionary<string, Usuario> usuarios = new Dictionary<string, Usuario>();
        static Dictionary<string, List<Puntuacion>> puntuaciones = new Dictionary<string, List<Puntuacion>>();
        static long contadorOrden = 0;

        static void Main(string[] args) {
            string puerto = args.Length > 0 ? args[0] : "8080";
            HttpListener oyente = new HttpListener();
            oyente.Prefixes.Add("http://127.0.0.1:" + puerto + "/");
            oyente.Start();
            Console.WriteLine("Servidor escuchando en http://127.0.0.1:" + puerto);
            Console.Out.Flush();

            // Las peticiones se atienden de una en una
            while(true) {
                HttpListenerContext contexto = oyente.GetContext();
                Atender(contexto);
            }
        }

        static void Atender(HttpListenerContext contexto) {
            string ruta = contexto.Request.Url.AbsolutePath;
            string prefijo = "/webservice.php/";
            string nombre = ruta.StartsWith(prefijo) ? ruta.Substring(prefijo.Length) : ruta;
            JObject peticion = null;
            JObject respuesta;
            try {
                string cuerpo;
                using(StreamReader lector = new StreamReader(contexto.Request.InputStream, Encoding.UTF8)) {
                    cuerpo = lector.ReadToEnd();
                }
                peticion = JObject.Parse(cuerpo);
                respuesta = Responder(nombre, peticion);
            } catch(Exception) {
                respuesta = Error("Petición no válida");
            }

            // Una línea por petición: nombre, email y código
            string email = Texto(peticion, "email") ?? Texto(peticion, "user_email") ?? "-";
            string linea = nombre + " " + email + " " + (string)respuesta["code"];
            if(nombre == "register-user" || nombre == "register-facebook-user" || nombre == "verify-user") {
                linea += " token=" + Texto(peticion, "firebase_token");
            }
            Console.WriteLine(linea);
            Console.Out.Flush();

            byte[] datos = Encoding.UTF8.GetBytes(respuesta.ToString(Formatting.None));
            contexto.Response.StatusCode = 200;
            contexto.Response.ContentType = "application/json; charset=utf-8";
            contexto.Response.ContentLength64 = datos.Length;
            contexto.Response.OutputStream.Write(datos, 0, datos.Length);
            contexto.Response.OutputStream.Close();
        }

        static JObject Responder(string nombre, JObject p) {
            switch(nombre) {
                case "register-user":
                    return Registrar(p, Md5(Texto(p, "password") ?? ""));
                case "register-facebook-user":
                    return Registrar(p, Texto(p, "password"));
                case "verify-user": {
                    Usuario u = Autenticar(p);
                    if(u == null) return Error("Email o contraseña incorrectos");
                    u.TokenFirebase = Texto(p, "firebase_token");
                    return Exito(new JObject { ["id"] = u.Id, ["name"] = u.Nombre, ["email"] = u.Email, ["icon"] = u.Icono });
                }
                case "log-user-access": {
                    Usuario u = Autenticar(p);
                    if(u == null) return Error("Email o contraseña incorrectos");
                    u.Accesos++;
                    return Exito(new JObject { ["accesos"] = u.Accesos });
                }
                case "mole-game-upload-score":
                    return SubirPuntuacion(p);
                case "mole-game-ranking": {
                    List<Puntuacion> lista = Clasificacion(Texto(p, "game_id"));
                    if(lista.Count == 0) return Exito(new JArray());
                    JArray mejores = new JArray();
                    for(int i = 0; i < lista.Count && i < 10; i++) {
                        mejores.Add(Entrada(lista[i], i + 1));
                    }
                    return Exito(new JObject { ["scores"] = mejores });
                }
                default:
                    return Error("Servicio desconocido: " + nombre);
            }
        }

        static JObject Registrar(JObject p, string password) {
            string email = Texto(p, "email");
            if(string.IsNullOrEmpty(email)) return Error("Falta el email");
            string facebookId = Texto(p, "facebook_id");
            Usuario existente;
            if(usuarios.TryGetValue(email, out existente)) {
                // Un usuario de Facebook que vuelve trae un token nuevo, que pasa a ser su contraseña
                if(facebookId != null && existente.FacebookId == facebookId) existente.Password = password;
                return Error("El usuario ya existe");
            }
            Usuario u = new Usuario {
                Id = (usuarios.Count + 1).ToString(),
                Nombre = Texto(p, "name"),
                Email = email,
                Password = password,
                Icono = Texto(p, "icon"),
                TokenFirebase = Texto(p, "firebase_token"),
                FacebookId = facebookId
            };
            usuarios[email] = u;
            return Exito(new JObject { ["id"] = u.Id });
        }

        static JObject SubirPuntuacion(JObject p) {
            Usuario u = Autenticar(p);
            if(u == null) return Error("Email o contraseña incorrectos");
            int valor;
            if(!int.TryParse(Texto(p, "score"), out valor)) return Error("Puntuación no válida");
            string juego = Texto(p, "game_id") ?? "";
            if(!puntuaciones.ContainsKey(juego)) puntuaciones[juego] = new List<Puntuacion>();
            Puntuacion propia = puntuaciones[juego].FirstOrDefault(x => x.Usuario == u);
            if(propia == null) {
                propia = new Puntuacion { Usuario = u, Valor = valor, Orden = ++contadorOrden };
                puntuaciones[juego].Add(propia);
            } else if(valor > propia.Valor) {
                propia.Valor = valor;
                propia.Orden = ++contadorOrden;
            }

            List<Puntuacion> lista = Clasificacion(juego);
            int indice = lista.IndexOf(propia);
            JArray encima = new JArray();
            for(int i = Math.Max(0, indice - 3); i < indice; i++) encima.Add(Entrada(lista[i], i + 1));
            JArray debajo = new JArray();
            for(int i = indice + 1; i < lista.Count && i <= indice + 3; i++) debajo.Add(Entrada(lista[i], i + 1));
            return Exito(new JObject {
                ["position"] = indice + 1,
                ["user_score"] = propia.Valor.ToString(),
                ["user_id"] = u.Id,
                ["scores_above"] = encima,
                ["scores_below"] = debajo
            });
        }

        // Puntuaciones de un juego de mayor a menor; en empate, primero quien llegó antes
        static List<Puntuacion> Clasificacion(string juego) {
            List<Puntuacion> lista;
            if(juego == null || !puntuaciones.TryGetValue(juego, out lista)) return new List<Puntuacion>();
            return lista.OrderByDescending(x => x.Valor).ThenBy(x => x.Orden).ToList();
        }

        static JObject Entrada(Puntuacion punt, int posicion) {
            return new JObject {
                ["position"] = posicion,
                ["score"] = punt.Valor.ToString(),
                ["user"] = new JObject { ["id"] = punt.Usuario.Id, ["name"] = punt.Usuario.Nombre, ["icon"] = punt.Usuario.Icono }
            };
        }

        // El usuario cuyo email y contraseña coinciden, o null
        static Usuario Autenticar(JObject p) {
            Usuario u;
            string email = Texto(p, "user_email");
            if(email == null || !usuarios.TryGetValue(email, out u)) return null;
            return u.Password == Texto(p, "password") ? u : null;
        }

        static string Texto(JObject p, string clave) {
            if(p == null) return null;
            JToken valor = p[clave];
            if(valor == null || valor.Type == JTokenType.Null) return null;
            return valor.Type == JTokenType.String ? (string)valor : valor.ToString(Formatting.None);
        }

        static string Md5(string texto) {
            byte[] resumen = MD5.HashData(Encoding.UTF8.GetBytes(texto));
            return Convert.ToHexString(resumen).ToLowerInvariant();
        }

        static JObject Exito(JToken datos) {
            return new JObject { ["code"] = "SUCCESS", ["data"] = datos };
        }

        static JObject Error(string motivo) {
            return new JObject { ["code"] = "ERROR", ["data"] = motivo };
        }
    }
}
