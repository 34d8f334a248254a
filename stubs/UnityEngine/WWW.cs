// Stand-in for Unity's WWW: a real HTTP POST of postData, blocking, so the coroutine that yields it
// goes on at the next frame. When the environment variable SERVIDOR is set (such as
// http://127.0.0.1:8080), it takes the place of all that comes before /webservice.php.
using System;
using System.Net.Http;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient cliente = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public string text = "";
        public string error;

        public WWW(string url, byte[] postData)
        {
            string servidor = Environment.GetEnvironmentVariable("SERVIDOR");
            int ruta = url.IndexOf("/webservice.php");
            if (!string.IsNullOrEmpty(servidor) && ruta >= 0)
                url = servidor.TrimEnd('/') + url.Substring(ruta);
            try
            {
                HttpResponseMessage respuesta = cliente.PostAsync(url, new ByteArrayContent(postData)).Result;
                text = respuesta.Content.ReadAsStringAsync().Result;
                if (!respuesta.IsSuccessStatusCode)
                    error = (int)respuesta.StatusCode + " " + respuesta.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }
    }
}
