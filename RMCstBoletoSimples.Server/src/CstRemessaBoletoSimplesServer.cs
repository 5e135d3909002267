/*
 * Runs as an RM server process that sends the selected boletos to the Boleto Simples API.
 * DoExecute checks the integration parameters and then calls SincronizarBoleto, which loads each
 * selected boleto together with its customer and carteira data. Each eligible row goes to
 * RequestBoleto, which posts it, and ValidaRetorno then either records the returned transaction
 * and marks the boleto as sent, or throws the API's error messages. A failure on one boleto
 * becomes a warning and does not stop the rest, and any warning turns the final status into
 * Warning.
 */
using RM.Fin.Lib;
using RM.Lib;
using RM.Lib.Data;
using RM.Lib.Server;
using System;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Text;

namespace RM.Cst.BoletoSimples
{
  [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
  [RMSServerInfo(typeof(Properties.Resources), "SCstCaptionRemessaBoletoSimplesServer", "F")]
  public class CstRemessaBoletoSimplesServer : RMSProcess
  {
    /// <summary>
    /// A single REST client reused for every boleto posted during one execution.
    /// </summary>
    private CstRest rest = new CstRest();
    /// <summary>
    /// Set from Params.CodUsuario at the start of SincronizarBoleto and read by ValidaRetorno for
    /// the audit columns, so it must be assigned before any request is made.
    /// </summary>
    private string _codUsuario;
    /// <summary>
    /// The same name is used to open, write and close the server log, so all three calls must
    /// match.
    /// </summary>
    string LogName = "Remessa Boleto Simples";

    protected override void DoReadParams(out RMSParamsProc paramsProc, object ownerData)
    {
      //Desabilitando a exibição na tela de parâmetros
      paramsProc = new RMSParamsProc();
    }

    protected override void DoExecute(RMSParamsProc Params)
    {
      // The log is opened before the try block, so the finally block always has an open log to
      // close.
      ServerLog.Open(LogName);
      FinProcessLog log = new FinProcessLog();
      try
      {
        CstParametros parametros = new CstParametros();
        // Only a Status of 1 runs the sync; any other value ends with Error without touching any
        // boleto.
        if (parametros.Status == 1)
        {
          SincronizarBoleto(Params, log);
          // Only warnings affect the result; information entries for synced boletos still count as
          // success.
          if (log.WarningCount > 0)
          {
            Status = RMSProcessStatus.Warning;
            StatusMessage = "O processo foi concluído com ressalvas.";
          }
          else
          {
            Status = RMSProcessStatus.Success;
            StatusMessage = "O processo foi concluído com sucesso.";
          }

          ServerLog.Write(LogName, log.LogToMemo());
        }
        else
        {
          Status = RMSProcessStatus.Error;
          StatusMessage = "Integração com Boleto Simples está inativa.";
        }
      }
      finally
      {
        ServerLog.Close(LogName);
      }
    }

    /// <summary>
    /// Sincronizar os boletos da lista
    /// </summary>
    private void SincronizarBoleto(RMSParamsProc Params, FinProcessLog log)
    {
      _codUsuario = Params.CodUsuario;
      StringBuilder where = new StringBuilder();
      // Each key holds the coligada at index 0 and IDBOLETO at index 1; two keys (1,10) and (1,11)
      // produce "(... = 1 AND ... = 10)" OR "(... = 1 AND ... = 11)".
      foreach (object[] pk in Params.PrimaryKeyList)
      {
        if (where.Length > 0)
          where.Append(" OR ");
        where.AppendLine(string.Format("(FBOLETO.CODCOLIGADA = {0} AND FBOLETO.IDBOLETO = {1})", RMSConvert.ToInt32(pk[0]), RMSConvert.ToInt32(pk[1])));
      }
      // The LEFT JOIN keeps boletos whose convênio has no ZCARTEIRABOLETOSIMPLES row, and the ID
      // check below reports them instead of dropping them silently.
      string sql = @"SELECT FBOLETO.*, FCFO.NOME, FCFO.CGCCFO, FCFO.RUA, FCFO.NUMERO, FCFO.BAIRRO, FCFO.CEP, FCFO.COMPLEMENTO, FCFO.CIDADE, FCFO.CODETD UF, FCFO.EMAIL, 
                            ZCARTEIRABOLETOSIMPLES.ID
                       FROM FBOLETO (NOLOCK)
                            JOIN FCFO (NOLOCK) ON FCFO.CODCOLIGADA = FBOLETO.CODCOLSACADO AND FCFO.CODCFO = FBOLETO.SACADO
                            LEFT JOIN ZCARTEIRABOLETOSIMPLES (NOLOCK) ON ZCARTEIRABOLETOSIMPLES.CODCOLIGADA = FBOLETO.CODCOLIGADA AND ZCARTEIRABOLETOSIMPLES.IDCONVENIO = FBOLETO.IDCONVENIO
                      WHERE STATUS IN (0, 4) AND ({0})";
      using (DataTable table = DBS.QuerySelect("", string.Format(sql, where.ToString())))
      {
        foreach (DataRow row in table.Rows)
        {
          // Checks run in order: the carteira must exist, CNABSTATUS must be 0, and only then is
          // the API called.
          if (RMSConvert.ToInt32(row["ID"])==0)
            log.AddWarning(string.Format("Convênio do boleto {0}-{1} não foi sincronizado.", row["CODCOLIGADA"], row["IDBOLETO"]));
          else if (RMSConvert.ToInt32(row["CNABSTATUS"]) != 0)
            log.AddWarning(string.Format("O boleto {0}-{1} está com status remessa diferente de 'Não Remetido'.", row["CODCOLIGADA"], row["IDBOLETO"]));
          else
          {
            // The catch also receives the exception thrown by ValidaRetorno, so API errors are
            // logged per boleto.
            try
            {
              RequestBoleto(row);
              log.AddInformation(string.Format("O boleto {0}-{1} foi sincronizado com sucesso.", row["CODCOLIGADA"], row["IDBOLETO"]));
            }
            catch (Exception ex)
            {
              log.AddWarning(string.Format("Erro na sincronização do boleto {0}-{1}: {2}", row["CODCOLIGADA"], row["IDBOLETO"], ex.Message));
            }
          }
        }
      }
    }

    /// <summary>
    /// Solicita a emissão do boleto e recebe a resposta da API
    /// </summary>
    private void RequestBoleto(DataRow row)
    {
      BankBillet bankBillet = new BankBillet();
      // Fills a single row in the first table of BankBillet, mapping RM boleto and customer
      // columns to API field names.
      DataRow rowEnvio = bankBillet.Tables[0].NewRow();
      rowEnvio["bank_billet_account_id"] = row["ID"];
      rowEnvio["amount"] = row["VALOR"];
      rowEnvio["expire_at"] = row["VENCIMENTO"];
      rowEnvio["description"] = "TESTE";
      rowEnvio["customer_person_name"] = row["NOME"];
      rowEnvio["customer_cnpj_cpf"] = row["CGCCFO"];
      rowEnvio["customer_zipcode"] = row["CEP"];
      rowEnvio["customer_email"] = row["EMAIL"];
      rowEnvio["customer_address"] = row["RUA"];
      rowEnvio["customer_city_name"] = row["CIDADE"];
      rowEnvio["customer_state"] = row["UF"];
      rowEnvio["customer_neighborhood"] = row["BAIRRO"];
      bankBillet.Tables[0].Rows.Add(rowEnvio);

      // The response DataSet is passed on unchanged for ValidaRetorno to inspect.
      DataSet dsRetorno = rest.RequestJson(bankBillet, "POST", CstConst.API_BANK_BILLET);
      ValidaRetorno(row, dsRetorno);
    }

    /// <summary>
    /// Verifica se houve sucesso ou erro na integração do boleto
    /// </summary>
    private void ValidaRetorno(DataRow row, DataSet dsRetorno)
    {
      //Se o boleto foi emitido com sucesso, então vai salvar os dados da transação para obter o link do boleto
      if (dsRetorno.Tables.Contains("TRANSACAO"))
      {
        //grava a transação no banco para poder obter o link do boleto
        string query = @"INSERT INTO ZBOLETOSIMPLES (CODCOLIGADA,IDBOLETO,ID,RECCREATEDBY,RECCREATEDON,RECMODIFIEDBY,RECMODIFIEDON)
                       VALUES (:P1,:P2,:P3,:CODUSUARIO,$DATE,:CODUSUARIO,$DATE)";
        // Stores the ID from the first TRANSACAO row against the boleto.
        DBS.QueryExec(query, row["CODCOLIGADA"], row["IDBOLETO"], dsRetorno.Tables["TRANSACAO"].Rows[0]["ID"], _codUsuario);

        //Atualiza o status do boleto para 'Remetido'
        query = @"UPDATE FBOLETO SET CNABSTATUS = 1, RECMODIFIEDBY = :CODUSUARIO_S, RECMODIFIEDON = $DATE
                 WHERE CODCOLIGADA = :CODCOLIGADA_N AND IDBOLETO = :IDBOLETO_N";
        // Setting CNABSTATUS to 1 makes a later run skip this boleto through the CNABSTATUS check.
        DBS.QueryExec(query, _codUsuario, row["CODCOLIGADA"], row["IDBOLETO"]);
      }


      // This check is separate from the TRANSACAO one; it builds one line per column of the first
      // error row and throws the joined text.
      if (dsRetorno.Tables.Contains("errors"))
      {
        StringBuilder mensagens = new StringBuilder();
        foreach (DataColumn column in dsRetorno.Tables["errors"].Columns)
          mensagens.AppendLine(string.Format("{0}: {1}", column.ColumnName, dsRetorno.Tables["errors"].Rows[0][column]));

        if (mensagens.Length > 0)
          RMSException.Throw(mensagens.ToString());
      }
    }

  }
}
