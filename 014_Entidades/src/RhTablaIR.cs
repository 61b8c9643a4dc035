/*
 * Models one bracket of a yearly progressive income tax scale, keyed by year, bracket number and
 * company, and manages the RhTablaIR rows through DBDatos. Besides loading a bracket and
 * inserting, updating or deleting a single row, it lists a year's brackets and the years on file,
 * supplies the next free bracket number, and can clear or copy a whole year. CalcularImpuesto
 * reads the table directly: it finds the bracket whose fracDesde to fracHasta range contains a
 * yearly base, then applies that bracket's fixed tax plus a percentage of the excess.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Tabla de retención del impuesto a la renta (escala progresiva anual).
    /// </summary>
    public class RhTablaIR
    {
        private int panio;
        private int pnumreg;
        /// <summary>
        /// The bracket's lower bound, treated as inclusive in CalcularImpuesto; the bracket's tax
        /// on the excess is computed on the amount above it.
        /// </summary>
        private double pfracDesde;
        /// <summary>
        /// The upper bound, also inclusive, so a base equal to a boundary shared by two brackets
        /// matches both, and the lower numreg wins.
        /// </summary>
        private double pfracHasta;
        /// <summary>
        /// The fixed tax already owed at fracDesde, to which the excess tax is added.
        /// </summary>
        private double pimpFracDesde;
        /// <summary>
        /// A percentage written as a whole number: 10 means 10 percent, and CalcularImpuesto
        /// divides it by 100.
        /// </summary>
        private double pporcExcedente;
        private int pcodempresa;
        private string pusr_agr;
        private string pusr_cor;
        private DateTime pfec_agr;
        private DateTime pfec_cor;

        public int anio { get { return panio; } set { panio = value; } }
        public int numreg { get { return pnumreg; } set { pnumreg = value; } }
        public double fracDesde { get { return pfracDesde; } set { pfracDesde = value; } }
        public double fracHasta { get { return pfracHasta; } set { pfracHasta = value; } }
        public double impFracDesde { get { return pimpFracDesde; } set { pimpFracDesde = value; } }
        public double porcExcedente { get { return pporcExcedente; } set { pporcExcedente = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        public string usr_agr { get { return pusr_agr; } set { pusr_agr = value; } }
        public string usr_cor { get { return pusr_cor; } set { pusr_cor = value; } }
        public DateTime fec_agr { get { return pfec_agr; } set { pfec_agr = value; } }
        public DateTime fec_cor { get { return pfec_cor; } set { pfec_cor = value; } }

        public RhTablaIR()
        {
            DateTime cero     = new DateTime(1901, 1, 1);
            panio          = 0;
            pnumreg        = 0;
            pfracDesde     = 0;
            pfracHasta     = 0;
            pimpFracDesde  = 0;
            pporcExcedente = 0;
            pcodempresa    = 0;
            pusr_agr       = "";
            pusr_cor       = "";
            pfec_agr       = cero;
            pfec_cor       = cero;
        }

        /// <summary>
        /// Loads a bracket by the full key. When nothing matches, every field takes the
        /// parameterless constructor's blank values, leaving anio and numreg at 0.
        /// </summary>
        public RhTablaIR(int anio, int numreg, int codempresa)
        {
            DBDatos miData = new DBDatos();
            DataRow fila = miData.RegistroTabla(
                "SELECT [año],numreg,fracDesde,fracHasta,impFracDesde,porcExcedente," +
                "codempresa,usr_agr,usr_cor,fec_agr,fec_cor " +
                "FROM RhTablaIR WHERE [año]=" + anio +
                " AND numreg=" + numreg + " AND codempresa=" + codempresa);
            if (fila != null)
            {
                panio          = Convert.ToInt32(fila["año"]);
                pnumreg        = Convert.ToInt32(fila["numreg"]);
                pfracDesde     = Convert.ToDouble(fila["fracDesde"]);
                pfracHasta     = Convert.ToDouble(fila["fracHasta"]);
                pimpFracDesde  = Convert.ToDouble(fila["impFracDesde"]);
                pporcExcedente = Convert.ToDouble(fila["porcExcedente"]);
                pcodempresa    = Convert.ToInt32(fila["codempresa"]);
                pusr_agr       = fila["usr_agr"].ToString();
                pusr_cor       = fila["usr_cor"].ToString();
                pfec_agr       = Convert.ToDateTime(fila["fec_agr"]);
                pfec_cor       = Convert.ToDateTime(fila["fec_cor"]);
                return;
            }
            DateTime cero     = new DateTime(1901, 1, 1);
            panio          = 0;
            pnumreg        = 0;
            pfracDesde     = 0;
            pfracHasta     = 0;
            pimpFracDesde  = 0;
            pporcExcedente = 0;
            pcodempresa    = 0;
            pusr_agr       = "";
            pusr_cor       = "";
            pfec_agr       = cero;
            pfec_cor       = cero;
        }

        //--------------------------------------------------------------
        // MÉTODOS DE UTILIDAD
        //--------------------------------------------------------------

        /// <summary>True si ya existe el registro de tabla IR para el año/número/empresa.</summary>
        public bool ExisteReg(int anio, int numreg, int codempresa)
        {
            DBDatos miData = new DBDatos();
            DataRow cant = miData.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS cantreg FROM RhTablaIR " +
                "WHERE [año]=" + anio + " AND numreg=" + numreg + " AND codempresa=" + codempresa);
            return Convert.ToInt32(cant["cantreg"]) > 0;
        }

        /// <summary>Retorna el siguiente número de registro disponible para un año/empresa.</summary>
        public int SiguienteNumreg(int anio, int codempresa)
        {
            DBDatos miData = new DBDatos();
            // Computes MAX+1 within one year and company: 1 for an empty year and 6 after brackets
            // 1 to 5, and a gap such as a deleted 3 is not filled.
            DataRow fila = miData.RegistroTabla(
                "SELECT ISNULL(MAX(numreg),0)+1 AS sig FROM RhTablaIR " +
                "WHERE [año]=" + anio + " AND codempresa=" + codempresa);
            return Convert.ToInt32(fila["sig"]);
        }

        /// <summary>Retorna todos los rangos de tabla IR para un año.</summary>
        public DataTable ObtenerPorAnio(int anio, int codempresa)
        {
            DBDatos miData = new DBDatos();
            // Columns carry display captions, so readers of the table use names such as 'Fracción
            // Desde'; brackets come in numreg order.
            return miData.DatosTabla(
                "SELECT numreg AS '#', fracDesde AS 'Fracción Desde', fracHasta AS 'Fracción Hasta', " +
                "impFracDesde AS 'Imp. Fracción Desde', porcExcedente AS '% Excedente' " +
                "FROM RhTablaIR WHERE [año]=" + anio + " AND codempresa=" + codempresa +
                " ORDER BY numreg");
        }

        /// <summary>Retorna los años disponibles en la tabla IR.</summary>
        public DataTable AniosDisponibles(int codempresa)
        {
            DBDatos miData = new DBDatos();
            // Returns one row per year, newest first, with the column aliased Anio.
            return miData.DatosTabla(
                "SELECT DISTINCT [año] AS Anio FROM RhTablaIR " +
                "WHERE codempresa=" + codempresa + " ORDER BY [año] DESC");
        }

        //--------------------------------------------------------------
        // MÉTODOS CRUD
        //--------------------------------------------------------------

        public void Agregar()
        {
            // Inserts using pnumreg as given, and SiguienteNumreg is the method that supplies a
            // free number. The same user goes into usr_agr and usr_cor, and both audit dates come
            // from getdate().
            DBDatos miData = new DBDatos();
            string usr = pusr_agr == null ? "" : pusr_agr.Replace("'", "''");
            // Doubles are culture-formatted and any comma is switched to a dot, so 12,5 reaches
            // the SQL as 12.5.
            string sql =
                "INSERT INTO RhTablaIR " +
                "([año],numreg,fracDesde,fracHasta,impFracDesde,porcExcedente,codempresa,usr_agr,usr_cor,fec_agr,fec_cor) " +
                "VALUES (" + panio + "," + pnumreg +
                "," + pfracDesde.ToString().Replace(",", ".") +
                "," + pfracHasta.ToString().Replace(",", ".") +
                "," + pimpFracDesde.ToString().Replace(",", ".") +
                "," + pporcExcedente.ToString().Replace(",", ".") +
                "," + pcodempresa +
                ",'" + usr + "','" + usr + "',getdate(),getdate())";
            miData.ActualizarTabla(sql);
        }

        public void Modificar()
        {
            // Only the four amounts and the correction audit columns change; año, numreg and
            // codempresa select the row and are never rewritten.
            DBDatos miData = new DBDatos();
            string usr = pusr_cor == null ? "" : pusr_cor.Replace("'", "''");
            string sql =
                "UPDATE RhTablaIR SET " +
                "fracDesde=" + pfracDesde.ToString().Replace(",", ".") +
                ",fracHasta=" + pfracHasta.ToString().Replace(",", ".") +
                ",impFracDesde=" + pimpFracDesde.ToString().Replace(",", ".") +
                ",porcExcedente=" + pporcExcedente.ToString().Replace(",", ".") +
                ",usr_cor='" + usr + "',fec_cor=getdate() " +
                "WHERE [año]=" + panio + " AND numreg=" + pnumreg + " AND codempresa=" + pcodempresa;
            miData.ActualizarTabla(sql);
        }

        public void Eliminar(int anio, int numreg, int codempresa)
        {
            DBDatos miData = new DBDatos();
            string sql = "DELETE RhTablaIR WHERE [año]=" + anio +
                         " AND numreg=" + numreg + " AND codempresa=" + codempresa;
            miData.ActualizarTabla(sql);
        }

        /// <summary>
        /// Elimina todos los registros de tabla IR de un año/empresa (para re-importar).
        /// </summary>
        public void EliminarAnio(int anio, int codempresa)
        {
            DBDatos miData = new DBDatos();
            // Removes every bracket of the year at once, so the year drops out of
            // AniosDisponibles.
            string sql = "DELETE RhTablaIR WHERE [año]=" + anio + " AND codempresa=" + codempresa;
            miData.ActualizarTabla(sql);
        }

        /// <summary>
        /// Copia todos los rangos de un año origen al año destino.
        /// </summary>
        public void CopiarDesdeAnio(int anioOrigen, int anioDestino, int codempresa, string usuario)
        {
            DBDatos miData = new DBDatos();
            string usr = usuario == null ? "" : usuario.Replace("'", "''");
            // INSERT ... SELECT copies the rows inside the database, keeping numreg and the
            // amounts while restamping user and dates. Rows already in anioDestino are left in
            // place, and an origin year with no rows copies nothing.
            string sql =
                "INSERT INTO RhTablaIR ([año],numreg,fracDesde,fracHasta,impFracDesde,porcExcedente," +
                "codempresa,usr_agr,usr_cor,fec_agr,fec_cor) " +
                "SELECT " + anioDestino + ",numreg,fracDesde,fracHasta,impFracDesde,porcExcedente," +
                "codempresa,'" + usr + "','" + usr + "',getdate(),getdate() " +
                "FROM RhTablaIR WHERE [año]=" + anioOrigen + " AND codempresa=" + codempresa;
            miData.ActualizarTabla(sql);
        }

        /// <summary>
        /// Calcula el IR anual para un monto proyectado anual.
        /// Retorna el impuesto anual (no mensual).
        /// </summary>
        public double CalcularImpuesto(int anio, int codempresa, double baseImponible)
        {
            // A zero or negative base skips the query and owes nothing.
            if (baseImponible <= 0) return 0;
            DBDatos miData = new DBDatos();
            // The base is inlined with a dot decimal, and TOP 1 with ORDER BY numreg picks the
            // lowest-numbered bracket when the base sits on a boundary shared by two brackets.
            DataRow fila = miData.RegistroTabla(
                "SELECT TOP 1 fracDesde,fracHasta,impFracDesde,porcExcedente " +
                "FROM RhTablaIR WHERE [año]=" + anio + " AND codempresa=" + codempresa +
                " AND " + baseImponible.ToString().Replace(",", ".") +
                " >= fracDesde " +
                " AND "  + baseImponible.ToString().Replace(",", ".") +
                " <= fracHasta " +
                " ORDER BY numreg");
            // A base outside every bracket, such as one above the last fracHasta, or a year with
            // no table yields 0 rather than an error.
            if (fila == null) return 0;
            double fracDesde = Convert.ToDouble(fila["fracDesde"]);
            double impBase   = Convert.ToDouble(fila["impFracDesde"]);
            double porc      = Convert.ToDouble(fila["porcExcedente"]);
            // For example, a base of 20000 in a bracket with fracDesde 15000, impFracDesde 500 and
            // porcExcedente 10 gives exc 5000; 5000 * 10 / 100 = 500, and 500 + 500 = 1000.00
            // after rounding to two decimals.
            double exc = baseImponible - fracDesde;
            return Math.Round(impBase + exc * porc / 100, 2);
        }
    }
}
