/*
 * Describes a stored file by id, category, origin, original name, content type, size, hash and
 * creation time, and wraps an upload outcome as a success flag, error text and the resulting file
 * reference.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class StorageRefDto
    {
        public string FileId { get; set; }
        public string Categoria { get; set; }          // 'logo' | 'cert' | 'fox' | 'xml' | ...
        public string OrigenTipo { get; set; }         // 'app_empresa' | 'fox_empresa' | generico
        public string OrigenId { get; set; }           // codempresa, codreclamo, etc.
        public string NombreOriginal { get; set; }
        public string ContentType { get; set; }
        public long Tamano { get; set; }
        public string Sha256 { get; set; }             // hex 64 chars
        public DateTime CreadoUtc { get; set; }
    }

    public class StorageUploadResultDto
    {
        public bool Exito { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// A reference that stays null unless the upload result sets it.
        /// </summary>
        public StorageRefDto Archivo { get; set; }
    }
}
