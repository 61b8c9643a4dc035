/*
 * Reads and writes the per-denomination quantities of an arqueo stored in detallearqueo, where
 * tipo 'I' marks the initial set of rows and 'F' the final set. Both readers list every
 * denomination of the company and attach the saved quantity for the matching tipo, so every
 * denomination appears even before anything is saved. Writes use inline SQL through
 * ActualizarTabla. Agregar inserts one row from the fields, and the two Eliminar methods delete
 * one whole tipo of an arqueo.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DBAccess;


namespace Entidades
{
    public class DetalleArqueo
    {
        private int pregistro;
        private int pcodarqueo;
        private string ptipo;
        private string pcoddenominacion;
        private double pcantidad;
        private int pcodempresa;

        public int registro
        {
            get
            {
                return pregistro;
            }
            set
            {
                pregistro = value;
            }
        }
        public int codarqueo
        {
            get
            {
                return pcodarqueo;
            }
            set
            {
                pcodarqueo = value;
            }
        }
        public string tipo
        {
            get
            {
                return ptipo;
            }
            set
            {
                ptipo = value;
            }
        }
        public string coddenominacion
        {
            get
            {
                return pcoddenominacion;
            }
            set
            {
                pcoddenominacion = value;
            }
        }
        public double cantidad
        {
            get
            {
                return pcantidad;
            }
            set
            {
                pcantidad = value;
            }
        }
        public int codempresa
        {
            get
            {
                return pcodempresa;
            }
            set
            {
                pcodempresa = value;
            }
        }

        public DetalleArqueo()
        {
        }

        /// <summary>
        /// The denominacion table supplies the rows, ordered by valor ascending. The tipo code is
        /// spelled out as MONEDA for M, BILLETE for B and VALE for any other value. cantidad is
        /// taken from the first saved 'I' row for that denomination, or is 0 when none exists, so
        /// an arqueo with no saved rows shows every denomination at 0.
        /// </summary>
        public DataTable ObtenerTodosInicial(int codarqueo, int codempresa)
        {
            DBDatos Herramientas = new DBDatos();
            return Herramientas.DatosTabla("SELECT 'tipo' =case when tipo='M' then 'MONEDA' else case when tipo='B' then 'BILLETE' else 'VALE' end end ,coddenominacion,nombre,'cantidad'=isnull((select top 1 isnull(da.cantidad,0) from detallearqueo da where  tipo='I' and da.codarqueo=" + codarqueo.ToString() + " and da.codempresa= " + codempresa.ToString() + "  and da.coddenominacion=denominacion.coddenominacion),0),valor FROM denominacion where codempresa=" + codempresa.ToString() + " order by valor asc");
        }

        /// <summary>
        /// Same columns and ordering as ObtenerTodosInicial, but the quantities come from the 'F'
        /// rows.
        /// </summary>
        public DataTable ObtenerTodosFinal(int codarqueo, int codempresa)
        {
            DBDatos Herramientas = new DBDatos();
            return Herramientas.DatosTabla("SELECT 'tipo' =case when tipo='M' then 'MONEDA' else case when tipo='B' then 'BILLETE' else 'VALE' end end ,coddenominacion,nombre,'cantidad'=isnull((select top 1 isnull(da.cantidad,0) from detallearqueo da where  tipo='F' and da.codarqueo=" + codarqueo.ToString() + " and da.codempresa= " + codempresa.ToString() + "  and da.coddenominacion=denominacion.coddenominacion),0),valor FROM denominacion where codempresa=" + codempresa.ToString() + " order by valor asc");
        }

        /// <summary>
        /// Checks the Arqueo table, not detallearqueo, for a row with estado 'C'. It returns false
        /// when no row comes back or the count is 0.
        /// </summary>
        public bool ExisteCierr(int codarqueo, int codempresa)
        {
            DBDatos Herramientas = new DBDatos();
            DataRow row = Herramientas.RegistroTabla("select isnull(count(*),0) as cantreg FROM Arqueo where estado='C' and codarqueo=" + codarqueo.ToString() + " and codempresa=" + codempresa.ToString());
            if (row == null)
            {
                return false;
            }
            if (int.Parse(row["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        public void Agregar()
        {
            DBDatos DB = new DBDatos();
            // The quantity is written as a literal. ToString uses the current culture, so any
            // comma is replaced by a dot to give SQL a decimal point; for example, 2,5 becomes
            // 2.5. Strings are quoted, with null treated as empty and single quotes doubled.
            string Consulta = "insert into detallearqueo(registro,codarqueo,tipo,coddenominacion,cantidad,codempresa) values(" + this.pregistro.ToString() + "," + this.pcodarqueo.ToString() + ",'" + (this.ptipo ?? "").Replace("'", "''") + "','" + (this.pcoddenominacion ?? "").Replace("'", "''") + "'," + this.pcantidad.ToString().Replace(",", ".") + "," + this.pcodempresa.ToString() + ")";
            DB.ActualizarTabla(Consulta);
        }

        /// <summary>
        /// Deletes every 'I' row of the arqueo and company. The 'F' rows are left in place.
        /// </summary>
        public void EliminarInicial(int codarqueo, int codempresa)
        {
            DBDatos DB = new DBDatos();
            string Consulta = "Delete detallearqueo where tipo='I' and codarqueo=" + codarqueo.ToString() + " and codempresa=" + codempresa.ToString();
            DB.ActualizarTabla(Consulta);
        }

        /// <summary>
        /// Same as EliminarInicial, but removes only the 'F' rows.
        /// </summary>
        public void EliminarFinal(int codarqueo, int codempresa)
        {
            DBDatos DB = new DBDatos();
            string Consulta = "Delete detallearqueo where tipo='F' and codarqueo=" + codarqueo.ToString() + " and codempresa=" + codempresa.ToString();
            DB.ActualizarTabla(Consulta);
        }
    }
}
