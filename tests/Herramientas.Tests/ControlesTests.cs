/*
 * Renders the Rect4 found on Form1 once for each TipoForma value and checks that the bitmap holds
 * both red and blue pixels. It also checks that an out-of-range TipoForma is refused with the
 * resource message, and that Rect3's designer attribute resolves to an instance of Rect4Designer.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using Microsoft.Samples.Windows.Forms.TaskPane.Design;
using Tipos;
using WindowsControlLibrary5;
using WindowsControlLibrary6;
using Xunit;

namespace Herramientas.Tests
{
    public class ControlesTests
    {
        [Fact]
        public void Rect4DeForm1_DibujaCadaTipoForma()
        {
            using var form = new Form1();
            // Single fails the test if Form1 holds no Rect4 or more than one.
            var rect = form.Controls.OfType<Rect4>().Single();
            rect.ColorRect = Color.Red;

            // Enum.GetValues yields every declared member, so a value added to TipoForma is drawn
            // here without changing the test.
            foreach (TipoForma tipo in Enum.GetValues(typeof(TipoForma)))
            {
                rect.bbbb = tipo;
                using var bmp = new Bitmap(rect.Width, rect.Height);
                rect.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));

                // Reads every pixel, column by column, as ARGB integers. The bitmap is new on each
                // pass, so each pass checks only the shape drawn for its own value.
                var pixeles = Enumerable.Range(0, bmp.Width).SelectMany(x => Enumerable.Range(0, bmp.Height).Select(y => bmp.GetPixel(x, y).ToArgb())).ToList();
                Assert.Contains(Color.Red.ToArgb(), pixeles);
                Assert.Contains(Color.Blue.ToArgb(), pixeles);
            }
        }

        [Fact]
        public void Rect4_TipoFormaFueraDeRango_UsaElMensajeDeRecursos()
        {
            // 7 lies outside the declared members, and the setter must throw rather than store it.
            var ex = Assert.Throws<ArgumentOutOfRangeException>(() => new Rect4().bbbb = (TipoForma)7);
            Assert.Contains("Valor no válido", ex.Message);
        }

        [Fact]
        public void Rect3_CreaSuDisenador()
        {
            // Como SecurityUtils.SecureCreateInstance de .NET Framework: solo constructores públicos
            // (el TypeDescriptor.CreateDesigner de Mono admite también los privados).
            var atributo = (DesignerAttribute)TypeDescriptor.GetAttributes(typeof(Rect3))[typeof(DesignerAttribute)];
            // Passing true makes Type.GetType throw when the designer name in the attribute does
            // not resolve, instead of returning null.
            using var disenador = (IDesigner)Activator.CreateInstance(Type.GetType(atributo.DesignerTypeName, true));
            Assert.IsType<Rect4Designer>(disenador);
        }
    }
}
