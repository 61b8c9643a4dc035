using DevExpress.XtraMap.Native;
using Microsoft.VisualBasic;
using MySql.Data;
using MySql.Data.MySqlClient;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;

public class ConexMySQL
{
    public static int menu()
    {
        int decision = 0;
        string msg = "\tOpciones(5 para salir) \n" +
            "1. Insertar datos\n" +
            "2. Eliminar datos\n" +
            "3. Modificar datos\n" +
            "4. Consultar datos";
        string title, defaultResponse;
        int xpos, ypos;
        title = "Menu del programa";
        defaultResponse = "";
        xpos = 100; ypos = 200;
        // InputBox returns an empty string on Cancel, so int.TryParse yields 0 then, as
        // it does for any non-numeric text; the number is not range-checked.
        int.TryParse(Interaction.InputBox(msg, title, defaultResponse, xpos, ypos), out decision);
        return decision;
    }
}
