/*
 * Checks the session token the server sees across email registration, email login and Facebook
 * registration in one game run, and against a fresh run. It also checks how an incoming message is
 * printed.
 */
using System.Text.RegularExpressions;
using Xunit;

public class MensajesTests
{
    [Fact]
    public void ElTokenRecibidoEsElQueLlegaAlServidor()
    {
        using var servidor = new ServidorLocal();
        // Reads the token from the server log line for the given request. Registro drains, so each
        // call only finds a line produced since the previous one.
        string Token(string linea) => Regex.Match(servidor.Registro(), linea + " SUCCESS token=(\\w+)").Groups[1].Value;
        using var partida = new Partida(servidor);
        partida.Enviar("pulsar CambioLogin.AbrirOpciones", "escribir nombreRegistro Ana", "escribir emailRegistro ana@correo.es", "escribir contraseñaRegistro secreta", "pulsar WebServices.BotonRegistrar", "esperar 0.1").Pantalla();
        string token = Token("register-user ana@correo.es");
        Assert.NotEqual("", token);
        partida.Enviar("pulsar Logout.LogOut", "pulsar BotonesApp.BotonInstrucciones", "pulsar BotonesApp.BotonMenu", "pulsar CambioLogin.AbrirOpciones", "escribir emailVerificar ana@correo.es", "escribir contraseñaVerificar secreta", "pulsar WebServices.BotonLogin", "esperar 0.1").Pantalla();
        Assert.Equal(token, Token("verify-user ana@correo.es"));
        partida.Enviar("pulsar Logout.LogOut", "pulsar BotonesApp.BotonInstrucciones", "pulsar BotonesApp.BotonMenu", "pulsar CambioLogin.AbrirOpciones", "facebook 7 Luis Pardo luis@correo.es", "pulsar InicioFacebook.BotonLoginFacebook", "esperar 0.1").Pantalla();
        // The token stays the same within one process, even across a logout and a different
        // account.
        Assert.Equal(token, Token("register-facebook-user luis@correo.es"));
        using var otra = new Partida(servidor);
        otra.Enviar("pulsar CambioLogin.AbrirOpciones", "escribir emailVerificar ana@correo.es", "escribir contraseñaVerificar secreta", "pulsar WebServices.BotonLogin", "esperar 0.1").Pantalla();
        // A new process sends a different token for the same user.
        Assert.NotEqual(token, Token("verify-user ana@correo.es"));
    }

    [Fact]
    public void UnMensajeImprimeSusDatos()
    {
        using var partida = new Partida();
        // A "mensaje" order takes a title, " | ", a body and then key=value pairs; the expected
        // print leaves Tag empty.
        string salida = partida.Enviar("mensaje Nuevo récord | Alguien te ha superado nivel=3 juego=towers").Fin();
        Assert.Contains("Titulo: Nuevo récord\nBody: Alguien te ha superado\nTag: \nDatos mensaje...\nClave: nivel          Valor: 3\nClave: juego          Valor: towers", salida);
    }
}
