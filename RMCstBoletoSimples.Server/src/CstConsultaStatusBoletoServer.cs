/*
 * Polls the billing API's event feed and applies paid and canceled events to local boletos.
 * DoExecute loads the integration parameters and stops with an error status when the integration
 * is inactive. Otherwise it runs ConsultarStatusBoleto and sets the outcome from the log's warning
 * count. For each event object, GetBoleto maps the remote id to a local company and boleto id held
 * in fields, which GetContaCaixa, BaixaBoleto and CancelaBoleto then read, so GetBoleto has to run
 * first for each object. A failure on one object is logged as a warning and processing goes on
 * with the next.
 */
using System;
using System.Data;
using System.Linq;
using System.ServiceModel;
using RM.Fin.Lan;
using RM.Fin.Lan.Boleto;
using RM.Fin.Lan.Boleto.Cancelamento;
using RM.Fin.Lib;
using RM.Lib;
using RM.Lib.Server;

namespace RM.Cst.BoletoSimples
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true), RMSServerInfo(typeof(Properties.Resources), "SCstCaptionConsultaStatusBoletoServer", "F")]
    public class CstConsultaStatusBoletoServer : RMSProcess
    {
        /// <summary>
        /// User code of the current run, copied from the process parameters in DoExecute and
        /// stamped on settlements and cancellations.
        /// </summary>
        private string _codUsuario;
        /// <summary>
        /// Created with the instance, and its constructor reads its own copy of the parameter
        /// table, separate from param.
        /// </summary>
        private CstRest rest = new CstRest();
        private string LogName = "Consulta Status Boleto Simples";
        private FinBoletoCancelamentoOwnerData ownerData = new FinBoletoCancelamentoOwnerData();
        /// <summary>
        /// Company code and boleto id of the boleto being processed. GetBoleto sets them, and the
        /// cash-account, settlement and cancellation steps and the log messages read them. They
        /// keep the last values found until the next successful lookup.
        /// </summary>
        private int codColigada = 0;
        private int idBoleto = 0;
        /// <summary>
        /// Loaded at the start of DoExecute; when UsaContaCxaBoleto is set, GetContaCaixa
        /// overwrites its cash-account fields for each boleto.
        /// </summary>
        private CstParametros param = null;
        private FinLanMod _service = null;
        /// <summary>
        /// Creates the financial module on first use and reuses it for every settlement and
        /// cancellation in the run.
        /// </summary>
        protected virtual FinLanMod service
        {
            get
            {
                if (_service == null)
                    _service = CreateModule<FinLanMod>();
                return _service;
            }
        }

        /// <summary>
        /// Builds an empty parameter object; nothing is read from ownerData.
        /// </summary>
        protected override void DoReadParams(out RMSParamsProc paramsProc, object ownerData)
        {
            paramsProc = new RMSParamsProc();
        }

        /// <summary>
        /// Opens the server log and processes events only when the parameters load Status 1. The
        /// finally block closes the log on every path, including exceptions from the event request,
        /// which are not caught here.
        /// </summary>
        protected override void DoExecute(RMSParamsProc Params)
        {
            ServerLog.Open(LogName);
            FinProcessLog log = new FinProcessLog();

            try
            {
                // Loaded per run, before the status check, from the first row of the parameter
                // table; with no row Status stays 0 and the run ends as inactive.
                param = new CstParametros();
                _codUsuario = Params.CodUsuario;

                if (param.Status == 1)
                {
                    ConsultarStatusBoleto(Params, log);

                    // Failures on single boletos are only logged as warnings, so any warning
                    // lowers the outcome to Warning rather than Error.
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

                    // The log is written only on the active path; the inactive case reports
                    // through StatusMessage alone.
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
        /// Fetches the event list with one GET and walks the tables inferred by the JSON-to-DataSet
        /// conversion: evento rows, their data rows, and the object rows under each data row,
        /// joined by the generated evento_id and data_id keys.
        /// </summary>
        private void ConsultarStatusBoleto(RMSParamsProc @params, FinProcessLog log)
        {
            DataSet dataSet = rest.RequestJson(null, "GET", CstConst.API_EVENTS);

            if (dataSet.Tables.Contains("evento"))
            {
                // Only canceled and paid events are kept. The object's own status is compared
                // again below, so an object whose status matches neither constant changes nothing.
                DataRow[] evtResults = dataSet.Tables["evento"].Select("code = 'bank_billet.canceled' or code = 'bank_billet.paid'");

                foreach (DataRow evtRow in evtResults)
                {
                    // The filter is built from the parent key value, e.g. an evento_id of 0 gives
                    // "evento_id = 0".
                    DataRow[] dataResults = dataSet.Tables["data"].Select(string.Format("evento_id = {0}", evtRow["evento_id"]));

                    foreach (DataRow dataRow in dataResults)
                    {
                        DataRow[] objResults = dataSet.Tables["object"].Select(string.Format("data_id = {0}", dataRow["data_id"]));

                        foreach (DataRow objRow in objResults)
                        {
                            // Per-object try block, so one failing boleto does not stop the
                            // remaining objects.
                            try
                            {
                                // Objects whose remote id has no mapping row are skipped without a
                                // log entry.
                                if (GetBoleto(RMSConvert.ToInt32(objRow["id"])))
                                {
                                    if (objRow["status"].ToString() == CstConst.status_boleto_pago)
                                    {
                                        // The cash account is resolved before the settlement,
                                        // which reads param.ContaCxa.
                                        GetContaCaixa();
                                        BaixaBoleto(objRow);
                                        log.AddInformation(string.Format("O boleto {0}-{1} foi atualizado com sucesso. Novo status: 'Baixado'.", codColigada, idBoleto));
                                    }
                                    else if (objRow["status"].ToString() == CstConst.status_boleto_cancelado)
                                    {
                                        CancelaBoleto(objRow);
                                        log.AddInformation(string.Format("O boleto {0}-{1} foi atualizado com sucesso. Novo status: 'Cancelado'.", codColigada, idBoleto));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // The ids in the message are those left by the last successful
                                // GetBoleto.
                                log.AddWarning(string.Format("Erro na atualização do boleto {0}-{1}: {2}", codColigada, idBoleto, ex.Message));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When UsaContaCxaBoleto is set, replaces the configured cash account with the one on the
        /// boleto's FCONVENIO row, reached through FBOLETO; the values stay in param for later
        /// boletos. If the join returns no row, Rows[0] throws and the caller logs a warning.
        /// </summary>
        private void GetContaCaixa()
        {
            if (param.UsaContaCxaBoleto)
            {
                string vSql = @"SELECT FCONVENIO.CODCOLCXA, FCONVENIO.CODCXA 
                       FROM FBOLETO (NOLOCK)
                            JOIN FCONVENIO (NOLOCK) ON FCONVENIO.CODCOLIGADA = FBOLETO.CODCOLIGADA AND FCONVENIO.IDCONVENIO = FBOLETO.IDCONVENIO
                       WHERE FBOLETO.CODCOLIGADA = :CODCOLIGADA_N AND FBOLETO.IDBOLETO = :IDBOLETO_N";

                using (DataTable dtConvenio = DBS.QuerySelect("", vSql, codColigada, idBoleto))
                {
                    param.CodColContaCxa = RMSConvert.ToInt32(dtConvenio.Rows[0]["CODCOLCXA"]);
                    param.ContaCxa = RMSConvert.ToString(dtConvenio.Rows[0]["CODCXA"]);
                }
            }
        }

        /// <summary>
        /// Settles the current boleto manually with one payment line: paid_at becomes the
        /// settlement date and paid_amount the value, paid to the configured cash account with the
        /// configured payment method. Prepare runs before Save on the same module instance.
        /// </summary>
        private void BaixaBoleto(DataRow row)
        {
            //Cría lista de parâmetros para baixa do boleto
            FinBoletoBaixaManualPar baixaManualPar = new FinBoletoBaixaManualPar();
            baixaManualPar.CodColigada = this.codColigada;
            baixaManualPar.IdBoleto = this.idBoleto;
            baixaManualPar.CodUsuario = this._codUsuario;
            baixaManualPar.DataBaixa = RMSConvert.ToDateTime(row["paid_at"]);
            baixaManualPar.DataSistema = DBS.ServerDate();
            baixaManualPar.CodMoeda = RMSCulture.GetSysCurrencySymbol();

            FinLanBaixaFormaPagtoPar formaPagtoPar = new FinLanBaixaFormaPagtoPar();
            formaPagtoPar.CodColigada = this.codColigada;
            // There is a single payment line, so its index is fixed at 1.
            formaPagtoPar.IdPagto = 1;
            formaPagtoPar.Valor = RMSConvert.ToDecimal(row["paid_amount"]);

            // Both parameter checks come before the prepare and save calls on the module.
            if (string.IsNullOrEmpty(param.ContaCxa))
            {
                RMSException.Throw("É necessário informar o parâmetro 'Conta Caixa', para integração com Boleto Simples.");
            }
            else
            {
                formaPagtoPar.CodColCxa = param.CodColContaCxa;
                formaPagtoPar.CodCxa = param.ContaCxa;
            }

            if(param.IdFormaPagto == null)
            {
                RMSException.Throw("É necessário informar o parâmetro 'Meio de Pagamento', para integração com Boleto Simples.");
            }
            else
            {
                formaPagtoPar.IdFormaPagto = RMSConvert.ToInt32(param.IdFormaPagto);
            }

            baixaManualPar.ListFormasPagamento.Add(formaPagtoPar);

            //Cria a lista de parâmetros com a array de parâmetros de baixa
            ObjectList<FinBoletoBaixaManualPar> BaixaManList = new ObjectList<FinBoletoBaixaManualPar>();
            BaixaManList.Add(baixaManualPar);

            //Executa a baixa automática do boleto
            service.Inclusao_Lan_BoletoBaixaManual_Prepare(BaixaManList);
            service.Inclusao_Lan_BoletoBaixaManual_Save();
        }
        /// <summary>
        /// Cancels the current boleto through one grouping entry inside one parameter object. The
        /// server date is read once and used both in the parameters and in the prepare call, and
        /// Prepare runs before Save.
        /// </summary>
        private void CancelaBoleto(DataRow row)
        {
            //Cria os parâmetros para cancelamento
            FinBoletoCancelamentoPar cancPar = new FinBoletoCancelamentoPar();
            cancPar.CodColigada = this.codColigada;
            cancPar.CodUsuario = this._codUsuario;
            cancPar.DataSistema = DBS.ServerDate();
            cancPar.BloquearCancelamentoBoletoEducacional = true;

            //Cria o agrupamento dos parâmetros, para colocar o mesmo na lista
            FinAgrupamentoCancelamentoPar agrupCancPar = new FinAgrupamentoCancelamentoPar();
            agrupCancPar.IdBoleto = this.idBoleto;
            agrupCancPar.CodColigada = this.codColigada;
            cancPar.ListaAgrupamento.Add(agrupCancPar);

            //Cria a lista de parâmetros com a array de parâmetros de cancelamento
            ObjectList<FinBoletoCancelamentoPar> cancList = new ObjectList<FinBoletoCancelamentoPar>();
            cancList.Add(cancPar);

            //Executa o cancelamento
            service.Cancelamento_Boleto_Prepare(cancList, ownerData, cancPar.DataSistema);
            service.Cancelamento_Boleto_Save();
        }

        /// <summary>
        /// Looks up the local company and boleto id for a remote boleto id in ZBOLETOSIMPLES. On a
        /// match it sets codColigada and idBoleto from the first row and returns true; with no
        /// match it returns false and leaves both fields as they were.
        /// </summary>
        private bool GetBoleto(int id)
        {
            bool resultado = false;

            //Consulta o boleto na tabela de relacionamento com o Boleto Simples pelo Id do boleto na plataforma
            using (DataTable dtBoleto = DBS.QuerySelect("", "SELECT CODCOLIGADA, IDBOLETO FROM ZBOLETOSIMPLES WHERE ID = :ID_N", id))
            {
                if (dtBoleto.Rows != null && dtBoleto.Rows.Count > 0)
                {
                    codColigada = RMSConvert.ToInt32(dtBoleto.Rows[0]["CODCOLIGADA"]);
                    idBoleto = RMSConvert.ToInt32(dtBoleto.Rows[0]["IDBOLETO"]);
                    resultado = true;
                }
            }

            return resultado;
        }
    }
}
