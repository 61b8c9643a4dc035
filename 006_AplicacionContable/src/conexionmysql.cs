/*
 * Runs queries against a MySQL database over one connection and one command object that all the
 * methods share. conectar opens the connection and creates the command. consultar, insertar,
 * eliminar and actualizar each set the command text, clear the old parameters, bind their own
 * through agregarParametro and run it. desconectar disposes the command and closes the connection,
 * so each data method needs conectar first, since dbcmd is null before it and after desconectar.
 */
using System;
using System.Data;
using System.Linq;
using MySql.Data;
using MySql.Data.MySqlClient;
using System.Windows.Forms;


class ConexionMySQL
{
    public const string CONNECT = "Server=203.0.113.10;Database=bradaren_chat;User ID=db_user;Password=YOUR_PASSWORD;Pooling=false";
    IDbConnection dbcon;
    IDbCommand dbcmd;
    MySqlCommand cmd = new MySqlCommand();

    public void conectar() {
        dbcon = new MySqlConnection(CONNECT);
        dbcon.Open();
        dbcmd = dbcon.CreateCommand();
    }

    public void desconectar(){
        // Both fields are set to null here, so a second desconectar call without a conectar in
        // between throws a NullReferenceException.
        dbcmd.Dispose();
        dbcmd = null;
        dbcon.Close();
        dbcon = null;
    }

    private void agregarParametro(string nombre, object valor)
    {
        IDbDataParameter parametro = dbcmd.CreateParameter();
        parametro.ParameterName = nombre;
        // A null argument is bound as an empty string, so it is stored as '' and not as SQL NULL.
        parametro.Value = valor ?? string.Empty;
        dbcmd.Parameters.Add(parametro);
    }

    public void consultar(string id)
    {
        string q = "SELECT nombre, apellidoP FROM persona where id=@id";
        dbcmd.CommandText = q;
        // The command is reused, so parameters left from the previous call must be cleared before
        // new ones are bound.
        dbcmd.Parameters.Clear();
        agregarParametro("@id", id);
        IDataReader reader = dbcmd.ExecuteReader();
        try
        {
            while (reader.Read())
            {
                // The string casts throw if either column holds NULL, because the reader returns
                // DBNull then.
                string nombre = (string)reader["nombre"];
                string ap_paterno = (string)reader["apellidoP"];
                // One dialog is shown for each matching row; an id with no match shows nothing.
                MessageBox.Show("Nombre: " + nombre + " " + ap_paterno, "Datos de la consulta", MessageBoxButtons.OK);
            }
        }
        finally
        {
            // Closing the reader in finally frees the connection for the next command, even if
            // reading or a cast throws.
            reader.Close();
            reader = null;
        }
    }
    public void insertar(string emisor, string destinatario, string mensaje, int codempresa, DateTime fecha, string equipo, string tipo,string contribuyente)
    {

        string q = "insert into chat(emisor, destinatario, mensaje, codempresa, fecha, equipo, tipo, contribuyente) values(@emisor,@destinatario,@mensaje,@codempresa,@fecha,@equipo,@tipo,@contribuyente);";
        dbcmd.CommandText = q;
        dbcmd.Parameters.Clear();
        agregarParametro("@emisor", emisor);
        agregarParametro("@destinatario", destinatario);
        agregarParametro("@mensaje", mensaje);
        agregarParametro("@codempresa", codempresa);
        agregarParametro("@fecha", fecha.ToString());
        agregarParametro("@equipo", equipo);
        agregarParametro("@tipo", tipo);
        agregarParametro("@contribuyente", contribuyente);
        dbcmd.ExecuteNonQuery();
    }
    public void eliminar(string id)
    {
        string q = "delete from test.persona where id=@id;";
        dbcmd.CommandText = q;
        dbcmd.Parameters.Clear();
        agregarParametro("@id", id);
        // An id with no matching row deletes nothing and raises no error.
        dbcmd.ExecuteNonQuery();
    }

    public void actualizar(string id, string nombre, string apellidoP, string apellidoM, int edad, double peso, double talla)
    {
        string q = "update test.persona set nombre=@nombre,apellidoP=@apellidoP,apellidoM=@apellidoM,edad=@edad,peso=@peso,talla=@talla where id=@id;";
        dbcmd.CommandText = q;
        dbcmd.Parameters.Clear();
        agregarParametro("@nombre", nombre);
        agregarParametro("@apellidoP", apellidoP);
        agregarParametro("@apellidoM", apellidoM);
        // These numbers are sent as typed values, so the culture's decimal separator does not apply.
        agregarParametro("@edad", edad);
        agregarParametro("@peso", peso);
        agregarParametro("@talla", talla);
        agregarParametro("@id", id);
        dbcmd.ExecuteNonQuery();

    }

}
