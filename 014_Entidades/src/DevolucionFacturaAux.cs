using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Links a return to its original invoice within one company; every lookup and delete is
    /// filtered by codempresa as well as by the code.
    /// </summary>
    public class DevolucionFacturaAux
    {
        private int pcoddevolucionfactura;
        private int pcodempresa;
        private int pcodfactura;
        private DateTime pfechainc;
        private string pusuario;

        public int coddevolucionfactura
        {
            get { return pcoddevolucionfactura; }
            set { pcoddevolucionfactura = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public int codfactura
        {
            get { return pcodfactura; }
            set { pcodfactura = value; }
        }

        public DateTime fechainc
        {
            get { return pfechainc; }
            set { pfechainc = value; }
        }

        public string usuario
        {
            get { return pusuario; }
            set { pusuario = value; }
        }

        public DevolucionFacturaAux()
        {
        }

        /// <summary>
        /// Verifica si ya existe un registro auxiliar de devolución para una devolución específica
        /// </summary>
        /// <param name="coddevolucionfactura">Código de la devolución</param>
        /// <param name="codempresa">Código de la empresa</param>
        /// <returns>True si existe, False si no</returns>
        public bool ExisteReg(int coddevolucionfactura, int codempresa)
        {
            DBDatos vdb = new DBDatos();
            DataRow drreg = vdb.RegistroTabla("select isnull(count(*),0) as cantreg from DevolucionFacturaAux where coddevolucionfactura=" + coddevolucionfactura.ToString() + " and codempresa=" + codempresa.ToString());
            // A missing row is read as "no link". COUNT(*) never returns NULL, so the isnull
            // wrapper only guards the parse.
            return drreg != null && int.Parse(drreg["cantreg"].ToString()) > 0;
        }

        /// <summary>
        /// Obtiene el código de factura asociado a una devolución
        /// </summary>
        /// <param name="coddevolucionfactura">Código de la devolución</param>
        /// <param name="codempresa">Código de la empresa</param>
        /// <returns>Código de la factura o 0 si no existe</returns>
        public int ObtenerCodFacturaPorDevolucion(int coddevolucionfactura, int codempresa)
        {
            DBDatos vdb = new DBDatos();
            // Top 1 means that if a return has several links for the same company, only one
            // invoice is returned, and which one is not fixed by any ordering.
            DataRow drreg = vdb.RegistroTabla("select top 1 codfactura from DevolucionFacturaAux where coddevolucionfactura=" + coddevolucionfactura.ToString() + " and codempresa=" + codempresa.ToString());
            
            if (drreg == null)
                return 0;
            
            int resultado;
            // A NULL codfactura comes back as an empty string, which fails to parse, so it is
            // treated the same as a missing link and gives 0.
            if (int.TryParse(drreg["codfactura"].ToString(), out resultado))
                return resultado;
            
            return 0;
        }

        /// <summary>
        /// Obtiene todas las devoluciones asociadas a una factura
        /// </summary>
        /// <param name="codfactura">Código de la factura</param>
        /// <param name="codempresa">Código de la empresa</param>
        /// <returns>DataTable con las devoluciones asociadas</returns>
        public DataTable ObtenerDevolucionesPorFactura(int codfactura, int codempresa)
        {
            DBDatos vdb = new DBDatos();
            // Returns every link for the invoice within the company, and an empty table when the
            // invoice has no returns.
            return vdb.DatosTabla("select coddevolucionfactura, codempresa, codfactura, fechainc, usuario from DevolucionFacturaAux where codfactura=" + codfactura.ToString() + " and codempresa=" + codempresa.ToString());
        }

        /// <summary>
        /// Agrega un registro de devolución auxiliar
        /// </summary>
        public void Agregar()
        {
            DBDatos vdb = new DBDatos();
            // Single quotes are doubled so a name such as O'Neil stays inside the SQL string
            // literal; a null user is stored as an empty string rather than NULL.
            string usuarioEscapado = pusuario?.Replace("'", "''") ?? "";
            // The insert has no fechainc column, so the incident date comes from the table
            // default, if one is defined, and never from the fechainc property.
            string sqlstr = "insert into DevolucionFacturaAux(coddevolucionfactura, codempresa, codfactura, usuario) values (" +
                pcoddevolucionfactura.ToString() + ", " + pcodempresa.ToString() + ", " +
                pcodfactura.ToString() + ", '" + usuarioEscapado + "')";
            vdb.ActualizarTabla(sqlstr);
        }

        /// <summary>
        /// Agrega un registro de devolución auxiliar con transacción
        /// </summary>
        public void AgregarConTransaccion()
        {
            // Builds the same statement as Agregar; only the DBDatos call differs, so a change to
            // one insert must be repeated in the other.
            DBDatos vdb = new DBDatos();
            string usuarioEscapado = pusuario?.Replace("'", "''") ?? "";
            string sqlstr = "insert into DevolucionFacturaAux(coddevolucionfactura, codempresa, codfactura, usuario) values (" +
                pcoddevolucionfactura.ToString() + ", " + pcodempresa.ToString() + ", " +
                pcodfactura.ToString() + ", '" + usuarioEscapado + "')";
            // Runs through the transactional path of DBDatos so the link can be committed or
            // rolled back together with the return it belongs to.
            vdb.ActualizarTablaTransaccion(sqlstr);
        }

        /// <summary>
        /// Elimina un registro de devolución auxiliar
        /// </summary>
        /// <param name="coddevolucionfactura">Código de la devolución</param>
        /// <param name="codempresa">Código de la empresa</param>
        public void Eliminar(int coddevolucionfactura, int codempresa)
        {
            DBDatos vdb = new DBDatos();
            // Removes every link of this return for the company, not just one row, so deleting a
            // return that was never linked does nothing.
            string sqlstr = "delete from DevolucionFacturaAux where coddevolucionfactura=" + coddevolucionfactura.ToString() + 
                " and codempresa=" + codempresa.ToString();
            vdb.ActualizarTabla(sqlstr);
        }

        /// <summary>
        /// Elimina un registro de devolución auxiliar con transacción
        /// </summary>
        /// <param name="coddevolucionfactura">Código de la devolución</param>
        /// <param name="codempresa">Código de la empresa</param>
        public void EliminarConTransaccion(int coddevolucionfactura, int codempresa)
        {
            DBDatos vdb = new DBDatos();
            string sqlstr = "delete from DevolucionFacturaAux where coddevolucionfactura=" + coddevolucionfactura.ToString() + 
                " and codempresa=" + codempresa.ToString();
            vdb.ActualizarTablaTransaccion(sqlstr);
        }
    }
}
