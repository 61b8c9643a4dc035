/*
 * Search row for a delivery: number, nullable issue date, description, client code and name, and a
 * double total.
 */
using System;

namespace Entidades.Contracts.Dtos
{
	public class EntregaCriterioDto
	{
		public int codentrega { get; set; }
		public DateTime? fecemis { get; set; }
		public string descripcion { get; set; }
		public string codcliente { get; set; }
		public double total { get; set; }
		public string nombrecliente { get; set; }
	}
}
