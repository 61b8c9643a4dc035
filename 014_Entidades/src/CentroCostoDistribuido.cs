/*
 * Manages the rows of CentroCostoDistribuido, which split a conteo and a valor across cost
 * centres. A set of rows belongs to an origen plus nroorigen pair, optionally narrowed by
 * registro, within one company. The grid queries return a common Codigo, Nombre, Conteo, Valor
 * shape, either as a zero-filled template of all centres or as the rows already stored. Modificar
 * and both ActualizarNroOrigen methods find their rows through the instance fields, so those
 * fields must hold the current key before the call. Each database method uses a new DBDatos, and
 * text values pass through EscaparTexto.
 */
using System;
using System.Data;
using DBAccess;
namespace Entidades
{
    public class CentroCostoDistribuido
    {
        private string pcodcentro;
        public string codcentro { get { return pcodcentro; } set { pcodcentro = value; } }

        private double pconteo;
        public double conteo { get { return pconteo; } set { pconteo = value; } }

        private double pvalor;
        public double valor { get { return pvalor; } set { pvalor = value; } }

        private string porigen;
        public string origen { get { return porigen; } set { porigen = value; } }

        private int pnroorigen;
        public int nroorigen { get { return pnroorigen; } set { pnroorigen = value; } }

        private int pregistro;
        public int registro { get { return pregistro; } set { pregistro = value; } }
        private int prowCO;
        public int rowCO { get { return prowCO; } set { prowCO = value; } }
        private int pcodempresa;
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }

        private int pnumerocomprobante;
        public int numerocomprobante { get { return pnumerocomprobante; } set { pnumerocomprobante = value; } }


        public CentroCostoDistribuido() { }

        public CentroCostoDistribuido(string codcentro, int codempresa)
        {
            DBDatos datD = new DBDatos();
            // The lookup filters only by centre and company, so it can match several
            // distributions; only the row RegistroTabla hands back is loaded. On no match the
            // fields keep their defaults: null strings and zeros.
            DataRow dra = datD.RegistroTabla("SELECT codcentro,conteo,valor,origen,nroorigen,registro,codempresa,numerocomprobante FROM CentroCostoDistribuido where codcentro='" + EscaparTexto(codcentro) + "' and codempresa=" + codempresa.ToString());
            if (dra != null)
            {
                pcodcentro = dra["codcentro"].ToString();
                pconteo = double.Parse(dra["conteo"].ToString());
                pvalor = double.Parse(dra["valor"].ToString());
                porigen = dra["origen"].ToString();
                pnroorigen = int.Parse(dra["nroorigen"].ToString());
                pregistro = int.Parse(dra["registro"].ToString());
                pcodempresa = codempresa;
                pnumerocomprobante = int.Parse(dra["numerocomprobante"].ToString());
            }
        }


        public int CantReg(int codempresa)
        {
            DBDatos datD = new DBDatos();
            DataRow dra = datD.RegistroTabla("select isnull(count(*),0) as cantreg FROM CentroCostoDistribuido where codempresa=" + codempresa.ToString());
            return int.Parse(dra["cantreg"].ToString());
        }

        public DataTable ObtenerTodosGridControl(int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Builds a template listing every cost centre except '000', with Conteo and Valor set
            // to 0. Its aliases match the stored-row overloads, so the same grid can bind to
            // either.
            DataTable datT = datD.DatosTabla("SELECT codcentrocostos as Codigo,descripcion as Nombre,0 as Conteo,0.00 as Valor  FROM centrocostos where codempresa=" + codempresa.ToString() + " and codcentrocostos<>'000' order by codcentrocostos");
            return datT;
        }

        public DataTable ObtenerTodosGridControl(string origen, int nroorigen, int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Nombre comes from a correlated lookup in CentroCostos taking the first matching
            // description, and isnull gives '' when the centre has no entry there.
            DataTable datT = datD.DatosTabla("SELECT codcentro as Codigo,isnull((select top 1 descripcion from CentroCostos where codempresa=CentroCostoDistribuido.codempresa and codcentrocostos=CentroCostoDistribuido.codcentro),'') as Nombre, Conteo,Valor FROM CentroCostoDistribuido where codempresa=" + codempresa.ToString() + " and origen='" + EscaparTexto(origen) + "' and Nroorigen=" + nroorigen.ToString());
            return datT;
        }

        public DataTable ObtenerTodosGridControl(string origen, int nroorigen, int registro, int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Same as the previous overload but limited to one registro within the origin.
            DataTable datT = datD.DatosTabla("SELECT codcentro as Codigo,isnull((select top 1 descripcion from CentroCostos where codempresa=CentroCostoDistribuido.codempresa and codcentrocostos=CentroCostoDistribuido.codcentro),'') as Nombre, Conteo,Valor FROM CentroCostoDistribuido where codempresa=" + codempresa.ToString() + " and registro=" + registro.ToString() + " and origen='" + EscaparTexto(origen) + "' and Nroorigen=" + nroorigen.ToString());
            return datT;
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos datD = new DBDatos();
            DataTable datT = datD.DatosTabla("SELECT codcentro,conteo,valor,origen,nroorigen,registro,codempresa,numerocomprobante FROM CentroCostoDistribuido where  codempresa=" + codempresa.ToString() + " order by codcentro");
            return datT;
        }

        public DataTable ObtenerTodos(string origen, int nroorigen, int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Returns the raw columns for one origin without ordering.
            DataTable datT = datD.DatosTabla("SELECT codcentro,conteo,valor,origen,nroorigen,registro,codempresa,numerocomprobante FROM CentroCostoDistribuido where codempresa=" + codempresa.ToString() + " and origen='" + EscaparTexto(origen) + "' and nroorigen = " + nroorigen.ToString() + " ");
            return datT;
        }
        public DataTable ObtenerTodosBusqueda(int codempresa)
        {
            DBDatos datD = new DBDatos();
            // Runs the same query as ObtenerTodos(int).
            DataTable datT = datD.DatosTabla("SELECT codcentro,conteo,valor,origen,nroorigen,registro,codempresa,numerocomprobante FROM CentroCostoDistribuido where  codempresa=" + codempresa.ToString() + " order by codcentro");
            return datT;
        }


        public void Agregar()
        {
            DBDatos dat = new DBDatos();
            // Doubles go through comma-to-dot replacement so a culture that writes 0,5 still
            // yields the SQL literal 0.5. Null strings become '' through EscaparTexto.
            string strsql = "insert into CentroCostoDistribuido(codcentro,conteo,valor,origen,nroorigen,registro,codempresa,numerocomprobante) values('" +
            EscaparTexto(pcodcentro) + "'," + pconteo.ToString().Replace(",", ".") + "," + pvalor.ToString().Replace(",", ".") + ",'" + EscaparTexto(porigen) + "'," + pnroorigen.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodempresa.ToString() + "," + pnumerocomprobante.ToString() + ")";
            dat.ActualizarTabla(strsql);
        }

        public void Modificar()
        {
            DBDatos dat = new DBDatos();
            // Rows are matched on company, origen, nroorigen, registro and codcentro together.
            // Only conteo, valor and numerocomprobante are changed.
            string strsql = "update CentroCostoDistribuido set conteo=" + pconteo.ToString().Replace(",", ".") + ",valor=" + pvalor.ToString().Replace(",", ".") + ",numerocomprobante=" + pnumerocomprobante.ToString() +
            " where codempresa=" + pcodempresa.ToString() + " and origen='" + EscaparTexto(porigen) + "' and nroorigen=" + pnroorigen.ToString() + " and registro=" + pregistro.ToString() + " and codcentro='" + EscaparTexto(pcodcentro) + "'";
            dat.ActualizarTabla(strsql);
        }

        public double ValorTotal(string origen, int nroorigen, int codempresa)
        {
            DBDatos dat = new DBDatos();
            double valorTotal;
            // isnull makes an empty origin sum to 0. The text returned by the server value is
            // parsed back in the same current culture that formatted it.
            valorTotal = double.Parse(dat.RegistroTabla("select isnull((sum(valor)),0) as valor from CentroCostoDistribuido where origen='" + EscaparTexto(origen) + "' and nroorigen=" + nroorigen.ToString() + " and codempresa=" + codempresa.ToString())["valor"].ToString());
            return valorTotal;
        }
        public double ValorTotal(string origen, int nroorigen, int registro, int codempresa)
        {
            DBDatos dat = new DBDatos();
            double valorTotal;
            // Same total restricted to one registro.
            valorTotal = double.Parse(dat.RegistroTabla("select isnull((sum(valor)),0) as valor from CentroCostoDistribuido where origen='" + EscaparTexto(origen) + "' and nroorigen=" + nroorigen.ToString() + " and  registro=" + registro.ToString() + " and codempresa=" + codempresa.ToString())["valor"].ToString());
            return valorTotal;
        }

        public void ActualizarNroOrigen(int nuevoNroOrigen)
        {
            DBDatos dat = new DBDatos();

            // Moves every row of the origin identified by pcodempresa, pnroorigen and origen to
            // the new number. pnroorigen itself is not updated, so it still holds the old number
            // afterwards.
            string strsql = "update CentroCostoDistribuido set nroOrigen=" + nuevoNroOrigen.ToString() + " where codempresa=" + pcodempresa.ToString() + " and nroOrigen=" + pnroorigen.ToString() + " and origen='" + EscaparTexto(origen) + "'";
            dat.ActualizarTabla(strsql);
        }
        public void ActualizarNroOrigenProvision(int nuevoNroOrigen, int numerocomprobante)
        {
            DBDatos dat = new DBDatos();

            // Like ActualizarNroOrigen, but limited to pregistro, and it also stamps
            // numerocomprobante on the moved rows.
            string strsql = "update CentroCostoDistribuido set nroOrigen=" + nuevoNroOrigen.ToString() + " , numerocomprobante= " + numerocomprobante.ToString() + " where codempresa=" + pcodempresa.ToString() + " and nroOrigen=" + pnroorigen.ToString() + " and registro=" + pregistro.ToString() + " and origen='" + EscaparTexto(origen) + "'";
            dat.ActualizarTabla(strsql);
        }

        public void Eliminar(string origen, int NroOrigen, int codempresa)
        {
            DBDatos dat = new DBDatos();
            // Deletes the whole distribution of one origin number.
            string strsql = "Delete CentroCostoDistribuido where  nroOrigen=" + NroOrigen.ToString() + " and origen='" + EscaparTexto(origen) + "' and codempresa=" + codempresa.ToString();
            dat.ActualizarTabla(strsql);
        }

        public void Eliminar(string origen, int NroOrigen,int registro, int codempresa)
        {
            DBDatos dat = new DBDatos();
            // Deletes only the rows of one registro within that origin.
            string strsql = "Delete CentroCostoDistribuido where  nroOrigen=" + NroOrigen.ToString() + " and origen='" + EscaparTexto(origen) + "' and registro=" + registro.ToString() + " and codempresa=" + codempresa.ToString();
            dat.ActualizarTabla(strsql);
        }

        private static string EscaparTexto(string texto)
        {
            // null becomes an empty literal, and single quotes are doubled to stay inside the SQL
            // string.
            return texto == null ? "" : texto.Replace("'", "''");
        }
    }
}
