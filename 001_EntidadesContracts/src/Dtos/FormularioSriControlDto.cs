/*
 * Defines the shapes returned for two tax-form computations: a control header, a list of box
 * values, a list of detail rows and a list of diagnostics. Formulario103ResultDto and
 * Formulario104ResultDto share the control, box and diagnostic types and differ only in their
 * detail row type. Every string property starts as an empty string and every collection is created
 * at construction, so a new result serializes with empty lists instead of nulls.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class FormularioSriControlDto
    {
        /// <summary>
        /// The class computes nothing: PuedeExportar, Mensaje, Errores and Advertencias are each
        /// set separately by whoever fills it.
        /// </summary>
        public bool PuedeExportar { get; set; }
        public string Mensaje { get; set; } = "";
        public int Errores { get; set; }
        public int Advertencias { get; set; }
        public int CodEmpresa { get; set; }
        public int Mes { get; set; }
        public int Anio { get; set; }
        /// <summary>
        /// The two documental amounts are nullable decimals, so null can mark a value that was not
        /// filled in, apart from a real zero.
        /// </summary>
        public decimal? Venta0BrutaDocumental { get; set; }
        public decimal? NotaCredito0Documental { get; set; }
    }

    public class FormularioSriCasilleroDto
    {
        /// <summary>
        /// Casillero, Concepto and Descripcion start empty; Orden is a plain int, so an unset order
        /// reads as 0.
        /// </summary>
        public string Casillero { get; set; } = "";
        public string Concepto { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public int Orden { get; set; }
        public decimal Valor { get; set; }
    }

    public class FormularioSriDiagnosticoDto
    {
        /// <summary>
        /// All four fields are free-form strings that start empty; Numero is a string here, unlike
        /// the integer Numero of the detail rows.
        /// </summary>
        public string Severidad { get; set; } = "";
        public string Fuente { get; set; } = "";
        public string Numero { get; set; } = "";
        public string Detalle { get; set; } = "";
    }

    public class Formulario103DetalleDto
    {
        public int Numero { get; set; }
        public DateTime? Fecha { get; set; }
        public string Status { get; set; } = "";
        public string Nroretencion { get; set; } = "";
        public string Claveacc { get; set; } = "";
        public string Codconcepto { get; set; } = "";
        public string Clasificacion { get; set; } = "";
        /// <summary>
        /// Base, Porcentaje and Retenido are independent decimals; Retenido is stored as given and
        /// is not derived from the other two here.
        /// </summary>
        public decimal Base { get; set; }
        public decimal Porcentaje { get; set; }
        public decimal Retenido { get; set; }
    }

    public class Formulario104DetalleDto
    {
        public int Numero { get; set; }
        public DateTime? Fecha { get; set; }
        public string Fuente { get; set; } = "";
        public string Status { get; set; } = "";
        /// <summary>
        /// Signo is a plain int that the class never applies to the amounts; every amount is stored
        /// as given.
        /// </summary>
        public int Signo { get; set; }
        public string Codsustento { get; set; } = "";
        public string Tipodoc { get; set; } = "";
        public string Clasificacion { get; set; } = "";
        /// <summary>
        /// Base and tax amounts come in pairs for the 15, 5 and 8 rates, while Base0, BaseNoObjeto
        /// and BaseExento have no matching tax field.
        /// </summary>
        public decimal Base15 { get; set; }
        public decimal Iva15 { get; set; }
        public decimal Base5 { get; set; }
        public decimal Iva5 { get; set; }
        public decimal Base0 { get; set; }
        public decimal Base8 { get; set; }
        public decimal Iva8 { get; set; }
        public decimal BaseNoObjeto { get; set; }
        public decimal BaseExento { get; set; }
    }

    public class Formulario103ResultDto
    {
        /// <summary>
        /// Control and the three lists are created at construction, so they are non-null unless a
        /// caller assigns null.
        /// </summary>
        public FormularioSriControlDto Control { get; set; } = new FormularioSriControlDto();
        public System.Collections.Generic.List<FormularioSriCasilleroDto> Casilleros { get; set; } = new System.Collections.Generic.List<FormularioSriCasilleroDto>();
        public System.Collections.Generic.List<Formulario103DetalleDto> Detalle { get; set; } = new System.Collections.Generic.List<Formulario103DetalleDto>();
        public System.Collections.Generic.List<FormularioSriDiagnosticoDto> Diagnosticos { get; set; } = new System.Collections.Generic.List<FormularioSriDiagnosticoDto>();
    }

    public class Formulario104ResultDto
    {
        /// <summary>
        /// Same initialization as the 103 result; only the detail list uses the 104 row type.
        /// </summary>
        public FormularioSriControlDto Control { get; set; } = new FormularioSriControlDto();
        public System.Collections.Generic.List<FormularioSriCasilleroDto> Casilleros { get; set; } = new System.Collections.Generic.List<FormularioSriCasilleroDto>();
        public System.Collections.Generic.List<Formulario104DetalleDto> Detalle { get; set; } = new System.Collections.Generic.List<Formulario104DetalleDto>();
        public System.Collections.Generic.List<FormularioSriDiagnosticoDto> Diagnosticos { get; set; } = new System.Collections.Generic.List<FormularioSriDiagnosticoDto>();
    }
}
