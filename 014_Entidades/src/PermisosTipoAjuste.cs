/*
 * Reads and writes PermisosTipoAjuste grants per user and company. The listing methods return
 * tipoajuste rows with a permiso column of 1 or 0, found by counting the user's grants for each
 * codtipoajuste. TienePermiso answers whether the user has any grant at all in a company. The
 * write methods insert grants, or delete a user's grants either in every company or in one.
 */
using System;
using System.Linq;
using System.Data;
using DBAccess;
namespace Entidades
{
    public class PermisosTipoAjuste
    {
        //propiedades de la Clase
        private int pcodempresa;
        private string pusuario;

        //metodos Get y Set de las propiedades
        public int codempresa
        {
            get
            {
                return pcodempresa;
            }
            set
            {
                pcodempresa = value;
            }
        }

        public string usuario
        {

            get
            {
                return pusuario;
            }
            set
            {
                pusuario = value;
            }
        }

        public PermisosTipoAjuste()
        {

        }

        //verifica si el registro ya existe en la base de datos
        public bool TienePermiso(int codempresa, string usuario)
        {
            DBDatos objacceso = new DBDatos();
            // Counts every row for the user and company regardless of codtipoajuste, so a single
            // grant of any type returns true. A null fila also returns false.
            DataRow fila = objacceso.RegistroTabla("select isnull(count(*),0) as cantreg FROM PermisosTipoAjuste p where usuario='" + (usuario ?? "").Replace("'", "''") + "' and codempresa=" + codempresa + "");
            if (fila != null)
            {
                if (int.Parse(fila["cantreg"].ToString()) > 0)
                {
                    //retornar verdadero
                    return true;
                }
                else
                {
                    //retornar falso
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        //obtiene todos los registros
        public DataTable ObtenerTodosEmpresasPermisos(string usuario)
        {
            DBDatos objacceso = new DBDatos();
            // Uses the codempresa property, not a parameter, so the property must be set first.
            // tipoajuste is not filtered by company, so every type is listed, with permiso 1 where
            // the user has a grant for it in that company.
            DataTable tabla = objacceso.DatosTabla("SELECT codtipoajuste,nombre,'permiso'= (case when (select count(*) from PermisosTipoAjuste where PermisosTipoAjuste.codtipoajuste=tipoajuste.codtipoajuste and usuario='" + (usuario ?? "").Replace("'", "''") + "'and codempresa=" + codempresa + " )>0 then 1 else 0 end)" +
                                                    " FROM tipoajuste  order by codtipoajuste ");
            return tabla;
        }

        //obtiene todos los registros
        public DataTable ObtenerTodosEmpresasPermisos(string usuario, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // Same as the overload above, except that both the grant count and the tipoajuste list
            // are limited to the given company.
            DataTable tabla = objacceso.DatosTabla("SELECT codtipoajuste,nombre,'permiso'= (case when (select count(*) from PermisosTipoAjuste where PermisosTipoAjuste.codtipoajuste=tipoajuste.codtipoajuste and usuario='" + (usuario ?? "").Replace("'", "''") + "'and codempresa=" + codempresa + " )>0 then 1 else 0 end)" +
                                                    " FROM tipoajuste where codempresa=" + codempresa + " order by codtipoajuste ");
            return tabla;
        }

        //obtiene todos los registros
        public DataTable ObtenerPermisoTipoAjuste(string usuario, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            // The grant count is matched to each tipoAjuste row's own codempresa and also to the
            // argument. Because the list is filtered to that company too, the result covers only
            // that company's types.
            DataTable tabla = objacceso.DatosTabla("SELECT codtipoajuste,nombre, " +
                                                    "    'permiso' = (case when(select count(*) from PermisosTipoAjuste where codempresa= ss.codempresa " +
                                                    " and codtipoajuste = ss.codtipoajuste and usuario = '" + (usuario ?? "").Replace("'", "''") + "' and codempresa=" + codempresa + ")> 0 then 1 else 0 end) " +
                                                    " FROM tipoAjuste ss where codempresa = " + codempresa);
            return tabla;
        }

        //metodo para agregar registros
        public void Agregar()
        {
            DBDatos objacceso = new DBDatos();
            // Inserts only the company and the user, with no codtipoajuste; AgregarPermiso is the
            // variant that records a specific type.
            string sql = "insert into PermisosTipoAjuste(codempresa,usuario ) values(" + pcodempresa + ",'" + (pusuario ?? "").Replace("'", "''") + "')";
            objacceso.ActualizarTabla(sql);
        }

        //metodo para agregar registros
        public void AgregarPermiso(string codtipoajuste, int codempresa, string usuario)
        {
            DBDatos objacceso = new DBDatos();
            // codtipoajuste is sent as a quoted text literal. Nothing here checks for an existing
            // identical grant before inserting.
            string sql = "insert into PermisosTipoAjuste(codempresa,codtipoajuste,usuario) values(" + codempresa + ",'" + (codtipoajuste ?? "").Replace("'", "''") + "','" + (usuario ?? "").Replace("'", "''") + "')";
            objacceso.ActualizarTabla(sql);
        }

        //metodo para eliminar registro
        public void Eliminar(string usuario)
        {
            DBDatos objacceso = new DBDatos();
            // Removes the user's grants in every company; EliminarPermisoSucursal limits the
            // delete to one company.
            string sql = "Delete PermisosTipoAjuste where usuario='" + (usuario ?? "").Replace("'", "''") + "'";
            objacceso.ActualizarTabla(sql);
        }

        //metodo para eliminar registro
        public void EliminarPermisoSucursal(string usuario, int codempresa)
        {
            DBDatos objacceso = new DBDatos();
            string sql = "Delete PermisosTipoAjuste where usuario='" + (usuario ?? "").Replace("'", "''") + "' and codempresa=" + codempresa;
            objacceso.ActualizarTabla(sql);
        }
    }
}
