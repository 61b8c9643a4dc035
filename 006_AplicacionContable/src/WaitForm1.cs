namespace AplicacionContable
{
    /// <summary>
    /// Ventana de espera de la aplicación (la muestra SplashScreenManager mientras el servicio de
    /// actualización contesta).
    /// </summary>
    public class WaitForm1 : DevExpress.XtraWaitForm.WaitForm
    {
    }
}
