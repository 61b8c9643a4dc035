/*
 * Defines the company shapes: a full read record, inputs to add, modify, save and delete a
 * company, and four result types that share the same members for success, error, code, trace id,
 * Retryable and the failing step. Each per-document counter is its own int property, except
 * correremision, which is long. EmpresaGuardarInputDto instead carries the counters as a
 * string-keyed map of long values. Tax data travels as a nested EmpresaTribInputDto in the add,
 * save, modify and read-view shapes. The remaining types are parameter sets, lookup rows and
 * single-value wrappers, most with no defaults, so unset strings are null and unset numbers are 0.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Repeats the counters and master fields of EmpresaDto except dtnm, dtnm1 and
    /// correConciliacion, and adds the nested Tributario object.
    /// </summary>
    public class EmpresaAgregarMaestroInputDto
    {
        public int codempresa { get; set; }
        public string nombre { get; set; }
        public string direccion { get; set; }
        public string tlf { get; set; }
        public string aux { get; set; }
        public string ruc { get; set; }
        public string leu { get; set; }
        public string GarantiaInfoAdicional { get; set; }
        /// <summary>
        /// Counters carry no range check here, so 0 and negative values pass through unchanged; an
        /// int counter tops out at 2,147,483,647.
        /// </summary>
        public int correcxcISLR { get; set; }
        public int correcxcFACT { get; set; }
        public int correcxcIMUN { get; set; }
        public int correcxcRIVA { get; set; }
        public int correcxcNDB { get; set; }
        public int correcxcNCR { get; set; }
        public int correcxcAJNM { get; set; }
        public int correcxcAJPM { get; set; }
        public int correcxcADEL { get; set; }
        public int correcxcCOBR { get; set; }
        public int correcxcCOTI { get; set; }
        public int correcxcDEVO { get; set; }
        public int correcxcPEDI { get; set; }
        public int correcxcDESP { get; set; }
        public int correcxcENT { get; set; }
        public int correcxpISLR { get; set; }
        public int correcxpFACT { get; set; }
        public int correcxpIMUN { get; set; }
        public int correcxpRIVA { get; set; }
        public int correcxpNDB { get; set; }
        public int correcxpNCR { get; set; }
        public int correcxpAJNM { get; set; }
        public int correcxpAJPM { get; set; }
        public int correcxpADEL { get; set; }
        public int correcxpCOMP { get; set; }
        public int correcxpPAGO { get; set; }
        public int correcxpDEVO { get; set; }
        public int correcxpORDE { get; set; }
        public int correcxpIMP { get; set; }
        public int correcxpPREV { get; set; }
        public int correinvAJUSTE { get; set; }
        public int corremovBANC { get; set; }
        public int corremovCAJA { get; set; }
        public int corremovORDEN { get; set; }
        public int correTOMA { get; set; }
        public int correARQUEO { get; set; }
        public int aplicaarqueo { get; set; }
        public int correrequi { get; set; }
        public int correrecepcion { get; set; }
        public int corretraslado { get; set; }
        /// <summary>
        /// Declared long, unlike its neighbours, so a value such as 3,000,000,000 fits here but
        /// would overflow any of the int counters.
        /// </summary>
        public long correremision { get; set; }
        public int contabilidadenlinea { get; set; }
        public string titulotributario1 { get; set; }
        public string titulotributario2 { get; set; }
        public string codmoneda { get; set; }
        public string correoelectronico { get; set; }
        /// <summary>
        /// Has no initializer and stays null when the caller sends no tax data.
        /// </summary>
        public EmpresaTribInputDto Tributario { get; set; }
    }

    /// <summary>
    /// Has the same six members as EmpresaGuardarResultDto, EmpresaEliminarResultDto and
    /// EmpresaModificarMaestroResultDto, so callers can read Success and then Error, Code and
    /// PasoQueFallo the same way for each.
    /// </summary>
    public class EmpresaAgregarMaestroResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
    }

    /// <summary>
    /// Full read shape of a company; besides the counters it has dtnm, dtnm1 and correConciliacion,
    /// which none of this file's input types carries.
    /// </summary>
    public class EmpresaDto
    {
        public int codempresa { get; set; }
        public string nombre { get; set; }
        public string direccion { get; set; }
        public string tlf { get; set; }
        public string ruc { get; set; }
        public string aux { get; set; }
        public string dtnm { get; set; }
        public string dtnm1 { get; set; }
        public string leu { get; set; }
        public string GarantiaInfoAdicional { get; set; }
        public int correcxcISLR { get; set; }
        public int correcxcFACT { get; set; }
        public int correcxcIMUN { get; set; }
        public int correcxcRIVA { get; set; }
        public int correcxcNDB { get; set; }
        public int correcxcNCR { get; set; }
        public int correcxcAJNM { get; set; }
        public int correcxcAJPM { get; set; }
        public int correcxcADEL { get; set; }
        public int correcxcCOBR { get; set; }
        public int correcxcCOTI { get; set; }
        public int correcxcDEVO { get; set; }
        public int correcxcPEDI { get; set; }
        public int correcxcDESP { get; set; }
        public int correcxcENT { get; set; }
        public int correcxpISLR { get; set; }
        public int correcxpFACT { get; set; }
        public int correcxpIMUN { get; set; }
        public int correcxpRIVA { get; set; }
        public int correcxpNDB { get; set; }
        public int correcxpNCR { get; set; }
        public int correcxpAJNM { get; set; }
        public int correcxpAJPM { get; set; }
        public int correcxpADEL { get; set; }
        public int correcxpCOMP { get; set; }
        public int correcxpPAGO { get; set; }
        public int correcxpDEVO { get; set; }
        public int correcxpORDE { get; set; }
        public int correcxpIMP { get; set; }
        public int correcxpPREV { get; set; }
        public int correinvAJUSTE { get; set; }
        public int corremovBANC { get; set; }
        public int corremovCAJA { get; set; }
        public int corremovORDEN { get; set; }
        public int correTOMA { get; set; }
        public int correARQUEO { get; set; }
        public int aplicaarqueo { get; set; }
        public int correrequi { get; set; }
        public int correrecepcion { get; set; }
        public int corretraslado { get; set; }
        public long correremision { get; set; }
        public int correConciliacion { get; set; }
        public int contabilidadenlinea { get; set; }
        public string titulotributario1 { get; set; }
        public string titulotributario2 { get; set; }
        public string codmoneda { get; set; }
        public string correoelectronico { get; set; }
    }

    public class EmpresaAccesoDto
    {
        public int Codigo { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>
    /// Like EmpresaAccesoDto, this uses Codigo and Nombre where the other shapes use codempresa and
    /// nombre, and it adds dtnm and ruc.
    /// </summary>
    public class EmpresaAcceso2Dto
    {
        public int Codigo { get; set; }
        public string Nombre { get; set; }
        public string dtnm { get; set; }
        public string ruc { get; set; }
    }

    public class EmpresaTop2Dto
    {
        public string dtnm { get; set; }
        public string nombre { get; set; }
    }

    /// <summary>
    /// Save input that carries the counters in the Correlativos map instead of one property each,
    /// and that has no leu field.
    /// </summary>
    public class EmpresaGuardarInputDto
    {
        public int codempresa { get; set; }
        public string nombre { get; set; }
        public string direccion { get; set; }
        public string tlf { get; set; }
        public string ruc { get; set; }
        public string aux { get; set; }
        public string titulotributario1 { get; set; }
        public string titulotributario2 { get; set; }
        public string codmoneda { get; set; }
        public string correoelectronico { get; set; }
        public string GarantiaInfoAdicional { get; set; }
        public int aplicaarqueo { get; set; }
        public string claveSriNueva { get; set; }
        /// <summary>
        /// Keys are strings and values are long, so an entry can exceed the int range of the
        /// per-property counters; the map has no initializer and is null when not sent, and a key
        /// absent from it holds no value at all rather than 0.
        /// </summary>
        public Dictionary<string, long> Correlativos { get; set; }
        public EmpresaTribInputDto Tributario { get; set; }
    }

    /// <summary>
    /// Tax sub-object with int fields for contribuyente, rimpePopular and rimpeEmprendedor and
    /// string fields for the rest; none has a default.
    /// </summary>
    public class EmpresaTribInputDto
    {
        public string rucRepresentante { get; set; }
        public string Representante { get; set; }
        public string rucContador { get; set; }
        public string Contador { get; set; }
        public int contribuyente { get; set; }
        public string nroContribuyente { get; set; }
        public string AgenteRetencion { get; set; }
        public string ObligadoContabilidad { get; set; }
        public int rimpePopular { get; set; }
        public int rimpeEmprendedor { get; set; }
        public string artesano { get; set; }
        public string gerente { get; set; }
    }

    /// <summary>
    /// Adds tieneTrib to the tax fields; because it derives from EmpresaTribInputDto, an instance
    /// can be assigned wherever a Tributario property is typed as the base class.
    /// </summary>
    public class EmpresaTribDto : EmpresaTribInputDto
    {
        public bool tieneTrib { get; set; }
    }

    public class EmpresaGuardarResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
    }

    /// <summary>
    /// These three wrappers each hold one Valor, of type bool, int or string; when unset, they are
    /// false, 0 and null.
    /// </summary>
    public class EmpresaBoolResultDto
    {
        public bool Valor { get; set; }
    }

    public class EmpresaIntResultDto
    {
        public int Valor { get; set; }
    }

    public class EmpresaStringResultDto
    {
        public string Valor { get; set; }
    }

    /// <summary>
    /// Carries only the company code, with no validation attribute, so an unset value arrives as 0.
    /// </summary>
    public class EmpresaEliminarInputDto
    {
        public int codempresa { get; set; }
    }

    public class EmpresaEliminarResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
    }

    /// <summary>
    /// Defaults apply to any new instance whose members are not assigned: ModoAutorizacion "A",
    /// BAutoAutoriza true, MinutosSuspenso 60, HoraCorteAutomatico 22, MinutosReintentoSri 15, and
    /// EnviaCorreoAuto and Activo true. A payload that omits a member keeps its default, but one
    /// that sends null for ModoAutorizacion replaces it with null; Codempresa is 0 and
    /// UsuarioModificacion null until set.
    /// </summary>
    public class EmpresaFEparametrosDto
    {
        public int Codempresa { get; set; }
        public string ModoAutorizacion { get; set; } = "A";
        public bool BAutoAutoriza { get; set; } = true;
        public int MinutosSuspenso { get; set; } = 60;
        public int HoraCorteAutomatico { get; set; } = 22;
        public int MinutosReintentoSri { get; set; } = 15;
        public bool EnviaCorreoAuto { get; set; } = true;
        public bool Activo { get; set; } = true;
        public string UsuarioModificacion { get; set; }
    }

    /// <summary>
    /// Read view that pairs the master fields and Tributario with three extra members,
    /// EsEmpresaSesion, PuedeEditar and MotivoSoloLectura.
    /// </summary>
    public class EmpresaFichaDto
    {
        public int codempresa { get; set; }
        public string nombre { get; set; }
        public string direccion { get; set; }
        public string tlf { get; set; }
        public string ruc { get; set; }
        public string aux { get; set; }
        public string titulotributario1 { get; set; }
        public string titulotributario2 { get; set; }
        public string codmoneda { get; set; }
        public string correoelectronico { get; set; }
        public string GarantiaInfoAdicional { get; set; }
        public int aplicaarqueo { get; set; }
        public EmpresaTribInputDto Tributario { get; set; }
        public bool EsEmpresaSesion { get; set; }
        public bool PuedeEditar { get; set; }
        public string MotivoSoloLectura { get; set; }
    }

    /// <summary>
    /// Names two company codes, codempresa and codempresaLogo2, and carries the logo as the string
    /// Logo2Base64, whereas EmpresaParametrosActualizarLogoInputDto carries logo2 as a byte array.
    /// </summary>
    public class EmpresaModificarMaestroInputDto
    {
        public int codempresa { get; set; }
        public int codempresaLogo2 { get; set; }
        public string nombre { get; set; }
        public string direccion { get; set; }
        public string GarantiaInfoAdicional { get; set; }
        public string tlf { get; set; }
        public string aux { get; set; }
        public string ruc { get; set; }
        public string titulotributario1 { get; set; }
        public string titulotributario2 { get; set; }
        public string codmoneda { get; set; }
        public string correoelectronico { get; set; }
        public int aplicaarqueo { get; set; }
        public string leu { get; set; }
        public string Logo2Base64 { get; set; }
        public EmpresaTribInputDto Tributario { get; set; }
    }

    public class EmpresaModificarMaestroResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
    }

    /// <summary>
    /// Most options here are ints, while campo is a string, fechacad is a DateTime that reads as
    /// DateTime.MinValue when unset, and logo2 is a byte array that stays null when no bytes are
    /// assigned.
    /// </summary>
    public class EmpresaParametrosDto
    {
        public int codempresa { get; set; }
        public int manejoinv_pendiente { get; set; }
        public int transferenciaAuto { get; set; }
        public int inv_abierto { get; set; }
        public int tipoemisionfe { get; set; }
        public int buscaRucSri { get; set; }
        public string campo { get; set; }
        public DateTime fechacad { get; set; }
        public int promediodeventa { get; set; }
        public int cajaUniversal { get; set; }
        public int CostodeVentas { get; set; }
        public int MasIVA { get; set; }
        public int errorInv { get; set; }
        public int autoriza { get; set; }
        public int ice { get; set; }
        public int chat { get; set; }
        public int Contabilizar { get; set; }
        public int busquedaChang { get; set; }
        public int ordenDiarios { get; set; }
        public int ValorDispar { get; set; }
        public int limitePagina { get; set; }
        public int borde { get; set; }
        public int macedonia { get; set; }
        public int ladoizq { get; set; }
        public int ladoder { get; set; }
        public int notaGr { get; set; }
        public int sucursal { get; set; }
        public int alerta_Costo { get; set; }
        public byte[] logo2 { get; set; }
        public int creditoAuto { get; set; }
        public int contador { get; set; }
        public int inv_selectivo { get; set; }
        public int envioAuto1 { get; set; }
        public int envioAuto2 { get; set; }
        public int autorizacion { get; set; }
        public int cierreCajaUnipersonal { get; set; }
        public int RedondeoFactura { get; set; }
        public int VersionRetencion { get; set; }
    }

    /// <summary>
    /// Ten free-text parameters plus leyendaRevision and DirQr all start as empty strings, so a
    /// reader sees null only if a caller or deserializer assigns it.
    /// </summary>
    public class EmpresaParametros2Dto
    {
        public int codempresa { get; set; }
        public string parametro1 { get; set; } = "";
        public string parametro2 { get; set; } = "";
        public string parametro3 { get; set; } = "";
        public string parametro4 { get; set; } = "";
        public string parametro5 { get; set; } = "";
        public string parametro6 { get; set; } = "";
        public string parametro7 { get; set; } = "";
        public string parametro8 { get; set; } = "";
        public string parametro9 { get; set; } = "";
        public string parametro10 { get; set; } = "";
        public string leyendaRevision { get; set; } = "";
        public string DirQr { get; set; } = "";
    }

    /// <summary>
    /// tarifaiva is a double, so a rate such as 0.15 is stored as the nearest binary value rather
    /// than exactly.
    /// </summary>
    public class EmpresaParametrosAtajoDto
    {
        public double tarifaiva { get; set; }
        public string codciudad { get; set; } = "";
    }

    /// <summary>
    /// Several members (inv, busc, Imprimir, ruta, modConta, autorizacionenvioAuto2) have no
    /// same-named field in EmpresaParametrosDto, so values are not matched by name alone.
    /// </summary>
    public class EmpresaParametrosActualizarParametrosInputDto
    {
        public int codempresa { get; set; }
        public int ice { get; set; }
        public int inv { get; set; }
        public int busc { get; set; }
        public int masIVA { get; set; }
        public int Imprimir { get; set; }
        public string ruta { get; set; } = "";
        public int busquedaChang { get; set; }
        public int ValorDispar { get; set; }
        public int LimitePagina { get; set; }
        public int cajaUniversal { get; set; }
        public int Borde { get; set; }
        public int Macedonia { get; set; }
        public int notaGr { get; set; }
        public int Sucursal { get; set; }
        public int alerta_Costo { get; set; }
        public int modConta { get; set; }
        public int envioAuto1 { get; set; }
        public int envioAuto2 { get; set; }
        public int autorizacionenvioAuto2 { get; set; }
        /// <summary>
        /// These three are nullable, so an omitted value stays null instead of becoming 0 as the
        /// other int members do, and a consumer can tell "not sent" from an explicit 0.
        /// </summary>
        public int? cierreCajaUnipersonal { get; set; }
        public int? RedondeoFactura { get; set; }
        public int? VersionRetencion { get; set; }
    }

    /// <summary>
    /// Null and an empty array are distinct values for logo2, and this type rejects neither.
    /// </summary>
    public class EmpresaParametrosActualizarLogoInputDto
    {
        public int codempresa { get; set; }
        public byte[] logo2 { get; set; }
    }
}
