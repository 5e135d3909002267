using System;
using System.Windows.Forms;
using RM.Lib;
using RM.Lib.WinForms;
using RM.Lib.Client;

namespace RM.Cst.BoletoSimples
{
  [HostClientEnabled]
  public partial class CstParBoletoSimplesForm : RMSFormEdit
  {
    /// <summary>
    /// Construtor
    /// </summary>
    public CstParBoletoSimplesForm()
    {
      InitializeComponent();
      base.Text = "Parâmetros Integração Boleto Simples";      
    }

    /// <summary>
    /// Controla habilitação do campo URL se Ambiente == Outros
    /// </summary>
    private void cAMBIENTE_ValueChanged(object sender, EventArgs e)
    {
      // Value 2 is the Outros option; only then can the endpoint be edited.
      this.cURL.Enabled = Convert.ToInt32(this.cAMBIENTE.Value) == 2;
    }

    /// <summary>
    /// Evento que esta disparado ao fim da leitura dos dados do Banco e Preenchimento do Objeto.
    /// </summary>
    private void bindingSource_AfterRead(object sender, EventArgs e)
    {
      // The same rule is reapplied once data is read, so the field matches the stored Ambiente.
      this.cURL.Enabled = Convert.ToInt32(this.cAMBIENTE.Value) == 2;  
    }

    private void cUSACXABOLETO_CheckedChanged(object sender, EventArgs e)
    {
      
    }

    /// <summary>
    /// Habilitar consulta de conta caixa caso cUSACXABOLETO is false
    /// </summary>
    private void cUSACXABOLETO_CheckStateChanged(object sender, EventArgs e)
    {
      // When checked, the account comes from the boleto's convênio, so the Conta Caixa lookup is
      // disabled and cleared to keep no value.
      this.cCODCXA.Enabled = !this.cUSACXABOLETO.Checked;
      if (this.cCODCXA.Enabled == false)
        this.cCODCXA.Clear();
    }

    /// <summary>
    /// Sobrescrita do Evento Load
    /// </summary>
    private void CstParBoletoSimplesForm_Load(object sender, EventArgs e)
    {
      base.Text = "Parâmetros Integração Boleto Simples";
    }

  }
}
