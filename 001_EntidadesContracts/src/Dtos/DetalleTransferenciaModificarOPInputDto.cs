/*
 * Names one transfer line by registro, codtransferencia and codempresa and carries the op string
 * for it.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DetalleTransferenciaModificarOPInputDto
    {
        public string op { get; set; }
        public Int32 registro { get; set; }
        public Int32 codtransferencia { get; set; }
        public Int32 codempresa { get; set; }
    }
}
