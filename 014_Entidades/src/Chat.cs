using DBAccess;
using System.Data;

namespace Entidades
{
    public class Chat
    {
        public Chat()
        {
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal. A null input
        /// returns null, and the concatenation then adds nothing between the quotes.
        /// </summary>
        private static string Texto(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        public DataTable ObtenerTodos(string destinatario, string tipo, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Style 21 formats fecha as yyyy-mm-dd hh:mi:ss.mmm text, so the caller gets a
            // fixed-form string instead of a DateTime.
            DataTable tb = db.DatosTabla("SELECT emisor,mensaje,convert(varchar,fecha,21) as fecha FROM Chat where destinatario='" + Texto(destinatario) + "' and tipo='" + Texto(tipo) + "' and codempresa=" + codempresa.ToString() + "  order by fecha");

            return tb;
        }
        /// <summary>
        /// Combines three sets: individual messages sent by emisor, individual messages sent to
        /// emisor, and profile messages addressed to perfil, but only when emisor's profile in Usuarios equals perfil.
        /// UNION removes duplicate rows across the three sets.
        /// </summary>
        public DataTable ObtenerTodos2(string emisor, string perfil, string tipo, int codempresa)
        {

            DBDatos db = new DBDatos();

            //mensaje de emisor para destinarario <<INDIVIDUAL>>
            //mensaje de destinario para emisor <<INDIVIDUAL>>
            //mensaje de destinario para todos en el perfil de emisor <<PERFIL>>

            DataTable tb = db.DatosTabla("SELECT emisor, mensaje, convert(varchar, fecha, 21) as fecha,tipo FROM Chat WHERE emisor = '" + Texto(emisor) + "' and tipo = 'individual' and codempresa = " + codempresa.ToString() + " " +
                                         " UNION SELECT emisor, mensaje, convert(varchar, fecha, 21) as fecha,tipo FROM Chat WHERE destinatario = '" + Texto(emisor) + "' and tipo = 'individual' and codempresa = " + codempresa.ToString() + " " +
                                         " UNION SELECT emisor, mensaje, convert(varchar, fecha, 21) as fecha,tipo FROM Chat WHERE (select top 1 PERFIL from Usuarios where usuario='" + Texto(emisor) + "')='" + Texto(perfil) + "' and destinatario = '" + Texto(perfil) + "' and tipo = 'perfil'  and codempresa = " + codempresa.ToString() + " ORDER BY FECHA");

            return tb;
        }

        public void AgregarChat(string emisor, string destinatario, string mensaje, string equipo, string tipo, int codempresa)
        {
            DBDatos db = new DBDatos();
            // fecha is not set here, so its value must come from the table.
            string sql = "INSERT INTO Chat (emisor,destinatario,mensaje,equipo,tipo,codempresa) values('" + Texto(emisor) + "','" + Texto(destinatario) + "','" + Texto(mensaje) + "','" + Texto(equipo) + "','" + Texto(tipo) + "'," + codempresa.ToString() + ")";
            db.ActualizarTabla(sql);
        }
    }
}
