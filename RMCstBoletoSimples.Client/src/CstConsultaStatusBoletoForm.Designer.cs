namespace RM.Cst.BoletoSimples
{
  partial class CstConsultaStatusBoletoForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Construtor da Classe.
    /// </summary>
    public CstConsultaStatusBoletoForm() : base()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      ((System.ComponentModel.ISupportInitialize)(this.tbcWizard)).BeginInit();
      this.tbcWizard.SuspendLayout();
      this.tabStep0.SuspendLayout();
      this.tabStep1.SuspendLayout();
      this.tabStepN.SuspendLayout();
      this.pnlStepN.SuspendLayout();
      this.pnlStep0.SuspendLayout();
      this.pnlButtons.SuspendLayout();
      this.pnlWizard.SuspendLayout();
      this.SuspendLayout();
      // 
      // CstConsultaStatusBoletoForm
      // 
      this.pnlTop1.StepMsg1 = "";
      this.pnlTop1.StepMsg2 = "Este o processo consulta os eventos ocorridos nos boletos do Boleto Simples e efet" +
          "ua a atualização dos boletos sincronizados no RM.";
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(601, 433);
      this.Name = "CstConsultaStatusBoletoForm";
      this.Text = "CstConsultaStatusBoletoForm";
      ((System.ComponentModel.ISupportInitialize)(this.tbcWizard)).EndInit();
      this.tbcWizard.ResumeLayout(false);
      this.tabStep0.ResumeLayout(false);
      this.tabStep1.ResumeLayout(false);
      this.tabStepN.ResumeLayout(false);
      this.pnlStepN.ResumeLayout(false);
      this.pnlStep0.ResumeLayout(false);
      this.pnlButtons.ResumeLayout(false);
      this.pnlWizard.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
