/*
 * Holds the properties of one DetalleEjercicio record plus the active ejercicio, mes and año, and
 * offers blocking versions of the service calls. Each method calls ServiceLocator.DetalleEjercicio
 * and waits with GetAwaiter().GetResult(), which rethrows the task's own exception rather than an
 * AggregateException. The lookup constructors chain to the parameterless one, so every property
 * starts at zero or empty before any service result is copied in. ToDto is the single mapping back
 * to the wire type, used by Agregar and AgregarAsync.
 */
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public partial class DetalleEjercicio
    {
        public int registro { get; set; }
        public int mes { get; set; }
        public int año { get; set; }
        public int numerocomprobante { get; set; }
        public string status { get; set; }
        public string indicador { get; set; }
        public int ejercicio { get; set; }
        public int codempresa { get; set; }
        public int ejercicioactivo { get; set; }
        public int mesactivo { get; set; }
        public int añoactivo { get; set; }

        /// <summary>
        /// Sets every property explicitly, so status and indicador start as empty strings rather
        /// than null.
        /// </summary>
        public DetalleEjercicio()
        {
            registro = 0;
            mes = 0;
            año = 0;
            numerocomprobante = 0;
            status = "";
            indicador = "";
            ejercicio = 0;
            codempresa = 0;
            ejercicioactivo = 0;
            mesactivo = 0;
            añoactivo = 0;
        }
        /// <summary>
        /// Fills only the three active properties; the record properties keep the defaults from
        /// this(). If the service returns null, all eleven properties stay at zero or empty.
        /// </summary>
        public DetalleEjercicio(int codempresa) : this()
        {
            var act = ServiceLocator.DetalleEjercicio.ObtenerActivo(codempresa).GetAwaiter().GetResult();
            if (act is not null)
            {
                ejercicioactivo = act.ejercicio;
                mesactivo = act.mes;
                añoactivo = act.anio;
            }
        }

        public DetalleEjercicio(int registro, int ejercicio, int codempresa) : this()
        {
            var d = ServiceLocator.DetalleEjercicio.Top1(registro, ejercicio, codempresa).GetAwaiter().GetResult();
            if (d is not null)
            {
                // As in CreateAsync, the key fields come from the arguments and are set only when
                // a row was found.
                this.registro = registro;
                this.ejercicio = ejercicio;
                this.codempresa = codempresa;
                this.mes = d.mes;
                this.año = d.anio;
                this.numerocomprobante = d.numerocomprobante;
                this.status = d.status ?? "";
                this.indicador = d.indicador ?? "";
            }
        }
        /// <summary>
        /// Builds the same six-column table as ObtenerTodosAsync, with the same positional
        /// Rows.Add, so both must change together.
        /// </summary>
        public System.Data.DataTable ObtenerTodos(int ejercicio, int codempresa)
        {
            var list = ServiceLocator.DetalleEjercicio.ObtenerTodos(ejercicio, codempresa).GetAwaiter().GetResult();
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("mes", typeof(int));
            dt.Columns.AddDedup("año", typeof(int));
            dt.Columns.AddDedup("numerocomprobante", typeof(int));
            dt.Columns.AddDedup("status", typeof(string));
            dt.Columns.AddDedup("indicador", typeof(string));
            foreach (var d in list)
                dt.Rows.Add(d.registro, d.mes, d.anio, d.numerocomprobante, d.status ?? "", d.indicador ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public bool ExisteReg2(int mes, int año, int ejercicio, int codempresa)
        {
            return ServiceLocator.DetalleEjercicio.ExisteReg2(mes, año, ejercicio, codempresa).GetAwaiter().GetResult();
        }

        public bool EsActivo(int mes, int año, int ejercicio, int codempresa)
        {
            return ServiceLocator.DetalleEjercicio.EsActivo(mes, año, ejercicio, codempresa).GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            ServiceLocator.DetalleEjercicio.Agregar(ToDto()).GetAwaiter().GetResult();
        }
        public void Eliminar(int ejercicio, int codempresa)
        {
            ServiceLocator.DetalleEjercicio.Eliminar(ejercicio, codempresa).GetAwaiter().GetResult();
        }
        public void ActualizaEjercicio(int codempresa)
        {
            ServiceLocator.DetalleEjercicio.ActualizaEjercicio(codempresa).GetAwaiter().GetResult();
        }
        public void PromediodeVenta(int mes, int año, int codempresa)
        {
            ServiceLocator.DetalleEjercicio.PromediodeVenta(mes, año, codempresa).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Maps año to the DTO's anio and replaces a null status or indicador with an empty string.
        /// ejercicioactivo, mesactivo and añoactivo are not part of the DTO and are never sent.
        /// </summary>
        private Entidades.Contracts.Dtos.DetalleEjercicioDto ToDto()
        {
            return new Entidades.Contracts.Dtos.DetalleEjercicioDto
            {
                registro = this.registro,
                mes = this.mes,
                anio = this.año,
                numerocomprobante = this.numerocomprobante,
                status = this.status ?? "",
                indicador = this.indicador ?? "",
                ejercicio = this.ejercicio,
                codempresa = this.codempresa
            };
        }
    }
}
