using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // =============================================================================
    // === CLASE: Compra2Dto
    // === PROPOSITO: Estructura de datos para transferir información de compras
    // === FUNCION: Representa una compra con los datos de su encabezado
    // =============================================================================
    public class Compra2Dto
    {
        // Datos del encabezado de la compra
        public int codcompra { get; set; }
        public string codproveedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public DateTime fecharegistro { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double impuesto5 { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string serie { get; set; }
        public string nrodoc { get; set; }
        public Int32 codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public double tarifaiva5 { get; set; }
        public double ice { get; set; }
        public double irbp { get; set; }
        public string numeroplanillaimp { get; set; }
        public string codsustento { get; set; }
        public string tipodoc { get; set; }
        public string formadepago1 { get; set; }
        public string usuario { get; set; }
        public int retencion { get; set; }
        public int GALVEFEN { get; set; }
    }

    // =============================================================================
    // === CLASE: Compra2CriterioDto
    // === PROPOSITO: Criterios de busqueda para filtrar compras
    // === FUNCION: Estructura que define parametros de filtrado para consultas
    // =============================================================================
    public class Compra2CriterioDto
    {
        public string Tipo { get; set; }
        public int codcompra { get; set; }
        public string codproveedor { get; set; }
        public DateTime? fecemis { get; set; }
        public string Documento { get; set; }
        public double total { get; set; }
        public string nombreproveedor { get; set; }
    }

    // =============================================================================
    // === CLASE: Compra2GridDto
    // === PROPOSITO: Estructura para mostrar datos de compras en grillas
    // =============================================================================
    public class Compra2GridDto
    {
        public Int32 Codigo { get; set; }
        public string Proveedor { get; set; }
        public string Documento { get; set; }
        public string Estado { get; set; }
        public DateTime? Fecha { get; set; }
        public Int32 Plazo { get; set; }
        public double Impuesto { get; set; }
        public double Total { get; set; }
        public double Saldo { get; set; }
        public double Retenido { get; set; }
        public string Usuario { get; set; }
    }

    // =============================================================================
    // === CLASE: Compra2PaginadoResultDto
    // === PROPOSITO: Resultado paginado de busqueda de compras
    // === FUNCION: Incluye datos de compras y metadatos de paginacion
    // =============================================================================
    public class Compra2PaginadoResultDto
    {
        public List<Compra2Dto> Filas { get; set; } = new List<Compra2Dto>();
        public Int32 TotalPaginas { get; set; }
    }

    // =============================================================================
    // === CLASE: Compra2PosicionDto
    // === PROPOSITO: Posicion de una compra en el sistema de paginado
    // === FUNCION: Indica en que pagina y fila aparece una compra
    // =============================================================================
    public class Compra2PosicionDto
    {
        public Int32 Pagina { get; set; }
        public Int32 Fila { get; set; }
    }

    // ===============================================================================
    // === CLASE: Compra2ActualizarSaldoInputDto
    // === PROPOSITO: Datos para actualizar el saldo de una compra
    // === FUNCION: Transferir información del saldo y identificación de la compra
    // ===============================================================================
    public class Compra2ActualizarSaldoInputDto
    {
        public double saldo { get; set; }
        public Int32 codcompra { get; set; }
        public Int32 codempresa { get; set; }
    }

    // ===============================================================================
    // === CLASE: Compra2ActualizarRetencionInputDto
    // === PROPOSITO: Datos para actualizar la retención de una compra
    // === FUNCION: Transferir información de retención y identificación de la compra
    // ===============================================================================
    public class Compra2ActualizarRetencionInputDto
    {
        public Int32 retencion { get; set; }
        public Int32 codcompra { get; set; }
        public Int32 codempresa { get; set; }
    }
}
