/*
 * Shapes for reading and saving one accounting-parameters section. They cover the section keys and
 * a generic section payload of string-keyed rows with account lookups and option lists. They also
 * hold the save request and result, plus an account catalogue with a version string.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Claves del query string "seccion=" compartido por "Parámetros Contables" (variante edit, plugin MUSH)
    /// y "configuraciones" (variante config, plantilla). Mantener ambos lados en sincronia: el frontend
    /// envia las claves literales de este listado y los handlers del backend validan contra el mismo.
    /// </summary>
    public static class ParamSecciones
    {
        public const string DocumentoOrigen = "documento-origen";
        public const string Bancos = "bancos";
        public const string Cajas = "cajas";
        public const string Documentos = "documentos";
        public const string Impuestos = "impuestos";
        public const string TipoAjustes = "tipo-ajustes";
        public const string ConceptosRetencion = "conceptos-retencion";
        public const string TipoArticulos = "tipo-articulos";
        public const string CuentasGenerales = "cuentas-generales";
        public const string Categorias = "categorias";
        public const string AdelantoImpExport = "adelanto-imp-export";
        public const string Sucursales = "sucursales";
        public const string ListaTipoComprobante = "tipocomprobante";
        public const string ListaCentroCostos = "centrocostos";

        /// <summary>
        /// Todas lists twelve section keys; ListaTipoComprobante and ListaCentroCostos are defined
        /// above but are not included, so code iterating Todas never sees those two.
        /// </summary>
        public static readonly string[] Todas = new[]
        {
            DocumentoOrigen, Bancos, Cajas, Documentos, Impuestos, TipoAjustes, ConceptosRetencion,
            TipoArticulos, CuentasGenerales, Categorias, AdelantoImpExport, Sucursales,
        };
    }

    public class CatalogoCuentasParametrosDto
    {
        public string Version { get; set; } = "";
        public List<CuentaCatalogoItemDto> Cuentas { get; set; } = new();
    }

    public class CuentaCatalogoItemDto
    {
        public string Codcuenta { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public string Tipo { get; set; } = "";
    }

    public class ParamSeccionDto
    {
        public string Seccion { get; set; } = "";
        /// <summary>
        /// Each row maps a column name to a text value, so every value, numbers included, travels
        /// as a string.
        /// </summary>
        public List<Dictionary<string, string>> Filas { get; set; } = new();
        public Dictionary<string, ParamCuentaInfoDto> Cuentas { get; set; } = new();
        /// <summary>
        /// Named option lists, each a list of code and name pairs.
        /// </summary>
        public Dictionary<string, List<ParamOpcionDto>> Listas { get; set; } = new();
    }

    public class ParamCuentaInfoDto
    {
        public string Nombre { get; set; } = "";
        /// <summary>
        /// Defaults to "OK", so an info object created without setting Estado reads as OK.
        /// </summary>
        public string Estado { get; set; } = "OK";
    }

    public class ParamOpcionDto
    {
        public string Codigo { get; set; } = "";
        public string Nombre { get; set; } = "";
    }

    public class ParamSeccionGuardarInputDto
    {
        public int codempresa { get; set; }
        public List<Dictionary<string, string>> Filas { get; set; } = new();
    }

    public class ParamSeccionGuardarResultDto
    {
        public bool Success { get; set; }
        public string PasoQueFallo { get; set; }
        public string Error { get; set; }
        public int FilasGuardadas { get; set; }
        public ParamSeccionDto SeccionActual { get; set; }
        /// <summary>
        /// Advertencias starts empty, so a save with no warnings returns an empty list;
        /// SeccionActual is null unless set.
        /// </summary>
        public List<string> Advertencias { get; set; } = new();
    }
}
