namespace RM.Cst.BoletoSimples
{
  partial class CstParBoletoSimplesForm
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.cAMBIENTE = new RM.Lib.WinForms.RMSRadioGroup();
      this.cstParamBoletoSimples1 = new RM.Cst.BoletoSimples.CstParamBoletoSimples();
      this.cTOKEN = new RM.Lib.WinForms.RMSTextBox();
      this.cURL = new RM.Lib.WinForms.RMSTextBox();
      this.cSTATUSINTEGRACAO = new RM.Lib.WinForms.RMSComboBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.cIDFORMAPAGTO = new RM.Lib.WinForms.RMSLookup();
      this.cCODCXA = new RM.Lib.WinForms.RMSLookup();
      this.cUSACXABOLETO = new RM.Lib.WinForms.RMSCheckBox();
      ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
      this.tabControl.SuspendLayout();
      this.panelClient.SuspendLayout();
      this.pageMain.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cstParamBoletoSimples1)).BeginInit();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // tabControl
      // 
      this.tabControl.Size = new System.Drawing.Size(569, 353);
      // 
      // panelClient
      // 
      this.panelClient.Size = new System.Drawing.Size(579, 358);
      // 
      // pageMain
      // 
      this.pageMain.Controls.Add(this.groupBox1);
      this.pageMain.Controls.Add(this.cSTATUSINTEGRACAO);
      this.pageMain.Controls.Add(this.cURL);
      this.pageMain.Controls.Add(this.cTOKEN);
      this.pageMain.Controls.Add(this.cAMBIENTE);
      this.pageMain.Size = new System.Drawing.Size(561, 327);
      this.pageMain.Text = "Gerais";
      // 
      // toolBar
      // 
      // 
      // toolBar.CustomToolBar
      // 
      this.toolBar.CustomToolBar.AccessibleDescription = "Barra de ferramentas customizada.";
      this.toolBar.CustomToolBar.AccessibleName = "customToolBar";
      this.toolBar.CustomToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
      this.toolBar.CustomToolBar.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.toolBar.CustomToolBar.DropDownArrows = true;
      this.toolBar.CustomToolBar.Font = new System.Drawing.Font("Tahoma", 9.75F);
      this.toolBar.CustomToolBar.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.toolBar.CustomToolBar.Location = new System.Drawing.Point(0, 28);
      this.toolBar.CustomToolBar.Name = "customToolBar";
      this.toolBar.CustomToolBar.ShowToolTips = true;
      this.toolBar.CustomToolBar.Size = new System.Drawing.Size(742, 28);
      this.toolBar.CustomToolBar.TabIndex = 1;
      this.toolBar.CustomToolBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
      this.toolBar.CustomToolBar.Visible = false;
      this.toolBar.CustomToolBar.Wrappable = false;
      this.toolBar.Size = new System.Drawing.Size(579, 32);
      // 
      // bindingSource
      // 
      this.bindingSource.DataMember = "ZPARAMBOLETOSIMPLES";
      this.bindingSource.DataSource = this.cstParamBoletoSimples1;
      this.bindingSource.AfterRead += new System.EventHandler(this.bindingSource_AfterRead);
      // 
      // cAMBIENTE
      // 
      this.cAMBIENTE.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource, "AMBIENTE", true));
      this.cAMBIENTE.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
      this.cAMBIENTE.Items.AddRange(new object[] {
            "SandBox",
            "Produção",
            "Outros"});
      this.cAMBIENTE.Location = new System.Drawing.Point(10, 55);
      this.cAMBIENTE.Name = "cAMBIENTE";
      this.cAMBIENTE.Size = new System.Drawing.Size(131, 76);
      this.cAMBIENTE.TabIndex = 1;
      this.cAMBIENTE.TabStop = false;
      this.cAMBIENTE.Text = "Ambiente";
      this.cAMBIENTE.Values.AddRange(new object[] {
            "0",
            "1",
            "2"});
      this.cAMBIENTE.ValueChanged += new System.EventHandler(this.cAMBIENTE_ValueChanged);
      // 
      // cstParamBoletoSimples1
      // 
      this.cstParamBoletoSimples1.DataSetName = "CstParamBoletoSimples";
      this.cstParamBoletoSimples1.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
      // 
      // cTOKEN
      // 
      this.cTOKEN.Chriptography = false;
      this.cTOKEN.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "TOKEN", true));
      this.cTOKEN.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      this.cTOKEN.ForeColor = System.Drawing.SystemColors.ControlText;
      this.cTOKEN.Label.Caption = "Token de Acesso";
      this.cTOKEN.Label.Width = 94;
      this.cTOKEN.Location = new System.Drawing.Point(10, 156);
      this.cTOKEN.MaxLength = 100;
      this.cTOKEN.Name = "cTOKEN";
      this.cTOKEN.Size = new System.Drawing.Size(451, 20);
      this.cTOKEN.TabIndex = 3;
      // 
      // cURL
      // 
      this.cURL.Chriptography = false;
      this.cURL.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "URL", true));
      this.cURL.Enabled = false;
      this.cURL.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      this.cURL.ForeColor = System.Drawing.SystemColors.ControlText;
      this.cURL.FormatFromMetaData = false;
      this.cURL.Label.Caption = "Endpoint";
      this.cURL.Label.Width = 52;
      this.cURL.Location = new System.Drawing.Point(149, 110);
      this.cURL.MaxLength = 100;
      this.cURL.Name = "cURL";
      this.cURL.Size = new System.Drawing.Size(312, 20);
      this.cURL.TabIndex = 2;
      // 
      // cSTATUSINTEGRACAO
      // 
      this.cSTATUSINTEGRACAO.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this.bindingSource, "STATUSINTEGRACAO", true));
      this.cSTATUSINTEGRACAO.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cSTATUSINTEGRACAO.Items.AddRange(new object[] {
            "Ativo",
            "Inativo"});
      this.cSTATUSINTEGRACAO.Label.Caption = "Status Integração";
      this.cSTATUSINTEGRACAO.Label.Width = 94;
      this.cSTATUSINTEGRACAO.Location = new System.Drawing.Point(10, 26);
      this.cSTATUSINTEGRACAO.Name = "cSTATUSINTEGRACAO";
      this.cSTATUSINTEGRACAO.Size = new System.Drawing.Size(131, 21);
      this.cSTATUSINTEGRACAO.TabIndex = 0;
      this.cSTATUSINTEGRACAO.Values.AddRange(new object[] {
            "1",
            "0"});
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.cIDFORMAPAGTO);
      this.groupBox1.Controls.Add(this.cCODCXA);
      this.groupBox1.Controls.Add(this.cUSACXABOLETO);
      this.groupBox1.Location = new System.Drawing.Point(10, 183);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(451, 141);
      this.groupBox1.TabIndex = 6;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Baixa";
      // 
      // cIDFORMAPAGTO
      // 
      this.cIDFORMAPAGTO.AccessibleName = "RMSLookupBase";
      this.cIDFORMAPAGTO.Action = "MovFormaPagtoAction";
      this.cIDFORMAPAGTO.Active = true;
      this.cIDFORMAPAGTO.AutoCompleteCodeFilterMinChars = 2;
      this.cIDFORMAPAGTO.AutoCompleteFilterMinChars = 3;
      this.cIDFORMAPAGTO.AutoLoadView = true;
      this.cIDFORMAPAGTO.BindingSource = this.bindingSource;
      this.cIDFORMAPAGTO.DataField = "CODFORMAPAGTO";
      this.cIDFORMAPAGTO.DataTable = null;
      this.cIDFORMAPAGTO.FilterEx = null;
      this.cIDFORMAPAGTO.KeyFields = "CODCOLIGADA;IDFORMAPAGTO";
      this.cIDFORMAPAGTO.Label.Caption = "Meio de Pagamento";
      this.cIDFORMAPAGTO.Label.Width = 105;
      this.cIDFORMAPAGTO.Location = new System.Drawing.Point(7, 108);
      this.cIDFORMAPAGTO.LookupField = "DESCFORMAPAGTO";
      this.cIDFORMAPAGTO.LookupKeyFields = "CODCOLIGADA;IDFORMAPAGTO";
      this.cIDFORMAPAGTO.LookupResultFields = "DESCFORMAPAGTO;CODFORMAPAGTO";
      this.cIDFORMAPAGTO.LookupSearchField = null;
      this.cIDFORMAPAGTO.Name = "cIDFORMAPAGTO";
      this.cIDFORMAPAGTO.Size = new System.Drawing.Size(351, 21);
      this.cIDFORMAPAGTO.TabIndex = 4;
      this.cIDFORMAPAGTO.UseDataField = true;
      // 
      // cCODCXA
      // 
      this.cCODCXA.AccessibleName = "RMSLookupBase";
      this.cCODCXA.Action = "FinCxaAction";
      this.cCODCXA.Active = true;
      this.cCODCXA.AutoCompleteCodeFilterMinChars = 2;
      this.cCODCXA.AutoCompleteFilterMinChars = 3;
      this.cCODCXA.AutoLoadView = true;
      this.cCODCXA.BindingSource = this.bindingSource;
      this.cCODCXA.DataTable = null;
      this.cCODCXA.FilterEx = null;
      this.cCODCXA.KeyFields = "CODCOLCXA;CODCXA";
      this.cCODCXA.Label.Caption = "Conta Caixa";
      this.cCODCXA.Label.Width = 67;
      this.cCODCXA.Location = new System.Drawing.Point(7, 64);
      this.cCODCXA.LookupField = "DESCRICAO";
      this.cCODCXA.LookupKeyFields = "CODCOLIGADA;CODCXA";
      this.cCODCXA.LookupResultFields = "DESCRICAO";
      this.cCODCXA.LookupSearchField = null;
      this.cCODCXA.MaxLength = 32767;
      this.cCODCXA.Name = "cCODCXA";
      this.cCODCXA.Size = new System.Drawing.Size(351, 21);
      this.cCODCXA.TabIndex = 2;
      // 
      // cUSACXABOLETO
      // 
      this.cUSACXABOLETO.AutoSize = true;
      this.cUSACXABOLETO.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.bindingSource, "USACXABOLETO", true));
      this.cUSACXABOLETO.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      this.cUSACXABOLETO.Location = new System.Drawing.Point(7, 24);
      this.cUSACXABOLETO.Name = "cUSACXABOLETO";
      this.cUSACXABOLETO.Size = new System.Drawing.Size(265, 17);
      this.cUSACXABOLETO.TabIndex = 0;
      this.cUSACXABOLETO.Text = "Usa Conta Caixa associada ao convênio do boleto";
      this.cUSACXABOLETO.Value = "0";
      this.cUSACXABOLETO.ValueChecked = "1";
      this.cUSACXABOLETO.ValueUnchecked = "0";
      this.cUSACXABOLETO.CheckedChanged += new System.EventHandler(this.cUSACXABOLETO_CheckedChanged);
      this.cUSACXABOLETO.CheckStateChanged += new System.EventHandler(this.cUSACXABOLETO_CheckStateChanged);
      // 
      // CstParBoletoSimplesForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(579, 427);
      this.Name = "CstParBoletoSimplesForm";
      this.Text = "Parâmetros Boleto Simples";
      this.Load += new System.EventHandler(this.CstParBoletoSimplesForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
      this.tabControl.ResumeLayout(false);
      this.panelClient.ResumeLayout(false);
      this.pageMain.ResumeLayout(false);
      this.pageMain.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cstParamBoletoSimples1)).EndInit();
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
    private RM.Lib.WinForms.RMSRadioGroup cAMBIENTE;
    private CstParamBoletoSimples cstParamBoletoSimples1;
    private RM.Lib.WinForms.RMSTextBox cURL;
    private RM.Lib.WinForms.RMSTextBox cTOKEN;
    private RM.Lib.WinForms.RMSComboBox cSTATUSINTEGRACAO;
    private System.Windows.Forms.GroupBox groupBox1;
    private RM.Lib.WinForms.RMSLookup cIDFORMAPAGTO;
    private RM.Lib.WinForms.RMSLookup cCODCXA;
    private RM.Lib.WinForms.RMSCheckBox cUSACXABOLETO;
  }
}
