/*
 * Input carrying `documento`, two dates, `clave` and `codfactura`, plus `tipodoc` and
 * `codempresa`. Both dates are non-nullable, so an unset date arrives as `DateTime.MinValue`.
 */
namespace Entidades.Contracts.Dtos
{
    public class DocumccActualizarTipoFacturaInputDto
    {
        public string documento { get; set; } = "";
        public System.DateTime fecemis { get; set; }
        public System.DateTime fecvenc { get; set; }
        public string clave { get; set; } = "";
        public int codfactura { get; set; }
        public string tipodoc { get; set; } = "";
        public int codempresa { get; set; }
    }
}
