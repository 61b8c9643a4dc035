using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // Flags de acción expuestos por el API. La UI habilita cada botón a partir de este DTO.
    public class CierreCajaAccionesDto
    {
        public bool puedeAbrir { get; set; }
        public bool puedeDeclarar { get; set; }
        public bool puedeRecalcular { get; set; }
        public bool puedeCerrar { get; set; }
        public bool puedeEnviar { get; set; }
        public bool puedeRecibir { get; set; }
        public bool puedeAprobar { get; set; }
        public bool puedeVerAsiento { get; set; }
        public bool puedeImprimir { get; set; }
        public string siguienteEstado { get; set; }
        public string motivoBloqueoAprobar { get; set; }
        public string motivoBloqueoCerrar { get; set; }
    }

    public class CierreCajaParametroResumenDto
    {
        public bool existe { get; set; }
        public string codcuentaBanco { get; set; }
        public string nombreCuentaBanco { get; set; }
        public string codcuentaFaltante { get; set; }
        public string codcuentaFaltanteEmpleado { get; set; }
        public string codcuentaSobrante { get; set; }
        // Cuenta de ingreso por diferencia de caja (subcuenta de nivel 5). Se liquida al cerrar el
        // cuadre de caja; los registros historicos que no la traen quedan en null.
        public string codcuentaIngreso { get; set; }
        public string codtipocomprobante { get; set; }
        public string codcentrocostos { get; set; }
        public string advertencia { get; set; }
    }

    public class CierreCajaDetalleDto
    {
        public CierreCajaCabeceraDto Cabecera { get; set; }
        public List<CierreCajaFormaDto> Formas { get; set; } = new List<CierreCajaFormaDto>();
        public List<CierreCajaDenominacionDto> Denominaciones { get; set; } = new List<CierreCajaDenominacionDto>();

        // Montos derivados de las formas, detalles y denominaciones.
        public decimal TotalArqueo { get; set; }
        public decimal TotalEfectivoDeclarado { get; set; }

        // Le indica a la UI si la cuenta de banco seleccionada exige Caja (FormaPago=3).
        public bool ExigeCaja { get; set; }

        public CierreCajaAccionesDto Acciones { get; set; } = new CierreCajaAccionesDto();
        public CierreCajaParametroResumenDto Parametro { get; set; } = new CierreCajaParametroResumenDto();
    }

    public class CierreCajaListadoDto
    {
        public List<CierreCajaCabeceraDto> Filas { get; set; } = new List<CierreCajaCabeceraDto>();
        public int TotalPaginas { get; set; }
        public int TotalFilas { get; set; }
    }

    public class CierreCajaAbrirInputDto
    {
        public int Codempresa { get; set; }
        public string Codsucursal { get; set; }
        public DateTime Fecha { get; set; }
        public string Cajero { get; set; }
        public string Vendedor { get; set; }
        public string Observacion { get; set; }
        public string Codcaja { get; set; }
    }

    public class CierreCajaDeclaradoInputDto
    {
        public int Codempresa { get; set; }
        public int IdCierre { get; set; }
        public string Observacion { get; set; }
        public string FirmaCajero { get; set; }
        public string Cajero { get; set; }
        public string Vendedor { get; set; }

        // Datos del depósito.
        public string CodcuentaBanco { get; set; }
        public decimal MontoDepositado { get; set; }
        public DateTime? FechaDeposito { get; set; }
        public string NumeroDeposito { get; set; }

        // Caja física seleccionada en el cierre.
        public string Codcaja { get; set; }

        // Lista completa de formas declaradas por el cajero.
        public List<CierreCajaFormaDto> Formas { get; set; } = new List<CierreCajaFormaDto>();

        // Solo viene poblada si la cuenta de banco seleccionada exigió Caja (FormaPago=3).
        public List<CierreCajaDenominacionDto> Denominaciones { get; set; } = new List<CierreCajaDenominacionDto>();
    }

    public class CierreCajaResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public int IdCierre { get; set; }
        public string Estado { get; set; }
        public int? NumeroComprobante { get; set; }
        // Ventas de caja rapidas selladas en el cierre local.
        public int VentasSelladas { get; set; } = -1;
        public CierreCajaDetalleDto Detalle { get; set; }
    }

    // Acción de transición de un cuadre (Cerrar / Enviar a auditoría / Recibir en auditoría).
    // La secuencia de estados la decide el backend; el cliente sólo pide la acción.
    public class CierreCajaTransicionInputDto
    {
        public int Codempresa { get; set; }
        public int IdCierre { get; set; }
        public string Usuario { get; set; }
    }

    public class CierreCajaVendedorDto
    {
        public string codvendedor { get; set; }
        public string nombre { get; set; }
        public string codempleado { get; set; }
        public string nombreEmpleado { get; set; }
    }

    public class CierreCajaCajaDto
    {
        public string codcaja { get; set; }
        public string nombre { get; set; }
        public string codcuenta { get; set; }
        public string etiqueta { get; set; }
        public bool esCajaFija { get; set; }
        public bool cuentaValida { get; set; }
        public bool preseleccionada { get; set; }
    }

    public class CierreCajaSucursalDto
    {
        public string codsucursal { get; set; }
        public string nombre { get; set; }
    }

    public class CierreCajaParametroDto
    {
        public bool existe { get; set; }
        public int codempresa { get; set; }
        public string codcuentaBanco { get; set; }
        public string nombreCuentaBanco { get; set; }
        public string codcuentaFaltante { get; set; }
        public string nombreCuentaFaltante { get; set; }
        public string codcuentaFaltanteEmpleado { get; set; }
        public string nombreCuentaFaltanteEmpleado { get; set; }
        public string codcuentaSobrante { get; set; }
        public string nombreCuentaSobrante { get; set; }
        // Cuenta de ingreso por diferencia de caja (subcuenta de nivel 5).
        public string codcuentaIngreso { get; set; }
        public string nombreCuentaIngreso { get; set; }
        public string codtipocomprobante { get; set; }
        public string nombreTipoComprobante { get; set; }
        public string codcentrocostos { get; set; }
        public string nombreCentroCostos { get; set; }

        // Cuenta por cobrar de ventas al cobro.
        public string codcuentaCxCAlCobro { get; set; }
        public string nombreCuentaCxCAlCobro { get; set; }

        // Pantalla de configuración: false fuerza modo de solo lectura en la UI.
        public bool editable { get; set; }

        // Advertencia de configuración pendiente pero guardable. Vacío cuando no aplica.
        public string advertencia { get; set; }
    }

    public class CierreCajaCuentaDto
    {
        public string codcuenta { get; set; }
        public string nombre { get; set; }
        public string origen { get; set; }
        public string detalle { get; set; }
    }

    public class CierreCajaCatalogosDto
    {
        public List<CierreCajaCuentaDto> CuentasBanco { get; set; } = new List<CierreCajaCuentaDto>();
        public List<CierreCajaCuentaDto> CuentasMovimiento { get; set; } = new List<CierreCajaCuentaDto>();
        public List<CierreCajaCuentaDto> TiposComprobante { get; set; } = new List<CierreCajaCuentaDto>();
        public List<CierreCajaCuentaDto> CentrosCostos { get; set; } = new List<CierreCajaCuentaDto>();
    }

    // Solo viaja el Codigo.
    public class CierreCajaParametroGuardarInputDto
    {
        public string codcuentaBanco { get; set; }
        public string codcuentaFaltante { get; set; }
        public string codcuentaFaltanteEmpleado { get; set; }
        public string codcuentaSobrante { get; set; }
        // Cuenta de ingreso por diferencia de caja.
        public string codcuentaIngreso { get; set; }
        public string codtipocomprobante { get; set; }
        public string codcentrocostos { get; set; }
        public string codcuentaCxCAlCobro { get; set; }
    }

    public class CierreCajaParametroResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string Campo { get; set; }
        public CierreCajaParametroDto Parametro { get; set; }
    }
}
