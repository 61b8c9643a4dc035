using System;
using System.Collections.Generic;
using System.Linq;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Criterio de las bases de retención:
    ///   - ninguna línea puede exceder lo que queda de la base de su tipo (renta / IVA);
    ///   - la línea absorbente de cada tipo se calcula sola por diferencia y la suma del tipo debe
    ///     ser EXACTAMENTE la base del documento.
    /// Renta e IVA se manejan como dos columnas independientes; el <see cref="Absorbente"/>
    /// sólo recalcula dentro de su propia columna.
    /// </summary>
    public static class RetencionBasesExactas
    {
        static bool Activa(CompraRetencionLineaDto l) => l != null && !string.IsNullOrWhiteSpace(l.Codconcepto);

        static List<int> IndicesDelTipo(IList<CompraRetencionLineaDto> lineas, Func<string, bool> esIva, bool iva)
        {
            var r = new List<int>();
            for (int i = 0; i < lineas.Count; i++)
                if (Activa(lineas[i]) && esIva(lineas[i].Codconcepto) == iva) r.Add(i);
            return r;
        }

        /// <summary>Línea cuya base se calcula por diferencia (la primera del tipo). -1 si no hay ninguna.</summary>
        public static int Absorbente(IList<CompraRetencionLineaDto> lineas, Func<string, bool> esIva, bool iva)
        {
            var t = IndicesDelTipo(lineas, esIva, iva);
            return t.Count == 0 ? -1 : t[0];
        }

        /// <summary>Suma de las bases del tipo indicado (renta o IVA).</summary>
        public static decimal Asignada(IList<CompraRetencionLineaDto> lineas, Func<string, bool> esIva, bool iva)
            => IndicesDelTipo(lineas, esIva, iva).Sum(i => lineas[i].MontoObjeto);

        /// <summary>Máximo que puede llevar la línea <paramref name="indice"/>: lo que queda de su tipo descontando
        /// las demás líneas de la misma columna (excepto la absorbente, que se recalcula).</summary>
        public static decimal Maximo(IList<CompraRetencionLineaDto> lineas, int indice, Func<string, bool> esIva, bool iva, decimal baseTipo)
        {
            var t = IndicesDelTipo(lineas, esIva, iva);
            int abs = Absorbente(lineas, esIva, iva);
            decimal otras = t.Where(i => i != indice && (indice == abs || i != abs)).Sum(i => lineas[i].MontoObjeto);
            return Math.Max(0m, baseTipo - otras);
        }

        /// <summary>Aplica la base pedida. La absorbente recoge la diferencia.</summary>
        public static bool AplicarEdicion(IList<CompraRetencionLineaDto> lineas, int indice, decimal nuevaBase,
            Func<string, bool> esIva, bool iva, decimal baseTipo, out string error)
        {
            error = "";
            nuevaBase = Math.Round(nuevaBase, 2, MidpointRounding.AwayFromZero);
            string nombre = iva ? "de IVA" : "de renta";
            decimal max = Maximo(lineas, indice, esIva, iva, baseTipo);
            if (nuevaBase < 0 || nuevaBase > max)
            {
                error = "La base " + nombre + " del documento es " + baseTipo.ToString("n2") + ": esta línea puede llevar como máximo " + max.ToString("n2") + ".";
                return false;
            }
            var l = lineas[indice];
            l.MontoObjeto = nuevaBase;
            l.MontoRetenido = RetencionBasesCalculo.CalcularRetenido(nuevaBase, Math.Max(0, l.PorcRetenido));

            int abs = Absorbente(lineas, esIva, iva);
            if (abs >= 0 && abs != indice) // la absorbente de la columna lleva la diferencia contra el total de su tipo
                Reabsorber(lineas, esIva, iva, baseTipo);
            return true;
        }

        /// <summary>Recalcula la línea absorbente de una columna a base de lo que queda de su tipo.</summary>
        public static void Reabsorber(IList<CompraRetencionLineaDto> lineas, Func<string, bool> esIva, bool iva, decimal baseTipo)
        {
            int abs = Absorbente(lineas, esIva, iva);
            if (abs < 0) return;
            decimal usado = IndicesDelTipo(lineas, esIva, iva).Where(i => i != abs).Sum(i => lineas[i].MontoObjeto);
            var l = lineas[abs];
            l.MontoObjeto = Math.Max(0m, baseTipo - usado);
            l.MontoRetenido = RetencionBasesCalculo.CalcularRetenido(l.MontoObjeto, Math.Max(0m, l.PorcRetenido));
        }

        /// <summary>Propuesta de base para una línea nueva: lo que falta completar del tipo.</summary>
        public static decimal Propuesta(IList<CompraRetencionLineaDto> lineas, int indice, Func<string, bool> esIva, bool iva, decimal baseTipo)
        {
            decimal otras = IndicesDelTipo(lineas, esIva, iva).Where(i => i != indice).Sum(i => lineas[i].MontoObjeto);
            return Math.Max(0m, baseTipo - otras);
        }

        /// <summary>Cada tipo que tenga líneas debe sumar exactamente su base del documento.</summary>
        public static string Validar(IList<CompraRetencionLineaDto> lineas, Func<string, bool> esIva, decimal baseRenta, decimal baseIva, out string error)
        {
            error = "";
            foreach (bool iva in new[] { false, true })
            {
                int n = IndicesDelTipo(lineas, esIva, iva).Count;
                if (n == 0) continue;
                decimal doc = iva ? baseIva : baseRenta;
                decimal suma = Asignada(lineas, esIva, iva);
                if (suma == doc) continue;
                string nombre = iva ? "de IVA" : "de renta";
                if (suma < doc)
                {
                    error = "La base " + nombre + " asignada es " + suma.ToString("n2") + " y la del documento es " + doc.ToString("n2") + ": faltan " + (doc - suma).ToString("n2") +
                            ". " + (iva
                                ? "Las bases de IVA deben sumar exactamente el IVA del documento."
                                : "Asígnelos a otro concepto (por ejemplo 332 al 0 %).");
                    return "RETENCION_BASE_INCOMPLETA";
                }
                error = "La base " + nombre + " asignada es " + suma.ToString("n2") + " y la del documento es " + doc.ToString("n2") + ": sobran " + (suma - doc).ToString("n2") + ".";
                return "RETENCION_BASE_EXCEDE";
            }
            return "";
        }
    }
}
