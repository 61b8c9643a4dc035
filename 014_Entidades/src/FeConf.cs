/*
 * Reads and replaces the per-company electronic invoicing setup: the five folder paths used for
 * generated, signed, authorized, unauthorized and sent documents, and the outgoing mail server
 * settings. Each method opens its own DBDatos and runs one SQL statement. Reads return a
 * DataTable, and writes go through ActualizarTabla. The class keeps no state between calls. Text
 * values are inserted into the SQL as quoted literals after passing through SqlTexto.
 */
using System;
using DBAccess;
using System.Data;

namespace Entidades
{
    public class FeConf
    {
        public FeConf()
        { }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, for example
        /// O'Brien becomes O''Brien. Null comes back as null, and C# string concatenation turns it
        /// into nothing between the quotes.
        /// </summary>
        private static string SqlTexto(string valor)
        {
            return valor == null ? valor : valor.Replace("'", "''");
        }

        /// <summary>
        /// Returns the five folder paths for one company. The integer codempresa is appended
        /// unquoted to the WHERE clause.
        /// </summary>
        public DataTable ObtenerCarpetas(int codempresa)
        {
            DBDatos MyBD = new DBDatos();
            return (MyBD.DatosTabla(" SELECT d_rutacompgenerados,d_rutacompfirmados,d_rutacompAutorizados,d_rutacompNoAutorizados,d_rutacompEnviados "
                + " FROM t_facturacionconfigcarpetas where codempresa = " + codempresa));
        }

        public DataTable MuestraDatosEmail(int codempresa)
        {
            DBDatos MyBD = new DBDatos();
            return (MyBD.DatosTabla(" SELECT d_servidor,n_puerto,n_tiempoespera,d_remitente,d_email,d_contraseña,b_usaSSL "
                                            + " FROM t_facturacionsemail where codempresa=" + codempresa));
        }

        public DataTable ObtenerDatos()
        {
            DBDatos MyBD = new DBDatos();
            return (MyBD.DatosTabla(" SELECT d_NombreRazonSoc,d_RUC,c_ambiente "
                + "  FROM t_facturacionemisor"));
        }

        /// <summary>
        /// Inserts a single row holding the five paths. The codempresa column is not part of this
        /// INSERT.
        /// </summary>
        public void AgregarCarperas(string RutaComGen, string RutaComFirm, string RutaComAut, string RutaComNoAut,
            string RutaComEnv)
        {
            DBDatos MyBD = new DBDatos();
            string psSQL = " INSERT INTO t_facturacionconfigcarpetas(d_rutacompgenerados,d_rutacompfirmados, "
            + " d_rutacompAutorizados,d_rutacompNoAutorizados,d_rutacompEnviados"
            + ") "
            + " VALUES('" + SqlTexto(RutaComGen) + "','" + SqlTexto(RutaComFirm) + "','" + SqlTexto(RutaComAut) + "','" + SqlTexto(RutaComNoAut) + "','" + SqlTexto(RutaComEnv) + "')";
            MyBD.ActualizarTabla(psSQL);
        }

        /// <summary>
        /// Puerto, Espera and the SSL flag are written as quoted text, so the database converts
        /// them to the column types. Only codempresa goes in unquoted. EliminarCorreo with the same
        /// codempresa clears the previous settings.
        /// </summary>
        public void AgregarCorreo(string Servidor, string Puerto, string Espera, string Remitente, string EmailRemitente, string Pwd,
            Int16 iUsaSSL, int codempresa)
        {
            DBDatos MyBD = new DBDatos();
            string psSQL = " INSERT INTO t_facturacionsemail(d_servidor,n_puerto,n_tiempoespera,d_remitente,d_email,d_contraseña,b_usaSSL,"
            + "codempresa) "
            + " VALUES('" + SqlTexto(Servidor) + "','" + SqlTexto(Puerto) + "','" + SqlTexto(Espera) + "','" + SqlTexto(Remitente) + "','" + SqlTexto(EmailRemitente) + "','" + SqlTexto(Pwd) + "','" + iUsaSSL
            + "'," + codempresa + ")";
            MyBD.ActualizarTabla(psSQL);
        }

        /// <summary>
        /// No WHERE clause, so every folder row of every company is removed.
        /// </summary>
        public void Eliminar()
        {
            DBDatos MyBD = new DBDatos();
            string psSQL = "DELETE FROM t_facturacionconfigcarpetas";
            MyBD.ActualizarTabla(psSQL);
        }

        public void EliminarCorreo(int codempresa)
        {
            DBDatos MyBD = new DBDatos();
            string psSQL = "DELETE FROM t_facturacionsemail where codempresa="+codempresa;
            MyBD.ActualizarTabla(psSQL);
        }
    }
}
