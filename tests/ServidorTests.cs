/*
 * Exercises the game against the local server: email registration and login, field validation,
 * access logging, logout, the general and final rankings, and the error panel when no server
 * answers. Registrarse fills the registration form in a new game process. OtroJugador posts
 * requests straight to the server to add rival players and their scores.
 */
using Xunit;

public class ServidorTests
{
    static Partida Registrarse(ServidorLocal servidor, string nombre, string email, string contraseña = "secreta")
    {
        var partida = new Partida(servidor);
        // The 0.1 s wait lets the registration replies arrive before the caller reads a screen.
        partida.Enviar("pulsar MostrarEsconderBanner.EsconderBanner", "pulsar CambioLogin.AbrirOpciones", "escribir nombreRegistro " + nombre, "escribir emailRegistro " + email, "escribir contraseñaRegistro " + contraseña, "pulsar WebServices.BotonRegistrar", "esperar 0.1");
        return partida;
    }

    // Otro jugador se registra con la contraseña "x" (su MD5 después) y sube su puntuación.
    static void OtroJugador(ServidorLocal servidor, string email, string nombre, int puntos)
    {
        servidor.Peticion("register-user", new { email, name = nombre, password = "x" });
        servidor.Peticion("mole-game-upload-score", new { user_email = email, password = "9de9aa791dbd268d501b119870872ffe", game_id = "4", score = puntos.ToString() });
    }

    [Fact]
    public void RegistrarseIniciaLaSesion()
    {
        using var servidor = new ServidorLocal();
        using var partida = Registrarse(servidor, "Ana", "ana@correo.es");
        string menu = partida.Pantalla();
        Assert.Contains("OpcionesConSesion", menu);
        Assert.DoesNotContain("OpcionesSinSesion", menu);
        Assert.Contains("Ranking: botón", menu);
        // After registering, the menu shows the banner again even though Registrarse hid it.
        Assert.Contains("Banner: sí", menu);
        string registro = servidor.Registro();
        Assert.Contains("register-user ana@correo.es SUCCESS", registro);
        // Registering also logs an access for the new user.
        Assert.Contains("log-user-access ana@correo.es SUCCESS", registro);
    }

    /// <summary>
    /// Each row breaks one rule: a domain without a dot, a space inside the email or the password,
    /// a leading space in the name, or an empty email.
    /// </summary>
    [Theory]
    [InlineData("Ana", "ana@correo", "secreta")]
    [InlineData("Ana", "ana @correo.es", "secreta")]
    [InlineData("Ana", "ana@correo.es", "sec reta")]
    [InlineData(" Ana", "ana@correo.es", "secreta")]
    [InlineData("Ana", "", "secreta")]
    public void LosCamposNoValidosSeMarcanYNoSeEnvian(string nombre, string email, string contraseña)
    {
        using var servidor = new ServidorLocal();
        using var partida = Registrarse(servidor, nombre, email, contraseña);
        // All three fields are expected to be marked whichever one is wrong, and the empty
        // Registro shows that nothing was sent.
        Assert.Equal(3, partida.Pantalla().Split("imagen campo_erroneo").Length - 1);
        Assert.Equal("", servidor.Registro());
    }

    [Fact]
    public void UnEmailYaRegistradoMarcaLosCampos()
    {
        using var servidor = new ServidorLocal();
        // Registered directly with another password, so the game's register request finds the
        // email already taken.
        servidor.Peticion("register-user", new { email = "ana@correo.es", name = "Ana", password = "otra" });
        using var partida = Registrarse(servidor, "Ana", "ana@correo.es");
        string menu = partida.Pantalla();
        Assert.Equal(3, menu.Split("imagen campo_erroneo").Length - 1);
        // The registration panel stays open over the start panel.
        Assert.Contains("PanelRegistro", menu);
        Assert.Contains("PanelInicio", menu);
    }

    [Fact]
    public void IniciarSesionSoloConLaContraseñaBuena()
    {
        using var servidor = new ServidorLocal();
        // Fin ends the first process, so the user exists while the second run starts without a
        // session.
        Registrarse(servidor, "Ana", "ana@correo.es").Fin();
        using var partida = new Partida(servidor);
        partida.Enviar("pulsar CambioLogin.AbrirOpciones", "escribir emailVerificar ana@correo.es", "escribir contraseñaVerificar mala", "pulsar WebServices.BotonLogin", "esperar 0.1");
        string menu = partida.Pantalla();
        // Only the two login fields are marked, and the login panel stays open.
        Assert.Equal(2, menu.Split("imagen campo_erroneo").Length - 1);
        Assert.Contains("PanelLogin", menu);
        // Correcting the password in the same panel opens the session.
        menu = partida.Enviar("escribir contraseñaVerificar secreta", "pulsar WebServices.BotonLogin", "esperar 0.1").Pantalla();
        Assert.Contains("OpcionesConSesion", menu);
        Assert.Contains("Ranking: botón", menu);
    }

    [Fact]
    public void ElAccesoSeRegistraAlCargarElMenuYAlReintentar()
    {
        using var servidor = new ServidorLocal();
        using var partida = Registrarse(servidor, "Ana", "ana@correo.es");
        partida.Enviar("pulsar BotonesApp.BotonInstrucciones", "pulsar BotonesApp.BotonMenu", "pulsar Logged.ReintentarConexion").Pantalla();
        // One access is logged at registration, one when the menu loads again after Instrucciones,
        // and one on retrying.
        Assert.Equal(3, servidor.Registro().Split("log-user-access ana@correo.es SUCCESS").Length - 1);
    }

    [Fact]
    public void CerrarSesionBorraLaMejorPuntuacion()
    {
        using var servidor = new ServidorLocal();
        using var partida = Registrarse(servidor, "Ana", "ana@correo.es");
        // Two drops score one point.
        partida.Enviar("pulsar BotonesApp.BototonJugar", "esperar 3.5").Soltar(2);
        partida.Soltar(1, fallar: true);
        Assert.Contains("MejorPuntuacion: \"1\"", partida.Enviar("pulsar BotonesApp.BotonMenu").Pantalla());
        // Closes and reopens the options panel to reach the logout button.
        string menu = partida.Enviar("pulsar CambioLogin.CerrarOpciones", "pulsar CambioLogin.AbrirOpciones", "pulsar Logout.LogOut").Pantalla();
        // Logging out resets the best score shown to 0.
        Assert.Contains("MejorPuntuacion: \"0\"", menu);
        Assert.Contains("OpcionesSinSesion", menu);
        Assert.DoesNotContain("OpcionesConSesion", menu);
        Assert.Contains("Competir: botón", menu);
    }

    [Fact]
    public void ElRankingGeneralDaLaUltimaFilaAlJugadorFueraDelTop10()
    {
        using var servidor = new ServidorLocal();
        // Ten rivals with 10 to 100 points, so Ana with 0 ranks eleventh.
        for (int i = 1; i <= 10; i++)
        {
            string email = "jugador" + i + "@correo.es";
            OtroJugador(servidor, email, i == 10 ? "Bartolomé Esteban Murillo" : "Jugador " + i, i * 10);
        }
        using var partida = Registrarse(servidor, "Ana", "ana@correo.es");
        string ranking = partida.Enviar("pulsar BotonesApp.BotonRanking", "esperar 0.1").Pantalla();
        // The top nine fill the first rows, and the last row goes to the player at position 11.
        Assert.Contains("Posiciones: \"1 / 2 / 3 / 4 / 5 / 6 / 7 / 8 / 9 / 11\"", ranking);
        // The long name is cut to its first twelve characters followed by "...".
        Assert.Contains("Bartolomé Es...", ranking);
        // Jugador 1, tenth overall with 10 points, is left out to make room for Ana.
        Assert.EndsWith("Jugador 2 / Ana\"", ranking.Split('\n').First(l => l.Contains("Nombres")));
        Assert.Contains("Puntuaciones: \"100 / 90 / 80 / 70 / 60 / 50 / 40 / 30 / 20 / 0\"", ranking);
        // The highlighted row is the last one, where the player is listed.
        Assert.Contains("Remarcado10", ranking);
        Assert.Contains("Banner: no", ranking);
        // The loading indicator is gone once the results arrive.
        Assert.DoesNotContain("Cargando", ranking);
    }

    [Fact]
    public void ElRankingGeneralMarcaAlJugadorDelTop10YElErrorDelServidor()
    {
        // Not in a using block, because it is disposed in the middle of the test.
        var servidor = new ServidorLocal();
        using var partida = Registrarse(servidor, "Ana", "ana@correo.es");
        string ranking = partida.Enviar("pulsar BotonesApp.BotonRanking", "esperar 0.1").Pantalla();
        Assert.Contains("Nombres: \"Ana\"", ranking);
        Assert.Contains("Remarcado1", ranking);
        // The friends tab cannot be pressed without a Facebook session.
        Assert.Contains("Amigos: imagen pestaña_negra, botón no pulsable", ranking);
        // Un servidor nuevo no conoce al jugador.
        int puerto = new Uri(servidor.url).Port;
        // The new server takes the same port, so the game's URL now reaches a server that does not
        // know Ana.
        servidor.Dispose();
        using var otro = new ServidorLocal(puerto);
        Assert.Contains("PanelError", partida.Enviar("pulsar Ranking.BotonGeneral", "esperar 0.1").Pantalla());
    }

    [Fact]
    public void ElRankingFinalMuestraLasPuntuacionesCercanas()
    {
        using var servidor = new ServidorLocal();
        for (int i = 1; i <= 2; i++)
        {
            // Rivals with 1 and 3 points.
            OtroJugador(servidor, i + "@correo.es", "Jugador " + i, i * 2 - 1);
        }
        using var partida = Registrarse(servidor, "Ana", "ana@correo.es");
        // Three drops give Ana 2 points, between the two rivals.
        partida.Enviar("pulsar BotonesApp.BototonJugar", "esperar 3.5").Soltar(3);
        string ranking = partida.Soltar(1, fallar: true);
        ranking = partida.Enviar("pulsar BotonesApp.BotonRankingFinal", "esperar 0.1").Pantalla();
        Assert.Contains("Posiciones: \"1 / 2 / 3\"", ranking);
        // The final ranking lists the scores around the player: one above, the player, and one
        // below.
        Assert.Contains("Nombres: \"Jugador 2 / Ana / Jugador 1\"", ranking);
        Assert.Contains("Puntuaciones: \"3 / 2 / 1\"", ranking);
        // The player's row, the second one, is highlighted.
        Assert.Contains("Remarcado2", ranking);
        // Signed in by email, the player is not offered the Facebook panel.
        Assert.DoesNotContain("PanelFacebook", ranking);
        partida.Enviar("pulsar RankingFinal.BotonContinuar").Pantalla();
        // By the end, two successful uploads for Ana are expected.
        Assert.Equal(2, servidor.Registro().Split("mole-game-upload-score ana@correo.es SUCCESS").Length - 1);
    }

    [Fact]
    public void DesdeElRankingSinSesionSeRegistraYSeVaAlRankingFinal()
    {
        using var servidor = new ServidorLocal();
        using var partida = new Partida(servidor);
        // The registration form is filled on the screen RankingFinal leads to when there is no
        // session.
        partida.Enviar("pulsar BotonesApp.BotonRankingFinal", "escribir nombreRegistro Ana", "escribir emailRegistro ana@correo.es", "escribir contraseñaRegistro secreta", "pulsar WebServices.BotonRegistrar", "esperar 0.2");
        string ranking = partida.Pantalla();
        Assert.StartsWith("== RankingFinal ==", ranking);
        Assert.Contains("Nombres: \"Ana\"", ranking);
    }

    [Fact]
    public void SinServidorSeVeElPanelDeError()
    {
        // No ServidorLocal here: SERVIDOR is removed, so the game's request goes to its own URL,
        // and the test expects it to fail and show the error panel.
        using var partida = new Partida();
        partida.Enviar("pulsar CambioLogin.AbrirOpciones", "escribir nombreRegistro Ana", "escribir emailRegistro ana@correo.es", "escribir contraseñaRegistro secreta", "pulsar WebServices.BotonRegistrar");
        string menu = partida.Pantalla();
        Assert.Contains("PanelError", menu);
        Assert.Contains("PanelRegistro", menu);
        // The failed registration leaves no session and keeps the form open.
        Assert.DoesNotContain("OpcionesConSesion", menu);
    }
}
