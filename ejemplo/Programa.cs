// The start: a console program that does the Unity host's part and no more. It loads the scene
// Menu, then reads one command a line from standard input and runs a frame after each:
// pulsar, escribir, tocar, esperar, atras, video, facebook, mensaje, pantalla (after its frame), salir.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Facebook.Unity;
using Firebase.Messaging;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Programa
{
    /// <summary>
    /// Builders must be registered before Motor.Cargar asks for Menu, and one frame runs before the
    /// first command is read. Input ends at end of stream or at a line that trims to salir.
    /// </summary>
    static void Main()
    {
        Escenas.Registrar();
        Motor.Cargar("Menu");
        Motor.Fotograma();
        string linea;
        while ((linea = Console.ReadLine()) != null && linea.Trim() != "salir")
            Ejecutar(linea.Trim());
    }

    static void Ejecutar(string linea)
    {
        // Splits only at the first space. For example, escribir nombreRegistro Ana Pérez gives the
        // command escribir and the rest nombreRegistro Ana Pérez, whose own spaces survive.
        string[] partes = linea.Split(' ', 2);
        string resto = partes.Length > 1 ? partes[1].Trim() : "";
        int fotogramas = 1;
        switch (partes[0])
        {
            case "pulsar":
                Pulsar(resto);
                break;
            case "escribir":
                Escribir(resto);
                break;
            case "tocar":
                Input.toques.Add(new Touch { phase = TouchPhase.Began, position = new Vector2(540, 960) });
                Input.mousePosition = new Vector2(540, 960);
                break;
            case "esperar":
                // Seconds become frames at 60 per second and are rounded, so esperar 1.5 runs 90
                // frames and esperar 0 runs none. The invariant culture makes the decimal
                // separator a dot, and text that is not a number makes double.Parse throw.
                fotogramas = (int)Math.Round(double.Parse(resto, CultureInfo.InvariantCulture) * 60);
                break;
            case "atras":
                Input.teclas.Add(KeyCode.Escape);
                break;
            case "video":
                RewardBasedVideoAd.Instance.Ver(resto == "visto");
                break;
            case "facebook":
                string[] datos = resto.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Missing words become null. With no id, FB.CuentaDelDialogo leaves no account, so
                // the next login is cancelled.
                FB.CuentaDelDialogo(datos.ElementAtOrDefault(0), datos.ElementAtOrDefault(1), datos.ElementAtOrDefault(2), datos.ElementAtOrDefault(3));
                break;
            case "mensaje":
                Mensaje(resto);
                break;
            case "pantalla":
                break;
            default:
                Console.WriteLine("Orden desconocida: " + linea);
                break;
        }
        // Touches, keys and the pointer target are cleared after each frame, so a tap or Escape
        // added by a command is seen by one frame only.
        for (int i = 0; i < fotogramas; i++)
        {
            Motor.Fotograma();
            Input.toques.Clear();
            Input.teclas.Clear();
            EventSystem.current.bajoElPuntero = null;
        }
        // La pantalla muestra el fotograma que acaba de correr.
        if (partes[0] == "pantalla")
            Pantalla();
    }

    // El botón de la escena unido a Clase.Metodo; en juego también es un toque sobre la interfaz.
    static void Pulsar(string manejador)
    {
        // A handler is written as component type name, a dot, then the method, as in pulsar
        // BotonesApp.BotonMenu. Only buttons whose objects are in Motor.objetos match.
        var unidos = Escenas.botones.Where(b => Motor.objetos.Contains(b.boton.gameObject) && b.destino.GetType().Name + "." + b.metodo == manejador).ToList();
        // Among the matches, the first one that is active in hierarchy and interactable wins.
        // Finding no match at all and finding only matches that cannot be pressed give different
        // messages.
        var (boton, destino, metodo) = unidos.FirstOrDefault(b => b.boton.gameObject.activeInHierarchy && b.boton.interactable);
        if (boton == null)
        {
            Console.WriteLine(unidos.Count == 0 ? "No hay ningún botón para " + manejador : "El botón de " + manejador + " no se puede pulsar");
            return;
        }
        // The touch and bajoElPuntero are set before the handler runs and stay through the frame
        // that follows, so game code reading input then sees a press over this button.
        Input.toques.Add(new Touch { phase = TouchPhase.Began });
        EventSystem.current.bajoElPuntero = boton.gameObject;
        destino.Llamar(metodo);
    }

    static void Escribir(string resto)
    {
        string[] partes = resto.Split(' ', 2);
        // Takes the first active object of that name that carries an InputField; escribir with
        // only a name empties the field.
        InputField campo = Motor.objetos.Where(o => o.name == partes[0] && o.activeInHierarchy).Select(o => o.GetComponent<InputField>()).FirstOrDefault(c => c != null);
        if (campo == null)
            Console.WriteLine("No hay ningún campo visible llamado " + partes[0]);
        else
            campo.text = partes.Length > 1 ? partes[1] : "";
    }

    // mensaje <titulo> | <cuerpo> [clave=valor …]
    static void Mensaje(string resto)
    {
        // Trailing words containing = become data, counted back from the end until a word has
        // none. For example, mensaje Hola | a=b gana c=1 d=2 gives title Hola, body a=b gana, and
        // data c=1 and d=2. With no |, the body is empty.
        string[] partes = resto.Split('|', 2);
        List<string> palabras = (partes.Length > 1 ? partes[1] : "").Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        int datos = palabras.Count;
        while (datos > 0 && palabras[datos - 1].Contains('='))
            datos--;
        var mensaje = new FirebaseMessage { Notification = new FirebaseNotification { Title = partes[0].Trim(), Body = string.Join(" ", palabras.Take(datos)), Tag = "" } };
        foreach (string par in palabras.Skip(datos))
            mensaje.Data[par.Split('=', 2)[0]] = par.Split('=', 2)[1];
        FirebaseMessaging.Entregar(mensaje);
    }

    static void Pantalla()
    {
        Console.WriteLine("== " + Motor.escena + " ==");
        // ToList takes a snapshot of the root objects before printing, and Describir walks each
        // root's children.
        foreach (GameObject go in Motor.objetos.Where(o => o.transform.parent == null).ToList())
            Describir(go, "");
        Console.WriteLine("Banner: " + (BannerView.visible ? "sí" : "no") + " | Intersticiales mostrados: " + InterstitialAd.mostrados);
    }

    static void Describir(GameObject go, string sangria)
    {
        // An inactive object is skipped along with its whole subtree.
        if (!go.activeInHierarchy)
            return;
        var partes = new List<string>();
        Text texto = go.GetComponent<Text>();
        if (texto != null)
            partes.Add("\"" + texto.text.TrimEnd('\n').Replace("\n", " / ") + "\"");
        InputField campo = go.GetComponent<InputField>();
        if (campo != null)
            partes.Add("campo \"" + campo.text + "\"");
        Image imagen = go.GetComponent<Image>();
        if (imagen?.sprite != null)
            partes.Add("imagen " + imagen.sprite.name);
        Button boton = go.GetComponent<Button>();
        if (boton != null)
            partes.Add(boton.interactable ? "botón" : "botón no pulsable");
        SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
        if (sprite?.sprite != null)
            partes.Add("sprite " + sprite.sprite.name);
        // Positions are printed only for objects with a Renderer, Limite's object and Camara, with
        // two decimals and a dot separator.
        if (go.GetComponent<Renderer>() != null || go.GetComponent<Limite>() != null || go.name == "Camara")
            partes.Add(string.Format(CultureInfo.InvariantCulture, "en ({0:0.00}, {1:0.00})", go.transform.position.x, go.transform.position.y));
        Console.WriteLine(sangria + go.name + (partes.Count > 0 ? ": " + string.Join(", ", partes) : ""));
        foreach (Transform hijo in go.transform)
            Describir(hijo.gameObject, sangria + "  ");
    }
}
