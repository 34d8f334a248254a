/*
 * Runs the game as a child dotnet process, sending orders as lines on its standard input and
 * collecting its standard output through a blocking queue. Pantalla asks for a screen dump and
 * cuts it out of the output, Soltar polls screens to time each drop, and Fin closes input and
 * drains all that remains. ServidorLocal starts a local server process the same way and gives its
 * URL to Partida, which passes it on through SERVIDOR. Test parallelization is turned off for the
 * assembly, so only one test at a time uses these processes.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// El ejemplo en su propio proceso, como lo arranca el README: se le mandan órdenes por la entrada.
public sealed class Partida : IDisposable
{
    readonly Process proceso;
    /// <summary>
    /// Filled by the output handler on another thread and marked complete when the output stream
    /// ends, which is what lets Fin's loop finish.
    /// </summary>
    readonly BlockingCollection<string> lineas = new();
    /// <summary>
    /// Every line read from the process, in order, whether Pantalla or Fin took it.
    /// </summary>
    public readonly List<string> salida = new();

    public Partida(ServidorLocal servidor = null, string idioma = "en_US.UTF-8")
    {
        // The process is only created here; its environment must be set before Start for LANG and
        // SERVIDOR to reach the game.
        proceso = Arrancar("ejemplo.dll", lineas);
        proceso.StartInfo.Environment["LANG"] = idioma;
        if (servidor != null)
            proceso.StartInfo.Environment["SERVIDOR"] = servidor.url;
        else
            proceso.StartInfo.Environment.Remove("SERVIDOR");
        proceso.Start();
        proceso.BeginOutputReadLine();
    }

    internal static Process Arrancar(string dll, BlockingCollection<string> lineas, string argumentos = "")
    {
        var p = new Process { StartInfo = new ProcessStartInfo("dotnet", dll + " " + argumentos) { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true, RedirectStandardOutput = true } };
        // A null Data marks the end of output; CompleteAdding then makes blocking reads end
        // instead of waiting forever.
        p.OutputDataReceived += (_, e) => { if (e.Data != null) lineas.Add(e.Data); else lineas.CompleteAdding(); };
        return p;
    }

    public Partida Enviar(params string[] ordenes)
    {
        foreach (string orden in ordenes)
            proceso.StandardInput.WriteLine(orden);
        return this;
    }

    public string Pantalla()
    {
        Enviar("pantalla");
        string linea;
        var pantalla = new List<string>();
        do
        {
            // Blocks until the game prints its next line; if output has already ended, Take throws
            // instead.
            linea = lineas.Take();
            salida.Add(linea);
            // A header line starting with "== " opens a new screen, so lines printed before it are
            // dropped from the result but kept in salida.
            if (linea.StartsWith("== "))
                pantalla.Clear();
            pantalla.Add(linea);
        } while (!linea.StartsWith("Banner: "));
        return string.Join("\n", pantalla);
    }

    // Lo que el ejemplo ha impreso hasta que acaba.
    public string Fin()
    {
        // Closing input ends the orders. The loop then takes lines until output completes,
        // appending them after those Pantalla already stored.
        proceso.StandardInput.Close();
        foreach (string linea in lineas.GetConsumingEnumerable())
            salida.Add(linea);
        return string.Join("\n", salida);
    }

    public static (float x, float y) Posicion(string linea)
    {
        // Expects "en (x, y)" with dot decimals, so "… en (-1.5, 3)" gives (-1.5, 3). With no
        // match the groups are empty and float.Parse throws.
        Match m = Regex.Match(linea, @"en \((-?[\d.]+), (-?[\d.]+)\)");
        return (float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture));
    }

    // Suelta cada ladrillo cuando pasa sobre el de abajo (o lejos de él, si falla).
    public string Soltar(int ladrillos, bool fallar = false)
    {
        string pantalla = "";
        for (int n = 0; n < ladrillos; n++)
        {
            // NaN keeps the first poll from releasing, since the difference from NaN is never
            // greater than 0.
            float anterior = float.NaN;
            while (true)
            {
                pantalla = Pantalla();
                // The last listed block is the moving brick, and the one before it is what the
                // brick would land on: the base, the second-chance platform or the previous brick.
                var bloques = pantalla.Split('\n').Where(l => l.StartsWith("Ladrillo(Clone)") || l.StartsWith("Base") || l.StartsWith("PlataformaResurreccion")).ToList();
                // Solo se suelta el ladrillo que ya va y viene.
                float x = Posicion(bloques[^1]).x, antes = anterior;
                anterior = x;
                float distancia = Math.Abs(x - Posicion(bloques[^2]).x);
                // Example: a moving x of 0.52 over a block at 0.5 gives a distance of 0.02, which
                // releases a normal drop; with fallar the brick must be more than 1.8 away.
                // Requiring movement since the last poll skips a brick that is not yet swinging.
                if (bloques[^1].StartsWith("Ladrillo") && Math.Abs(x - antes) > 0 && (fallar ? distancia > 1.8f : distancia < 0.05f))
                    break;
            }
            // Gives the dropped brick two seconds of game time before the next one is timed.
            Enviar("tocar", "esperar 2");
        }
        return Pantalla();
    }

    public void Dispose()
    {
        // HasExited is already true after Fin, when the process ended on its own.
        if (!proceso.HasExited)
            proceso.Kill();
    }
}

// El sustituto del servidor en su propio proceso, en un puerto libre.
public sealed class ServidorLocal : IDisposable
{
    readonly Process proceso;
    public readonly BlockingCollection<string> lineas = new();
    public readonly string url;

    public ServidorLocal(int puerto = 0)
    {
        // With port 0 the OS picks a free loopback port; the listener is stopped at once so the
        // server process can bind that port.
        if (puerto == 0)
        {
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
        }
        url = "http://127.0.0.1:" + puerto;
        // The port reaches the server process as its command-line argument.
        proceso = Partida.Arrancar("Servidor.dll", lineas, puerto.ToString());
        proceso.Start();
        proceso.BeginOutputReadLine();
        // Blocks until the server announces it is listening, so no test request is sent before
        // then. Those start-up lines are consumed here and never appear in Registro.
        while (!lineas.Take().StartsWith("Servidor escuchando"))
        {
        }
    }

    // Las líneas que ha impreso desde la última vez.
    public string Registro()
    {
        // The pause gives lines from requests just answered time to arrive before the non-blocking
        // drain.
        Thread.Sleep(100);
        var leidas = new List<string>();
        while (lineas.TryTake(out string linea))
            leidas.Add(linea);
        return string.Join("\n", leidas);
    }

    // Una petición hecha directamente, como la haría otro jugador.
    public string Peticion(string servicio, object cuerpo)
    {
        using var cliente = new HttpClient();
        // Serializes the anonymous object to JSON and posts it under /webservice.php/, the same
        // path WWW keeps when SERVIDOR is set. It blocks and returns the response body.
        return cliente.PostAsync(url + "/webservice.php/" + servicio, new StringContent(System.Text.Json.JsonSerializer.Serialize(cuerpo))).Result.Content.ReadAsStringAsync().Result;
    }

    public void Dispose()
    {
        proceso.Kill();
        // Waiting for exit frees the port, which one test reuses for a new server.
        proceso.WaitForExit();
    }
}
