/*
 * Drives the game process through Partida to check the banner and the rewarded second chance. It
 * covers whether the banner shows across menu buttons and play, and what follows a loss at five
 * floors depending on whether the video is watched to the end. Both later tests start from the
 * same loss, which PerderConCincoPisos builds and checks.
 */
using Xunit;

public class AnunciosTests
{
    [Fact]
    public void ElBannerSeVeEnElMenuYSeEscondeAlJugar()
    {
        using var partida = new Partida();
        Assert.Contains("Banner: sí", partida.Pantalla());
        // The banner line is the last line of every screen Pantalla returns, since it reads until
        // that line.
        Assert.Contains("Banner: no", partida.Enviar("pulsar MostrarEsconderBanner.EsconderBanner").Pantalla());
        Assert.Contains("Banner: sí", partida.Enviar("pulsar MostrarEsconderBanner.MostrarBanner").Pantalla());
        Assert.Contains("Banner: no", partida.Enviar("pulsar BotonesApp.BototonJugar").Pantalla());
    }

    // Con 5 pisos y el vídeo cargado, perder ofrece la segunda oportunidad.
    static Partida PerderConCincoPisos()
    {
        var partida = new Partida();
        // Waits out the three-second countdown before dropping. Six drops give five points
        // because, as the other tests expect, the first brick on a base scores nothing.
        partida.Enviar("pulsar BotonesApp.BototonJugar", "esperar 3.5");
        partida.Soltar(6);
        string pantalla = partida.Soltar(1, fallar: true);
        Assert.Contains("PanelSegundoIntento", pantalla);
        Assert.DoesNotContain("Ladrillo(Clone)", pantalla);
        Assert.DoesNotContain("PanelFinal", pantalla);
        return partida;
    }

    [Fact]
    public void ElVideoVistoDaLaSegundaOportunidadConLosPisos()
    {
        using var partida = PerderConCincoPisos();
        // Watching the video to the end removes the offer and adds a platform to build on again.
        string pantalla = partida.Enviar("pulsar Limite.MostrarVideo", "video visto").Pantalla();
        Assert.DoesNotContain("PanelSegundoIntento", pantalla);
        Assert.Contains("PlataformaResurreccion", pantalla);
        // The first brick lands on the new platform without scoring, so two drops raise five
        // points to six.
        pantalla = partida.Soltar(2);
        Assert.Contains("Puntos: \"6\"", pantalla);
        Assert.DoesNotContain("PanelFinal", pantalla);
        // Una segunda derrota acaba la partida.
        pantalla = partida.Soltar(1, fallar: true);
        Assert.Contains("PuntosFinales: \"6\"", pantalla);
        Assert.Contains("Intersticiales mostrados: 1", pantalla);
    }

    /// <summary>
    /// The two rows lose the chance in different ways: closing the video before it ends, or
    /// pressing nothing at all. In both, the first step still leaves the final panel hidden and the
    /// second shows it with the five points kept.
    /// </summary>
    [Theory]
    [InlineData("pulsar Limite.MostrarVideo", "video cerrado")]
    [InlineData("esperar 3.5", "esperar 1.5")]
    public void SinVerElVideoEnteroSeAcabaLaPartida(string orden, string despues)
    {
        using var partida = PerderConCincoPisos();
        Assert.DoesNotContain("PanelFinal", partida.Enviar(orden).Pantalla());
        string pantalla = partida.Enviar(despues).Pantalla();
        Assert.Contains("PuntosFinales: \"5\"", pantalla);
        Assert.Contains("Intersticiales mostrados: 1", pantalla);
        Assert.DoesNotContain("PanelSegundoIntento", pantalla);
        // La partida se pierde una sola vez, no en cada fotograma.
        Assert.Single(partida.Enviar("esperar 1").Fin().Split('\n'), l => l.ToLower().StartsWith("pierdes"));
    }
}
