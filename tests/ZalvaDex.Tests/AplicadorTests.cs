/*
 * Unit tests of TransactionalApplier on throwaway folders. Aplicador builds each applier with path
 * rules rooted at the folder and with version.cfg inside it. One test checks that when preparing
 * an update, a second file matching the obsolete pattern gets a Reemplazar action and no Eliminar
 * action. The other checks that a rollback cancelled up front fails and leaves the stored journal
 * in the Revirtiendo state.
 */
using System.IO;
using System.Threading;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using ZalvaDex.Core;

namespace ZalvaDex.Tests;

public class AplicadorTests
{
    private static TransactionalApplier Aplicador(string raiz) => new(new PathRules(raiz, []),
        new VersionHelper(NullLogger<VersionHelper>.Instance), NullLogger.Instance, Path.Combine(raiz, "version.cfg"));

    [Fact]
    public void UnPatronObsoletoNoBorraElClonQueLaMismaOperacionSincroniza()
    {
        var raiz = Apoyo.CarpetaTemporal();
        File.WriteAllText(Path.Combine(raiz, "Bradaren.exe"), "v1");
        File.WriteAllText(Path.Combine(raiz, "Bradaren2.exe"), "v1");
        var aplicador = Aplicador(raiz);
        var paquete = new PackageInspection
        {
            Ok = true, Archivos = [new PackageFileEntry { Path = "Bradaren.exe", Size = 2 }], PatronesObsoletos = ["Bradaren?.exe"],
        };
        var journal = new UpdateJournal { CarpetaRespaldo = Path.Combine(Apoyo.CarpetaTemporal(), "respaldo") };

        // Preparar fills journal.Acciones. The journal store and the backup folder are separate
        // temp folders, so neither shares a folder with the app root.
        Assert.True(aplicador.Preparar(journal, paquete, new JournalStore(Apoyo.CarpetaTemporal()), CancellationToken.None).Ok);
        Assert.Contains(journal.Acciones, a => a.RutaRelativa == "Bradaren2.exe" && a.Tipo == FileActionKind.Reemplazar);
        Assert.DoesNotContain(journal.Acciones, a => a.RutaRelativa == "Bradaren2.exe" && a.Tipo == FileActionKind.Eliminar);
    }

    [Fact]
    public void UnRollbackInterrumpidoNoSeDaPorCompletoYQuedaParaRetomarse()
    {
        var journal = new UpdateJournal
        {
            CarpetaRespaldo = Apoyo.CarpetaTemporal(),
            Acciones = [new JournalFileAction { RutaRelativa = "Nuevo.dll", Tipo = FileActionKind.Crear, Estado = FileActionStatus.Aplicado }],
        };
        var store = new JournalStore(Apoyo.CarpetaTemporal());

        // A token that is already cancelled makes Revertir stop before it undoes the Crear action
        // that is marked Aplicado.
        Assert.False(Aplicador(Apoyo.CarpetaTemporal()).Revertir(journal, store, new CancellationToken(true)).Ok);
        // The state is read back from the store, so it is the saved journal, not the in-memory
        // object, that must still say Revirtiendo.
        Assert.Equal(UpdateState.Revirtiendo, store.Cargar()!.Estado);
    }
}
