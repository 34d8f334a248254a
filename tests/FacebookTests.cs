/*
 * Signs in through the simulated Facebook login, whose account reaches the game through a
 * "facebook" order with an id, a name and an optional email, and checks what the local server logs
 * for it. It covers a first registration, a repeat sign-in, a cancelled login, an account without
 * email, and the friends ranking after publishing a score.
 */
using Xunit;

public class FacebookTests
{
    /// <summary>
    /// The account order has to come before the login button is pressed; the short wait lets the
    /// requests finish before the screen is read.
    /// </summary>
    static string EntrarConFacebook(Partida partida, string cuenta)
    {
        return partida.Enviar(cuenta, "pulsar CambioLogin.AbrirOpciones", "pulsar InicioFacebook.BotonLoginFacebook", "esperar 0.1").Pantalla();
    }

    [Fact]
    public void EntrarConFacebookRegistraYDaLaSesion()
    {
        using var servidor = new ServidorLocal();
        using var partida = new Partida(servidor);
        string menu = EntrarConFacebook(partida, "facebook 1001 Ana García ana@correo.es");
        Assert.Contains("OpcionesConSesion", menu);
        Assert.Contains("Ranking: botón", menu);
        // Registro drains the server output, so each later call sees only the requests made since
        // the previous one.
        string registro = servidor.Registro();
        Assert.Contains("register-facebook-user ana@correo.es SUCCESS", registro);
        Assert.Contains("log-user-access ana@correo.es SUCCESS", registro);
        // La segunda vez el usuario ya existe y solo se registra el acceso.
        partida.Enviar("pulsar Logout.LogOut", "pulsar BotonesApp.BotonInstrucciones", "pulsar BotonesApp.BotonMenu");
        Assert.Contains("OpcionesConSesion", EntrarConFacebook(partida, "facebook 1001 Ana García ana@correo.es"));
        registro = servidor.Registro();
        // The register request fails for an email the server already has, yet the access is still
        // logged and the session opened.
        Assert.Contains("register-facebook-user ana@correo.es ERROR", registro);
        Assert.Contains("log-user-access ana@correo.es SUCCESS", registro);
        // Tras cerrar sesión, un login cancelado no entra.
        partida.Enviar("pulsar Logout.LogOut", "pulsar BotonesApp.BotonInstrucciones", "pulsar BotonesApp.BotonMenu");
        menu = EntrarConFacebook(partida, "facebook");
        Assert.DoesNotContain("OpcionesConSesion", menu);
        Assert.Contains("PanelLogin", menu);
        Assert.Contains("PanelInicio", menu);
        // Empty because the cancelled login sends no request, and the earlier lines were already
        // drained by the previous call.
        Assert.Equal("", servidor.Registro());
        // En otra ejecución del juego la cuenta trae un token nuevo y entra igual.
        using var otra = new Partida(servidor);
        Assert.Contains("OpcionesConSesion", EntrarConFacebook(otra, "facebook 1001 Ana García ana@correo.es"));
        Assert.Contains("log-user-access ana@correo.es SUCCESS", servidor.Registro());
    }

    [Fact]
    public void UnaCuentaSinEmailSeRegistraConSuId()
    {
        using var servidor = new ServidorLocal();
        using var partida = new Partida(servidor);
        EntrarConFacebook(partida, "facebook 1002 Luis Pardo");
        // With no email in the account, the expected registration uses the id followed by
        // @facebook.com.
        Assert.Contains("register-facebook-user 1002@facebook.com SUCCESS", servidor.Registro());
    }

    [Fact]
    public void LaPuntuacionSePublicaYSeVeEntreLosAmigos()
    {
        using var servidor = new ServidorLocal();
        using var partida = new Partida(servidor);
        // Opens RankingFinal without a session, where the Facebook panel is offered, then logs in
        // from that panel.
        partida.Enviar("facebook 1001 Ana García", "pulsar BotonesApp.BotonRankingFinal", "pulsar InicioFacebook.BotonLoginFacebook", "esperar 0.2");
        string ranking = partida.Pantalla();
        Assert.StartsWith("== RankingFinal ==", ranking);
        Assert.Contains("PanelFacebook", ranking);
        partida.Enviar("pulsar RankingFinal.LogInFace", "pulsar RankingFinal.BotonContinuar", "esperar 0.1");
        Assert.DoesNotContain("PanelFacebook", partida.Enviar("pulsar BotonesApp.BotonMenu").Pantalla());
        // Once signed in with Facebook, the friends tab starts unselected but can be pressed.
        Assert.Contains("Amigos: imagen pestaña_negra, botón\n", partida.Enviar("pulsar BotonesApp.BotonRanking", "esperar 0.1").Pantalla());
        ranking = partida.Enviar("pulsar Ranking.BotonAmigos").Pantalla();
        Assert.Contains("Amigos: imagen pestaña_seleccionada", ranking);
        Assert.Contains("Nombres: \"Ana García\"", ranking);
        Assert.Contains("Puntuaciones: \"0\"", ranking);
        // Counts occurrences by splitting on the result text: the whole output must hold exactly
        // two successful score submissions.
        Assert.Equal(2, partida.Fin().Split("score submit result{\"success\":true}").Length - 1);
    }
}
