/*
 * Converts a list of DuiCboDto items into a DataTable with three string columns, Codigo, Nombre
 * and Estado, with one row per item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Dui
    {
        internal static DataTable MovBancoCatalogo_ToDataTable(List<DuiCboDto>? lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Estado", typeof(string));
            // A null list returns the columns with no rows, and null fields below become empty
            // strings.
            if (lista is not null)
            {
                foreach (var x in lista)
                    dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "", x.Estado ?? "");
            }
            return dt;
        }
    }
}
