/*
 * Groups the master lists that the client uses: warehouses, document series and two lists of
 * document types. Each list starts empty so it can be enumerated without a null check. The row
 * types hold only data and have no behaviour.
 */
using System.Collections.Generic;

namespace Entidades.Client
{
    // Catalogos maestros (almacenes, series de documento, tipos de documento).
    public sealed class CatalogoMaestrosDto
    {
        public List<AlmacenCatalogoDto> Almacenes { get; set; } = new List<AlmacenCatalogoDto>();
        public List<SerieCatalogoDto> Series { get; set; } = new List<SerieCatalogoDto>();
        /// <summary>
        /// TiposDocumentoCc and TiposDocumentoCp use the same row type, so only the list a row sits
        /// in tells the two apart.
        /// </summary>
        public List<TipoDocumentoCatalogoDto> TiposDocumentoCc { get; set; } = new List<TipoDocumentoCatalogoDto>();
        public List<TipoDocumentoCatalogoDto> TiposDocumentoCp { get; set; } = new List<TipoDocumentoCatalogoDto>();
    }

    public sealed class AlmacenCatalogoDto
    {
        public string codalmacen { get; set; }
        public string nombre { get; set; }
        /// <summary>
        /// These flags are plain ints. This type accepts any integer and applies no range check,
        /// and the same holds for the int fields in SerieCatalogoDto.
        /// </summary>
        public int compras { get; set; }
        public int ventas { get; set; }
        public int mp { get; set; }
        public int planta { get; set; }
    }

    public sealed class SerieCatalogoDto
    {
        public string codserie { get; set; }
        public string descripcion { get; set; }
        public string codalmacen { get; set; }
        public string tipofacturacion { get; set; }
        public string codigo { get; set; }
        public int documentoManual { get; set; }
        public int emiteRet { get; set; }
        public int ventaCredito { get; set; }
    }

    public sealed class TipoDocumentoCatalogoDto
    {
        public string coddoc { get; set; }
        public string descripcion { get; set; }
        public string operacion { get; set; }
    }
}
