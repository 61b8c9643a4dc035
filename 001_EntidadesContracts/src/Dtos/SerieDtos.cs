namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Body que recibe el endpoint de listado/reporte de series.
    /// SqlQuery lo arma el front (filtros + script del reporte); el back lo ejecuta.
    /// Si viaja vacío, devuelve todas las series de la empresa (lookup interno).
    /// </summary>
    public class SerieBusquedaInputDto
    {
        public string SqlQuery { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Modelo de una serie que viaja por la API hacia el front (crudo, sin UI).
    /// Refleja los resultados del SP y la tabla seriefactura.
    /// </summary>
    public class SerieBusquedaDto
    {
        public string codSerie { get; set; }
        public string descripcion { get; set; }
        public long numero { get; set; }
        public int numeroret { get; set; }
        public int numeronc { get; set; }
        public int numeroguia { get; set; }
        public int numerond { get; set; }
        public int numerolq { get; set; }
        public int sucursal { get; set; }
        public string codalmacen { get; set; }
        public string modulo { get; set; }
        public string tipofacturacion { get; set; }
        public string descripcioncorrelativo { get; set; }
        public int fijo { get; set; }
    }

    /// <summary>
    /// Modelo rico de una serie para el modal de ventas y el admin de series.
    /// Refleja los campos que usa SP_SERIEBUSQUEDA/AGREGAR/Update.
    /// </summary>
    public class SerieDto
    {
        public string codSerie { get; set; }
        public string descripcion { get; set; }
        public long numero { get; set; }
        public int numeroret { get; set; }
        public int numeronc { get; set; }
        public int numeroguia { get; set; }
        public int numerond { get; set; }
        public int numerolq { get; set; }
        public int sucursal { get; set; }
        public string codalmacen { get; set; }
        public string modulo { get; set; }
        public string modulo2 { get; set; }
        public string modulo3 { get; set; }
        public string modulo4 { get; set; }
        public string modulo5 { get; set; }
        public string modulo6 { get; set; }
        public string direstablecimiento { get; set; }
        public int codempresa { get; set; }
        public string tipofacturacion { get; set; }
        public int fijo { get; set; }
        public string codigo { get; set; }
        public string logo { get; set; }
        public bool tieneLogo { get; set; }
        public string logoEstado { get; set; }
        public string NombreComercial { get; set; }
        public int documentoManual { get; set; }
        public int inhabilitada { get; set; }
        public int emiteRet { get; set; }
        public int ventaCredito { get; set; }
    }

    /// <summary>
    /// Modelo para la grilla de series del admin.
    /// </summary>
    public class SerieListaDto
    {
        public string codSerie { get; set; }
        public string descripcion { get; set; }
        public long numero { get; set; }
        public int numeroret { get; set; }
        public int numeronc { get; set; }
        public int numeroguia { get; set; }
        public int numerond { get; set; }
        public int numerolq { get; set; }
        public int sucursal { get; set; }
        public string codalmacen { get; set; }
        public string modulo { get; set; }
        public string tipofacturacion { get; set; }
        public string Tipo { get; set; }
        public int fijo { get; set; }
        public string codigo { get; set; }
        public string logo { get; set; }
        public bool tieneLogo { get; set; }
        public string logoEstado { get; set; }
        public string NombreComercial { get; set; }
        public int documentoManual { get; set; }
        public int inhabilitada { get; set; }
        public int emiteRet { get; set; }
        public int ventaCredito { get; set; }
    }

    /// <summary>
    /// Item liviano de serie para poblar el combo de series en todo el front.
    /// Sale de SP_SerieCbo (solo activas, cacheado por empresa).
    /// </summary>
    public class SerieCboDto
    {
        public string Codigo { get; set; }
        public string Descripcion { get; set; } = "";
        public string Tipo { get; set; }
        public string Sucursal { get; set; } = "";
        public string GALVEFENVtas { get; set; }
        public int? Doc { get; set; }
        public int VentaCredito { get; set; }
        public bool PorDefecto { get; set; }
    }

    /// <summary>
    /// Items de impresión del modal de impresoras.
    /// </summary>
    public class SerieImpresoraDto
    {
        public string ladoder { get; set; }
        public string chat { get; set; }
        public string impresora { get; set; }
    }

    /// <summary>
    /// tipofacturacion + modulo4, combos del modal de series.
    /// </summary>
    public class SerieTipoFacturacionDto
    {
        public string tipofacturacion { get; set; }
        public string modulo4 { get; set; }
    }

    /// <summary>
    /// Body que recibe el endpoint de agregar serie.
    /// </summary>
    public class SerieAgregarInputDto
    {
        public string codSerie { get; set; }
        public string descripcion { get; set; }
        public long numero { get; set; }
        public int numeroret { get; set; }
        public int numeronc { get; set; }
        public int numeroguia { get; set; }
        public int numerond { get; set; }
        public int numerolq { get; set; }
        public int sucursal { get; set; }
        public string codalmacen { get; set; }
        public string modulo { get; set; }
        public string modulo2 { get; set; }
        public string modulo3 { get; set; }
        public string modulo4 { get; set; }
        public string modulo5 { get; set; }
        public string modulo6 { get; set; }
        public string direstablecimiento { get; set; }
        public string codigo { get; set; }
        public int codempresa { get; set; }
        public string tipofacturacion { get; set; }
        public int fijo { get; set; }
        public string NombreComercial { get; set; }
        public int documentoManual { get; set; }
        public int inhabilitada { get; set; }
        public int emiteRet { get; set; }
        public int ventaCredito { get; set; }
    }

    /// <summary>
    /// Body que recibe el endpoint de modificar impresoras de una serie.
    /// </summary>
    public class SerieModificarImpresorasInputDto
    {
        public string codSerie { get; set; }
        public int codempresa { get; set; }
        public string modulo { get; set; }
        public string modulo2 { get; set; }
        public string modulo3 { get; set; }
        public string modulo4 { get; set; }
        public string modulo5 { get; set; }
        public string modulo6 { get; set; }
        public string direstablecimiento { get; set; }
        public string codigo { get; set; }
    }

    /// <summary>
    /// Body que recibe el endpoint de actualizar número de serie.
    /// </summary>
    public class SerieNumeroInputDto
    {
        public string serie { get; set; } = "";
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Body que recibe el endpoint de actualizar nombre comercial de una serie.
    /// </summary>
    public class SerieNombreComercialInputDto
    {
        public string NombreComercial { get; set; }
    }

    /// <summary>
    /// Modelo que viaja por la API hacia el front (crudo, sin UI).
    /// Refleja los resultados de SP_ServidorRemoto_C_Codempresa.
    /// </summary>
    public class ServidorRemotoDto
    {
        public string servidorftp { get; set; }
        public string cuentaftp { get; set; }
        public string claveftp { get; set; }
        public string destinoftp { get; set; }
        public string claveseguridadzip { get; set; }
        public int subir { get; set; }
    }
}
