using RM.Lib.WinForms;

namespace RM.Cst.BoletoSimples
{
  public partial class CstConsultaStatusBoletoForm : RMSFormParamsProc
  {
  }
}
