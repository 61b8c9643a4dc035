using System;

namespace Entidades.Contracts.Dtos
{
    public class RhTablaIRDto
    {
        // PK del registro: (anio, numreg, codempresa).
        public int anio { get; set; }
        public int numreg { get; set; }

        // Rango de fracción básica gravada del trabajador en el año.
        // Valores con decimales (ej. 1.015,20 hasta 1.193,90) — double permite decimales.
        public double fracDesde { get; set; }
        public double fracHasta { get; set; }

        // Impuesto fijo del tramo (después de rebajas, antes del excedente).
        public double impFracDesde { get; set; }

        // % sobre el excedente del fracDesde (ej. 3 = 3%).
        public double porcExcedente { get; set; }

        public int codempresa { get; set; }

        public string usr_agr { get; set; }
        public string usr_cor { get; set; }
        public DateTime fec_agr { get; set; }
        public DateTime fec_cor { get; set; }
    }

    // Payload para sp_RhTablaIR_Copiar_AnioSiguiente.
    // anioOrigen: año de la tabla fuente.
    // anioDestino: año al que se copia (debe NO tener registros previos).
    public class RhTablaIRCopiarInputDto
    {
        public int anioOrigen { get; set; }
        public int anioDestino { get; set; }
        public int codempresa { get; set; }
        public string usuario { get; set; }
    }
}
