/*
 * Plays through the game scene and reads brick, camera and collider positions from screen lines.
 * It checks swinging, stacking, scoring, pause and the game-over flow. Jugar leaves each test
 * already past the countdown.
 */
using Xunit;

public class JuegoTests
{
    static Partida Jugar()
    {
        var partida = new Partida();
        Assert.Contains("CuentaAtras: \"3\"", partida.Enviar("pulsar BotonesApp.BototonJugar").Pantalla());
        partida.Enviar("esperar 3.5");
        return partida;
    }

    /// <summary>
    /// Keeps the order the screen lists them in, so [^1] is the brick still swinging.
    /// </summary>
    static List<(float x, float y)> Ladrillos(string pantalla) =>
        pantalla.Split('\n').Where(l => l.StartsWith("Ladrillo(Clone)")).Select(Partida.Posicion).ToList();

    [Fact]
    public void CadaLadrilloQueCaeSobreOtroSumaUnPisoYSeAlinea()
    {
        using var partida = Jugar();
        // Samples the first brick's x over 300 screens; its extremes must fall near -1.9 and 1.9.
        var vaiven = Enumerable.Range(0, 300).Select(_ => Ladrillos(partida.Pantalla())[0].x).ToList();
        Assert.InRange(vaiven.Min(), -1.95f, -1.85f);
        Assert.InRange(vaiven.Max(), 1.85f, 1.95f);
        string pantalla = partida.Soltar(3);
        Assert.Contains("Puntos: \"2\"", pantalla);
        var ladrillos = Ladrillos(pantalla);
        // The three bricks stack one unit apart starting at -3. The first and third share x
        // because each landed brick is aligned over the one beneath.
        Assert.Equal(new[] { -3f, -2f, -1f }, ladrillos.Take(3).Select(l => l.y));
        Assert.Equal(ladrillos[0].x, ladrillos[2].x);
        // The camera is expected to have risen to between 3 and 3.2.
        Assert.InRange(Partida.Posicion(pantalla.Split('\n').First(l => l.StartsWith("Camara"))).y, 3f, 3.2f);
        string salida = partida.Fin();
        // Only two of the three bricks land on another brick, hence two "alineado" lines against
        // three brick sounds.
        Assert.Equal(2, salida.Split('\n').Count(l => l == "alineado"));
        Assert.Equal(3, salida.Split('\n').Count(l => l == "Sonido Ladrillo(Clone): Play"));
    }

    [Fact]
    public void LaTorreGuardaSieteLadrillosYElLimiteLaSigue()
    {
        using var partida = Jugar();
        // Eight drops score seven, but only seven bricks remain, and the lowest now sits at -1
        // instead of -3.
        string pantalla = partida.Soltar(8);
        Assert.Contains("Puntos: \"7\"", pantalla);
        var ladrillos = Ladrillos(pantalla);
        Assert.Equal(7, ladrillos.Count);
        Assert.Equal(-1f, ladrillos[0].y);
        // The loss collider follows the bottom brick's x and sits three units under it, at -4.
        Assert.Equal((ladrillos[0].x, -4f), Partida.Posicion(pantalla.Split('\n').First(l => l.StartsWith("ColliderDerrota"))));
        // A partir de 5 pisos el vaivén va 0,01 más rápido.
        float antes = Ladrillos(partida.Pantalla())[^1].x;
        Assert.Equal(0.04f, Math.Abs(Ladrillos(partida.Pantalla())[^1].x - antes), 2);
    }

    [Fact]
    public void LaPausaParaElJuegoYBajaElVolumen()
    {
        using var partida = Jugar();
        // While paused, a tap and a second of waiting leave the brick where it was.
        float x = Ladrillos(partida.Enviar("pulsar ManagerJuego.Pausa").Pantalla())[0].x;
        string pantalla = partida.Enviar("tocar", "esperar 1").Pantalla();
        Assert.Equal(x, Ladrillos(pantalla)[0].x);
        Assert.Contains("Musica: \"Music: no\"", pantalla);
        pantalla = partida.Enviar("pulsar ManagerJuego.Reanudar", "esperar 1").Pantalla();
        Assert.NotEqual(x, Ladrillos(pantalla)[0].x);
        Assert.Contains("Musica: \"Music: yes\"", pantalla);
    }

    [Fact]
    public void AlPerderSeVeElPanelFinalYSeGuardaLaMejorPuntuacion()
    {
        using var partida = Jugar();
        partida.Soltar(2);
        // Two drops score one point; the failed third ends the game, and at one floor no second
        // chance is offered.
        string pantalla = partida.Soltar(1, fallar: true);
        Assert.Contains("PuntosFinales: \"1\"", pantalla);
        Assert.Contains("Intersticiales mostrados: 1", pantalla);
        Assert.DoesNotContain("PanelSegundoIntento", pantalla);
        pantalla = partida.Enviar("pulsar BotonesApp.BotonReplay").Pantalla();
        Assert.Contains("CuentaAtras: \"3\"", pantalla);
        Assert.DoesNotContain("PanelFinal", pantalla);
        // La revancha carga otro intersticial.
        Assert.Contains("Intersticiales mostrados: 2", partida.Enviar("esperar 3.5").Soltar(1, fallar: true));
        Assert.Contains("MejorPuntuacion: \"1\"", partida.Enviar("pulsar BotonesApp.BotonMenu").Pantalla());
        // Fin returns everything the process printed, including the music being stopped on the way
        // back to the menu.
        Assert.Contains("Sonido MusicaJuego: Stop", partida.Fin());
    }
}
