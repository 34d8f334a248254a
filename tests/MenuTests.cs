/*
 * Checks the main menu. LANG picks the language-dependent texts, images and share links; the tests
 * also cover the music toggle, the options panel, the scene buttons and the back key. Partida sets
 * LANG before the process starts, so each run has a single language.
 */
using Xunit;

public class MenuTests
{
    [Theory]
    [InlineData("es_ES.UTF-8", "Apila los ladrillos y levanta la torre más alta", "logo_castellano", "Música: sí", "¡Juega a ", "/index.html")]
    [InlineData("en_US.UTF-8", "Stack the bricks and raise the highest tower", "logo_ingles", "Music: yes", "¡Play ", "/indexEnglish.html")]
    public void ElIdiomaDelDispositivoEligeTextosEImagenes(string idioma, string titulo, string logo, string musica, string invitacion, string pagina)
    {
        using var partida = new Partida(idioma: idioma);
        string menu = partida.Pantalla();
        Assert.Contains("Titulo: \"" + titulo + "\"", menu);
        Assert.Contains("Logo: imagen " + logo, menu);
        Assert.Contains("Musica: \"" + musica + "\"", menu);
        // Sharing only prints a line; moving to Instrucciones then shows the instructions text in
        // the same language.
        partida.Enviar("pulsar BotonesApp.BotonCompartir", "pulsar BotonesApp.BotonInstrucciones");
        Assert.Contains(idioma.StartsWith("es") ? "Toca la pantalla" : "Tap the screen", partida.Pantalla());
        // Single fails unless exactly one share line was printed; that line must hold the invite
        // after " | " and end with the page for the language.
        string compartir = partida.Fin().Split('\n').Single(l => l.StartsWith("Compartir: "));
        Assert.Contains(" | " + invitacion, compartir);
        Assert.EndsWith(pagina, compartir);
    }

    [Fact]
    public void ElBotonDeMusicaQuitaYDevuelveElSonido()
    {
        using var partida = new Partida(idioma: "es_ES.UTF-8");
        // Each press flips the label, so two presses return it to the start.
        Assert.Contains("Musica: \"Música: no\"", partida.Enviar("pulsar Volumen.Mute").Pantalla());
        Assert.Contains("Musica: \"Música: sí\"", partida.Enviar("pulsar Volumen.Mute").Pantalla());
    }

    [Fact]
    public void ElPanelDeOpcionesSigueAbiertoAlVolverAlMenu()
    {
        using var partida = new Partida();
        // The options panel starts closed.
        Assert.DoesNotContain("OpcionesSinSesion", partida.Pantalla());
        partida.Enviar("pulsar CambioLogin.AbrirOpciones", "pulsar BotonesApp.BotonInstrucciones", "pulsar BotonesApp.BotonMenu");
        string menu = partida.Pantalla();
        // Once opened, the panel survives a trip to Instrucciones and back.
        Assert.Contains("OpcionesSinSesion", menu);
        Assert.DoesNotContain("PanelCerrado", menu);
        Assert.Contains("MejorPuntuacion: \"0\"", menu);
        // Without a session the menu offers Competir instead of Ranking.
        Assert.Contains("Competir: botón", menu);
        Assert.DoesNotContain("Ranking: botón", menu);
        menu = partida.Enviar("pulsar CambioLogin.CerrarOpciones").Pantalla();
        Assert.DoesNotContain("OpcionesSinSesion", menu);
        Assert.Contains("AbrirOpciones: botón", menu);
    }

    [Fact]
    public void LosBotonesDelMenuCarganSusEscenas()
    {
        using var partida = new Partida();
        string instrucciones = partida.Enviar("pulsar BotonesApp.BotonInstrucciones").Pantalla();
        Assert.StartsWith("== Instrucciones ==", instrucciones);
        // The instructions scene hides the banner.
        Assert.Contains("Banner: no", instrucciones);
        Assert.StartsWith("== Menu ==", partida.Enviar("pulsar BotonesApp.BotonMenu").Pantalla());
        // Without a session, RankingFinal leads to the login screen first.
        Assert.StartsWith("== LoginPreRanking ==", partida.Enviar("pulsar BotonesApp.BotonRankingFinal").Pantalla());
        // MasJuegos opens a web page instead of loading a scene; its URL is checked later in the
        // output.
        partida.Enviar("pulsar BotonesApp.BotonMenu", "pulsar BotonesApp.BotonMasJuegos");
        Assert.StartsWith("== Juego ==", partida.Enviar("pulsar BotonesApp.BototonJugar").Pantalla());
        string salida = partida.Fin();
        Assert.Contains("OpenURL: http://games.example/studio/index.html", salida);
        // Playing sends an analytics event with both login flags false, since no session was
        // opened.
        Assert.Contains("Analytics: Partida {Registrado Facebook: False, Registro Normal: False}", salida);
    }

    [Fact]
    public void LaTeclaAtrasMandaLaAppAlFondo()
    {
        using var partida = new Partida();
        // The back key comes out as a printed Android call that moves the app to the background.
        Assert.Contains("Android: com.unity3d.player.UnityPlayer.currentActivity.moveTaskToBack(True)", partida.Enviar("atras").Fin());
    }
}
