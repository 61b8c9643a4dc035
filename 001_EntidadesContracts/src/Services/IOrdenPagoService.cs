using Entidades.Contracts.Dtos;
using System;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IOrdenPagoService
    {
        Task<OrdenPagoDto> Top1(int codorden, int codempresa);
        Task<int> CantReg(int codempresa);
        Task<OrdenPagoTablaDto> ObtenerTodos(int codempresa);
        Task<OrdenPagoPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina);
        Task<OrdenPagoPaginadoResultDto> ObtenerTodosPaginadoBusqueda(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina);
        Task<OrdenPagoPosicionDto> ObtenerPosicion(int codorden, int codempresa, int registrospagina);
        Task<int> ObtenerNumero(int codempresa);
        Task<Boolean> ExisteReg(int codorden, int codempresa);
        Task<Boolean> ChequeUsado(int codorden, int nrocheque, string codcuentabancaria, int codempresa);
        Task Agregar(OrdenPagoAgregarInputDto input);
        Task Modificar(OrdenPagoModificarInputDto input);
        Task Eliminar(int codorden, int codempresa);
        Task<OrdenPagoAtomicoResultDto> AgregarOrdenPagoAtomicoAsync(OrdenPagoAtomicoInputDto input);

        // Anular: marca Anulado=1 y recalcula ordenes_de_pagos (ramas de origen preservadas).
        Task AnularOrdenPago(int codorden, int codempresa);

        // Activar: la inversa — Anulado=0 y conciliado=0 para reintentar.
        // Devuelve el estado real tras el recalculo (Pagado si ya saldo completa).
        Task<OrdenPagoActivarResultDto> ActivarOrdenPago(int codorden, int codempresa);

        // Pago por Caja: marca Pagado=1, no conciliado.
        Task PagarOrdenPago(int codorden, int codempresa);

        // Autoriza: Autoriza=1 + UsuarioAutoriza. Separado de AutorizarOrdenes() (masivo).
        Task AutorizarOrdenPago(int codorden, int codempresa, string usuarioAutoriza);

        // Revertir: Pagado=0 + PagadoPor=0, conservando fecha original. Usado por la rama MB.
        Task RevertirOrdenPago(int codorden, int codempresa);
    }
}
