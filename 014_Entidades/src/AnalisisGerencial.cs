/*
 * Gathers summary figures for one company from sales, purchase, inventory and receivable or
 * payable tables, each as a single aggregate query whose value comes back as a string. It can also
 * run the spAnalisisGerencial procedure for a company, check for a stored month and year in
 * AnalisisGerencial, and read that table back. Date range arguments are passed as text and
 * embedded in quoted literals after quote escaping. A missing row from RegistroTabla is answered
 * with "0".
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    
    public class AnalisisGerencial
    {
        private int pcodempresa;
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }

        private DateTime pfechaini;
        public DateTime fechaini { get { return pfechaini; } set { pfechaini = value; } }

        private DateTime pfechafin;
        public DateTime fechafin { get { return pfechafin; } set { pfechafin = value; } }

        public bool ExisteReg(int mes, int año, int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Reports whether AnalisisGerencial already holds a row for that month, year and
            // company.
            DataRow dra = datD.RegistroTabla("select isnull(count(*),0) as cantreg from AnalisisGerencial where año=" + año.ToString() + " and mes=" + mes.ToString() + " and codempresa=" + codempresa.ToString());
            if (int.Parse(dra["cantreg"].ToString()) > 0)
                return true; else
                return false;
        }

        public void AnalisisGeren(int codempresa)
        {
            DBDatos datD = new DBDatos();
            // The row returned by the procedure is ignored; the call is made only for what the
            // procedure does on the server.
            datD.RegistroTabla("exec dbo.spAnalisisGerencial " + codempresa.ToString());
        }


        public string ObtenerValorInvCero(int codempresa)
        {
            DBDatos datD = new DBDatos();
            // isnull turns an empty sum into 0. The value is returned with ToString, so its
            // decimal separator follows the current culture.
            DataRow dra = datD.RegistroTabla("select isnull(sum(stockactual*costo1),0) as cost from Articulo where codimp='0' and codempresa="+codempresa.ToString());
            if (dra == null) { return "0"; } else { return dra[0].ToString(); }
        }

        public string ObtenerValorInvIVA(int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Covers the articles whose codimp is not '0', with each cost multiplied by 1.15
            // before summing. Rows with a NULL codimp satisfy neither this filter nor the one in
            // ObtenerValorInvCero.
            DataRow dra = datD.RegistroTabla("select isnull(sum(stockactual*(costo1*1.15)),0) as cost from Articulo where codimp<>'0' and codempresa=" + codempresa.ToString());
            if (dra == null) { return "0"; } else { return dra[0].ToString(); }
        }

        public string ObtenerSaldoCxC(string fecha,int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Sums the positive balances of FACT documents in documcc whose status is not ANU.
            DataRow dra = datD.RegistroTabla("SELECT isnull((sum(saldo)),0) as saldo FROM documcc where saldo>0 and [status]<>'ANU' and tipodoc='FACT'  and codempresa=" + codempresa.ToString());
            if (dra == null) { return "0"; } else { return dra[0].ToString(); }
            
        }

        public string ObtenerSaldoCxP(string fecha,int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Same aggregate as the receivable query, taken from documcp.
            DataRow dra = datD.RegistroTabla("SELECT isnull((sum(saldo)),0) as saldo FROM documcp where saldo>0 and [status]<>'ANU' and tipodoc='FACT'  and codempresa=" + codempresa.ToString());
            if (dra == null) { return "0"; } else { return dra[0].ToString(); }
        }

        //ObtenerUndVendidas
        public string ObtenerUndVendidas(string fechaini,string fechafin,int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Joins invoice lines to invoices by codfactura and filters both sides by company. It
            // sums valorsec for invoices whose fecemis lies in the range, and BETWEEN includes
            // both ends. The date strings must be in a form the server can convert.
            DataRow dra = datD.RegistroTabla("select isnull((sum(det.valorsec)),0) as unidadesvendidas from DetalleFactura det inner join factura fac on   fac.codfactura=det.codfactura where det.codempresa=" + codempresa.ToString() + " and fac.codempresa=" + codempresa.ToString() + "  and fecemis between '" + EscaparTexto(fechaini) + "' and '" + EscaparTexto(fechafin) + "' ");
            if (dra == null) { return "0"; } else { return dra[0].ToString(); }
        }

        //ObtenerVentas
        public string ObtenerVentas(string fechaini, string fechafin, int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Sums invoice subtotal over the same inclusive fecemis range.
            DataRow dra = datD.RegistroTabla("select isnull((sum(subtotal)),0) as totalven from Factura where codempresa=" + codempresa.ToString() + " and fecemis between '" + EscaparTexto(fechaini) + "' and '" + EscaparTexto(fechafin) +"'");
            if (dra == null) { return "0"; } else { return dra[0].ToString(); }
        }

        //ObtenerCompras
        public string ObtenerCompras(string fechaini, string fechafin, int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Same range sum, taken from the compra table.
            DataRow dra = datD.RegistroTabla("select isnull((sum(subtotal)),0) as totalven from compra where codempresa=" + codempresa.ToString() + " and fecemis between '" + EscaparTexto(fechaini) + "' and '" + EscaparTexto(fechafin) + "'");
            if (dra == null) { return "0"; } else { return dra[0].ToString(); }
        }

        //ObtenerCostodeVentas
        public string ObtenerCostodeVentas(string fechaini, string fechafin, int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Sums the costo column of Factura over the range instead of subtotal.
            DataRow dra = datD.RegistroTabla("select isnull((sum(costo)),0) as totalven from Factura where codempresa=" + codempresa.ToString() + " and fecemis between '" + EscaparTexto(fechaini) + "' and '" + EscaparTexto(fechafin) + "'");
            if (dra == null) { return "0"; } else { return dra[0].ToString(); }
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos dat = new DBDatos();
            // No ORDER BY is given, so the order of the year and month rows is whatever the server
            // returns.
            DataTable datT = dat.DatosTabla("SELECT año , mes , vtasiniva , compsiniva , utilsiniva , porcutilidad , capitaloperativo , vtaund , invmasiva , cxcmasiva , cxpmasiva "+ 
            "  FROM [dbo].[AnalisisGerencial] where codempresa="+ codempresa.ToString());
            return datT;
        }


        //Metodos Formulario Busqueda
        public DataTable Tipo()
        {
            DBDatos datd = new DBDatos();
            // UNION without ALL removes duplicates, and the server may return the five constant
            // values in any order.
            return datd.DatosTabla("select 'PRODUCTO' as tipo union select 'SERVICIO' union select 'CONSUMO' union select 'GASTO' union select 'MANOFACTURA' ");
        }

        private static string EscaparTexto(string texto)
        {
            // Maps null to "" so a missing date becomes an empty literal instead of throwing.
            // Doubling quotes keeps the value inside its SQL string.
            return texto == null ? "" : texto.Replace("'", "''");
        }

    }
}
