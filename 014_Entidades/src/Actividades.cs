/*
 * Maps rows of the actividades table to an object and back. The keyed constructor loads one row by
 * document type, number, user and company, the query methods return DataTables, and the three
 * Agregar methods write the object's current field values as a new row. Each method creates its
 * own DBAccess.DBDatos, so the private fields are the only state shared between calls. The
 * parameterless constructor leaves every string field null, and the Agregar methods call Replace
 * on each of them, so all string properties must be set or loaded before inserting.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
namespace Entidades
{
    public class Actividades
    {
        /// <summary>
        /// Backing fields for the properties, one per column of actividades; pfechainc is filled
        /// only when reading, and none of the insert methods writes it.
        /// </summary>
        private int pcodempresa;
        private string pusuario;
        private string ptipodoc;
        private int pnumero;
        private double ptotal;
        private string paccion;
        private string pdetalles;
        private DateTime pfechainc;
        private string ppc;

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public string usuario
        {
            get { return pusuario; }
            set { pusuario = value; }
        }
        public string tipodoc{
            get { return ptipodoc; }
            set { ptipodoc = value; }
        }
        public int numero
        {
            get { return pnumero; }
            set { pnumero = value; }
        }
        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }
        public string accion
        {
            get { return paccion; }
            set { paccion = value; }
        }
        public string detalles
        {
            get { return pdetalles; }
            set { pdetalles = value; }
        }
        public DateTime fechainc
        {
            get { return pfechainc; }
            set { pfechainc = value; }
        }
        public string pc { 
            get { return ppc; } 
            set { ppc = value; } 
        }

        public Actividades() { }

        /// <summary>
        /// When no row matches, every field gets a default: empty strings, zeros and the 01/01/1901
        /// date. A missing record therefore shows up as those values, not as null. A null tipodoc
        /// or usuario is searched as an empty string.
        /// </summary>
        public Actividades(string tipodoc,int numero,string usuario,int codempresa){
            DBAccess.DBDatos db = new DBAccess.DBDatos();
            // Single quotes in the text values are doubled so each value stays inside its SQL
            // literal. numero and codempresa are integers and go in unquoted.
            DataRow registro = db
                .RegistroTabla("select codempresa,usuario,tipodoc,numero,total,accion,detalles,fechainc,pc from actividades" +
                " where tipodoc='"+(tipodoc ?? "").Replace("'", "''")+"' and numero="+numero+" and usuario='"+(usuario ?? "").Replace("'", "''")+"' and codempresa="+codempresa);
            if (registro!=null)
            {
                this.pusuario = registro["usuario"].ToString();
                this.ptipodoc = registro["tipodoc"].ToString();
                this.pnumero = int.Parse(registro["numero"].ToString());
                this.ptotal = double.Parse(registro["total"].ToString());
                this.paccion = registro["accion"].ToString();
                this.pdetalles = registro["detalles"].ToString();
                // A NULL fechainc comes back as an empty string through ToString. That case gets
                // the fixed 01/01/1901 date instead of being passed to Convert.ToDateTime.
                if (registro["fechainc"].ToString() == "")
                {
                    this.pfechainc = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    this.pfechainc = Convert.ToDateTime(registro["fechainc"].ToString());
                }
                this.ppc = registro["pc"].ToString();
                this.pcodempresa = int.Parse(registro["codempresa"].ToString());
            }
            else
            {
                this.pusuario = "";
                this.ptipodoc = "";
                this.pnumero = 0;
                this.ptotal = 0.0;
                this.paccion = "";
                this.pdetalles = "";
                this.pfechainc = Convert.ToDateTime("01/01/1901");
                this.ppc = "";
                this.pcodempresa = 0;
            }
        }
        /// <summary>
        /// Returns every activity of one company, ordered by fechainc from oldest to newest.
        /// </summary>
        public System.Data.DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos db = new DBAccess.DBDatos();
            return db.DatosTabla("select codempresa,usuario,tipodoc,numero,total,accion,detalles,fechainc,pc from actividades where codempresa="+codempresa+" order by fechainc ");
        }
        /// <summary>
        /// Unlike the other queries here, this one passes its filters as typed parameters to
        /// dbo.spActividades_ObtenerPorUsuario, and a null user or document type is sent as an
        /// empty string. How the range and filters are applied is decided inside the procedure.
        /// </summary>
        public System.Data.DataTable ObtenerTodosporUsuario(
    DateTime fechaini,
    DateTime fechafin,
    string codusuario,
    string tipodoc,
    int codempresa)
        {
            SqlParameter[] parametros = new SqlParameter[]
            {
        new SqlParameter("@fechaini", SqlDbType.SmallDateTime) { Value = fechaini },
        new SqlParameter("@fechafin", SqlDbType.SmallDateTime) { Value = fechafin },
        new SqlParameter("@codusuario", SqlDbType.VarChar, 90) { Value = codusuario ?? "" },
        new SqlParameter("@tipodoc", SqlDbType.VarChar, 20) { Value = tipodoc ?? "" },
        new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa }
            };

            return new DBAccess.DBDatos().EjecutarSPTabla(
                "dbo.spActividades_ObtenerPorUsuario",
                parametros);
        }
        public System.Data.DataTable ObtenerXdoc(int numero,string tipodoc,int codempresa)
        {
            // Sets the TipoOp value to match in t_facturacionestadodocto: FACT gives 1, COMP gives
            // 3, and any other document type stays 0.
            int tipoop=0;
            if (tipodoc=="FACT")
            {
                tipoop = 1;
            }
            if (tipodoc=="COMP")
            {
                tipoop = 3;
            }
            string tipodocSql = (tipodoc ?? "").Replace("'", "''");
            DBAccess.DBDatos db = new DBAccess.DBDatos();
            // UNION ALL joins two sources into one table. The first is the AUTORIZADO status row
            // from t_facturacionestadodocto, with blank user and equipment and a zero total. The
            // second is the logged actions from actividades. Both sides emit the same eight
            // columns in the same order, with dates converted to text using style 113, so the rows
            // line up.
            return db.DatosTabla("select" +
                "  ''as Usuario,''as Equipo,'"+tipodocSql+"' as Tipo,iddoc as Numero,0 as Total,d_EstadoComprobante as Accion,d_Mensaje as Detalles,"+
                "CONVERT(varchar,FechaAutorizacion,113) as Fecha from t_facturacionestadodocto" +
                " where" +
                " iddoc=" + numero + " and TipoOp=" + tipoop + " and d_EstadoComprobante='AUTORIZADO' and codempresa="+codempresa +
                " union all" +
                " Select Usuario,pc as Equipo,tipodoc as Tipo,Numero,Total,Accion,Detalles,CONVERT(varchar,fechainc,113) as Fecha from actividades"+
                " where " +
                " numero = " + numero + " and tipodoc='" + tipodocSql + "'  and codempresa="+codempresa+"  ");
        }
        public void Agregar()
        {
            DBAccess.DBDatos db = new DBAccess.DBDatos();
            // Commas in the total are turned into points. For example, a total printed as 12,5
            // under a comma-decimal culture reaches SQL as 12.5. fechainc is not in the column
            // list, so the object's pfechainc is not stored.
            String sql = "insert into actividades (codempresa,usuario,tipodoc,numero,total,accion,detalles,pc) " +
                " values ("+pcodempresa.ToString()+",'" + pusuario.Replace("'", "''") + "', '" + ptipodoc.Replace("'", "''") + "',  " + pnumero + "," + ptotal.ToString().Replace(",", ".") + ",'" + paccion.Replace("'", "''") + "','" + pdetalles.Replace("'", "''") + "','"+ppc.Replace("'", "''")+"')";
            db.ActualizarTabla(sql);
        }
        public void AgregarConTransaccion()
        {
            DBAccess.DBDatos db = new DBAccess.DBDatos();
            // Builds the same insert as Agregar but sends it through ActualizarTablaTransaccion
            // instead of ActualizarTabla.
            String sql = "insert into actividades (codempresa,usuario,tipodoc,numero,total,accion,detalles,pc) " +
                " values (" + pcodempresa.ToString() + ",'" + pusuario.Replace("'", "''") + "', '" + ptipodoc.Replace("'", "''") + "',  " + pnumero + "," + ptotal.ToString().Replace(",", ".") + ",'" + paccion.Replace("'", "''") + "','" + pdetalles.Replace("'", "''") + "','" + ppc.Replace("'", "''") + "')";
            db.ActualizarTablaTransaccion(sql);
        }
        /// <summary>
        /// Passes the eight field values plus aux, in that order, as positional arguments to
        /// spActividadesArqueo. aux gets the same comma-to-point conversion as the total.
        /// </summary>
        public void AgregarProcedure(double aux)
        {
            DBAccess.DBDatos db = new DBAccess.DBDatos();
            String sql = " exec spActividadesArqueo " + pcodempresa.ToString() + ",'" + pusuario.Replace("'", "''") + "', '" + ptipodoc.Replace("'", "''") + "',  " + pnumero + "," + ptotal.ToString().Replace(",", ".") + ",'" + paccion.Replace("'", "''") + "','" + pdetalles.Replace("'", "''") + "','" + ppc.Replace("'", "''") + "'," + aux.ToString().Replace(",", ".") + "";
            db.ActualizarTabla(sql);
        }
        


    }
}
