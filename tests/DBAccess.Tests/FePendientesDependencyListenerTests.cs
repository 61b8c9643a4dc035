using System;
using Xunit;

namespace DBAccess.Tests
{
    // Oyente de FePendientes con la base inalcanzable: Start falla y no queda arrancado.
    public class FePendientesDependencyListenerTests
    {
        [Fact]
        public void StartQueFallaNoDejaElOyenteArrancado()
        {
            using (var oyente = new FePendientesDependencyListener("Data Source=127.0.0.1,1;Initial Catalog=Contable;Integrated Security=false;User ID=sa;Password=x;Connect Timeout=2", 1))
            {
                Assert.ThrowsAny<Exception>(() => oyente.Start());
                // Un segundo Start vuelve a intentar la suscripción, no devuelve como si estuviera arrancado.
                Assert.ThrowsAny<Exception>(() => oyente.Start());
            }
        }
    }
}
