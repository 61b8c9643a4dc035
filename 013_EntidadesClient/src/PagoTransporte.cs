/*
 * Client-side record for transport payment lines, used only to send data. Single lines go through
 * Agregar, groups of lines for one codpago go through AgregarLote, and ModificaPago reassigns
 * lines from one payment code to another. Each call goes to ServiceLocator.PagoTransporte, in a
 * blocking form that waits on the task and an Async form that awaits it. BuildDto copies the
 * instance's fields into the DTO that Agregar and the lot calls send.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class PagoTransporte
    {
        public int codigo { get; set; }
        public int codpago { get; set; }
        public int codempresa { get; set; }

        /// <summary>
        /// String fields start as empty strings but can be set to null. BuildDto passes them on
        /// unchanged, without coalescing.
        /// </summary>
        public string factura { get; set; } = "";
        public int numContainer { get; set; }

        public double total { get; set; }
        public double total1 { get; set; }
        public double total2 { get; set; }
        public double total3 { get; set; }
        public double total8 { get; set; }

        public double totalContainer { get; set; }
        public double container { get; set; }

        public double combustible { get; set; }
        public double otroDescuento { get; set; }
        public double descuentoTotal { get; set; }
        public double mensualidad { get; set; }

        public string mes { get; set; } = "";
        public string semana { get; set; } = "";
        public string observacion { get; set; } = "";

        public PagoTransporte() { }

        public void Agregar()
        {
            ServiceLocator.PagoTransporte.Agregar(BuildDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Wraps all items in one lot DTO and makes a single GuardarAtomico call, so the whole list
        /// goes in one request. The lot's codpago and codempresa travel beside the items and are
        /// not written into them; each item keeps its own values from BuildDto. A null list sends a
        /// lot with an empty Items list.
        /// </summary>
        public static void AgregarLote(int codpago, int codempresa, List<PagoTransporte> items)
        {
            var input = new PagoTransporteLoteInputDto
            {
                codpago = codpago,
                codempresa = codempresa,
                Items = new List<PagoTransporteDto>()
            };

            if (items != null)
                foreach (var item in items)
                    input.Items.Add(item.BuildDto());

            ServiceLocator.PagoTransporte.GuardarAtomico(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Uses only its arguments and none of this instance's fields, so any PagoTransporte
        /// instance can make the call.
        /// </summary>
        public void ModificaPago(int codpag, int codempresa, int codpagoNuevo)
        {
            ServiceLocator.PagoTransporte.ModificaPago(new PagoTransporteModificaPagoInputDto
            {
                codpag = codpag,
                codempresa = codempresa,
                codpagoNuevo = codpagoNuevo
            }).GetAwaiter().GetResult();
        }

        public async Task AgregarAsync()
        {
            await ServiceLocator.PagoTransporte.Agregar(BuildDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the lot the same way as AgregarLote; a change to one must be copied to the other.
        /// </summary>
        public static async Task AgregarLoteAsync(int codpago, int codempresa, List<PagoTransporte> items)
        {
            var input = new PagoTransporteLoteInputDto
            {
                codpago = codpago,
                codempresa = codempresa,
                Items = new List<PagoTransporteDto>()
            };

            if (items != null)
                foreach (var item in items)
                    input.Items.Add(item.BuildDto());

            await ServiceLocator.PagoTransporte.GuardarAtomico(input).ConfigureAwait(false);
        }

        public async Task ModificaPagoAsync(int codpag, int codempresa, int codpagoNuevo)
        {
            await ServiceLocator.PagoTransporte.ModificaPago(new PagoTransporteModificaPagoInputDto
            {
                codpag = codpag,
                codempresa = codempresa,
                codpagoNuevo = codpagoNuevo
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Delegates straight to ModificaPago with the same arguments, so it behaves exactly like
        /// that call.
        /// </summary>
        public void ModificaPagoConTransaccion(int codpag, int codempresa, int codpagoNuevo)
        {
            ModificaPago(codpag, codempresa, codpagoNuevo);
        }

        /// <summary>
        /// descuentoTotal is copied as the caller set it; nothing here derives it from combustible
        /// or otroDescuento.
        /// </summary>
        private PagoTransporteDto BuildDto() => new PagoTransporteDto
        {
            codigo = codigo,
            codempresa = codempresa,
            codpago = codpago,

            factura = factura,
            total = total,
            total1 = total1,
            total2 = total2,
            total3 = total3,
            total8 = total8,

            numContainer = numContainer,
            totalContainer = totalContainer,

            combustible = combustible,
            otroDescuento = otroDescuento,
            mensualidad = mensualidad,
            descuentoTotal = descuentoTotal,

            mes = mes,
            semana = semana,
            observacion = observacion
        };
    }
}
