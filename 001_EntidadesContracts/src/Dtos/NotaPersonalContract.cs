using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // Contratos del servicio de notas personales (post-it).

    /// <summary>Constantes y topes de las notas personales.</summary>
    public static class NotaPersonalContract
    {
        public const int MaxNotas = 80;
        public const int MaxCaracteres = 200;
        public const int MaxDestinos = 5;
        // Tope de copias PENDIENTES que una persona puede tener recibidas.
        public const int MaxCompartidasPendientes = 50;
        // Ventana en la que se conserva una copia ya marcada como hecha.
        public const int DiasCompartidasHechas = 7;
        public const int RepetirPorDefectoMin = 180;

        public const string Ilegible = "No se pudo leer la nota";

        public const string TipoNota = "NOTA";
        public const string TipoUnica = "UNICA";
        public const string TipoDiaria = "DIARIA";
        public const string TipoSemanal = "SEMANAL";
        public const string TipoMensual = "MENSUAL";

        public const string EstadoActiva = "ACTIVA";
        public const string EstadoHecha = "HECHA";

        // Código del tipo de destino de sala.
        public const string DestinoSala = "S";
        public const string DestinoUsuario = "U";

        public static readonly string[] Colores =
        [
            "#FFF59D",
            "#FFCC80",
            "#A5D6A7",
            "#90CAF9",
            "#CE93D8",
            "#F48FB1"
        ];

        public static readonly int[] Repeticiones = [0, 60, 120, 180, 240, 360, 480];
    }

    public class NotaDuenoDto
    {
        // Usuario completo. Por él se busca en dbo.usuarios.
        public string Usuario { get; set; } = null!;
        // Abreviado en español. El frontend no lo traduce.
        public string Nombre { get; set; } = null!;
    }

    // Un destino de la lista de compartir: una sala o un usuario completo.
    public class NotaDestinoDto
    {
        public string Tipo { get; set; } = null!;
        // RoomId de la sala o usuario completo del destinatario.
        public string Id { get; set; } = null!;
        public string Nombre { get; set; } = null!;
    }

    // Constancia de que un destinatario vio la nota compartida.
    public class NotaVistaDto
    {
        // Usuario completo de quien leyó.
        public string Usuario { get; set; } = null!;
        // Abreviado en español. El frontend no traduce.
        public string Nombre { get; set; } = null!;
        public DateTimeOffset VistaEn { get; set; }
    }

    public class NotaPersonalDto
    {
        public Guid NotaId { get; set; }
        public string? Texto { get; set; }
        public bool Ilegible { get; set; }
        public string? Color { get; set; }
        public int PosX { get; set; }
        public int PosY { get; set; }
        public int CapaZ { get; set; }
        public string Tipo { get; set; } = null!;
        public int? DiasSemana { get; set; }
        public int? DiaMes { get; set; }
        public bool ConRecordatorio { get; set; }
        public DateTimeOffset? RecordarEn { get; set; }
        public string? HoraRecordatorio { get; set; }
        public int RepetirCadaMin { get; set; }
        public DateTimeOffset? ProximoAviso { get; set; }
        public DateTimeOffset? PospuestaHasta { get; set; }
        public string Estado { get; set; } = null!;
        public bool HechaEnPeriodoActual { get; set; }
        public bool TocaHoy { get; set; }
        public string? Version { get; set; }
        public bool EsMia { get; set; }
        public NotaDuenoDto Dueno { get; set; } = null!;
        public string? HechaPor { get; set; }
        public string? HechaPorNombre { get; set; }
        public DateTimeOffset? HechaEn { get; set; }
        public bool Compartida { get; set; }
        public List<NotaDestinoDto>? Destinos { get; set; }
        public string? CompartidaDesde { get; set; }
        public DateTimeOffset? CompartidaEn { get; set; }
        // Solo se llena con true cuando la persona que mira es la original.
        public bool Vista { get; set; }
        public List<NotaVistaDto>? Vistas { get; set; }
        public DateTimeOffset CreadaEn { get; set; }
        public DateTimeOffset ActualizadaEn { get; set; }
    }

    public class NotaPersonalListaDto
    {
        public DateTimeOffset Ahora { get; set; }
        public List<NotaPersonalDto> Notas { get; set; } = new();

        // Separadas de Notas para que nunca cuenten contra el tope de 80.
        public List<NotaPersonalDto> CompartidasConmigo { get; set; } = new();

        public int Maximo { get; set; } = NotaPersonalContract.MaxNotas;
        public int MaxCaracteres { get; set; } = NotaPersonalContract.MaxCaracteres;
    }

    public class NotaDestinoSalaDto
    {
        public string RoomId { get; set; } = null!;
        public string Nombre { get; set; } = null!;
        // Miembros de la sala agrupados por si la sala mezcla varias
        // empresas, que no es regla de negocio.
        public int MiembrosMismaEmpresa { get; set; }
        public int MiembrosOtraEmpresa { get; set; }
        // Solo nombres. El frontend decide el aviso de exposición.
        public List<string> NombresOtraEmpresa { get; set; } = new();
    }

    public class NotaDestinoUsuarioDto
    {
        // Completo. Por él se abre el chat.
        public string Usuario { get; set; } = null!;
        public string Nombre { get; set; } = null!;
    }

    public class NotaDestinosDto
    {
        // Lo que el backend detecta por sí mismo, sin que nadie declare
        // presencia en una sala.
        public List<NotaDestinoSalaDto> Salas { get; set; } = new();
        public List<NotaDestinoUsuarioDto> Usuarios { get; set; } = new();
    }

    public class NotaDestinoEntradaDto
    {
        public string Tipo { get; set; } = null!;
        // RoomId o usuario completo.
        public string Id { get; set; } = null!;
    }

    public class NotaCompartirDto
    {
        public List<NotaDestinoEntradaDto> Destinos { get; set; } = new();
    }

    public class NotaCrearDto
    {
        public Guid NotaId { get; set; }
        public string? Texto { get; set; }
        public string? Color { get; set; }
        public int PosX { get; set; }
        public int PosY { get; set; }
    }

    public class NotaTextoDto
    {
        public string Texto { get; set; } = null!;
    }

    public class NotaPosicionDto
    {
        public int PosX { get; set; }
        public int PosY { get; set; }
        public int CapaZ { get; set; }
    }

    public class NotaConfiguracionDto
    {
        public string? Color { get; set; }
        public string Tipo { get; set; } = null!;
        public int? DiasSemana { get; set; }
        public int? DiaMes { get; set; }
        public bool ConRecordatorio { get; set; }
        public DateTimeOffset? RecordarEn { get; set; }
        public string? HoraRecordatorio { get; set; }
        public int RepetirCadaMin { get; set; } = NotaPersonalContract.RepetirPorDefectoMin;
    }

    public class NotaPosponerDto
    {
        public int Minutos { get; set; }
    }
}
