/*
 * Defines property-only carriers for DetalleOrden2 lines: a full row, a listing row, an extended
 * listing row, a search row and two input wrappers. The full row and the wrappers carry data in.
 * The listing and search shapes add nombrearticulo and leave out codempresa and codorden2.
 * DetalleOrden2AuxDto inherits every listing property, so an Aux value can be passed wherever a
 * listing row is expected. No property is derived from another: total, costoiva, totaliva and the
 * sec amounts keep whatever value was set.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DetalleOrden2Dto
    {
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codorden2 { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        public int codempresa { get; set; }

        //detalles para hacer seguimiento
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public double pendiente { get; set; }

        // Detalles de segunda unidad
        public double valorsec { get; set; }
        public double contenidosec { get; set; }
        public string codmedidasec { get; set; }
        public double cantidadsec { get; set; }
        public double costosec { get; set; }
        public double totalsec { get; set; }

        public double costoiva { get; set; }
        public double totaliva { get; set; }

        /// <summary>
        /// caducidad is a DateTime here, so an unset value reads as DateTime.MinValue rather than
        /// null. DetalleOrden2AuxDto holds caducidad as a string, so copying between the two needs
        /// an explicit conversion and format.
        /// </summary>
        public DateTime caducidad { get; set; }
        public string lote { get; set; }
        /// <summary>
        /// bonificacion is an int while the amounts around it are double, so it cannot hold a
        /// fraction.
        /// </summary>
        public int bonificacion { get; set; }
        public string codigoprov { get; set; }
        public string centro { get; set; }
    }

    public class DetalleOrden2ListaDto
    {
        public string codarticulo { get; set; }
        public string nombrearticulo { get; set; }  
        public string codalmacen { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        public string codmedida { get; set; }

        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }

        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public double pendiente { get; set; }
        public int registro { get; set; }
        public double costoiva { get; set; }
        public double totaliva { get; set; }

        // Detalles de segunda unidad
        public double valorsec { get; set; }
        public double contenidosec { get; set; }
        public string codmedidasec { get; set; }
        public double cantidadsec { get; set; }
        public double costosec { get; set; }
        public double totalsec { get; set; }

        public string codigoprov { get; set; }
    }

    /// <summary>
    /// Adds only string properties, all null until set. None of them shadows a base member, because
    /// the listing shape has no centro, lote or caducidad.
    /// </summary>
    public class DetalleOrden2AuxDto : DetalleOrden2ListaDto
    {
        public string centro { get; set; }
        public string lote { get; set; }
        public string caducidad { get; set; }
        public string gramo { get; set; }
        public string talla { get; set; }
        public string certificacion { get; set; }
        public string piscina { get; set; }
    }

    public class DetalleOrden2BuscarDto
    {
        public int registro { get; set; }
        /// <summary>
        /// seleccion is a double, not a bool, so a row's selection is whatever number the caller
        /// stores, zero by default.
        /// </summary>
        public double seleccion { get; set; }
        public string codarticulo { get; set; }
        public string nombrearticulo { get; set; }  
        public string codalmacen { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        public string codmedida { get; set; }

        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }

        public double pendiente { get; set; }
    }

    public class DetalleOrden2AgregarMInputDto
    {
        /// <summary>
        /// Detalle is not initialised, so it stays null until a row is assigned. The header-like
        /// values sit beside it, not inside it.
        /// </summary>
        public DetalleOrden2Dto Detalle { get; set; }
        public DateTime fecemis2 { get; set; }
        public string estado { get; set; }
        public string usuario { get; set; }
        public string codcliente2 { get; set; }
    }
    /// <summary>
    /// Holds only int identifiers plus the four string fields that also appear on
    /// DetalleOrden2AuxDto. Note that it names codorden, not codorden2.
    /// </summary>
    public class DetalleOrden2AgregarAuxInputDto
    {
        public int codorden { get; set; }
        public int codempresa { get; set; }
        public int registro { get; set; }
        public string gramo { get; set; }
        public string talla { get; set; }
        public string certificacion { get; set; }
        public string piscina { get; set; }
    }
}
