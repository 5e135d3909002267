using System;
using RM.Lib;
using RM.Lib.WinForms;
using RM.Lib.Client;
using System.Windows.Forms;
using System.Data.Common;
using System.Data.OleDb;

namespace RM.Cst.BoletoSimples
{
  [HostClientEnabled, ActionInfo(typeof(Properties.Resources), "SCstParBoletoSimplesAction", "F", 0)]
  public class CstParBoletoSimplesAction : RMSActionMasterView
  {
    /// <summary>
    /// Construtor
    /// </summary>
    public CstParBoletoSimplesAction()
    {
      //
      // Configurações padrões
      // 
      this.DataServerName = "CstParBoletoSimplesData";		    // Nome do Servidor de Dados
      this.FormName = "CstParBoletoSimplesForm";	        // Forma de Edição
      this.AllowInsert = false;
      this.AllowDelete = false;
      this.AllowEdit = true;
    }
    
    /// <summary>
    /// Aplica o filtro pela coligada do contexto.
    /// </summary>
    protected virtual void SetFilterColigada()
    {
      this.SetFilter("CODCOLIGADA = :1",
        new Object[] { RMSSession.Context.CodColigada });
    }

    /// <summary>
    /// Sobrescrita para inserir o registro de parametrização quando não existir.
    /// </summary>
    protected override void DoExecute()
    {
      // The parameter row for the context coligada is inserted before the base view opens, since
      // insert and delete are disabled on this action.
      ICstParmBoletoSimples server = RMSBroker.CreateServer<ICstParmBoletoSimples>("CstParBoletoSimplesData");
      server.InsertParamBoletoSimples(this.Context.CodColigada);
      // The coligada is passed on as the key of the record to open.
      base.DoExecute(new object[] { this.Context.CodColigada });
    }

  }
}
