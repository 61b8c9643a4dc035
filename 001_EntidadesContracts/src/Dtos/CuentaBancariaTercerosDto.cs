/*
 * Data shapes for third-party bank accounts, destination accounts, accounts tied to item types,
 * auxiliary accounts, ledger-account updates for many master records, and income and expense
 * accounts with a payroll suggestion set. Each type is a plain container. The update types share a
 * pattern of a record key, one or more ledger account codes, and codempresa. Only the paged result
 * and the payroll input create lists on construction, so those start empty. All string members
 * here start null unless set.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class CuentaBancariaTercerosDto
    {
        public string codigo { get; set; }
        public string tipoTitular { get; set; }
        public int codempresa { get; set; }
        public string nrocuenta { get; set; }
        public string tipocta { get; set; }
        public string bco { get; set; }
        /// <summary>
        /// NombreProveedor_Error is the only nullable member and is absent from the add and modify
        /// shapes below, so it appears only on this type.
        /// </summary>
        public string? NombreProveedor_Error { get; set; }
    }

    public class CuentaBancariaTercerosObtenerTodosDto
    {
        public string Cuenta { get; set; }
        public string Tipo { get; set; }
        public string Banco { get; set; }
    }

    public class CuentaBancariaTercerosCboDto
    {
        public string Codigo { get; set; }
        public string Tipo { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>
    /// Same members as CuentaBancariaTercerosDto minus NombreProveedor_Error, so values can be
    /// copied field by field between them.
    /// </summary>
    public class CuentaBancariaTercerosAgregarDto
    {
        public string codigo { get; set; }
        public string tipoTitular { get; set; }
        public int codempresa { get; set; }
        public string nrocuenta { get; set; }
        public string tipocta { get; set; }
        public string bco { get; set; }
    }

    /// <summary>
    /// Identical member list to the add shape; only the type itself tells a modify request from an
    /// add.
    /// </summary>
    public class CuentaBancariaTercerosModificarDto
    {
        public string codigo { get; set; }
        public string tipoTitular { get; set; }
        public int codempresa { get; set; }
        public string nrocuenta { get; set; }
        public string tipocta { get; set; }
        public string bco { get; set; }
    }

    public class CuentaBancariaTercerosPaginadoDto
    {
        /// <summary>
        /// totalpaginas is an independent int, not derived from filas.Count, so the two are set
        /// separately.
        /// </summary>
        public int totalpaginas { get; set; }
        public List<CuentaBancariaTercerosDto> filas { get; set; } = new();
    }

    public class CuentaDestinoDto
    {
        public string codpais { get; set; }
        public string cuentaDestino { get; set; }
        public string cuentaOrigen { get; set; }
        public int codempresa { get; set; }
    }

    public class CuentaTipoArticuloDto
    {
        public string codigo { get; set; }
        public string tipoarticulo { get; set; }
        /// <summary>
        /// Sales and purchase accounts are two members here, while the MP variant below keeps a
        /// single cuenta.
        /// </summary>
        public string CtaVta { get; set; }
        public string CtaCompra { get; set; }
    }

    public class CuentaTipoArticuloMPDto
    {
        public string codigo { get; set; }
        public string tipoarticulo { get; set; }
        public string cuenta { get; set; }
    }

    public class CuentaTipoArticuloCuentaDto
    {
        public string codigo { get; set; }
        public string tipoarticulo { get; set; }
        public string cuenta { get; set; }
        /// <summary>
        /// Nullable, so a row can carry the account code without its name.
        /// </summary>
        public string? NombreCuenta { get; set; }
    }

    public class CuentaAuxiliarDto
    {
        public string codAuxiliar { get; set; }
        public string cuenta { get; set; }
        public int codempresa { get; set; }
    }

    public class CuentaActualizarBancoDto
    {
        public string codcuenta { get; set; }
        public string codcuentaactivo1 { get; set; }
        public int codempresa { get; set; }
    }

    public class CuentaActualizarCajaDto
    {
        public string codcaja { get; set; }
        public string codcuentaactivo1 { get; set; }
        public int codempresa { get; set; }
    }

    public class CuentaActualizarClienteDto
    {
        public string codcliente { get; set; }
        public string codcuentaactivo1 { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Documents and concepts take four numbered account codes, while adjustment types take two and
    /// taxes take one asset and one liability code.
    /// </summary>
    public class CuentaActualizarDocumentoDto
    {
        public string tipodoc { get; set; }
        public string codcuenta1 { get; set; }
        public string codcuenta2 { get; set; }
        public string codcuenta3 { get; set; }
        public string codcuenta4 { get; set; }
        public int codempresa { get; set; }
    }

    public class CuentaActualizarConceptoDto
    {
        public string codconcepto { get; set; }
        public string codcuenta1 { get; set; }
        public string codcuenta2 { get; set; }
        public string codcuenta3 { get; set; }
        public string codcuenta4 { get; set; }
        public int codempresa { get; set; }
    }

    public class CuentaActualizarImpuestoDto
    {
        public string codimp { get; set; }
        public string codcuentaactivo1 { get; set; }
        public string codcuentapasivo1 { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Suppliers take one liability account code and two asset account codes.
    /// </summary>
    public class CuentaActualizarProveedorDto
    {
        public string codproveedor { get; set; }
        public string codcuentapasivo1 { get; set; }
        public string codcuentaactivo1 { get; set; }
        public string codcuentaactivo2 { get; set; }
        public int codempresa { get; set; }
    }

    public class CuentaActualizarTipoAjusteDto
    {
        public string codtipoajuste { get; set; }
        public string codcuenta1 { get; set; }
        public string codcuenta2 { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Item types are keyed by both codigo and tipoarticulo and carry income, inventory and cost
    /// accounts.
    /// </summary>
    public class CuentaActualizarTipoArticuloDto
    {
        public string codigo { get; set; }
        public string tipoarticulo { get; set; }
        public string codcuentaingreso1 { get; set; }
        public string codcuentainventario { get; set; }
        public string codcuentacosto { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Unlike the other update shapes, this one has no record key besides codempresa; each string
    /// member is a separate account code.
    /// </summary>
    public class CuentaActualizarGeneralesDto
    {
        public string clientes { get; set; }
        public string proveedores { get; set; }
        public string tarjetas { get; set; }
        public string cheques { get; set; }
        public string caja { get; set; }
        public string retir { get; set; }
        public string retiva { get; set; }
        public string proveedorExt { get; set; }
        public string ImportacionTrans { get; set; }
        public string clientes9 { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// ctaempleado and pagoproveedor are ints, not bools; nombrecuenta and descripcioncuenta are
    /// the only nullable strings.
    /// </summary>
    public class CuentaIngresoEgresoDto
    {
        public string codcuentaingresoegreso { get; set; }
        public string nombre { get; set; }
        public string codcuenta { get; set; }
        public string codtipo { get; set; }
        public string? nombrecuenta { get; set; }
        public int codempresa { get; set; }
        public string? descripcioncuenta { get; set; }
        public int ctaempleado { get; set; }
        public int pagoproveedor { get; set; }
    }

    /// <summary>
    /// Uses PascalCase names that do not match CuentaIngresoEgresoDto, so mapping between the two
    /// needs explicit assignments.
    /// </summary>
    public class CuentaIngresoEgresoMovDto
    {
        public string CodCta { get; set; }
        public string Nombre { get; set; }
        public string Cuenta { get; set; }
        public string NombreCta { get; set; }
        public string Tipo { get; set; }
    }

    public class CuentaIngresoEgresoNombreDto
    {
        public string codcuentaingresoegreso { get; set; }
        public string nombre { get; set; }
        public string codcuenta { get; set; }
    }

    public class CuentaIngresoEgresoBuscarInputDto
    {
        public int codempresa { get; set; }
        public string termino { get; set; }
    }

    /// <summary>
    /// Repeats the main record without codtipo, ctaempleado or pagoproveedor, and declares
    /// nombrecuenta and descripcioncuenta as non-nullable.
    /// </summary>
    public class CuentaIngresoEgresoBuscarDto
    {
        public string codcuentaingresoegreso { get; set; }
        public string nombre { get; set; }
        public string codcuenta { get; set; }
        public string nombrecuenta { get; set; }
        public int codempresa { get; set; }
        public string descripcioncuenta { get; set; }
    }

    /// <summary>
    /// The main record minus nombrecuenta and descripcioncuenta.
    /// </summary>
    public class CuentaIngresoEgresoUpsertDto
    {
        public string codcuentaingresoegreso { get; set; }
        public string nombre { get; set; }
        public string codcuenta { get; set; }
        public string codtipo { get; set; }
        public int ctaempleado { get; set; }
        public int codempresa { get; set; }
        public int pagoproveedor { get; set; }
    }

    public class CuentaIngresoEgresoNominaSugRowDto
    {
        /// <summary>
        /// Orden is an int position. ConceptoLogico, Codigo and CodCuenta are nullable, so a
        /// suggestion can name an entry that has no code or account yet.
        /// </summary>
        public int Orden { get; set; }
        public string? ConceptoLogico { get; set; }
        public string Nombre { get; set; }
        public string? Codigo { get; set; }
        public string? CodCuenta { get; set; }
    }

    public class CuentaIngresoEgresoAplicarNominaInputDto
    {
        public int codempresa { get; set; }
        public List<CuentaIngresoEgresoNominaSugRowDto> Sugerencias { get; set; } = new List<CuentaIngresoEgresoNominaSugRowDto>();
    }
}
