/*
 * Stores, per company and per tipo, the codes held in codcuentaAdelanto, codcuentaCxP,
 * codcuentaCompra and codcuenta for each category code in ProveedorCuentaCategoria. Reads return
 * DataTables built from concatenated SQL, with apostrophes doubled in quoted values.
 * ObtenerTodosProv and ObtenerTodosCli start from auxiliar rows instead, so codes that have no
 * mapping yet still appear. There is no update method: Eliminar clears a whole tipo for a company,
 * after which Agregar can insert the rows one at a time.
 */
using DBAccess;
using System;
using System.Data;

namespace Entidades
{
    public class ProveedorCuentaCategoria
    {
        // Propiedades privadas
        private string pcodcategoria;
        private string pcodcuentaAdelanto;
        private string ptipo;//P-Proveedor, C-Cliente
        private string pcodcuentaCxP;
        private string pcodcuenta;
        private string pcodcuentaCompra;
        private int pcodempresa;

        // Propiedades públicas
        public string codcategoria
        {
            get { return pcodcategoria; }
            set { pcodcategoria = value; }
        }
        public string codcuentaAdelanto
        {
            get { return pcodcuentaAdelanto; }
            set { pcodcuentaAdelanto = value; }
        }
        public string codcuentaCxP
        {
            get { return pcodcuentaCxP; }
            set { pcodcuentaCxP = value; }
        }
        public string codcuentaCompra
        {
            get { return pcodcuentaCompra; }
            set { pcodcuentaCompra = value; }
        }

        public string codcuenta
        {
            get { return pcodcuenta; }
            set { pcodcuenta = value; }
        }

        public string tipo
        {
            get { return ptipo; }
            set { ptipo = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        /// <summary>
        /// Returns every category of one tipo and company; a null tipo becomes an empty literal and
        /// matches tipo ''.
        /// </summary>
        public DataTable ObtenerTodos(string tipo, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT codcategoria,codcuentaAdelanto,codcuentaCxP,codcuentaCompra,codcuenta,codempresa,tipo FROM ProveedorCuentaCategoria where codempresa="+codempresa+" and tipo='"+tipo?.Replace("'", "''")+"'");
        }
        /// <summary>
        /// Returns the same columns as the two-argument overload, narrowed to the category given in
        /// codigo.
        /// </summary>
        public DataTable ObtenerTodos(string codigo,string tipo, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT codcategoria,codcuentaAdelanto,codcuentaCxP,codcuentaCompra,codcuenta,codempresa,tipo FROM ProveedorCuentaCategoria where codempresa=" + codempresa + " and tipo='" + tipo?.Replace("'", "''") + "' and codcategoria='" + codigo?.Replace("'", "''") + "'");
        }
        //Trae los codigos de Proveedores
        public DataTable ObtenerTodosProv(int codempresa)
        {
            // Lists every auxiliar row of the company with tipo1 'ctp', left-joined to its tipo
            // 'P' mapping, so a code with no mapping comes back with null account codes and names.
            // Each account code column comes after a constant '...' column (boton1 to boton4) and
            // before its name from dbo.FNombrecuenta. Only the integer codempresa is concatenated
            // in, so no quoting is needed.
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT codigo,ax.Nombre as 'Nombre', "+
                                        $" 'boton1'='...','codcuentaAdelanto'=pc.codcuentaAdelanto,"+
                                        $"'nombrecuentaingreso1' = dbo.FNombrecuenta(pc.codcuentaAdelanto, pc.codempresa)," +
                                        $"'boton2' = '...', 'codcuentaCxP' = pc.codcuentaCxP,"+
                                        $"'nombrecuentainventario' = dbo.FNombrecuenta(pc.codcuentaCxP, pc.codempresa)," +
                                        $"'boton3' = '...', 'codcuentaCompra' = pc.codcuentaCompra,"+
                                        $"'nombrecuentacosto' = dbo.FNombrecuenta(pc.codcuentaCompra, pc.codempresa)," +
                                        $"'boton4' = '...', 'codcuenta' = pc.codcuenta," +
                                        $"'nombrecuenta' = dbo.FNombrecuenta(pc.codcuenta, pc.codempresa) from auxiliar ax "+
                                        $" left join proveedorcuentacategoria pc on ax.codigo=pc.codcategoria and ax.codempresa=pc.codempresa and pc.tipo='P' " +
                                        $"where ax.codempresa =" + codempresa + " and ax.tipo1='ctp' order by codigo");
        }
        public DataTable ObtenerTodosCli(int codempresa)
        {
            DBDatos datos = new DBDatos();
            // Has the same columns and aliases as ObtenerTodosProv; only the join takes tipo 'C'
            // mappings and the auxiliar filter is tipo1 'ctc'.
            return datos.DatosTabla("SELECT codigo,ax.Nombre as 'Nombre', " +
                                        $" 'boton1'='...','codcuentaAdelanto'=pc.codcuentaAdelanto," +
                                        $"'nombrecuentaingreso1' = dbo.FNombrecuenta(pc.codcuentaAdelanto, pc.codempresa)," +
                                        $"'boton2' = '...', 'codcuentaCxP' = pc.codcuentaCxP," +
                                        $"'nombrecuentainventario' = dbo.FNombrecuenta(pc.codcuentaCxP, pc.codempresa)," +
                                        $"'boton3' = '...', 'codcuentaCompra' = pc.codcuentaCompra," +
                                        $"'nombrecuentacosto' = dbo.FNombrecuenta(pc.codcuentaCompra, pc.codempresa)," +
                                        $"'boton4' = '...', 'codcuenta' = pc.codcuenta," +
                                        $"'nombrecuenta' = dbo.FNombrecuenta(pc.codcuenta, pc.codempresa) from auxiliar ax " +
                                        $" left join proveedorcuentacategoria pc on ax.codigo=pc.codcategoria and ax.codempresa=pc.codempresa and pc.tipo='C' " +
                                        $"where ax.codempresa =" + codempresa + " and ax.tipo1='ctc' order by codigo");
        }
        //Agregar
        public void Agregar()
        {
            DBDatos datos = new DBDatos();
            // Inserts one mapping from the current fields, with null strings written as empty
            // literals. Nothing here checks for an existing row with the same category, tipo and
            // company.
            string sql = "insert into ProveedorCuentaCategoria(codcategoria,codcuentaAdelanto,codcuentaCxP,codcuentaCompra,codcuenta,codempresa,tipo) " +
          "values('" + pcodcategoria?.Replace("'", "''") + "','" + pcodcuentaAdelanto?.Replace("'", "''") + "','" + pcodcuentaCxP?.Replace("'", "''") + "','" + pcodcuentaCompra?.Replace("'", "''") + "','" + pcodcuenta?.Replace("'", "''") + "'," + pcodempresa + " ,'" + ptipo?.Replace("'", "''") + "')";
            datos.ActualizarTabla(sql);
        }
        
        // Método para eliminar los registros de un tipo en la base de datos
        public void Eliminar(string tipo, int codempresa)
        {
            DBDatos datos = new DBDatos();
            // Deletes every mapping of that tipo for the company, across all categories; the
            // instance fields are not used.
            string sql = " delete ProveedorCuentaCategoria where codempresa=" + codempresa + " and tipo='" + tipo?.Replace("'", "''") + "'";
            datos.ActualizarTabla(sql);
        }
    }
}
