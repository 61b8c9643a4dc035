/*
 * Holds the per-area overtime and deduction rules of RhReglaArea, with one row for each company
 * and area code. The table has no numeric id; that pair is the identity. The two-key constructor
 * loads a row, Existe counts matches, and Guardar uses that count to choose Modificar for an
 * existing pair or Agregar for a new one. The flags are ints written as plain numbers,
 * topeSueldoExtras is formatted the same way under any culture, and tipoSobretiempoSugerido goes
 * through TipoSobretiempoSql before it reaches either statement.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class RhReglaArea
    {
        public int codempresa { get; set; }
        public string codArea { get; set; }
        public int permiteExtras { get; set; }
        public int permiteSuplementarias { get; set; }
        public int descuentaAlmuerzo { get; set; }
        public int descuentaMerienda { get; set; }
        public int descuentaBreakNoct { get; set; }
        public int sabadoComoHoraExtra { get; set; }
        public int domingoComoHoraExtra { get; set; }
        public int permiteAusenciaMarcacion { get; set; }
        public int maxDiasSinMarcacionMes { get; set; }
        public decimal topeSueldoExtras { get; set; }
        public string tipoSobretiempoSugerido { get; set; }
        public int activo { get; set; }
        public DateTime fechainc { get; set; }
        public string usuario { get; set; }

        public RhReglaArea()
        {
            // A new rule starts with every permission and deduction flag at 0 and activo at 1.
            this.codempresa = 0; this.codArea = ""; this.permiteExtras = 0; this.permiteSuplementarias = 0;
            this.descuentaAlmuerzo = 0; this.descuentaMerienda = 0; this.descuentaBreakNoct = 0;
            this.sabadoComoHoraExtra = 0; this.domingoComoHoraExtra = 0;
            this.permiteAusenciaMarcacion = 0; this.maxDiasSinMarcacionMes = 0; this.topeSueldoExtras = 0;
            this.tipoSobretiempoSugerido = ""; this.activo = 1;
            this.fechainc = DateTime.Now; this.usuario = "";
        }

        public RhReglaArea(int pCodEmpresa, string pCodArea) : this()
        {
            DBDatos loDatos = new DBDatos();
            // Single quotes in the area code are doubled so the code stays inside the SQL string
            // literal; a null area is searched as ''.
            DataRow loFila = loDatos.RegistroTabla(
                "SELECT codempresa,codArea,permiteExtras,permiteSuplementarias,descuentaAlmuerzo,descuentaMerienda,descuentaBreakNoct," +
                "sabadoComoHoraExtra,domingoComoHoraExtra,permiteAusenciaMarcacion,maxDiasSinMarcacionMes,topeSueldoExtras,tipoSobretiempoSugerido,activo,fechainc,usuario " +
                "FROM RhReglaArea WHERE codempresa=" + pCodEmpresa + " AND codArea='" + (pCodArea ?? "").Replace("'", "''") + "'");
            // When no row matches, the defaults stay, including codempresa 0 and an empty codArea
            // rather than the requested pair. A Guardar on that object would then look up that
            // empty pair.
            if (loFila == null) return;
            this.codempresa              = Convert.ToInt32(loFila["codempresa"]);
            this.codArea                 = loFila["codArea"].ToString();
            this.permiteExtras           = Convert.ToInt32(loFila["permiteExtras"]);
            this.permiteSuplementarias   = Convert.ToInt32(loFila["permiteSuplementarias"]);
            this.descuentaAlmuerzo       = Convert.ToInt32(loFila["descuentaAlmuerzo"]);
            this.descuentaMerienda       = Convert.ToInt32(loFila["descuentaMerienda"]);
            this.descuentaBreakNoct      = Convert.ToInt32(loFila["descuentaBreakNoct"]);
            this.sabadoComoHoraExtra     = Convert.ToInt32(loFila["sabadoComoHoraExtra"]);
            this.domingoComoHoraExtra    = Convert.ToInt32(loFila["domingoComoHoraExtra"]);
            this.permiteAusenciaMarcacion= Convert.ToInt32(loFila["permiteAusenciaMarcacion"]);
            this.maxDiasSinMarcacionMes  = Convert.ToInt32(loFila["maxDiasSinMarcacionMes"]);
            this.topeSueldoExtras        = Convert.ToDecimal(loFila["topeSueldoExtras"]);
            // The column can hold NULL, because TipoSobretiempoSql writes NULL for anything other
            // than E or S, and NULL is read back as ''.
            this.tipoSobretiempoSugerido = loFila["tipoSobretiempoSugerido"] == DBNull.Value ? "" : loFila["tipoSobretiempoSugerido"].ToString();
            this.activo                  = Convert.ToInt32(loFila["activo"]);
            this.fechainc                = Convert.ToDateTime(loFila["fechainc"]);
            this.usuario                 = loFila["usuario"].ToString();
        }

        public bool Existe(int pCodEmpresa, string pCodArea)
        {
            DBDatos loDatos = new DBDatos();
            DataRow loFila = loDatos.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS c FROM RhReglaArea WHERE codempresa=" + pCodEmpresa +
                " AND codArea='" + (pCodArea ?? "").Replace("'", "''") + "'");
            // COUNT(*) without GROUP BY yields one row, and any count above zero means the pair
            // already has a rule.
            return Convert.ToInt32(loFila["c"]) > 0;
        }

        public DataTable ObtenerTodos(int pCodEmpresa)
        {
            DBDatos loDatos = new DBDatos();
            // The area name is looked up in rhauxiliares under tipo 'AREA' for the same company,
            // falling back to the area code when none is found. The weekend flags are converted to
            // int so the caller gets numbers whatever the column's own type.
            string laSql =
                "SELECT a.codArea, " +
                "       isnull((SELECT nombre FROM rhauxiliares WHERE tipo='AREA' AND codigo=a.codArea AND codempresa=a.codempresa),a.codArea) AS nombreArea, " +
                "       a.permiteExtras, a.permiteSuplementarias, a.descuentaAlmuerzo, a.descuentaMerienda, a.descuentaBreakNoct, " +
                "       CONVERT(int,a.sabadoComoHoraExtra) sabadoComoHoraExtra, CONVERT(int,a.domingoComoHoraExtra) domingoComoHoraExtra, " +
                "       a.permiteAusenciaMarcacion, a.maxDiasSinMarcacionMes, a.topeSueldoExtras, a.tipoSobretiempoSugerido, a.activo, a.fechainc, a.usuario " +
                "FROM RhReglaArea a WHERE a.codempresa=" + pCodEmpresa + " ORDER BY a.codArea";
            return loDatos.DatosTabla(laSql);
        }

        public void Agregar()
        {
            DBDatos loDatos = new DBDatos();
            // topeSueldoExtras uses the invariant culture so the decimal separator is always a
            // point. Under a culture that uses a comma, 1500.5 would print as 1500,5 and split
            // into two values in the VALUES list. fechainc comes from getdate() on the server.
            string laSql =
                "INSERT INTO RhReglaArea (codempresa,codArea,permiteExtras,permiteSuplementarias,descuentaAlmuerzo,descuentaMerienda,descuentaBreakNoct," +
                "sabadoComoHoraExtra,domingoComoHoraExtra,permiteAusenciaMarcacion,maxDiasSinMarcacionMes,topeSueldoExtras,tipoSobretiempoSugerido,activo,fechainc,usuario) VALUES (" +
                codempresa + ",'" + (codArea ?? "").Replace("'", "''") + "'," + permiteExtras + "," + permiteSuplementarias + "," + descuentaAlmuerzo + "," +
                descuentaMerienda + "," + descuentaBreakNoct + "," + sabadoComoHoraExtra + "," + domingoComoHoraExtra + "," +
                permiteAusenciaMarcacion + "," + maxDiasSinMarcacionMes + "," + topeSueldoExtras.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                TipoSobretiempoSql() + "," + activo + ",getdate(),'"+(usuario ?? "").Replace("'", "''")+"')";
            loDatos.ActualizarTabla(laSql);
        }

        public void Modificar()
        {
            DBDatos loDatos = new DBDatos();
            // The key pair appears only in the WHERE clause, so codempresa and codArea cannot be
            // changed here, and usuario and fechainc keep their inserted values. An UPDATE that
            // matches no row changes nothing.
            string laSql =
                "UPDATE RhReglaArea SET permiteExtras=" + permiteExtras + ",permiteSuplementarias=" + permiteSuplementarias +
                ",descuentaAlmuerzo=" + descuentaAlmuerzo + ",descuentaMerienda=" + descuentaMerienda + ",descuentaBreakNoct=" + descuentaBreakNoct +
                ",sabadoComoHoraExtra=" + sabadoComoHoraExtra + ",domingoComoHoraExtra=" + domingoComoHoraExtra + ",permiteAusenciaMarcacion=" + permiteAusenciaMarcacion +
                ",maxDiasSinMarcacionMes=" + maxDiasSinMarcacionMes + ",topeSueldoExtras=" + topeSueldoExtras.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                ",tipoSobretiempoSugerido=" + TipoSobretiempoSql() + ",activo=" + activo +
                " WHERE codempresa=" + codempresa + " AND codArea='" + (codArea ?? "").Replace("'", "''") + "'";
            loDatos.ActualizarTabla(laSql);
        }

        public void Guardar()
        {
            // The choice depends on the key pair currently in the properties, not on any earlier
            // load.
            if (Existe(codempresa, codArea)) Modificar(); else Agregar();
        }

        private string TipoSobretiempoSql()
        {
            // Trimming and upper-casing accept input such as ' e ', which becomes 'E'. Anything
            // else, including null or empty, is returned as the unquoted SQL keyword NULL, while E
            // and S come back quoted.
            string valor = (tipoSobretiempoSugerido ?? "").Trim().ToUpperInvariant();
            if (valor != "E" && valor != "S") return "NULL";
            return "'" + valor + "'";
        }
    }
}
