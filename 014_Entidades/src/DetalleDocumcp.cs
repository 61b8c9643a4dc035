/*
 * Maps the lines of a document detail table to and from SQL text run through DBDatos. Each line is
 * keyed by registro, numero, tipodoc and codempresa. The key constructor reads one line into the
 * fields, and Agregar and Modificar write the fields back, so a caller sets every property before
 * saving. The read methods return counts, existence checks, a grid-ready table and sums of total
 * split by codimp. Each query is built by concatenating its arguments, with Escapar doubling
 * quotes in string values. Every method opens its own DBDatos, so no connection or state is shared
 * between calls.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class DetalleDocumcp
    {
        /// <summary>
        /// Each backing field holds one column of the detail row. The properties add no checks, so
        /// a negative cantidad or a null string passes through, and Escapar later turns a null
        /// string into ''.
        /// </summary>
        private string pcodarticulo;
        private double pcantidad;
        private double pcosto;
        private double ptotal;
        private int pregistro;
        private int pnumero;
        private string pcodmedida;
        private string ptipodoc;
        private string pcodalmacen;
        private string pcodimp;
        private double pporcdescuento;
        private int pcodempresa;

        public string codarticulo { get { return pcodarticulo; } set { pcodarticulo = value; } }
        public double cantidad { get { return pcantidad; } set { pcantidad = value; } }
        public double costo { get { return pcosto; } set { pcosto = value; } }
        public double total { get { return ptotal; } set { ptotal = value; } }
        public int registro { get { return pregistro; } set { pregistro = value; } }
        public int numero { get { return pnumero; } set { pnumero = value; } }
        public string codmedida { get { return pcodmedida; } set { pcodmedida = value; } }
        public string tipodoc { get { return ptipodoc; } set { ptipodoc = value; } }
        public string codalmacen { get { return pcodalmacen; } set { pcodalmacen = value; } }
        public string codimp { get { return pcodimp; } set { pcodimp = value; } }
        public double porcdescuento { get { return pporcdescuento; } set { pporcdescuento = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }

        public DetalleDocumcp()
        {
        }

        /// <summary>
        /// Doubles every single quote so the value stays inside a SQL string literal: a'b becomes
        /// a''b. A null value yields an empty string, so a null field is saved as ''.
        /// </summary>
        private static string Escapar(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        // Este es el constructor que utilizaremos para mostrar por la rejilla el detalle tal y
        // como como fué guardado en la tabla
        public DetalleDocumcp(int registro, int numero, string tipodoc, int codempresa)
        {
            // Looks up one line by all four key parts. RegistroTabla returning null means no row
            // matched, and then every field is reset to empty or zero.
            DBDatos cDatos = new DBDatos();
            DataRow dr = cDatos.RegistroTabla(@"SELECT codarticulo,cantidad,costo,total,registro,numero,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipodoc FROM DetalleDocumcp where registro=" + registro.ToString() + @"  and numero=" + numero.ToString() + @" and tipodoc='" + Escapar(tipodoc) + "' and codempresa=" + codempresa.ToString());
            if (dr != null)
            {
                // carga los datos en el objeto
                pcodarticulo = dr["codarticulo"].ToString();
                // Numeric columns are parsed from their string form, so a NULL column (DBNull
                // gives an empty string) makes double.Parse throw.
                pcantidad = double.Parse(dr["cantidad"].ToString());
                pcosto = double.Parse(dr["costo"].ToString());
                ptotal = double.Parse(dr["total"].ToString());
                pporcdescuento = double.Parse(dr["porcdescuento"].ToString());
                // The key fields are copied from the arguments, not from the row, so they match
                // exactly what was searched for.
                pregistro = registro;
                pcodempresa = codempresa;
                pnumero = numero;
                ptipodoc = tipodoc;
                pcodmedida = dr["codmedida"].ToString();
                pcodalmacen = dr["codalmacen"].ToString();
                pcodimp = dr["codimp"].ToString();
            }
            else
            {
                //carga valores nulos al objeto
                pcodarticulo = "";
                pcantidad = 0;
                pcosto = 0;
                ptotal = 0;
                pporcdescuento = 0;
                pregistro = 0;
                pcodempresa = 0;
                pnumero = 0;
                pcodmedida = "";
                pcodalmacen = "";
                pcodimp = "";
                ptipodoc = "";
            }
        }

        public int CantReg(int numero, string tipodoc, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // count(*) always yields one row, so dr is not null here and a document without lines
            // returns 0.
            DataRow dr = cDatos.RegistroTabla(@"select isnull(count(*),0) as cantreg FROM detalledocumcp where numero=" + numero.ToString() + @"  and tipodoc='" + Escapar(tipodoc) + "' and codempresa=" + codempresa.ToString());
            return int.Parse(dr["cantreg"].ToString());
        }

        public DataTable ObtenerTodos(int numero, string tipodoc, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // nombrearticulo comes from a subquery that takes the first articulo with the same
            // code and company, and is NULL when none exists. Rows come back in registro order.
            return cDatos.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalledocumcp.codarticulo and p.codempresa=detalledocumcp.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total FROM detalledocumcp where  numero= " + numero.ToString() + "  and tipodoc='" + Escapar(tipodoc) + "' and codempresa=" + codempresa.ToString() + " order by registro");
        }

        /// <summary>
        /// Unlike CantReg, numero arrives as a string and is compared as a quoted literal. The
        /// method returns true when at least one line has this registro in the document.
        /// </summary>
        public bool ExisteReg(int registro, string numero, string tipodoc, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            DataRow dr = cDatos.RegistroTabla(@"select isnull(count(*),0) as cantreg FROM detalledocumcp where registro=" + registro.ToString() + @" and numero='" + Escapar(numero) + "' and tipodoc='" + Escapar(tipodoc) + "' and codempresa=" + codempresa.ToString());
            if (int.Parse(dr["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns true when the document (numero, tipodoc, codempresa) has any line at all. It
        /// runs the same count as CantReg, with numero passed as text.
        /// </summary>
        public bool TieneDetalles(string numero, string tipodoc, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            DataRow dr = cDatos.RegistroTabla(@"select isnull(count(*),0) as cantreg FROM detalledocumcp where numero='" + Escapar(numero) + "' and tipodoc='" + Escapar(tipodoc) + "' and codempresa=" + codempresa.ToString());
            if (int.Parse(dr["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        public double totalexento(string numero, string tipodoc, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Sums total over the document's lines whose codimp is exactly '6'. The outer isnull
            // turns the NULL sum of no matching lines into 0.
            DataRow dr = cDatos.RegistroTabla("select isnull((select sum(total) as total FROM detalledocumcp where codimp='6' and numero='" + Escapar(numero) + "' and tipodoc='" + Escapar(tipodoc) + "' and codempresa=" + codempresa.ToString() + "),0) as total");
            return double.Parse(dr["total"].ToString());
        }

        public double totalimponible(string numero, string tipodoc, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Covers the same document as totalexento, taking lines with any codimp other than
            // '6'. A line with a NULL codimp falls in neither sum, but it still counts in
            // subtotal.
            DataRow dr = cDatos.RegistroTabla("select isnull((select sum(total) as total FROM detalledocumcp where codimp<>'6' and numero='" + Escapar(numero) + "' and tipodoc='" + Escapar(tipodoc) + "' and codempresa=" + codempresa.ToString() + "),0) as total");
            return double.Parse(dr["total"].ToString());
        }

        /// <summary>
        /// Each line's amount is total times the rate that dbo.FTasaImpuesto returns for the date
        /// (passed as a yyyyMMdd literal) and that line's codimp. The sum is divided by 100 and
        /// then rounded to 2 decimals. For example, totals 200 and 50 at rate 12 give
        /// (2400+600)/100 = 30.
        /// </summary>
        public double totalimpuesto(string numero, string tipodoc, DateTime fecha, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Lines are left out by comparing codimp with dbo.FCodigoImpuestoExento() rather than
            // the fixed '6' used by totalimponible.
            DataRow dr = cDatos.RegistroTabla("select isnull((select sum(total*dbo.FTasaImpuesto('" + fecha.ToString("yyyyMMdd") + "',codimp))/100 as total FROM detalledocumcp where codimp<>dbo.FCodigoImpuestoExento() and numero='" + Escapar(numero) + "' and tipodoc='" + Escapar(tipodoc) + "' and codempresa=" + codempresa.ToString() + "),0) as total");
            return Math.Round( double.Parse(dr["total"].ToString()),2);
        }

        public double subtotal(string numero, string tipodoc, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Sums total over every line of the document, giving 0 when it has none.
            DataRow dr = cDatos.RegistroTabla("select isnull((select sum(total) as total FROM detalledocumcp where numero='" + Escapar(numero) + "' and tipodoc='" + Escapar(tipodoc) + "' and codempresa=" + codempresa.ToString() + "),0) as total");
            return double.Parse(dr["total"].ToString());
        }

        public void Agregar()
        {
            DBDatos cDatos = new DBDatos();
            // Doubles go through ToString and a comma-to-dot replace, so in a culture with a comma
            // decimal separator 12,5 is written as the SQL literal 12.5. Nothing here checks that
            // the key is free, so a duplicate is left to the database.
            string sql = @"insert into detalledocumcp(codarticulo,cantidad,costo,total,registro,numero,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipodoc) values('" + Escapar(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pnumero.ToString() + "," + pcodempresa.ToString() + ",'" + Escapar(pcodalmacen) + "','" + Escapar(pcodmedida) + "','" + Escapar(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + ",'" + Escapar(ptipodoc) + "')";
            cDatos.ActualizarTabla(sql);
        }

        public void Modificar()
        {
            DBDatos cDatos = new DBDatos();
            // The SET and the WHERE read the same key fields. Changing registro, numero, tipodoc
            // or codempresa before calling therefore targets the row with the new key, not the one
            // originally loaded.
            string sql = @"update detalledocumcp set codarticulo='" + Escapar(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",costo=" + pcosto.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",numero=" + pnumero.ToString() + ",codempresa=" + pcodempresa.ToString() + ",codalmacen='" + Escapar(pcodalmacen) + "',codmedida='" + Escapar(pcodmedida) + "' ,codimp='" + Escapar(pcodimp) + "' ,porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + " ,tipodoc='" + Escapar(ptipodoc) + "' where registro=" + pregistro.ToString() + " and numero=" + pnumero.ToString() + " and tipodoc='" + Escapar(ptipodoc) + "' and codempresa=" + pcodempresa.ToString();
            cDatos.ActualizarTabla(sql);
        }

        public void Eliminar(int numero, string tipodoc, int codempresa)
        {
            DBDatos cDatos = new DBDatos();
            // Deletes every line of the document in one statement, not a single registro. A
            // document without lines is left unchanged.
            string sql = "Delete detalledocumcp where numero=" + numero.ToString() + " and tipodoc='" + Escapar(tipodoc) + "' and codempresa=" + codempresa.ToString();
            cDatos.ActualizarTabla(sql);
        }
    }

}
