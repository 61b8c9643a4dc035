/*
 * Maps the special-shift rules of RhReglaTurnoEspecial, one per company, area code and tipo. Each
 * rule holds counts of days on and off, a start time and a note. Loading, existence checks, saving
 * and deleting all match on that three-part key, where a null area or tipo is compared as ''.
 * Guardar chooses UPDATE when Existe finds the key and INSERT otherwise, and the start time is
 * written as hh:mm text.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class RhReglaTurnoEspecial
    {
        public int codempresa { get; set; }
        public string codArea { get; set; }
        public string tipo { get; set; }
        public int diasOn { get; set; }
        public int diasOff { get; set; }
        public TimeSpan horaInicio { get; set; }
        public string observ { get; set; }

        public RhReglaTurnoEspecial()
        {
            // Empty key strings and zero day counts are the values that remain when the loading
            // constructor finds no row.
            this.codempresa = 0; this.codArea = ""; this.tipo = "";
            this.diasOn = 0; this.diasOff = 0; this.horaInicio = TimeSpan.Zero; this.observ = "";
        }

        public RhReglaTurnoEspecial(int pCodEmpresa, string pCodArea, string pTipo) : this()
        {
            DBDatos loDatos = new DBDatos();
            DataRow loFila = loDatos.RegistroTabla(
                "SELECT codempresa,codArea,tipo,diasOn,diasOff,horaInicio,observ " +
                "FROM RhReglaTurnoEspecial WHERE codempresa=" + pCodEmpresa + " AND codArea='" + (pCodArea ?? "").Replace("'", "''") + "' AND tipo='" + (pTipo ?? "").Replace("'", "''") + "'");
            if (loFila == null) return;
            this.codempresa  = Convert.ToInt32(loFila["codempresa"]);
            this.codArea     = loFila["codArea"].ToString();
            this.tipo        = loFila["tipo"].ToString();
            this.diasOn      = Convert.ToInt32(loFila["diasOn"]);
            this.diasOff     = Convert.ToInt32(loFila["diasOff"]);
            // The cast requires horaInicio to arrive as a TimeSpan; any other type, DBNull
            // included, throws.
            this.horaInicio  = (TimeSpan)loFila["horaInicio"];
            this.observ      = loFila["observ"].ToString();
        }

        public bool Existe(int pCodEmpresa, string pCodArea, string pTipo)
        {
            DBDatos loDatos = new DBDatos();
            DataRow loFila = loDatos.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS c FROM RhReglaTurnoEspecial WHERE codempresa=" + pCodEmpresa +
                " AND codArea='" + (pCodArea ?? "").Replace("'", "''") + "' AND tipo='" + (pTipo ?? "").Replace("'", "''") + "'");
            // One COUNT row comes back, and any count above zero means the key is already in use.
            return Convert.ToInt32(loFila["c"]) > 0;
        }

        public DataTable ObtenerTodos(int pCodEmpresa)
        {
            DBDatos loDatos = new DBDatos();
            // The area name comes from rhauxiliares entries of tipo 'AREA' for the same company,
            // with the area code shown when none exists. That tipo filter belongs to rhauxiliares
            // and is separate from the rule's own tipo column.
            string laSql =
                "SELECT t.codArea, " +
                "       isnull((SELECT nombre FROM rhauxiliares WHERE tipo='AREA' AND codigo=t.codArea AND codempresa=t.codempresa),t.codArea) AS nombreArea, " +
                "       t.tipo, t.diasOn, t.diasOff, t.horaInicio, t.observ " +
                "FROM RhReglaTurnoEspecial t WHERE t.codempresa=" + pCodEmpresa + " ORDER BY t.codArea, t.tipo";
            return loDatos.DatosTabla(laSql);
        }

        public void Agregar()
        {
            DBDatos loDatos = new DBDatos();
            // horaInicio formatted as hh\:mm loses its seconds and any whole days, so 06:15:30 is
            // stored as '06:15'.
            string laSql =
                "INSERT INTO RhReglaTurnoEspecial (codempresa,codArea,tipo,diasOn,diasOff,horaInicio,observ) VALUES (" +
                codempresa + ",'" + (codArea ?? "").Replace("'", "''") + "','" + (tipo ?? "").Replace("'", "''") + "'," +
                diasOn + "," + diasOff + ",'" + horaInicio.ToString(@"hh\:mm") + "','" + (observ ?? "").Replace("'", "''") + "')";
            loDatos.ActualizarTabla(laSql);
        }

        public void Modificar()
        {
            DBDatos loDatos = new DBDatos();
            // diasOn, diasOff, horaInicio and observ are the only columns changed; the key fields
            // only select the row.
            string laSql =
                "UPDATE RhReglaTurnoEspecial SET diasOn=" + diasOn + ",diasOff=" + diasOff +
                ",horaInicio='" + horaInicio.ToString(@"hh\:mm") + "',observ='" + (observ ?? "").Replace("'", "''") + "' " +
                "WHERE codempresa=" + codempresa + " AND codArea='" + (codArea ?? "").Replace("'", "''") + "' AND tipo='" + (tipo ?? "").Replace("'", "''") + "'";
            loDatos.ActualizarTabla(laSql);
        }

        public void Guardar()
        {
            if (Existe(codempresa, codArea, tipo)) Modificar(); else Agregar();
        }

        public void Eliminar(int pCodEmpresa, string pCodArea, string pTipo)
        {
            DBDatos loDatos = new DBDatos();
            // Works from the arguments alone, so it can be called on an empty instance.
            loDatos.ActualizarTabla("DELETE FROM RhReglaTurnoEspecial WHERE codempresa=" + pCodEmpresa +
                " AND codArea='" + (pCodArea ?? "").Replace("'", "''") + "' AND tipo='" + (pTipo ?? "").Replace("'", "''") + "'");
        }
    }
}
