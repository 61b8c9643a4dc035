/*
 * Maps the PagoSolicitud table, keyed by codigo and codempresa, to an object, and sends SQL built
 * by concatenation through a fresh DBDatos for each call. Both constructors leave every text field
 * non-null and use 1901-01-01 as the empty date. Agregar and Modificar write the fields back. The
 * listing methods return DataTables ordered newest first, and new codes are derived from the
 * company's current maximum codigo.
 */
using System;
using System.Linq;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class PagoSolicitud
    {
        //propiedades de la Clase
        private int pcodigo;
        private string pcodproveedor;
        private string pconcepto;
        private string pcuenta;
        private string pobservacion;
        private string pctaRemitente;
        private string pformaPago;
        private double pvalor;
        private int pcodempresa;
        private DateTime pfecha;

        public int codigo
        {
            get { return pcodigo; }
            set { pcodigo = value; }
        }

        public string codproveedor
        {
            get { return pcodproveedor; }
            set { pcodproveedor = value; }
        }

        public string concepto
        {
            get { return pconcepto; }
            set { pconcepto = value; }
        }

        public string cuenta
        {
            get { return pcuenta; }
            set { pcuenta = value; }
        }
        public string observacion
        {
            get { return pobservacion; }
            set { pobservacion = value; }
        }
        public string ctaRemitente
        {
            get { return pctaRemitente; }
            set { pctaRemitente = value; }
        }
        public string formaPago
        {
            get { return pformaPago; }
            set { pformaPago = value; }
        }
        public double valor
        {
            get { return pvalor; }
            set { pvalor = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public DateTime fecha
        {
            get { return pfecha; }
            set { pfecha = value; }
        }

        public PagoSolicitud()
        {
            pcodigo = 0;
            pcodproveedor = "";
            pconcepto = "";
            pcuenta = "";
            pobservacion = "";
            pctaRemitente = "";
            pformaPago = "";
            pvalor = 0;
            pcodempresa = 0;
            pfecha = Convert.ToDateTime("1901-01-01");
        }

        public PagoSolicitud(int codigo, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            DataRow fila = objacceso.RegistroTabla("SELECT codigo,codproveedor,concepto,cuenta,valor,codempresa,fecha,observacion,ctaRemitente,formaPago FROM PagoSolicitud WHERE codigo=" + codigo + " AND codempresa=" + codempresa);
            if (fila != null)
            {
                pcodigo = Convert.ToInt32(fila["codigo"]);
                pcodproveedor = fila["codproveedor"].ToString();
                pconcepto = fila["concepto"].ToString();
                pcuenta = fila["cuenta"].ToString();
                pobservacion = fila["observacion"].ToString();
                pctaRemitente = fila["ctaRemitente"].ToString();
                pformaPago = fila["formaPago"].ToString();
                pvalor = Convert.ToDouble(fila["valor"]);
                pcodempresa = Convert.ToInt32(fila["codempresa"]);
                pfecha = Convert.ToDateTime(fila["fecha"]);
            }
            else
            {
                // No row found: the fields get the same defaults as the parameterless constructor,
                // so codigo 0 signals a missing record.
                pcodigo = 0;
                pcodproveedor = "";
                pconcepto = "";
                pcuenta = "";
                pobservacion = "";
                pctaRemitente = "";
                pformaPago = "";
                pvalor = 0;
                pcodempresa = 0;
                pfecha = Convert.ToDateTime("1901-01-01");
            }
        }

        public int CantReg(int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // COUNT(*) always yields one row, so the result is converted without a null check.
            DataRow fila = objacceso.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM PagoSolicitud WHERE codempresa=" + codempresa);
            return Convert.ToInt32(fila["cantreg"]);
        }

        public bool ExisteReg(int codigo, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            DataRow fila = objacceso.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM PagoSolicitud WHERE codigo=" + codigo + " AND codempresa=" + codempresa);
            // True as soon as at least one row carries the code pair.
            return Convert.ToInt32(fila["cantreg"]) > 0;
        }

        public int SiguienteCodigo(int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // Next code for the company: stored codes 1, 2 and 5 give 6, and a company with no
            // rows gives 1. Agregar computes its own value inside the insert and does not use this
            // result.
            DataRow fila = objacceso.RegistroTabla("SELECT ISNULL(MAX(codigo),0)+1 FROM PagoSolicitud WHERE codempresa=" + codempresa);
            return Convert.ToInt32(fila[0]);
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // The supplier name comes from a correlated subquery wrapped in isnull, so an unknown
            // supplier shows an empty name. codproveedor and the other detail columns are also
            // returned for editing forms.
            return objacceso.DatosTabla("SELECT Codigo,Fecha,isnull((select nombre from proveedor where codproveedor=pagosolicitud.codproveedor and codempresa=pagosolicitud.codempresa),'') as Proveedor,Concepto,Cuenta,Valor,codproveedor,observacion,ctaRemitente,formaPago FROM PagoSolicitud WHERE codempresa=" + codempresa + " ORDER BY codigo DESC");
        }

        public DataTable ObtenerPorProveedor(string codproveedor, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // A null codproveedor is searched as an empty code. Rows come newest date first, and
            // ties are broken by the higher codigo.
            return objacceso.DatosTabla("SELECT codigo,codproveedor,concepto,cuenta,valor,fecha FROM PagoSolicitud WHERE codempresa=" + codempresa + " AND codproveedor='" + (codproveedor ?? "").Replace("'", "''") + "' ORDER BY fecha DESC, codigo DESC");
        }

        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // Quotes are doubled to keep the literal valid, but % and _ typed by the user still
            // act as LIKE wildcards. An empty criterio produces %%, which matches any non-null
            // value.
            string filtro = (criterio ?? "").Replace("'", "''");
            // The date is compared as text in style 120 cut to 10 characters (yyyy-mm-dd), so a
            // fragment such as -03- matches every row from that month.
            return objacceso.DatosTabla("SELECT codigo,codproveedor,concepto,cuenta,valor,fecha FROM PagoSolicitud " +
                "WHERE codempresa=" + codempresa + " AND (codproveedor LIKE '%" + filtro + "%' OR cuenta LIKE '%" + filtro + "%' OR concepto LIKE '%" + filtro + "%' OR CONVERT(VARCHAR(10),fecha,120) LIKE '%" + filtro + "%') ORDER BY fecha DESC, codigo DESC");
        }

        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            DBDatos objacceso = new DBDatos();
            // Page count (n-1)/size+1: 21 rows at 10 per page gives 20/10+1 = 3, and 0 rows gives
            // 1. registrospagina must be positive, or the server division fails.
            DataRow fila = objacceso.RegistroTabla("SELECT (ISNULL(COUNT(*),0)-1)/" + registrospagina + " + 1 AS totalpaginas FROM PagoSolicitud WHERE codempresa=" + codempresa);
            totalpaginas = Convert.ToInt32(fila["totalpaginas"]);

            // Rows to skip before the page: page 3 at 10 per page skips 20. A page of 0 or below
            // is clamped to 0 and returns the first page.
            int offset = Math.Max(0, (paginasolicitada - 1) * registrospagina);
            // OFFSET/FETCH depends on the ORDER BY shown, and the ordering matches the other
            // listings. A page past the end returns an empty table.
            return objacceso.DatosTabla("SELECT codigo,codproveedor,concepto,cuenta,valor,fecha FROM PagoSolicitud WHERE codempresa=" + codempresa + " ORDER BY fecha DESC, codigo DESC OFFSET " + offset + " ROWS FETCH NEXT " + registrospagina + " ROWS ONLY");
        }

        public void Agregar()
        {
            DBDatos objacceso = new DBDatos();
            // pcodigo is ignored. The code is computed inside the insert as the company's maximum
            // plus one, or 1 when the company has no rows, so the object's codigo does not reflect
            // the stored key after the call. Text fields are null-coalesced and quote-doubled,
            // valor uses a dot decimal, and fecha is sent as yyyyMMdd.
            string sql = "INSERT INTO PagoSolicitud(codigo,codproveedor,concepto,cuenta,valor,codempresa,fecha,observacion,ctaRemitente,formaPago) VALUES((select isnull((max(codigo)+1),1) from PagoSolicitud where codempresa=" + pcodempresa + "),'" + (pcodproveedor ?? "").Replace("'", "''") + "','" + (pconcepto ?? "").Replace("'", "''") + "','" + (pcuenta ?? "").Replace("'", "''") + "'," + pvalor.ToString().Replace(",", ".") + "," + pcodempresa + ",'" + pfecha.ToString("yyyyMMdd") + "','" + (pobservacion ?? "").Replace("'", "''") + "','" + (pctaRemitente ?? "").Replace("'", "''") + "','" + (pformaPago ?? "").Replace("'", "''") + "')";
            objacceso.ActualizarTabla(sql);
        }

        public void Modificar()
        {
            DBDatos objacceso = new DBDatos();
            // codigo and codempresa only locate the row and are never changed. Every other column
            // is overwritten from the current fields, using the same text, decimal and date
            // handling as Agregar.
            string sql = "UPDATE PagoSolicitud SET " +
                         "codproveedor='" + (pcodproveedor ?? "").Replace("'", "''") + "'," +
                         "concepto='" + (pconcepto ?? "").Replace("'", "''") + "'," +
                         "cuenta='" + (pcuenta ?? "").Replace("'", "''") + "'," +
                         "observacion='" + (pobservacion ?? "").Replace("'", "''") + "'," +
                         "valor=" + pvalor.ToString().Replace(",", ".") + "," +
                         "fecha='" + pfecha.ToString("yyyyMMdd") + "'," +
                         "ctaRemitente='" + (pctaRemitente ?? "").Replace("'", "''") + "'," +
                         "formaPago='" + (pformaPago ?? "").Replace("'", "''") + "'" +
                         "WHERE codigo=" + pcodigo + " AND codempresa=" + pcodempresa;
            objacceso.ActualizarTabla(sql);
        }

        public void Eliminar(int codigo, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // Removes the single row for the code pair; a pair that does not exist deletes
            // nothing.
            string sql = "DELETE PagoSolicitud WHERE codigo=" + codigo + " AND codempresa=" + codempresa;
            objacceso.ActualizarTabla(sql);
        }
    }
}
