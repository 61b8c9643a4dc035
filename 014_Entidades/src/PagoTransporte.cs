/*
 * Holds a PagoTransporte row: invoice, several totals, container figures and discount amounts,
 * attached to a payment through codpago and codempresa. The loading constructor keeps a single row
 * for a payment, while ObtenerTodos returns all of that payment's rows as a table. Agregar inserts
 * the current field values using the codigo set by the caller. The two ModificaPago methods move
 * rows from one payment number to another and differ only in which DBDatos method runs the update.
 */
using System;
using System.Data;
using System.Globalization;
using DBAccess;

namespace Entidades
{
    public class PagoTransporte
    {
        private int pcodigo;
        private int pcodpago;
        private int pcodempresa;
        private int pnumContainer;
        private string pfactura;
        /// <summary>
        /// mes, semana and observacion are written by Agregar but never loaded, so they stay null
        /// after the loading constructor.
        /// </summary>
        private string pmes;
        private string psemana;
        private string pobservacion;
        private double ptotal;
        private double ptotal1;
        private double ptotal2;
        /// <summary>
        /// Written by Agregar and listed by ObtenerTodos, but not read by the loading constructor,
        /// where it keeps its default of 0.
        /// </summary>
        private double ptotal3;
        private double ptotal8;
        private double ptotalContainer;
        /// <summary>
        /// Neither stored nor read: the loading constructor always sets it to 0, and Agregar does
        /// not write it.
        /// </summary>
        private double pcontainer;
        private double pcombustible;
        private double potroDescuento;
        private double pdescuentoTotal;
        /// <summary>
        /// Like total3, mensualidad is inserted and listed but is not read by the loading
        /// constructor.
        /// </summary>
        private double pmensualidad;

        public int codigo
        {
            get { return pcodigo; }
            set { pcodigo = value; }
        }
        public int codpago
        {
            get { return pcodpago; }
            set { pcodpago = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public int numContainer
        {
            get { return pnumContainer; }
            set { pnumContainer = value; }
        }
        public string factura
        {
            get { return pfactura; }
            set { pfactura = value; }
        }
        public string mes
        {
            get { return pmes; }
            set { pmes = value; }
        }
        public string semana
        {
            get { return psemana; }
            set { psemana = value; }
        }

        public string observacion
        {
            get { return pobservacion; }
            set { pobservacion = value; }
        }

        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }
        public double total1
        {
            get { return ptotal1; }
            set { ptotal1 = value; }
        }
        public double total2
        {
            get { return ptotal2; }
            set { ptotal2 = value; }
        }
        public double total3
        {
            get { return ptotal3; }
            set { ptotal3 = value; }
        }
        public double total8
        {
            get { return ptotal8; }
            set { ptotal8 = value; }
        }
        public double totalContainer
        {
            get { return ptotalContainer; }
            set { ptotalContainer = value; }
        }
        public double container
        {
            get { return pcontainer; }
            set { pcontainer = value; }
        }
        public double combustible
        {
            get { return pcombustible; }
            set { pcombustible = value; }
        }
        public double otroDescuento
        {
            get { return potroDescuento; }
            set { potroDescuento = value; }
        }
        public double descuentoTotal
        {
            get { return pdescuentoTotal; }
            set { pdescuentoTotal = value; }
        }

        public double mensualidad
        {
            get { return pmensualidad; }
            set { pmensualidad = value; }
        }

        public PagoTransporte()
        {

        }

        /// <summary>
        /// Loads by codpago rather than by codigo, so when a payment has several rows only the one
        /// RegistroTabla returns is kept; ObtenerTodos shows them all.
        /// </summary>
        public PagoTransporte(int codpago, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            DataRow fila = objacceso.RegistroTabla("SELECT codigo,codempresa,codpago,factura,total,total1,total2,total8,numContainer,totalContainer,combustible,otroDescuento,descuentoTotal FROM PagoTransporte where codpago=" + codpago + " and codempresa=" + codempresa + "");
            // A null fila means no row matched: every loaded field becomes 0 or an empty invoice.
            // A NULL numeric column instead makes Parse throw FormatException on its empty string.
            if (fila != null)
            {
                //-----caso afirmativo
                pcodigo = Int32.Parse(fila["codigo"].ToString());
                pcodpago = Int32.Parse(fila["codpago"].ToString());
                pcodempresa = Int32.Parse(fila["codempresa"].ToString());
                pnumContainer = Int32.Parse(fila["numContainer"].ToString());
                pfactura = fila["factura"].ToString();
                ptotal = Double.Parse(fila["total"].ToString());
                ptotal1 = Double.Parse(fila["total1"].ToString());
                ptotal2 = Double.Parse(fila["total2"].ToString());
                ptotal8 = Double.Parse(fila["total8"].ToString());
                ptotalContainer = Double.Parse(fila["totalContainer"].ToString());
                pcontainer = 0;
                pcombustible = Double.Parse(fila["combustible"].ToString());
                potroDescuento = Double.Parse(fila["otroDescuento"].ToString());
                pdescuentoTotal = Double.Parse(fila["descuentoTotal"].ToString());

            }
            else
            {
                //-------caso negativo
                pcodigo = 0;
                pcodpago = 0;
                pcodempresa = 0;
                pnumContainer = 0;
                pfactura = "";
                ptotal = 0;
                ptotal1 = 0;
                ptotal2 = 0;
                ptotal8 = 0;
                ptotalContainer = 0;
                pcontainer = 0;
                pcombustible = 0;
                potroDescuento = 0;
                pdescuentoTotal = 0;
            }
        }

        //obtiene todos los registros
        public DataTable ObtenerTodos(int codpago, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // Returns all columns except mes, semana and observacion for every row of the payment,
            // in the order the database returns them.
            DataTable tabla = objacceso.DatosTabla(" SELECT codigo,codempresa,codpago,factura,total,total1,total2,total3,total8,numContainer,totalContainer,combustible,otroDescuento,mensualidad,descuentoTotal " +
                " FROM PagoTransporte where codpago=" + codpago + " and codempresa=" + codempresa + " ");
            return tabla;
        }

        //metodo para agregar registros
        public void Agregar()
        {
            DBDatos objacceso = new DBDatos();
            // Amounts use InvariantCulture, so decimals always go out with a dot whatever the
            // thread culture is. codigo is taken as set by the caller, not generated. Null
            // invoice, mes, semana and observacion are stored as empty strings.
            string sql = "insert into PagoTransporte(codigo,codempresa,codpago,factura,total,total1,total2,total3,total8,numContainer,totalContainer,combustible,otroDescuento,mensualidad,descuentoTotal,mes,semana,observacion) " +
               " values (" + codigo + "," + codempresa + "," + codpago + ",'" + (factura ?? "").Replace("'", "''") + "'," + total.ToString(CultureInfo.InvariantCulture) + "," + total1.ToString(CultureInfo.InvariantCulture) + "," + total2.ToString(CultureInfo.InvariantCulture) + "," + total3.ToString(CultureInfo.InvariantCulture) + "," + total8.ToString(CultureInfo.InvariantCulture) + "," + numContainer + "," + totalContainer.ToString(CultureInfo.InvariantCulture) + "," + combustible.ToString(CultureInfo.InvariantCulture) + "," + otroDescuento.ToString(CultureInfo.InvariantCulture) + "," + mensualidad.ToString(CultureInfo.InvariantCulture) + "," + descuentoTotal.ToString(CultureInfo.InvariantCulture) + ",'" + (pmes ?? "").Replace("'", "''") + "','" + (psemana ?? "").Replace("'", "''") + "','" + (pobservacion ?? "").Replace("'", "''") + "')";
            objacceso.ActualizarTabla(sql);
        }

        //metodo para modificar registros
        public void ModificaPago(int codpag, int codempresa, int codpagoNuevo)
        {
            DBDatos objacceso = new DBDatos();
            // Rows that now carry codpagoNuevo are given codpag within the company. For example,
            // codpag 40 with codpagoNuevo 12 turns every row with codpago 12 into codpago 40.
            string sql = "update PagoTransporte set codpago= " + codpag + " where codpago=" + codpagoNuevo + " and codempresa=" + codempresa;
            objacceso.ActualizarTabla(sql);
        }

        public void ModificaPagoConTransaccion(int codpag, int codempresa, int codpagoNuevo)
        {
            DBDatos objacceso = new DBDatos();
            string sql = "update PagoTransporte set codpago= " + codpag + " where codpago=" + codpagoNuevo + " and codempresa=" + codempresa;
            // Same statement as ModificaPago, executed through ActualizarTablaTransaccion instead
            // of ActualizarTabla.
            objacceso.ActualizarTablaTransaccion(sql);
        }
    }
}
