/*
 * Pushes selected local bank covenants to the billing API as bank billet accounts. Sincroniza
 * reads the covenants in the process's primary key list with their bank, agency and account data
 * and any existing link in ZCARTEIRABOLETOSIMPLES. Unlinked covenants are created with POST and
 * linked ones updated with PUT. GetDataSet builds each request body, with the account type slug
 * derived by GetSlug from the bank code and wallet fields. ValidaRetorno records the returned
 * remote id or turns an errors table into an exception, and failures are logged per covenant as
 * warnings.
 */
using System;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Text;
using RM.Fin.Lib;
using RM.Lib;
using RM.Lib.Server;

namespace RM.Cst.BoletoSimples
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true), RMSServerInfo(typeof(Properties.Resources), "SCstCaptionSincronizaConvenioServer", "F")]
    public class CstSincronizaConvenioServer : RMSProcess
    {
        /// <summary>
        /// Created with the process, so its parameters are read when the instance is built, not per
        /// run.
        /// </summary>
        private CstRest rest = new CstRest();
        private string LogName = "Sincroniza Carteira Boleto Simples";
        private string _codUsuario;

        protected override void DoReadParams(out RMSParamsProc paramsProc, object ownerData)
        {
            paramsProc = new RMSParamsProc();
        }

        /// <summary>
        /// Runs only when the parameters load Status 1, sets Warning if any covenant failed, and
        /// closes the log in the finally block on every path.
        /// </summary>
        protected override void DoExecute(RMSParamsProc Params)
        {
            ServerLog.Open(LogName);
            FinProcessLog log = new FinProcessLog();

            try
            {
                CstParametros param = new CstParametros();

                if (param.Status == 1)
                {
                    Sincroniza(Params, log);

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

        public void Sincroniza(RMSParamsProc paramsProc, FinProcessLog log)
        {
            // Kept in a field because ValidaRetorno writes it into the link row's audit columns.
            _codUsuario = paramsProc.CodUsuario;

            StringBuilder sbWhere = new StringBuilder();
            // Each key is (CODCOLIGADA, IDCONVENIO), converted to integers and OR-combined; keys
            // (1,10) and (1,12) give (FCONVENIO.CODCOLIGADA = 1 AND FCONVENIO.IDCONVENIO = 10) OR
            // (FCONVENIO.CODCOLIGADA = 1 AND FCONVENIO.IDCONVENIO = 12).
            foreach (object[] row in paramsProc.PrimaryKeyList)
            {
                if (sbWhere.Length > 0)
                    sbWhere.Append(" OR ");
                sbWhere.AppendLine(string.Format("(FCONVENIO.CODCOLIGADA = {0} AND FCONVENIO.IDCONVENIO = {1})", RMSConvert.ToInt32(row[0]), RMSConvert.ToInt32(row[1])));
            }

            // The inner joins drop covenants lacking a matching bank, agency or account row; the
            // LEFT JOIN keeps covenants without a link, whose ID comes back null.
            string vSql = @"SELECT FCONVENIO.CONVENIO, FCONVENIO.DIGCONVENIO, FCONVENIO.NUMAGENCIA, FCONVENIO.NROCONTA, FCONVENIO.TIPONOSSONUMERO,
                            FCONVENIO.SEQNOSSONUMERO, FCONVENIO.CEDENTE, FCONVENIO.DIGCEDENTE, FCONVENIO.CGCCEDENTE, FCONVENIO.CARTEIRA, FCONVENIO.TIPOCARTEIRA,
                            GBANCO.NUMEROOFICIAL, GAGENCIA.DIGAG, FCONTA.DIGCONTA, ZCARTEIRABOLETOSIMPLES.ID, FCONVENIO.CODCOLIGADA, FCONVENIO.TIPOCOB, FCONVENIO.IDCONVENIO
                       FROM FCONVENIO (NOLOCK)
                            JOIN GBANCO (NOLOCK) ON GBANCO.NUMBANCO = FCONVENIO.NUMBANCO
                            JOIN GAGENCIA (NOLOCK) ON GAGENCIA.NUMBANCO = FCONVENIO.NUMBANCO AND GAGENCIA.NUMAGENCIA = FCONVENIO.NUMAGENCIA
                            JOIN FCONTA (NOLOCK) ON FCONTA.CODCOLIGADA = FCONVENIO.CODCOLCONTA AND FCONTA.NUMBANCO = FCONVENIO.NUMBANCO  AND FCONTA.NUMAGENCIA = FCONVENIO.NUMAGENCIA AND FCONTA.NROCONTA = FCONVENIO.NROCONTA
                            LEFT JOIN ZCARTEIRABOLETOSIMPLES (NOLOCK) ON ZCARTEIRABOLETOSIMPLES.CODCOLIGADA = FCONVENIO.CODCOLIGADA AND ZCARTEIRABOLETOSIMPLES.IDCONVENIO = FCONVENIO.IDCONVENIO 
                      WHERE ({0})";

            using (DataTable dtConvenios = DBS.QuerySelect("", string.Format(vSql, sbWhere.ToString())))
            {
                foreach (DataRow convenio in dtConvenios.Rows)
                {
                    try
                    {
                        // A null ID from the left join converts to the default -1.
                        int idCarteira = RMSConvert.ToInt32(convenio["ID"], -1);

                        //Sem ID no Boleto Simples, o convênio ainda não está integrado e deve ser inserido
                        //Com ID no Boleto Simples, o convênio já está integrado e deve ser atualizado
                        if (idCarteira == -1)
                            InsereConvenio(convenio);
                        else
                            AtualizaConvenio(convenio, idCarteira);

                        log.AddInformation(string.Format("Convênio {0}-{1} sincronizado com sucesso.", convenio["CODCOLIGADA"], convenio["IDCONVENIO"]));
                    }
                    catch (Exception ex)
                    {
                        log.AddWarning(string.Format("Erro na sincronização do convênio {0}-{1}: {2}", convenio["CODCOLIGADA"], convenio["IDCONVENIO"], ex.Message));
                    }
                }
            }
        }

        /// <summary>
        /// The remote id goes into the account endpoint format as a "/{ID}" suffix, e.g. 42 gives
        /// "/42", and the same body as for an insert is sent with PUT.
        /// </summary>
        private void AtualizaConvenio(DataRow row, int ID)
        {
            string endPoint = string.Format(CstConst.API_BANK_BILLET_ACCOUNT, string.Format("/{0}", ID));
            DataSet dsRetorno = rest.RequestJson(GetDataSet(row), "PUT", endPoint);
            ValidaRetorno(row, dsRetorno);
        }

        private void DeleteConvenio(DataRow row)
        {
            DBS.QueryExec("DELETE FROM ZCARTEIRABOLETOSIMPLES WHERE CODCOLIGADA = :P1 AND IDCONVENIO = :P2", row["CODCOLIGADA"], row["IDCONVENIO"]);
        }

        /// <summary>
        /// Posts to the account endpoint with an empty suffix in place of an id.
        /// </summary>
        private void InsereConvenio(DataRow row)
        {
            string endPoint = string.Format(CstConst.API_BANK_BILLET_ACCOUNT, string.Empty);
            DataSet dsRetorno = rest.RequestJson(GetDataSet(row), "POST", endPoint);
            ValidaRetorno(row, dsRetorno);
        }

        /// <summary>
        /// Builds a one-row BankBilletAccount dataset from the covenant row, mapping agency,
        /// account, beneficiary and covenant number columns to the API field names.
        /// </summary>
        private DataSet GetDataSet(DataRow row)
        {
            BankBilletAccount conta = new BankBilletAccount();

            DataRow newRow = conta.Tables[0].NewRow();
            newRow["bank_contract_slug"] = GetSlug(row);
            // next_our_number is sent only when TIPONOSSONUMERO is 1, taken from SEQNOSSONUMERO
            // and falling back to 1; any other type sends null.
            newRow["next_our_number"] = (RMSConvert.ToInt16(row["TIPONOSSONUMERO"]) == 1) ? (int?)RMSConvert.ToInt32(row["SEQNOSSONUMERO"], 1) : null;
            newRow["agency_number"] = row["NUMAGENCIA"];
            newRow["agency_digit"] = row["DIGAG"];
            newRow["account_number"] = row["NROCONTA"];
            newRow["account_digit"] = row["DIGCONTA"];
            newRow["beneficiary_name"] = row["CEDENTE"];
            newRow["beneficiary_cnpj_cpf"] = row["CGCCEDENTE"];
            newRow["beneficiary_address"] = "...";
            newRow["extra1"] = row["CONVENIO"];
            newRow["extra1_digit"] = row["DIGCONVENIO"];
            conta.Tables[0].Rows.Add(newRow);

            return conta;
        }

        /// <summary>
        /// Reads the reply from CstRest. A TRANSACAO table is taken as success: its first row's ID
        /// is stored with the company and covenant in ZCARTEIRABOLETOSIMPLES, stamped with the
        /// current user and $DATE. An errors table becomes one exception listing each column of its
        /// first row as name: value, which Sincroniza logs as a warning. A reply with neither table
        /// passes without effect.
        /// </summary>
        private void ValidaRetorno(DataRow row, DataSet dsRetorno)
        {
            if (dsRetorno.Tables.Contains("TRANSACAO"))
            {
                string vSql = @"INSERT INTO ZCARTEIRABOLETOSIMPLES (CODCOLIGADA,IDCONVENIO,ID,RECCREATEDBY,RECCREATEDON,RECMODIFIEDBY,RECMODIFIEDON)
                       VALUES (:P1,:P2,:P3,:CODUSUARIO,$DATE,:CODUSUARIO,$DATE)";
                DBS.QueryExec(vSql, row["CODCOLIGADA"], row["IDCONVENIO"], dsRetorno.Tables["TRANSACAO"].Rows[0]["ID"], _codUsuario);
            }

            if (dsRetorno.Tables.Contains("errors"))
            {
                StringBuilder sb = new StringBuilder();
                foreach (DataColumn col in dsRetorno.Tables["errors"].Columns)
                    sb.AppendLine(string.Format("{0}: {1}", col.ColumnName, dsRetorno.Tables["errors"].Rows[0][col]));

                if (sb.Length > 0)
                    RMSException.Throw(sb.ToString());
            }
        }

        /// <summary>
        /// Derives the account type slug from the official bank number and wallet fields. The bank
        /// tests are separate and at most one matches; an unlisted bank, or bank 001 with a wallet
        /// other than 11, 17 or 18, returns an empty string. For 001, wallet 11 appends the
        /// covenant number's length, 17 the wallet type, and 18 the wallet type plus that length
        /// only when the type is 19: wallet 18, type 19 and a seven-digit covenant give
        /// bb-bs-18-19-7.
        /// </summary>
        private string GetSlug(DataRow row)
        {
            string slug = string.Empty;

            string banco = RMSConvert.ToString(row["NUMEROOFICIAL"]);
            string carteira = RMSConvert.ToString(row["CARTEIRA"]);
            string tpcarteira = RMSConvert.ToString(row["TIPOCARTEIRA"]);
            int tpCobranca = RMSConvert.ToInt32(row["TIPOCOB"]);
            int tamanhoConvenio = RMSConvert.ToString(row["CONVENIO"]).Length;

            if (banco == "001")
            {
                if (carteira == "11")
                    slug = string.Format("bb-bs-{0}-{1}", carteira, tamanhoConvenio);
                else if (carteira == "17")
                    slug = string.Format("bb-bs-{0}-{1}", carteira, tpcarteira);
                else if (carteira == "18")
                {
                    if (tpcarteira == "19")
                        slug = string.Format("bb-bs-{0}-{1}-{2}", carteira, tpcarteira, tamanhoConvenio);
                    else
                        slug = string.Format("bb-bs-{0}-{1}", carteira, tpcarteira);
                }
            }

            if (banco == "004")
                slug = string.Format("bnb-bs-{0}", carteira);

            // Bank 021 uses a fixed slug when TIPOCOB is 2 and the wallet is 11, and otherwise
            // puts the wallet after a fixed prefix.
            if (banco == "021")
            {
                if (tpCobranca == 2 && carteira == "11")
                    slug = "banestes-11-2";
                else
                    slug = string.Format("banestes-11-{0}", carteira);
            }

            if (banco == "237")
                slug = string.Format("bradesco-bs-{0}", carteira);

            // Banks 104, 756 and 748 ignore the wallet and pick one of two suffixes by whether
            // TIPOCOB is 1.
            if (banco == "104")
                slug = string.Format("caixa-{0}", (tpCobranca == 1) ? "rg" : "sr");

            if (banco == "745")
                slug = string.Format("citibank-{0}", carteira);

            if (banco == "341")
                slug = string.Format("itau-bs-{0}", carteira);

            if (banco == "422")
                slug = string.Format("safra-{0}", carteira);

            if (banco == "033")
                slug = string.Format("santander-bs-{0}", carteira);

            if (banco == "756")
                slug = string.Format("sicoob-{0}", (tpCobranca == 1) ? "01" : "02");

            if (banco == "748")
                slug = string.Format("sicredi-bs-{0}", (tpCobranca == 1) ? "a1" : "a3");

            return slug;
        }
    }
}
