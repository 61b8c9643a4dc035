/*
 * Declares DetallePagoForma carriers: a base row, a listing row, a planned shape, a provider-query
 * shape and an add wrapper. They share the same core payment properties and differ only in the
 * extras each adds, such as codbanco, fechaReal or estado. The classes are unrelated, so moving
 * data between them means copying property by property.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DetallePagoFormaDto
    {
        public int registro { get; set; }
        public int codpago { get; set; }
        public string tipo { get; set; }
        public string nrodocumento { get; set; }
        public string nrotarjeta { get; set; }
        public string fechacheque { get; set; }

        public int movimiento { get; set; }
        public string codcaja { get; set; }
        public string codcuenta { get; set; }
        public double monto { get; set; }
        public int codempresa { get; set; }
        public string codbanco { get; set; }
    }

    public class DetallePagoFormaListaDto
    {
        public int registro { get; set; }
        public int codpago { get; set; }
        public string tipo { get; set; }
        public string nrodocumento { get; set; }
        public string nrotarjeta { get; set; }
        public string fechacheque { get; set; }
        /// <summary>
        /// fechaReal is a DateTime next to the string fechacheque. Nothing here keeps the two in
        /// step, and an unset fechaReal is DateTime.MinValue.
        /// </summary>
        public DateTime fechaReal { get; set; }

        public string codcaja { get; set; }
        public string codcuenta { get; set; }
        public double monto { get; set; }
        public int codempresa { get; set; }
        public int movimiento { get; set; }
        public string codbanco { get; set; }

    }

    /// <summary>
    /// Has the listing properties except codbanco and fechaReal.
    /// </summary>
    public class DetallePagoFormaPlanificadoDto
    {
        public int registro { get; set; }
        public int codpago { get; set; }
        public string tipo { get; set; }
        public string nrodocumento { get; set; }
        public string nrotarjeta { get; set; }
        public string fechacheque { get; set; }

        public string codcaja { get; set; }
        public string codcuenta { get; set; }
        public double monto { get; set; }
        public int codempresa { get; set; }
        public int movimiento { get; set; }
    }

    /// <summary>
    /// Has the same properties as the planned shape plus a string estado, which is null unless set.
    /// </summary>
    public class DetallePagoFormaConsultaProvDto
    {
        public int registro { get; set; }
        public int codpago { get; set; }
        public string tipo { get; set; }
        public string nrodocumento { get; set; }
        public string nrotarjeta { get; set; }
        public string fechacheque { get; set; }

        public string codcaja { get; set; }
        public string codcuenta { get; set; }
        public double monto { get; set; }
        public int codempresa { get; set; }
        public int movimiento { get; set; }
        public string estado { get; set; }
    }

    public class DetallePagoFormaAgregarInputDto
    {
        /// <summary>
        /// Detalle starts as null. fecha is a separate DateTime beside it, and this class does not
        /// copy it into the row's fechacheque string.
        /// </summary>
        public DetallePagoFormaDto Detalle { get; set; }
        public DateTime fecha { get; set; }
    }

    


}
