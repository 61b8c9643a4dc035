/*
 * Holds a fixed in-memory list of payment-method codes, each with a name, an optional
 * end-of-validity date and a flag that hides it from selection. Vigente depends only on whether
 * that date is set. ParaCombo filters and orders the same list into code/name pairs for
 * drop-downs, putting current entries first and labelled legacy entries last. A static initializer
 * builds the list once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Entidades.Contracts.Catalogos
{
    /// <summary>
    /// Catálogo canónico de formas de pago del SRI (códigos 01-21) vigente desde 2016.
    /// La clave que se persiste es SIEMPRE el código de 2 dígitos ("01".."21"), nunca el nombre.
    /// </summary>
    public static class FormasPagoSri
    {
        /// <summary>
        /// Immutable entry: the constructor sets every value, and each is exposed through a
        /// get-only property.
        /// </summary>
        public sealed class FormaPago
        {
            public FormaPago(string codigo, string nombre,
                             DateTime? vigenteHasta = null, bool noOfrecer = false)
            {
                Codigo = codigo;
                Nombre = nombre;
                VigenteHasta = vigenteHasta;
                NoOfrecer = noOfrecer;
            }
            public string Codigo { get; }
            public string Nombre { get; }
            public DateTime? VigenteHasta { get; }
            /// <summary>
            /// Any non-null VigenteHasta makes an entry non-current, and the date itself is never
            /// compared to today.
            /// </summary>
            public bool Vigente { get { return VigenteHasta == null; } }
            public bool NoOfrecer { get; }
        }

        /// <summary>
        /// End date shared by the thirteen legacy codes 02 through 14; ParaCombo also prints it in
        /// their labels.
        /// </summary>
        private static readonly DateTime VencioAgosto2016 = new DateTime(2016, 8, 31);

        /// <summary>Catálogo COMPLETO incluido legado (para renderizar una factura vieja sin perder la etiqueta).</summary>
        public static IReadOnlyList<FormaPago> Todas { get; } = new[]
        {
            new FormaPago("01", "SIN UTILIZACION DEL SISTEMA FINANCIERO", null, false),
            new FormaPago("02", "CHEQUE PROPIO",                          VencioAgosto2016, false),
            new FormaPago("03", "CHEQUE CERTIFICADO",                     VencioAgosto2016, false),
            new FormaPago("04", "CHEQUE DE GERENCIA",                     VencioAgosto2016, false),
            new FormaPago("05", "CHEQUE DEL EXTERIOR",                    VencioAgosto2016, false),
            new FormaPago("06", "DEBITO DE CUENTA",                       VencioAgosto2016, false),
            new FormaPago("07", "TRANSFERENCIA PROPIO BANCO",             VencioAgosto2016, false),
            new FormaPago("08", "TRANSFERENCIA OTRO BANCO NACIONAL",      VencioAgosto2016, false),
            new FormaPago("09", "TRANSFERENCIA BANCO EXTERIOR",           VencioAgosto2016, false),
            new FormaPago("10", "TARJETA DE CREDITO NACIONAL",            VencioAgosto2016, false),
            new FormaPago("11", "TARJETA DE CREDITO INTERNACIONAL",       VencioAgosto2016, false),
            new FormaPago("12", "GIRO",                                   VencioAgosto2016, false),
            new FormaPago("13", "DEPOSITO EN CUENTA (CORRIENTE/AHORROS)", VencioAgosto2016, false),
            new FormaPago("14", "ENDOSO DE INVERSION",                    VencioAgosto2016, false),
            new FormaPago("15", "COMPENSACION DE DEUDAS",                 null,             false),
            new FormaPago("16", "TARJETA DE DEBITO",                      null,             false),
            new FormaPago("17", "DINERO ELECTRONICO",                     null,             true),
            new FormaPago("18", "TARJETA PREPAGO",                        null,             true),
            new FormaPago("19", "TARJETA DE CREDITO",                     null,             false),
            new FormaPago("20", "OTROS CON UTILIZACION DEL SISTEMA FINANCIERO", null,       false),
            new FormaPago("21", "ENDOSO DE TITULOS",                      null,             false),
        };

        /// <summary>Lo que se ofrece en los desplegables: vigentes y luego no vigentes, sin las excluidas de emisión.</summary>
        public static IReadOnlyList<KeyValuePair<string, string>> ParaCombo()
        {
            // Selects current codes not flagged NoOfrecer, in catalog order because Where keeps
            // source order: 01, 15, 16, 19, 20, 21. Codes 17 and 18 are dropped from both groups.
            var vigentes = Todas.Where(f => f.Vigente && !f.NoOfrecer)
                                .Select(f => new KeyValuePair<string, string>(f.Codigo, f.Nombre));
            // VigenteHasta.Value cannot throw here because this filter admits only entries whose
            // date is set. The invariant culture is used because '/' in a custom format otherwise
            // becomes the current culture's date separator. Both queries are deferred and run only
            // at ToList, which builds a new list on each call: 6 current plus 13 legacy, so 19 of
            // the 21 entries.
            var legado = Todas.Where(f => !f.Vigente && !f.NoOfrecer)
                              .Select(f => new KeyValuePair<string, string>(
                                  f.Codigo,
                                  f.Nombre + " (NO VIGENTE desde " +
                                  f.VigenteHasta.Value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + ")"));
            // Vigentes primero; al final se DEJAN visibles las no vigentes para los registros viejos.
            return vigentes.Concat(legado).ToList();
        }
    }
}
