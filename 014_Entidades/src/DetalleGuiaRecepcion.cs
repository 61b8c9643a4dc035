/*
 * Maps lines of a reception guide in detalleGuiarecepcion, keyed by codguia, codempresa and
 * registro, to auto-properties, and builds SQL text for DBDatos. The key constructor loads one
 * line, and Agregar inserts the current values. Modificar rewrites the non-key columns of the row
 * with the same keys, while Eliminar and ObtenerTodos act on every line of one guide.
 */
using System;
using System.Data;

using DBAccess;

namespace Entidades
{
    public class DetalleGuiaRecepcion
    {     
    public int codguia { get; set; }
    public int codempresa { get; set; }
    public int registro { get; set; }
    public string codarticulo { get; set; }
    public string gramos { get; set; }
    public string codmedida { get; set; }
    public double factor { get; set; }
    public string talla { get; set; }
    public string piscina { get; set; }
    public double cantidad { get; set; }
    public string certificacion { get; set; }

    // Constructor por defecto (vacío)
    public DetalleGuiaRecepcion() {}

    // Constructor con parámetros (para cargar datos desde BD)
    public DetalleGuiaRecepcion(int codguia, int codempresa, int registro)
    {
        // Loads one line by its three keys; when no row matches, every property keeps its default
        // of null strings and zero numbers.
        DBDatos dbdatos = new DBDatos();
        DataRow consulta = dbdatos.RegistroTabla(
            "SELECT codguia, codempresa, registro, codarticulo, gramos, codmedida, factor, talla, piscina, cantidad, certificacion " +
            String.Format(" FROM detalleGuiarecepcion WHERE codguia={0} AND codempresa={1} AND registro={2}", codguia, codempresa, registro)
        );

        if (consulta != null)
        {
            this.codguia = codguia;
            this.codempresa = codempresa;
            this.registro = registro;
            this.codarticulo = consulta["codarticulo"].ToString();
            this.gramos = consulta["gramos"].ToString();
            this.codmedida = consulta["codmedida"].ToString();
            this.factor = Convert.ToDouble(consulta["factor"]);
            this.talla = consulta["talla"].ToString();
            this.piscina = consulta["piscina"].ToString();
            this.cantidad = Convert.ToDouble(consulta["cantidad"]);
            this.certificacion = consulta["certificacion"].ToString();           
        }
    }

    /// <summary>
    /// Text goes through SqlTexto, and doubles have their comma replaced by a dot, so 2,5 under a
    /// comma culture is sent as 2.5.
    /// </summary>
    public void Agregar()
        {
            DBDatos dbdatos = new DBDatos();
            String consulta = String.Format(@"
            INSERT INTO detalleGuiarecepcion (codguia, codempresa, registro, codarticulo, gramos, codmedida, factor, talla, piscina, cantidad, certificacion)
            VALUES ({0}, {1}, {2}, '{3}', '{4}', '{5}', {6},
            '{7}', '{8}', {9}, '{10}')",
                codguia, codempresa, registro, SqlTexto(codarticulo), SqlTexto(gramos), SqlTexto(codmedida), factor.ToString().Replace(",", "."), SqlTexto(talla), SqlTexto(piscina), cantidad.ToString().Replace(",", "."), SqlTexto(certificacion)
            );
            dbdatos.ActualizarTabla(consulta);
        }

    /// <summary>
    /// The keys appear only in the WHERE clause, so they stay fixed; no row changes when no line
    /// has those keys.
    /// </summary>
    public void Modificar()
    {
        DBDatos dbdatos = new DBDatos();
        String consulta = String.Format(@"
            UPDATE detalleGuiarecepcion SET
                codarticulo = '{0}',
                gramos = '{1}',
                codmedida = '{2}',
                factor = {3},
                talla = '{4}',
                piscina = '{5}',
                cantidad = {6},
                certificacion = '{7}'
            WHERE codguia = {8} AND codempresa = {9} AND registro = {10}",
            SqlTexto(codarticulo), SqlTexto(gramos), SqlTexto(codmedida), factor.ToString().Replace(",", "."), SqlTexto(talla), SqlTexto(piscina), cantidad.ToString().Replace(",", "."), SqlTexto(certificacion), codguia, codempresa, registro);
        dbdatos.ActualizarTabla(consulta);
    }

    /// <summary>
    /// Removes every line of the guide at once.
    /// </summary>
    public void Eliminar(int codguia, int codempresa)
    {
        DBDatos dbdatos = new DBDatos();
        String consulta = String.Format("DELETE FROM detalleGuiarecepcion WHERE codguia={0} AND codempresa={1}", codguia, codempresa);
        dbdatos.ActualizarTabla(consulta);
    }

        /// <summary>
        /// Lists the guide's lines in registro order with the same columns the key constructor
        /// reads.
        /// </summary>
        public DataTable ObtenerTodos(int codguia, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            return dbdatos.DatosTabla(String.Format("SELECT codguia, codempresa, registro, codarticulo, gramos, codmedida, factor, talla, piscina, cantidad, certificacion FROM detalleGuiarecepcion WHERE codguia={0} AND codempresa={1} ORDER BY registro", codguia, codempresa));
        }

        /// <summary>
        /// Doubles single quotes for the SQL literal and turns null into an empty string.
        /// </summary>
        private static string SqlTexto(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }
    }
}
