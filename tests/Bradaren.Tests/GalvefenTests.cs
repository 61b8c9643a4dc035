using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using AplicacionContable.Impuestos;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace Bradaren.Tests
{
    public class GalvefenTests
    {
        /// <summary>Cabeceras de retención por la API del ERP (api/atsretencioncab): se listan, se agregan y se eliminan.</summary>
        [Fact]
        public void Retenciones_galvefen_lista_agrega_y_elimina_una_cabecera()
        {
            Ui.Correr(ui =>
            {
                Assert.Equal(DialogResult.OK, Ui.Ingresar(Ui.Clave).DialogResult);
                var frm = new FrmGalvefenRetencionesCrud();
                frm.Show();
                // La grilla de cabeceras es la que se enlaza a una tabla; la de detalles, a una vista filtrada.
                var cab = (GridView)Ui.Todos(frm).OfType<GridControl>().Single(g => g.DataSource is DataTable).MainView;
                DataTable Tabla() => (DataTable)cab.GridControl.DataSource;
                string banco = "Banco " + Guid.NewGuid().ToString("N").Substring(0, 8);

                Ui.Boton(frm, "Nuevo").PerformClick();
                int fila = cab.FocusedRowHandle;
                cab.SetRowCellValue(fila, "idProv", "1790012345001");
                cab.SetRowCellValue(fila, "denoProv", banco);
                Ui.Boton(frm, "Guardar").PerformClick();
                Assert.Contains(ui.Dialogos, d => d.Contains("Cambios guardados correctamente."));

                // La lista recargada trae la cabecera nueva con el id que le dio el servidor.
                DataRow guardada = Tabla().Rows.Cast<DataRow>().Single(r => Convert.ToString(r["denoProv"]) == banco);
                Assert.True(Convert.ToInt32(guardada["IdCab"]) > 0);
                Assert.Equal(1, Convert.ToInt32(guardada["codempresa"]));

                cab.FocusedRowHandle = cab.GetRowHandle(Tabla().Rows.IndexOf(guardada));
                Ui.Boton(frm, "Eliminar").PerformClick();
                Assert.DoesNotContain(Tabla().Rows.Cast<DataRow>(), r => Convert.ToString(r["denoProv"]) == banco);
                Assert.Empty(ui.Excepciones);
                Assert.DoesNotContain(ui.DialogosAjenosASql(), d => d.Contains("Error"));
            });
        }
    }
}
