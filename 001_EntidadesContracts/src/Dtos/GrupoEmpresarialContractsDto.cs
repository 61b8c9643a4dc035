/*
 * Defines the read, save, result and chat-context shapes for a business group of companies.
 * GrupoEmpresarialConfiguracionDto is the read view listing member companies and management users,
 * while GrupoEmpresarialGuardarInputDto is the save request built from the slimmer input types and
 * GrupoEmpresarialGuardarResultDto reports its outcome. The save request and its result each carry
 * an IdempotencyKey string that starts empty. All classes are sealed and hold data only.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public sealed class GrupoEmpresarialEmpresaDto
    {
        public int CodEmpresa { get; set; }
        public string Nombre { get; set; }
        public string? Ruc { get; set; }
        /// <summary>
        /// EsMiembro exists only on this read type; GrupoEmpresarialMiembroInputDto carries the
        /// other three flags but not this one.
        /// </summary>
        public bool EsMiembro { get; set; }
        public bool VisibleEnDirectorio { get; set; }
        public bool ParticipaChat { get; set; }
        public bool IncluyeConsolidacion { get; set; }
    }

    public sealed class GrupoEmpresarialConfiguracionDto
    {
        /// <summary>
        /// The group id, Codigo and Nombre are nullable, so they can all be null while
        /// CodEmpresaActual and the empty lists are still filled in.
        /// </summary>
        public int? GrupoEmpresarialId { get; set; }
        public Guid? Codigo { get; set; }
        public string? Nombre { get; set; }
        public int CodEmpresaAdministradora { get; set; }
        public int CodEmpresaActual { get; set; }
        public bool PuedeAdministrar { get; set; }
        /// <summary>
        /// Both lists are created at construction, so readers can enumerate them without a null
        /// check on a new instance.
        /// </summary>
        public List<GrupoEmpresarialEmpresaDto> Empresas { get; set; } = new List<GrupoEmpresarialEmpresaDto>();
        public List<GrupoEmpresarialUsuarioPermisoDto> UsuariosGerenciales { get; set; } = new List<GrupoEmpresarialUsuarioPermisoDto>();
    }

    public sealed class GrupoEmpresarialMiembroInputDto
    {
        public int CodEmpresa { get; set; }
        public bool VisibleEnDirectorio { get; set; }
        public bool ParticipaChat { get; set; }
        public bool IncluyeConsolidacion { get; set; }
    }

    public sealed class GrupoEmpresarialGuardarInputDto
    {
        public int CodEmpresaActual { get; set; }
        /// <summary>
        /// GrupoEmpresarialId is nullable here, while the result type reports it as a plain int.
        /// </summary>
        public int? GrupoEmpresarialId { get; set; }
        public string? Nombre { get; set; }
        public List<GrupoEmpresarialMiembroInputDto> Empresas { get; set; } = new List<GrupoEmpresarialMiembroInputDto>();
        /// <summary>
        /// UsuariosGerenciales is nullable and not initialized, unlike Empresas, so a receiver can
        /// tell null apart from an empty list.
        /// </summary>
        public List<GrupoEmpresarialUsuarioPermisoInputDto>? UsuariosGerenciales { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    public sealed class GrupoEmpresarialGuardarResultDto
    {
        /// <summary>
        /// On failure Error and Code are nullable strings; GrupoEmpresarialId is a plain int and
        /// reads 0 when unset.
        /// </summary>
        public bool Success { get; set; }
        public int GrupoEmpresarialId { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string? Error { get; set; }
        public string? Code { get; set; }
    }

    public sealed class GrupoEmpresarialChatContextDto
    {
        /// <summary>
        /// Habilitado is a separate flag; the group id, Nombre and Sala are nullable and can be
        /// null even when it is set.
        /// </summary>
        public bool Habilitado { get; set; }
        public int? GrupoEmpresarialId { get; set; }
        public string? Nombre { get; set; }
        public int CodEmpresaAdministradora { get; set; }
        public string? Sala { get; set; }
    }
    public sealed class GrupoEmpresarialUsuarioPermisoDto
    {
        public int UsuarioId { get; set; }
        public string? Usuario { get; set; }
        public string? Nombre { get; set; }
        public int CodEmpresa { get; set; }
        public string? Empresa { get; set; }
        /// <summary>
        /// The three permission flags are independent booleans; any combination can be carried.
        /// </summary>
        public bool EsGerente { get; set; }
        public bool PuedeVerConsolidado { get; set; }
        public bool PuedeConvocarPersonal { get; set; }
    }

    public sealed class GrupoEmpresarialUsuarioPermisoInputDto
    {
        /// <summary>
        /// Input version of the user permission row, with the id and flags but none of the display
        /// fields.
        /// </summary>
        public int UsuarioId { get; set; }
        public bool EsGerente { get; set; }
        public bool PuedeVerConsolidado { get; set; }
        public bool PuedeConvocarPersonal { get; set; }
    }
}
