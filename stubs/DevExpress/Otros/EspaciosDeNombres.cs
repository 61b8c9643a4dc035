// Sustituto de los controles comerciales DevExpress WinForms: espacios de nombres que el código solo
// nombra en un using (no usa ningún tipo de ellos); cada uno declara un tipo interno para existir.
namespace DevExpress.XtraMap.Native { internal static class EspacioXtraMapNative { } }
namespace DevExpress.DataAccess.Native.Excel { internal static class EspacioDataAccessExcel { } }
namespace DevExpress.PivotGrid { internal static class EspacioPivotGrid { } }
namespace DevExpress.PivotGrid.DataSources { internal static class EspacioPivotGridDataSources { } }
namespace DevExpress.XtraPivotGrid { internal static class EspacioXtraPivotGrid { } }
namespace DevExpress.XtraPrinting { internal static class EspacioXtraPrinting { } }
