// The scenes, built from the real classes of src/ and wired as Unity's scene files would wire their
// public fields (those files are not written). Each builder is registered under the scene's name,
// which SceneManager.LoadScene asks for; the buttons remember the handler they are bound to.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Escenas
{
    /// <summary>
    /// Every button built by Boton or BotonMusica is recorded with its target component and the
    /// method name its onClick would call. Programa.Pulsar searches this list by "Type.Method".
    /// Nothing here clears the list, so entries from earlier scene loads stay, and Pulsar keeps
    /// only those whose objects are in Motor.objetos.
    /// </summary>
    public static readonly List<(Button boton, MonoBehaviour destino, string metodo)> botones = new List<(Button, MonoBehaviour, string)>();

    /// <summary>
    /// Each key must equal exactly the scene name that is asked for when loading. A scene requested
    /// under any other spelling has no builder here.
    /// </summary>
    public static void Registrar()
    {
        Motor.escenas["Menu"] = Menu;
        Motor.escenas["Juego"] = Juego;
        Motor.escenas["RankingGeneral"] = RankingGeneral;
        Motor.escenas["RankingFinal"] = RankingFinal;
        Motor.escenas["LoginPreRanking"] = LoginPreRanking;
        Motor.escenas["Instrucciones"] = Instrucciones;
    }

    /// <summary>
    /// Creates an object, parents it, and places it at the parent's current world position plus (x,
    /// y). With no parent, the object becomes a root at (x, y). Objects built with activo false
    /// start hidden.
    /// </summary>
    static GameObject Objeto(string nombre, GameObject padre = null, bool activo = true, float x = 0, float y = 0)
    {
        var go = new GameObject(nombre);
        go.transform.parent = padre?.transform;
        // The offset is applied once, at creation, to the world position. For example, Sumador
        // under a brick at the origin lands at (0, 0.5), and SpawnInicial under Camara lands at
        // (0, 4).
        go.transform.position = (padre == null ? new Vector3() : padre.transform.position) + new Vector2(x, y);
        go.SetActive(activo);
        return go;
    }

    static Text Texto(string nombre, GameObject padre, string texto = "")
    {
        Text t = Objeto(nombre, padre).AddComponent<Text>();
        t.text = texto;
        return t;
    }

    /// <summary>
    /// Adds an Image with the given sprite (null by default) and a Button, then records target and
    /// method in botones, since nothing else binds onClick here. The method string must equal the
    /// method's name for Pulsar to reach it.
    /// </summary>
    static Button Boton(string nombre, GameObject padre, MonoBehaviour destino, string metodo, Sprite sprite = null)
    {
        GameObject go = Objeto(nombre, padre);
        go.AddComponent<Image>().sprite = sprite;
        Button boton = go.AddComponent<Button>();
        botones.Add((boton, destino, metodo));
        return boton;
    }

    static InputField Campo(string nombre, GameObject padre, Sprite sprite)
    {
        GameObject go = Objeto(nombre, padre);
        go.AddComponent<Image>().sprite = sprite;
        return go.AddComponent<InputField>();
    }

    /// <summary>
    /// Each sprite carries only a name. Programa.Describir prints that name, so it is how shown
    /// states, such as the open and closed crane, can be told apart.
    /// </summary>
    static Sprite Imagen(string nombre) => new Sprite { name = nombre };

    /// <summary>
    /// Builds the start menu: the persistent managers first, then PanelInicio with its buttons, the
    /// option panels shared by CambioLogin and Logout, and the session forms. Each rebuild adds a
    /// new AdmobManager, whose Awake destroys the copy when a manager already exists.
    /// </summary>
    static void Menu()
    {
        Objeto("AdmobManager").AddComponent<AdmobManager>();
        Objeto("FirebaseManager").AddComponent<FirebaseManager>();
        Objeto("DetectarIdioma").AddComponent<DetectarIdioma>();
        GameObject inicio = Objeto("PanelInicio");
        TraduccionTexto titulo = Texto("Titulo", inicio).gameObject.AddComponent<TraduccionTexto>();
        titulo.castellano = "Apila los ladrillos y levanta la torre más alta";
        titulo.ingles = "Stack the bricks and raise the highest tower";
        GameObject logo = Objeto("Logo", inicio);
        logo.AddComponent<Image>();
        TraduccionImagen imagenLogo = logo.AddComponent<TraduccionImagen>();
        imagenLogo.castellano = Imagen("logo_castellano");
        imagenLogo.ingles = Imagen("logo_ingles");
        // The retry button targets a Logged component created inline on its own root object; the
        // button entry is the only reference to it kept here.
        Boton("Reintentar", inicio, Objeto("Logged").AddComponent<Logged>(), "ReintentarConexion");
        Objeto("MinimizarApp").AddComponent<MinimizarApp>();
        BotonesApp app = Objeto("BotonesApp").AddComponent<BotonesApp>();
        // Each string must match the method name exactly as declared on BotonesApp, because Pulsar
        // compares the type name plus this text, as in the command pulsar BotonesApp.BototonJugar.
        Boton("Jugar", inicio, app, "BototonJugar");
        Boton("Instrucciones", inicio, app, "BotonInstrucciones");
        Boton("MasJuegos", inicio, app, "BotonMasJuegos");
        Boton("Compartir", inicio, app, "BotonCompartir");
        MostrarEsconderBanner banner = Objeto("MostrarEsconderBanner").AddComponent<MostrarEsconderBanner>();
        Boton("MostrarBanner", inicio, banner, "MostrarBanner");
        Boton("EsconderBanner", inicio, banner, "EsconderBanner");
        BotonMusica(inicio);

        CambioLogin cambio = Objeto("CambioLogin").AddComponent<CambioLogin>();
        cambio.score = Texto("MejorPuntuacion", inicio);
        // CambioLogin gets the Ranking and Competir objects themselves, while clicks on both still
        // go to BotonesApp.
        cambio.botonRanking = Boton("Ranking", inicio, app, "BotonRanking").gameObject;
        cambio.botonCompetir = Boton("Competir", inicio, app, "BotonRankingFinal").gameObject;
        cambio.panelCerrado = Objeto("PanelCerrado");
        Boton("AbrirOpciones", cambio.panelCerrado, cambio, "AbrirOpciones");
        // Both option panels are roots that start inactive, outside PanelInicio, so Describir
        // prints neither until something activates it. PanelCerrado, by contrast, starts visible.
        cambio.panelAbierto = Objeto("OpcionesSinSesion", null, false);
        Boton("CerrarOpciones", cambio.panelAbierto, cambio, "CerrarOpciones");
        cambio.panelAbiertoLogin = Objeto("OpcionesConSesion", null, false);
        // Two CerrarOpciones buttons share one handler. Pulsar takes the first one that is active
        // in hierarchy and interactable, so when only one panel is open, that panel's button
        // answers.
        Boton("CerrarOpciones", cambio.panelAbiertoLogin, cambio, "CerrarOpciones");
        // esRanking false marks these forms as the Menu ones; LoginPreRanking builds the same
        // forms with true.
        PanelesDeSesion(inicio, cambio.panelAbierto, cambio.panelAbiertoLogin, false);

        // Logout's opciones is the signed-in panel and opcionesBien the signed-out one, the
        // reverse of how WebServices pairs opciones and opcionesBueno.
        Logout logout = Objeto("Logout").AddComponent<Logout>();
        logout.opciones = cambio.panelAbiertoLogin;
        logout.opcionesBien = cambio.panelAbierto;
        logout.panelInicial = inicio;
        Boton("CerrarSesion", cambio.panelAbiertoLogin, logout, "LogOut");
    }

    /// <summary>
    /// The mute button is built by hand, with Text and Image on the same object as Volumen, whose
    /// textoBoton is that Text. Its entry goes into botones directly with method Mute. Menu and the
    /// pause menu each get their own.
    /// </summary>
    static void BotonMusica(GameObject padre)
    {
        GameObject musica = Objeto("Musica", padre);
        Volumen volumen = musica.AddComponent<Volumen>();
        volumen.textoBoton = musica.AddComponent<Text>();
        musica.AddComponent<Image>();
        botones.Add((musica.AddComponent<Button>(), volumen, "Mute"));
    }

    // El registro, el login y el de Facebook, en el panel de opciones sin sesión.
    static void PanelesDeSesion(GameObject inicio, GameObject sinSesion, GameObject conSesion, bool esRanking)
    {
        // PanelError is a hidden root rather than a child of the options panel, so showing it does
        // not depend on that panel being active.
        GameObject error = Objeto("PanelError", null, false);
        Texto("MensajeError", error, "Error de conexión");
        // The choice, registration and login panels all sit under the signed-out options panel. In
        // Menu they appear only once OpcionesSinSesion is activated; in LoginPreRanking their
        // parent Opciones starts active.
        GameObject eleccion = Objeto("PanelOpciones", sinSesion);
        Texto("Indicacion", eleccion, "Regístrate o inicia sesión");
        GameObject registro = Objeto("PanelRegistro", sinSesion);
        GameObject login = Objeto("PanelLogin", sinSesion);

        // Every field starts with the campo_bueno sprite, and campoErroneo is handed over
        // alongside it.
        WebServices web = Objeto("WebServices").AddComponent<WebServices>();
        web.campoBueno = Imagen("campo_bueno");
        web.campoErroneo = Imagen("campo_erroneo");
        web.nombreRegistro = Campo("nombreRegistro", registro, web.campoBueno);
        web.emailRegistro = Campo("emailRegistro", registro, web.campoBueno);
        web.contraseñaRegistro = Campo("contraseñaRegistro", registro, web.campoBueno);
        Boton("Registrar", registro, web, "BotonRegistrar");
        web.emailVerificar = Campo("emailVerificar", login, web.campoBueno);
        web.contraseñaVerificar = Campo("contraseñaVerificar", login, web.campoBueno);
        Boton("Entrar", login, web, "BotonLogin");
        web.panelRegistro = registro;
        web.panelLogin = login;
        web.panelError = error;
        web.panelInicio = inicio;
        web.panelOpciones = eleccion;
        web.opciones = sinSesion;
        web.opcionesBueno = conSesion;
        web.esRanking = esRanking;

        // InicioFacebook gets the same start, login, error and option panels and the same
        // esRanking as WebServices. Its button lives in the login panel next to Entrar.
        InicioFacebook facebook = Objeto("InicioFacebook").AddComponent<InicioFacebook>();
        facebook.panelInicial = inicio;
        facebook.panelLogin = login;
        facebook.panelError = error;
        facebook.opciones = sinSesion;
        facebook.opcionesBueno = conSesion;
        facebook.esRanking = esRanking;
        Boton("Facebook", login, facebook, "BotonLoginFacebook");
    }

    /// <summary>
    /// The ranking's login screen reuses the session forms with esRanking true. Unlike Menu, the
    /// signed-out parent Opciones starts active, and the only other button is Volver on a fresh
    /// BotonesApp.
    /// </summary>
    static void LoginPreRanking()
    {
        GameObject inicio = Objeto("PanelInicio");
        PanelesDeSesion(inicio, Objeto("Opciones"), Objeto("OpcionesConSesion", null, false), true);
        Boton("Volver", inicio, Objeto("BotonesApp").AddComponent<BotonesApp>(), "BotonMenu");
    }

    static void Instrucciones()
    {
        TraduccionTexto texto = Texto("Instrucciones", null).gameObject.AddComponent<TraduccionTexto>();
        texto.castellano = "Toca la pantalla para soltar el ladrillo de la grúa y apílalo sobre el anterior.";
        texto.ingles = "Tap the screen to drop the brick from the crane and stack it on the last one.";
        Boton("Volver", null, Objeto("BotonesApp").AddComponent<BotonesApp>(), "BotonMenu");
    }

    // Las tres columnas con un remarcado por fila, la carga y el panel de error de las dos escenas de ranking.
    static (Text, Text, Text, List<GameObject>, GameObject, GameObject) Tabla(int filas)
    {
        GameObject tabla = Objeto("Tabla");
        GameObject error = Texto("PanelError", null, "Error de conexión").gameObject;
        error.SetActive(false);
        // Tuple order is positions, names, scores, highlight rows, loading text, error panel,
        // matching the deconstruction in both ranking builders. Range(1, filas) makes Remarcado1
        // to RemarcadoN as hidden children of Tabla, so filas 7 gives seven rows. Cargando starts
        // visible and PanelError hidden.
        return (Texto("Posiciones", tabla), Texto("Nombres", tabla), Texto("Puntuaciones", tabla),
            Enumerable.Range(1, filas).Select(i => Objeto("Remarcado" + i, tabla, false)).ToList(), Texto("Cargando", null, "Cargando...").gameObject, error);
    }

    /// <summary>
    /// The general ranking has ten rows. Its two tab buttons start with General drawn with the
    /// selected sprite and Amigos with the black one.
    /// </summary>
    static void RankingGeneral()
    {
        Ranking ranking = Objeto("Ranking").AddComponent<Ranking>();
        (ranking.posicion, ranking.nombre, ranking.puntuacion, ranking.listaRemarcados, ranking.carga, ranking.panelError) = Tabla(10);
        ranking.botonSeleccionado = Imagen("pestaña_seleccionada");
        ranking.botonNegro = Imagen("pestaña_negra");
        // Both tabs target Ranking itself, which also keeps these two Button objects as
        // flechaIzquierda and flechaDerecha.
        ranking.flechaIzquierda = Boton("General", null, ranking, "BotonGeneral", ranking.botonSeleccionado);
        ranking.flechaDerecha = Boton("Amigos", null, ranking, "BotonAmigos", ranking.botonNegro);
        Boton("Volver", null, Objeto("BotonesApp").AddComponent<BotonesApp>(), "BotonMenu");
    }

    static void RankingFinal()
    {
        // The final ranking adds a hidden Facebook prompt whose Publicar calls LogInFace, plus
        // Continuar on RankingFinal and a Menu button on a fresh BotonesApp.
        RankingFinal ranking = Objeto("RankingFinal").AddComponent<RankingFinal>();
        // Tres por encima, el jugador y tres por debajo, como responde el servidor.
        (ranking.posicion, ranking.nombre, ranking.puntuacion, ranking.listaRemarcados, ranking.carga, ranking.panelError) = Tabla(7);
        ranking.panelFacebook = Objeto("PanelFacebook", null, false);
        Texto("Pregunta", ranking.panelFacebook, "¿Publicar tu puntuación en Facebook?");
        Boton("Publicar", ranking.panelFacebook, ranking, "LogInFace");
        Boton("Continuar", null, ranking, "BotonContinuar");
        Boton("Menu", null, Objeto("BotonesApp").AddComponent<BotonesApp>(), "BotonMenu");
    }

    /// <summary>
    /// Builds the game scene: ManagerJuego with spawn points under the camera, the brick template,
    /// the crane, the base, the hidden revival platform, the score texts, the end panel, the loss
    /// trigger with its Limite, and the pause menu.
    /// </summary>
    static void Juego()
    {
        ManagerJuego manager = Objeto("ManagerJuego").AddComponent<ManagerJuego>();
        manager.camaraJuego = Objeto("Camara");
        // Spawn points are children of Camara at (0, 4), (0, 1.5) and (0, -2.5) from the camera,
        // which is at the origin when built.
        manager.posicionSpawn = Objeto("SpawnInicial", manager.camaraJuego, true, 0, 4).transform;
        manager.posSpawnFinal = Objeto("SpawnFinal", manager.camaraJuego, true, 0, 1.5f).transform;
        manager.spawnResurección = Objeto("SpawnResurreccion", manager.camaraJuego, true, 0, -2.5f).transform;

        // El prefab del ladrillo: 1,5 x 1, con su trigger de SumadorPuntos encima.
        GameObject prefab = Objeto("Ladrillo");
        prefab.tag = "ladrillo";
        Ladrillo ladrillo = prefab.AddComponent<Ladrillo>();
        ladrillo.imagenBloque = prefab.AddComponent<SpriteRenderer>();
        // The brick measures 1.5 by 1 in both its sprite bounds and its solid collider, matching
        // the 1.5 by 1 colliders of the base and the revival platform.
        ladrillo.imagenBloque.bounds.size = new Vector3(1.5f, 1, 0);
        prefab.AddComponent<Rigidbody2D>().isKinematic = true;
        Collider2D caja = prefab.AddComponent<Collider2D>();
        caja.size = new Vector2(1.5f, 1);
        caja.enabled = false;
        ladrillo.sonido = prefab.AddComponent<AudioSource>();
        ladrillo.imagenes = new List<Sprite> { Imagen("ladrillo_rojo"), Imagen("ladrillo_azul"), Imagen("ladrillo_amarillo") };
        ladrillo.prefabParticulas = Motor.Prefab(Objeto("Particulas"));
        // Sumador sits 0.5 above the brick's centre, at the top face of a brick 1 high. Its 1.5 by
        // 0.2 trigger therefore spans 0.4 to 0.6 above that centre.
        GameObject sumador = Objeto("Sumador", prefab, true, 0, 0.5f);
        Collider2D trigger = sumador.AddComponent<Collider2D>();
        trigger.size = new Vector2(1.5f, 0.2f);
        trigger.isTrigger = true;
        ladrillo.sumadorPuntos = sumador.AddComponent<SumadorPuntos>();
        manager.prefabLadrillo = Motor.Prefab(prefab);

        // The crane stands at height 5.8 and starts with the closed sprite. The base sits at -4
        // and ColliderDerrota at -8, 4 units below the base.
        GameObject grua = Objeto("Grua", null, true, 0, 5.8f);
        manager.grua = grua.transform;
        manager.imagenGrua = grua.AddComponent<SpriteRenderer>();
        manager.gruaAbierta = Imagen("grua_abierta");
        manager.gruaCerrada = Imagen("grua_cerrada");
        manager.imagenGrua.sprite = manager.gruaCerrada;
        GameObject suelo = Objeto("Base", null, true, 0, -4);
        suelo.AddComponent<SpriteRenderer>().sprite = Imagen("base");
        suelo.AddComponent<Collider2D>().size = new Vector2(1.5f, 1);
        // The revival platform starts hidden as a root object, with the same 1.5 by 1 collider as
        // the base; ManagerJuego holds it as prefabResureccion.
        manager.prefabResureccion = Objeto("PlataformaResurreccion", null, false);
        manager.prefabResureccion.AddComponent<SpriteRenderer>().sprite = Imagen("plataforma");
        manager.prefabResureccion.AddComponent<Collider2D>().size = new Vector2(1.5f, 1);

        manager.textoPuntos = Texto("Puntos", null, "0");
        manager.textoCuenta = Texto("CuentaAtras", null, "3");
        GameObject final = Objeto("PanelFinal", null, false);
        manager.textoPuntosFinales = Texto("PuntosFinales", final, "0");
        BotonesApp app = Objeto("BotonesApp").AddComponent<BotonesApp>();
        Boton("Replay", final, app, "BotonReplay");
        Boton("Menu", final, app, "BotonMenu");
        Boton("Compartir", final, app, "BotonCompartir");
        Boton("RankingFinal", final, app, "BotonRankingFinal");

        // ColliderDerrota is 20 wide at y -8, far wider than the 1.5 base. It carries Limite,
        // which receives the manager, the end panel, the game music and the second-chance panel
        // with its countdown and video button.
        manager.colliderDerrota = Objeto("ColliderDerrota", null, true, 0, -8);
        manager.colliderDerrota.AddComponent<Collider2D>().size = new Vector2(20, 1);
        Limite limite = manager.colliderDerrota.AddComponent<Limite>();
        limite.managerJuego = manager;
        limite.panelFinal = final;
        limite.musicaJuego = Objeto("MusicaJuego").AddComponent<AudioSource>();
        limite.panelSegundoIntento = Objeto("PanelSegundoIntento", null, false);
        limite.contadorSegundoIntento = Texto("Contador", limite.panelSegundoIntento, "5");
        Boton("VerVideo", limite.panelSegundoIntento, limite, "MostrarVideo");

        // The pause menu holds Pausa and Reanudar, both on ManagerJuego, plus its own mute button
        // built by BotonMusica.
        GameObject pausa = Objeto("MenuPausa");
        Boton("Pausa", pausa, manager, "Pausa");
        Boton("Reanudar", pausa, manager, "Reanudar");
        BotonMusica(pausa);
    }
}
