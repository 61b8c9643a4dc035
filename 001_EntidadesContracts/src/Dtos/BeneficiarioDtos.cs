/*
 * Defines beneficiary search input, search rows, full rows and a write shape. BeneficiarioDto is
 * BeneficiarioBuscarDto plus codempresa. BeneficiarioWriteDto keeps codempresa but drops
 * descripcionbeneficiario, so that field can't be written through it. BeneficiarioBuscarInputDto
 * has the same codempresa-and-termino shape as CajaBuscarInputDto.
 */
namespace Entidades.Contracts.Dtos
{
    public class BeneficiarioBuscarDto
    {
        public string aux { get; set; }
        public string codbeneficiario { get; set; }
        public string descripcionbeneficiario { get; set; }
        public string direccion { get; set; }
        public string nombre { get; set; }
        public string ruc { get; set; }
        public string tlf { get; set; }
    }

    public class BeneficiarioBuscarInputDto
    {
        public int codempresa { get; set; }
        public string termino { get; set; }
    }

    public class BeneficiarioDto
    {
        public string aux { get; set; }
        public string codbeneficiario { get; set; }
        public int codempresa { get; set; }
        public string descripcionbeneficiario { get; set; }
        public string direccion { get; set; }
        public string nombre { get; set; }
        public string ruc { get; set; }
        public string tlf { get; set; }
    }

    public class BeneficiarioNombreDto
    {
        public string codbeneficiario { get; set; }
        public string nombre { get; set; }
        public string ruc { get; set; }
    }

    /// <summary>
    /// Uses PascalCase members, with RUC in capitals, unlike the lower-case ruc of the other types
    /// here.
    /// </summary>
    public class BeneficiarioTerceroDto
    {
        public string Nombre { get; set; }
        public string RUC { get; set; }
        public string Tipo { get; set; }
    }

    public class BeneficiarioWriteDto
    {
        public string codbeneficiario { get; set; }
        public string nombre { get; set; }
        public string direccion { get; set; }
        public string tlf { get; set; }
        public string ruc { get; set; }
        public string aux { get; set; }
        public int codempresa { get; set; }
    }
}
