/*
 * Drives two dialogs that are shown non-modally so the test can edit their controls and press
 * their buttons. Message boxes raised on the way are closed by the timer in Ui.Correr and recorded
 * in ui.Dialogos. The first test checks that declared payment forms must add up to the purchase
 * total. The second checks that the incomplete-workday dialog returns what was entered.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using AplicacionContable;
using AplicacionContable.RecursosHumanos;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Entidades.Contracts.Dtos;
using Xunit;

namespace Bradaren.Tests
{
    public class DialogosTests
    {
        [Fact]
        public void Formas_de_pago_declaradas_devuelve_las_formas_y_rechaza_un_total_distinto()
        {
            Ui.Correr(ui =>
            {
                var catalogo = new DataTable();
                catalogo.Columns.Add("Codigo"); catalogo.Columns.Add("Nombre");
                catalogo.Rows.Add("01", "Sin utilizacion del sistema financiero");
                catalogo.Rows.Add("20", "Otros con utilizacion del sistema financiero");
                // The dialog receives a two-code catalog, no previously declared forms and a
                // purchase total of 100.
                var frm = new FrmCompraFormasPagoDeclaradas(catalogo, new List<CompraFormaPagoDeclaradaDto>(), 100m, true);
                frm.Show();
                var vista = (GridView)Ui.Todos(frm).OfType<GridControl>().Single().MainView;

                Ui.Boton(frm, "Agregar forma").PerformClick();
                vista.SetRowCellValue(0, "montoDeclarado", 60m);
                // A new row is prefilled with what is still undeclared: 100 minus the 60 in row 0
                // gives 40.
                Ui.Boton(frm, "Agregar forma").PerformClick();
                Assert.Equal(40m, frm.Formas[1].montoDeclarado);
                vista.SetRowCellValue(1, "montoDeclarado", 30m);
                vista.SetRowCellValue(1, "codigoSri", "01");
                // 60 + 30 = 90, not 100, so Aceptar must be refused and the mismatch message
                // recorded.
                Ui.Boton(frm, "Aceptar").PerformClick();
                Assert.NotEqual(DialogResult.OK, frm.DialogResult);
                Assert.Contains(ui.Dialogos, d => d.Contains("debe coincidir con el total de la compra"));

                vista.SetRowCellValue(1, "montoDeclarado", 40m);
                Ui.Boton(frm, "Aceptar").PerformClick();
                Assert.Equal(DialogResult.OK, frm.DialogResult);
                // Each form is encoded as code:amount:registro. Row 0's code was never set, so its
                // "20" comes from the dialog's default for a new row. Registro follows row order,
                // 1 then 2.
                Assert.Equal(new[] { "20:60:1", "01:40:2" }, frm.Formas.Select(f => f.codigoSri + ":" + f.montoDeclarado.ToString("0") + ":" + f.registro));
            });
        }

        [Fact]
        public void Incidencia_de_jornada_incompleta_devuelve_lo_ingresado()
        {
            Ui.Correr(ui =>
            {
                var frm = new FrmIncidenciaJornadaIncompleta("E001", "05/11/2025", "MATUTINO");
                frm.Show();
                // Index 1 of the combo is expected to map to PERMISO_AUTORIZADO.
                frm.Controls.OfType<ComboBoxEdit>().Single().SelectedIndex = 1;
                var minutos = frm.Controls.OfType<SpinEdit>().ToList();
                minutos[0].EditValue = 300m;
                minutos[1].EditValue = 180m;
                // The padded text must come back trimmed in Motivo.
                frm.Controls.OfType<MemoEdit>().Single().EditValue = "  Cita medica con certificado ";
                Ui.Boton(frm, "Confirmar").PerformClick();
                Assert.Equal(DialogResult.OK, frm.DialogResult);
                Assert.Equal("PERMISO_AUTORIZADO", frm.TipoIncidencia);
                Assert.Equal(300, frm.MinutosTrabajados);
                Assert.Equal(180, frm.MinutosNoTrabajados);
                Assert.Equal("Cita medica con certificado", frm.Motivo);
                // A complete entry must confirm without any message box.
                Assert.Empty(ui.Dialogos);
            });
        }
    }
}
