/*
 * Defines the Dui read, lookup, search and write shapes, and the input and result pairs for atomic
 * save and delete. Only the atomic inputs carry DataAnnotations rules, and those rules act only
 * when a validator checks the object. The rules are a code of 1 to 10 characters, a non-empty
 * description of up to 80, a company code of at least 1, and Llegada, Declarado and Inventariado
 * limited to 0 or 1. The result types hold one boolean per outcome plus the error text and failing
 * step, and nothing in them stops two outcome flags from being true together.
 */
using System.ComponentModel.DataAnnotations;
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class DuiDto
    {
        public string codDui { get; set; } = "";
        public string descripcion { get; set; } = "";
        public int codempresa { get; set; }
        public int llegada { get; set; }
        public int declarado { get; set; }
        public int inventariado { get; set; }
    }

    public class DuiCboDto
    {
        public string Codigo { get; set; } = "";
        public string Nombre { get; set; } = "";
        public string Estado { get; set; } = "";
    }

    public class DuiActualizarEstadoInputDto
    {
        public string codDui { get; set; } = "";
        public int codempresa { get; set; }
        public int declarado { get; set; }
        public int inventariado { get; set; }
    }

    public class DuiBuscarInputDto
    {
        public int codempresa { get; set; }
        public string codigo { get; set; }
        public string nombre { get; set; }
        public bool descripcionContiene { get; set; }
    }

    public class DuiUpsertDto
    {
        public string codDui { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
        public int llegada { get; set; }
        public int declarado { get; set; }
        public int inventariado { get; set; }
    }

    public class DuiGastosCboDto
    {
        public string Codigo { get; set; } = "";
        public string Nombre { get; set; } = "";
    }

    /// <summary>
    /// Dui starts as a new empty instance, so [Required] fails only when a caller or deserializer
    /// explicitly sets it to null.
    /// </summary>
    public sealed class DuiGuardarAtomicoInputDto
    {
        [Required]
        public DuiMaestroWriteDto Dui { get; set; } = new DuiMaestroWriteDto();
        public bool EsNuevo { get; set; }
    }

    public sealed class DuiMaestroWriteDto
    {
        [Required]
        [StringLength(10, MinimumLength = 1)]
        public string CodDui { get; set; } = "";

        /// <summary>
        /// [Required] already rejects empty and whitespace-only strings by default;
        /// AllowEmptyStrings = false states that explicitly, and a value of one space passes
        /// MinimumLength = 1 but still fails [Required].
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(80, MinimumLength = 1)]
        public string Descripcion { get; set; } = "";

        [Range(1, int.MaxValue)]
        public int Codempresa { get; set; }

        [Range(0, 1)]
        public int Llegada { get; set; }

        [Range(0, 1)]
        public int Declarado { get; set; }

        [Range(0, 1)]
        public int Inventariado { get; set; }
    }

    public sealed class DuiGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        public bool Guardado { get; set; }
        public bool Creado { get; set; }
        public bool YaExiste { get; set; }
        public bool NoEncontrado { get; set; }
        public string CodDui { get; set; } = "";
        public int Codempresa { get; set; }
        public int FilasAfectadas { get; set; }
        public string Error { get; set; } = "";
        public string PasoQueFallo { get; set; } = "";
    }

    public sealed class DuiEliminarAtomicoInputDto
    {
        [Required]
        [StringLength(10, MinimumLength = 1)]
        public string CodDui { get; set; } = "";

        [Range(1, int.MaxValue)]
        public int Codempresa { get; set; }
    }

    public sealed class DuiEliminarAtomicoResultDto
    {
        public bool Success { get; set; }
        public bool Eliminado { get; set; }
        public bool Bloqueado { get; set; }
        public bool NoEncontrado { get; set; }
        /// <summary>
        /// Referencias starts empty, so a result with no references carries an empty list rather
        /// than null.
        /// </summary>
        public List<string> Referencias { get; set; } = new List<string>();
        public string CodDui { get; set; } = "";
        public int Codempresa { get; set; }
        public int FilasAfectadas { get; set; }
        public string Error { get; set; } = "";
        public string PasoQueFallo { get; set; } = "";
    }
}
