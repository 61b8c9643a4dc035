/*
 * Data shapes for form and menu permissions keyed by profile and company, plus inputs to add,
 * delete or save a profile's permissions in one call. Most string fields default to empty.
 */
using System.Collections.Generic;


namespace Entidades.Contracts.Dtos
{
    public class PermisoDto
    {
        public int codformulario { get; set; }
        public string perfil { get; set; } = "";
        public int codempresa { get; set; }

    }
    public class PermisoUsuarioMenuDto
    {
        public string usuario { get; set; } = "";
        public string nombremenu { get; set; } = "";

    }
    public class PermisoMenuFaltanteDto
    {
        /// <summary>
        /// codformulario is a string here, while PermisoDto and PermisoAgregarInputDto hold it as
        /// an int.
        /// </summary>
        public string codformulario { get; set; } = "";

    }
    public class PermisoAgregarInputDto
    {
        public int codformulario { get; set; }
        public string perfil { get; set; } = "";
        public int codempresa { get; set; }
    }

    public class PermisoEliminarInputDto
    {
        public string perfil { get; set; } = "";
        public int codempresa { get; set; }
    }

    public class PermisosPerfilGuardarInputDto
    {
        public string perfil { get; set; } = "";
        public int codempresa { get; set; }
        /// <summary>
        /// The three lists have no initializer, so they are null until assigned. Readers must
        /// handle null as well as an empty list.
        /// </summary>
        public List<int> codformularios { get; set; }
        public List<string> codprocesos { get; set; }
        public List<string> acciones { get; set; }
    }

  
}
