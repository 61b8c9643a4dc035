/*
 * Wraps one DetalleCobroFormaDto with a separate DateTime fecha, since that type has no DateTime
 * property.
 */
using System;

namespace Entidades.Contracts.Dtos;

public class DetalleCobroFormaAgregarInputDto
{
    public DetalleCobroFormaDto Detalle { get; set; }
    public DateTime fecha { get; set; }
}
