/*
 * Inputs for single article updates: cost, base measure, marca, a set of header fields, a header
 * save with a Modo string and the current code, and a pair of codes, Codarticulo and
 * CodarticuloNuevo. Every string member starts as "", so none is null on a new instance.
 */
namespace Entidades.Contracts.Dtos
{
    public class ArticuloActualizaCostoInputDto
    {
        public int Codempresa { get; set; }

        public string Codarticulo { get; set; } = "";

        public double Costo { get; set; }
    }

    public class ArticuloAgregaMedBaseInputDto
    {
        public int Codempresa { get; set; }

        public string Codarticulo { get; set; } = "";
    }

    public class ArticuloUpdateMarcaInputDto
    {
        public int Codempresa { get; set; }

        public string Codarticulo { get; set; } = "";

        public string Marca { get; set; } = "";
    }

    public class ArticuloActualizaDatosArtInputDto
    {
        public int Codempresa { get; set; }

        public string Codarticulo { get; set; } = "";

        public string Nombre { get; set; } = "";

        public string Codigobarra { get; set; } = "";

        public string Codgrupo { get; set; } = "";

        /// <summary>
        /// Stockmin and Stockmax are doubles, and the type keeps no ordering between them.
        /// </summary>
        public double Stockmin { get; set; }

        public double Stockmax { get; set; }

        public string Codimp { get; set; } = "";

        public string Codmedida { get; set; } = "";

        public string Codmarca { get; set; } = "";

        public string Estado { get; set; } = "";

        public string Tipoarticulo { get; set; } = "";
    }

    public class ArticuloMaestroGuardarInputDto
    {
        public int Codempresa { get; set; }

        /// <summary>
        /// Articulo is an object member that stays null unless set.
        /// </summary>
        public ArticuloCabeceraInputDto Articulo { get; set; }

        public string Modo { get; set; } = "";

        public string CodarticuloActual { get; set; } = "";
    }

    public class ArticuloModificarHistoricoInputDto
    {
        public int Codempresa { get; set; }

        public string CodarticuloNuevo { get; set; } = "";

        public string Codarticulo { get; set; } = "";
    }
}
