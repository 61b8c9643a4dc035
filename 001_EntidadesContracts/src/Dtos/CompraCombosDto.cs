/*
 * Define a generic table result, with Columnas naming each column and Filas holding rows of
 * nullable values, plus two request shapes keyed by Codempresa.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class CombosTablaDto
    {
        public List<String> Columnas { get; set; }
        public List<List<Object?>> Filas { get; set; }
    }

    public class FrmCompraCombosInputDto
    {
        public Int32 Codempresa { get; set; }
        public DateTime? Fecha { get; set; }
        public String TipoDoc { get; set; }
        public String Version { get; set; }
        public String Usuario { get; set; }
        /// <summary>
        /// Nullable, so null (not sent) is distinct from false.
        /// </summary>
        public Boolean? IncluirProveedores { get; set; }
    }

    public class CargaCompraInputDto
    {
        public Int32 Codempresa { get; set; }
        public Int32 Codcompra { get; set; }
        public Boolean EsMP { get; set; }
    }
}
