/*
 * Declares plain property-only classes for usuario records, each holding a different subset of the
 * same fields: login name, password, validity dates and hours, condicion, perfil, autorizacion and
 * correo. None of them has behavior. Code that copies values between them must map each property
 * by hand. The casing also differs from class to class, for example usuario against Usuario and
 * codigo against Codigo, so each class has to be matched by its own spelling.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class UsuariosBuscarDto
    {
        public string condicion { get; set; }
        /// <summary>
        /// DateTime is a value type, so fecha1 and fecha2 are never null; an unset one holds
        /// DateTime.MinValue rather than being absent.
        /// </summary>
        public DateTime fecha1 { get; set; }
        public DateTime fecha2 { get; set; }
        /// <summary>
        /// The hours travel as strings beside the DateTime dates, so any code that combines a date
        /// with its hour must parse this text itself.
        /// </summary>
        public string hora1 { get; set; }
        public string hora2 { get; set; }
        public string perfil { get; set; }
        public string usuario { get; set; }
    }

    public class UsuariosBuscarInputDto
    {
        public string termino { get; set; }
    }

    /// <summary>
    /// Codigo and Nombre are Pascal-cased here while the other classes use lower-case names, so
    /// these properties do not share names with theirs.
    /// </summary>
    public class UsuariosCboNombreDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class UsuariosDto
    {
        public string usuario { get; set; }
        public string nombre { get; set; }
        public string clave { get; set; }
        /// <summary>
        /// cambiarClave, tieneClave and the autorizacion flags below all default to false, so a new
        /// instance requests no password or autorizacion change until one is set.
        /// </summary>
        public bool cambiarClave { get; set; }
        public string nuevaClave { get; set; }
        public bool tieneClave { get; set; }
        public DateTime fecha1 { get; set; }
        public int protocoloCredencial { get; set; }
        public string hora1 { get; set; }
        public DateTime fecha2 { get; set; }
        public string hora2 { get; set; }
        public string condicion { get; set; }
        public string perfil { get; set; }
        public string autorizacion { get; set; }
        public bool cambiarAutorizacion { get; set; }
        public bool eliminarAutorizacion { get; set; }
        public string nuevaAutorizacion { get; set; }
        public bool tieneAutorizacion { get; set; }
        /// <summary>
        /// enlinea is an int here and in UsuariosTop1Dto, while UsuariosEnLineaDto.EnLinea is a
        /// string, so moving a value between them needs a conversion.
        /// </summary>
        public int enlinea { get; set; }
        public int codempresa { get; set; }
        public string notificacion { get; set; }
        public string correo { get; set; }
        public string sucursal { get; set; }
    }

    public class UsuariosEnLineaDto
    {
        public string EnLinea { get; set; }
        public string Usuario { get; set; }
    }

    public class UsuariosListaDto
    {
        public string autorizacion { get; set; }
        public string clave { get; set; }
        public string condicion { get; set; }
        public string correo { get; set; }
        public DateTime fecha1 { get; set; }
        public DateTime fecha2 { get; set; }
        public string hora1 { get; set; }
        public string hora2 { get; set; }
        public string nombre { get; set; }
        public string perfil { get; set; }
        public string usuario { get; set; }
    }

    public class UsuariosPerfilUsersDto
    {
        public string perfil { get; set; }
        public string tipo { get; set; }
    }

    public class UsuariosPermisoAlmacenDto
    {
        public string clave { get; set; }
        public string condicion { get; set; }
        public DateTime fecha1 { get; set; }
        public DateTime fecha2 { get; set; }
        public string hora1 { get; set; }
        public string hora2 { get; set; }
        public string perfil { get; set; }
        public string usuario { get; set; }
    }

    public class UsuariosSimpleDto
    {
        public string clave { get; set; }
        public string usuario { get; set; }
    }

    public class UsuariosTop1Dto
    {
        public string autorizacion { get; set; }
        public string clave { get; set; }
        public string condicion { get; set; }
        public int enlinea { get; set; }
        public DateTime fecha1 { get; set; }
        public DateTime fecha2 { get; set; }
        public string hora1 { get; set; }
        public string hora2 { get; set; }
        public string nombre { get; set; }
        public string notificacion { get; set; }
        public string perfil { get; set; }
        public string usuario { get; set; }
    }
}
