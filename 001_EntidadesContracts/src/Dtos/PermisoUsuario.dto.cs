/*
 * Data shapes for per-user and per-profile permissions across companies, branches, processes,
 * actions, warehouses and adjustment types. Most areas come in pairs: a key shape naming who holds
 * a grant, and a list shape pairing each code with a display name and an int permiso. The
 * GuardarAtomico inputs carry the full set of codes for one user in a list.
 * PermisosPestanaGuardarResultDto reports a save with row counts. No member has an initializer, so
 * strings and lists start null.
 */
using System.Collections.Generic;


namespace Entidades.Contracts.Dtos
{
    public class PermisoEmpresaDto 
    {

        public int codempresa { get; set; }
        public string usuario { get; set; }


    }
    public class PermisoEmpresaListaDto
    {

        public int codempresa { get; set; }
        public string nombre { get; set; }
        /// <summary>
        /// permiso is an int, not a bool, and nothing here limits its range.
        /// </summary>
        public int permiso { get; set; }

    }

   

    public class PermisoSucursalDto 
    {
        
        public string codsucursal { get; set; }      
        public string sucursal { get; set; }      
        public int permiso { get; set; }
    }

    public class PermisoSucursalAgregarInputDto
    {

        public int codempresa { get; set; }
        public string codsucursal { get; set; }
        public string usuario { get; set; }

    }

    public class PermisoProcesoDto
    {
        public string codproceso { get; set; }
        public string perfil { get; set; }
        public int codempresa { get; set; }

    }
    public class PermisoProcesoListaDto
    {
        public string codproceso { get; set; }
        public string nombre { get; set; }
        public string formularios { get; set; }
        public int permiso { get; set; }
        /// <summary>
        /// isImplicitFullAccess is a bool separate from permiso. The two are set independently, so
        /// readers should check both.
        /// </summary>
        public bool isImplicitFullAccess { get; set; }

    }

    public class PermisoProcesoArticuloInputDto
    {
        public string perfil { get; set; }
        /// <summary>
        /// permiso1 and permiso2 are strings, unlike the int permiso fields elsewhere in this file.
        /// </summary>
        public string permiso1 { get; set; }
        public string permiso2 { get; set; }

    }





    public class PermisosAccionesDto
    {
        public string accion { get; set; }
        public string perfil { get; set; }
        public int codempresa { get; set; }

    }
    public class PermisosAccionesListaDto
    {        
        public string accion { get; set; }
        public string documento { get; set; }
        public string formularios { get; set; }
        public int permiso { get; set; }
        public bool isImplicitFullAccess { get; set; }

    }

    public class PermisosAlmacenObtenerDto
    {
        public string codalmacen { get; set; }
        public string nombre { get; set; }
        /// <summary>
        /// Permiso is capitalized while permisoDestino and permisoReportes are not. A
        /// case-sensitive serializer matches each name exactly as written.
        /// </summary>
        public int Permiso { get; set; }
        public int permisoDestino { get; set; }
        public int permisoReportes { get; set; }

    }

    public class PermisosAlmacenAgregarInputDto
    {
        public string almacen { get; set; }
        public string usuario { get; set; }
        public int permiso { get; set; }
        public int permisoDestino { get; set; }
        public int permisoReportes { get; set; }

    }

    public class PermisoEmpresaGuardarAtomicoInputDto
    {
        public string usuario { get; set; }
        public List<int> empresas { get; set; }
    }

    public class PermisoSucursalGuardarAtomicoInputDto
    {
        public string usuario { get; set; }
        public int codempresa { get; set; }
        public List<string> sucursales { get; set; }
    }

    public class PermisosAlmacenGuardarAtomicoInputDto
    {
        public string usuario { get; set; }
        public int codempresa { get; set; }
        public List<PermisosAlmacenGuardarItemDto> almacenes { get; set; }
    }

    /// <summary>
    /// Each item holds three bools, origen, destino and reportes. PermisosAlmacenAgregarInputDto
    /// and PermisosAlmacenObtenerDto use ints for their three permission fields instead.
    /// </summary>
    public class PermisosAlmacenGuardarItemDto
    {
        public string codigo { get; set; }
        public bool origen { get; set; }
        public bool destino { get; set; }
        public bool reportes { get; set; }
    }

    public class PermisosTipoAjusteGuardarAtomicoInputDto
    {
        public string usuario { get; set; }
        public int codempresa { get; set; }
        public List<string> tiposAjuste { get; set; }
    }

    public class PermisosPestanaGuardarResultDto
    {
        public bool success { get; set; }
        public string pestana { get; set; }
        /// <summary>
        /// filasAntes and filasDespues are plain counts. For example, 3 before and 5 after gives a
        /// net change of 2 rows for the named pestana.
        /// </summary>
        public int filasAntes { get; set; }
        public int filasDespues { get; set; }
    }


    public class PermisosTipoAjusteDto
    {
        public string codtipoajuste { get; set; }
        public int codempresa { get; set; }
        public string usuario { get; set; }

    }

    public class PermisoTipoAjusteListaDto
    {
        public string codtipoajuste { get; set; }
        public string nombre { get; set; }
        public int permiso { get; set; }
    }

    /// <summary>
    /// The simple add input has only company and user, with no codtipoajuste;
    /// PermisoTipoAjusteAgregarInputDto adds that code.
    /// </summary>
    public class PermisoTipoAjusteAgregarSimpleInputDto
    {
        public int codempresa { get; set; }
        public string usuario { get; set; }
    }

    public class PermisoTipoAjusteAgregarInputDto
    {
        public string codtipoajuste { get; set; }
        public int codempresa { get; set; }
        public string usuario { get; set; }
    }



}
