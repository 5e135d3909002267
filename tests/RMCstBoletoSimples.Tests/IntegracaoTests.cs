/*
 * Integration tests that run the customization's parameter action, the convênio data server with
 * its plug-in, and the three processes against the database and the local Api. The flow follows
 * the real one: synchronizing convênios creates bank_billet_accounts and ZCARTEIRABOLETOSIMPLES
 * rows, the remessa creates bank_billets and ZBOLETOSIMPLES rows, then billets are paid or
 * canceled in the Api and the status query writes off or cancels the FBOLETO rows. Each test
 * checks process status, log lines, API records and table contents.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RM.Lib;
using RM.Lib.Server;
using RM.Lib.WinForms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RM.Cst.BoletoSimples.Tests
{
    public class IntegracaoTests : IntegracaoTest
    {
        /// <summary>
        /// Expected together with Warning whenever some keys fail while the rest of the run goes
        /// on.
        /// </summary>
        private const string Ressalvas = "O processo foi concluído com ressalvas.";

        private int Count(string table)
        {
            return Convert.ToInt32(Value("SELECT COUNT(*) FROM " + table));
        }

        [Fact]
        public void ParametrosCriaAbreEGravaOsParametrosDaColigada()
        {
            // The base row is removed so the action has to create it; the assertion then shows the
            // defaults it stores: active, AMBIENTE 0, USACXABOLETO 0.
            db.QueryExec("DELETE FROM ZPARAMBOLETOSIMPLES");
            RMSActionMasterView action = (RMSActionMasterView)Activator.CreateInstance(RMSBroker.FindType("CstParBoletoSimplesAction"));
            action.Execute();
            Assert.Equal("1 0 0", string.Join(" ", db.QuerySelect("", "SELECT STATUSINTEGRACAO, AMBIENTE, USACXABOLETO FROM ZPARAMBOLETOSIMPLES WHERE CODCOLIGADA = 1").Rows[0].ItemArray));
            Form form = action.Form;
            // Find searches nested controls too; Single fails if the name is missing or repeated.
            T Find<T>(string name) where T : Control => (T)form.Controls.Find(name, true).Single();
            TextBox url = Find<TextBox>("cURL"), caixa = Find<TextBox>("cCODCXA");
            // With AMBIENTE 0 the URL is disabled; choosing "2" enables it and "1" disables it
            // again.
            Assert.False(url.Enabled);

            Find<RMSRadioGroup>("cAMBIENTE").Value = "2";
            Assert.True(url.Enabled);
            url.Text = apiUrl;
            Find<TextBox>("cTOKEN").Text = "meu-token";
            caixa.Text = "CX09";
            // Salvar saves without closing; a new CstParametros reads back what was written, so
            // the assertion sees the stored values.
            Find<Button>("btnSalvar").PerformClick();
            CstParametros parametros = new CstParametros();
            Assert.Equal(new object[] { 2, apiUrl, "meu-token", 1, "CX09", false }, new object[] { parametros.Ambiente, parametros.Url, parametros.TokenAcesso, parametros.CodColContaCxa, parametros.ContaCxa, parametros.UsaContaCxaBoleto });

            // Checking USACXABOLETO disables and clears the caixa box, so ContaCxa is later read
            // as "".
            Find<CheckBox>("cUSACXABOLETO").CheckState = CheckState.Checked;
            Assert.False(caixa.Enabled);
            Assert.Equal("", caixa.Text);
            Find<RMSRadioGroup>("cAMBIENTE").Value = "1";
            Assert.False(url.Enabled);
            // OK saves then closes; Close on a form opened with Show disposes it, which the last
            // assertion checks.
            Find<Button>("btnOK").PerformClick();
            parametros = new CstParametros();
            Assert.Equal(new object[] { 1, true, "" }, new object[] { parametros.Ambiente, parametros.UsaContaCxaBoleto, parametros.ContaCxa });
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void SincronizaCarteiraInsereAtualizaEAvisaErrosDaApi()
        {
            // Convênio 3, on bank "999", gets a blank slug that the API rejects, so one of three
            // keys fails and the run ends in Warning.
            Convenio(1, "001", "18", "19");
            Convenio(2, "237", "09");
            Convenio(3, "999", "01");
            RMSProcess process = Run("CstSincronizaConvenioServer", "1:1", "1:2", "1:3");
            Assert.Equal(RMSProcessStatus.Warning, process.Status);
            Assert.Equal(Ressalvas, process.StatusMessage);
            Assert.Contains("Convênio 1-1 sincronizado com sucesso.", process.ServerLog.Text);
            Assert.Contains("Erro na sincronização do convênio 1-3: bank_contract_slug: não pode ficar em branco", process.ServerLog.Text);
            JArray accounts = Get("bank_billet_accounts");
            // account_number is the convênio id (NROCONTA), so this order is convênio 1, then 2.
            Assert.Equal(new[] { "bb-bs-18-19-7", "bradesco-bs-09" }, accounts.OrderBy(a => (string)a["account_number"]).Select(a => (string)a["bank_contract_slug"]));
            // ZCARTEIRABOLETOSIMPLES keeps each convênio's API id, so its rows ordered by
            // IDCONVENIO match the accounts in the same order.
            Assert.Equal(accounts.OrderBy(a => (string)a["account_number"]).Select(a => (int)a["id"]),
                db.QuerySelect("", "SELECT ID FROM ZCARTEIRABOLETOSIMPLES ORDER BY IDCONVENIO").Rows.Cast<DataRow>().Select(r => (int)r["ID"]));

            // Convênio 2 moves to an account of coligada 2 and changes its beneficiary; the second
            // run must update the existing account, so the count stays 2 and beneficiary_name
            // changes.
            db.QueryExec("UPDATE FCONTA SET CODCOLIGADA = 2 WHERE NROCONTA = '2'");
            db.QueryExec("UPDATE FCONVENIO SET CEDENTE = 'Nova Razão', CODCOLCONTA = 2 WHERE IDCONVENIO = 2");
            process = Run("CstSincronizaConvenioServer", "1:1", "1:2");
            Assert.Equal(RMSProcessStatus.Success, process.Status);
            Assert.Equal(2, Count("ZCARTEIRABOLETOSIMPLES"));
            Assert.Equal(new[] { "Empresa Teste", "Nova Razão" }, Get("bank_billet_accounts").OrderBy(a => (string)a["account_number"]).Select(a => (string)a["beneficiary_name"]));
        }

        [Fact]
        public void SlugDaCarteiraPorBanco()
        {
            // Each case is bank, carteira, tipo carteira, tipo cobrança and expected slug; the
            // same bank and carteira can differ by tipo cobrança, as "104"/"14" gives "caixa-rg"
            // with 1 and "caixa-sr" with 2.
            var cases = new[]
            {
                ("001", "11", (string)null, 1, "bb-bs-11-7"), ("001", "17", "019", 1, "bb-bs-17-019"), ("001", "18", "19", 1, "bb-bs-18-19-7"), ("001", "18", "27", 1, "bb-bs-18-27"),
                ("004", "21", null, 1, "bnb-bs-21"), ("021", "11", null, 2, "banestes-11-2"), ("021", "12", null, 2, "banestes-11-12"), ("237", "09", null, 1, "bradesco-bs-09"),
                ("104", "14", null, 1, "caixa-rg"), ("104", "14", null, 2, "caixa-sr"), ("745", "3", null, 1, "citibank-3"), ("341", "109", null, 1, "itau-bs-109"),
                ("422", "2", null, 1, "safra-2"), ("033", "101", null, 1, "santander-bs-101"), ("756", "1", null, 1, "sicoob-01"), ("756", "1", null, 2, "sicoob-02"),
                ("748", "1", null, 1, "sicredi-bs-a1"), ("748", "1", null, 3, "sicredi-bs-a3")
            };
            // Case i becomes convênio and account i + 1, so ordering the accounts by their number
            // as int (10 after 9) restores the case order.
            for (int i = 0; i < cases.Length; i++)
                Convenio(i + 1, cases[i].Item1, cases[i].Item2, cases[i].Item3, cases[i].Item4);
            Assert.Equal(RMSProcessStatus.Success, Run("CstSincronizaConvenioServer", cases.Select((c, i) => "1:" + (i + 1)).ToArray()).Status);
            Assert.Equal(cases.Select(c => c.Item5), Get("bank_billet_accounts").OrderBy(a => (int)a["account_number"]).Select(a => (string)a["bank_contract_slug"]));
        }

        [Fact]
        public void ProcessosComIntegracaoInativaTerminamEmErro()
        {
            Convenio(1, "001", "18", "19");
            Boleto(1, 1, "Maria", "12345678909");
            // With the data ready, inactivating the integration must stop each process in Error
            // before any API call, which the empty account list shows.
            db.QueryExec("UPDATE ZPARAMBOLETOSIMPLES SET STATUSINTEGRACAO = 0");
            foreach (string name in new[] { "CstSincronizaConvenioServer", "CstRemessaBoletoSimplesServer", "CstConsultaStatusBoletoServer" })
            {
                RMSProcess process = Run(name, "1:1");
                Assert.Equal(RMSProcessStatus.Error, process.Status);
                Assert.Equal("Integração com Boleto Simples está inativa.", process.StatusMessage);
            }
            Assert.Empty(Get("bank_billet_accounts"));
        }

        private void SalvaConvenio(int id, Action<DataRow> change)
        {
            // SaveRecord saves in a transaction and raises the plug-ins keyed by this server's
            // full name, so an exception from a plug-in rolls the save back.
            RMSDataServer server = RMSBroker.CreateServer<RMSDataServer>("FinConvenioData");
            DataSet dataSet = server.GetDataSet();
            server.ReadRecord(dataSet, new object[] { 1, id });
            change(dataSet.Tables["FCONVENIO"].Rows[0]);
            server.SaveRecord(dataSet);
        }

        [Fact]
        public void ConvenioSalvoSincronizaPeloPlugin()
        {
            Convenio(1, "001", "18", "19");
            // Saving an unchanged name still runs the plug-in, which creates the API account and
            // its carteira row.
            SalvaConvenio(1, row => row["CEDENTE"] = "Empresa Teste");
            JObject account = (JObject)Assert.Single(Get("bank_billet_accounts"));
            Assert.Equal("bb-bs-18-19-7", (string)account["bank_contract_slug"]);
            Assert.Equal((int)account["id"], Value("SELECT ID FROM ZCARTEIRABOLETOSIMPLES WHERE IDCONVENIO = 1"));

            SalvaConvenio(1, row => row["CEDENTE"] = "Nova Razão");
            Assert.Equal("Nova Razão", (string)Assert.Single(Get("bank_billet_accounts"))["beneficiary_name"]);
            Assert.Equal(1, Count("ZCARTEIRABOLETOSIMPLES"));

            // A blank beneficiary is rejected by the API, the plug-in throws and the save is
            // rolled back, so FCONVENIO keeps "Nova Razão"; TrimEnd drops trailing line breaks
            // from the message.
            RMSException error = Assert.Throws<RMSException>(() => SalvaConvenio(1, row => row["CEDENTE"] = ""));
            Assert.Equal("Ocorreu erro na sincronização com a Carteira de Cobrança do Boleto Simples." + Environment.NewLine + "beneficiary_name: não pode ficar em branco", error.Message.TrimEnd());
            Assert.Equal("Nova Razão", Value("SELECT CEDENTE FROM FCONVENIO WHERE IDCONVENIO = 1"));
            Assert.Equal(1, Count("ZCARTEIRABOLETOSIMPLES"));

            // Deleting through the data server also removes the carteira row, so both counts are
            // 0.
            SalvaConvenio(1, row => row.Delete());
            Assert.Equal(0, Count("FCONVENIO") + Count("ZCARTEIRABOLETOSIMPLES"));
        }

        /// <summary>Convênio 1 synced, convênio 2 not; boletos 1 and 2 of convênio 1, open and not sent.</summary>
        private void ConvenioSincronizadoEDoisBoletos()
        {
            Convenio(1, "001", "18", "19");
            Convenio(2, "237", "09");
            // Only convênio 1 is synchronized, so a boleto of convênio 2 is refused by the
            // remessa.
            Run("CstSincronizaConvenioServer", "1:1");
            Boleto(1, 1, "Maria da Silva", "12345678909");
            Boleto(2, 1, "João Souza", "98765432100");
        }

        [Fact]
        public void RemessaEnviaOsBoletosEmAberto()
        {
            ConvenioSincronizadoEDoisBoletos();
            // Boleto 3 is on the unsynchronized convênio, 4 was already remitted, 5 has no CPF;
            // boleto 2 is not selected, so only boleto 1 reaches the API.
            Boleto(3, 2, "José", "11122233344");
            Boleto(4, 1, "Ana", "55566677788", cnabStatus: 1);
            Boleto(5, 1, "Sem Documento", null);
            RMSProcess process = Run("CstRemessaBoletoSimplesServer", "1:1", "1:3", "1:4", "1:5");
            Assert.Equal(RMSProcessStatus.Warning, process.Status);
            Assert.Contains("O boleto 1-1 foi sincronizado com sucesso.", process.ServerLog.Text);
            Assert.Contains("Convênio do boleto 1-3 não foi sincronizado.", process.ServerLog.Text);
            Assert.Contains("O boleto 1-4 está com status remessa diferente de 'Não Remetido'.", process.ServerLog.Text);
            Assert.Contains("Erro na sincronização do boleto 1-5: customer_cnpj_cpf: não pode ficar em branco", process.ServerLog.Text);

            JObject billet = (JObject)Assert.Single(Get("bank_billets"));
            Assert.Equal(new object[] { "Maria da Silva", "12345678909", "Rua A, 10", "Vitória", 150.75m, new DateTime(2026, 12, 31), "opened" },
                new object[] { (string)billet["customer_person_name"], (string)billet["customer_cnpj_cpf"], (string)billet["customer_address"], (string)billet["customer_city_name"],
                                (decimal)billet["amount"], (DateTime)billet["expire_at"], (string)billet["status"] });
            Assert.Equal(Value("SELECT ID FROM ZCARTEIRABOLETOSIMPLES"), (int)billet["bank_billet_account_id"]);
            Assert.Equal((int)billet["id"], Value("SELECT ID FROM ZBOLETOSIMPLES WHERE IDBOLETO = 1"));
            Assert.Equal(1, Count("ZBOLETOSIMPLES"));
            // CNABSTATUS of boletos 1, 3, 4 and 5: boleto 1 went from 0 to 1 when sent, 3 and 5
            // stayed 0, and 4 was already 1.
            Assert.Equal("1 0 1 0", string.Join(" ", db.QuerySelect("", "SELECT CNABSTATUS FROM FBOLETO WHERE IDBOLETO > 2 OR IDBOLETO = 1 ORDER BY IDBOLETO").Rows.Cast<DataRow>().Select(r => r[0])));
        }

        private int BilletId(int idBoleto)
        {
            return (int)Value("SELECT ID FROM ZBOLETOSIMPLES WHERE IDBOLETO = :ID", idBoleto);
        }

        private string Boleto(int id)
        {
            // Fields are STATUS, DATABAIXA, VALORBAIXADO and CODCXA; DBNull converts to "", so a
            // boleto that was not written off reads "0   " with three spaces.
            return string.Join(" ", db.QuerySelect("", "SELECT STATUS, DATABAIXA, VALORBAIXADO, CODCXA FROM FBOLETO WHERE IDBOLETO = :ID", id).Rows[0].ItemArray
                .Select(v => v is DateTime d ? d.ToString("yyyy-MM-dd") : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void ConsultaStatusBaixaOPagoECancelaOCancelado()
        {
            ConvenioSincronizadoEDoisBoletos();
            Run("CstRemessaBoletoSimplesServer", "1:1", "1:2");
            Put("bank_billets/" + BilletId(1) + "/pay");
            Put("bank_billets/" + BilletId(2) + "/cancel");
            // The wizard's Executar creates the process, runs it with an empty key list and shows
            // its report in txtResult; both boletos are still updated.
            RMSFormParamsProc wizard = (RMSFormParamsProc)Activator.CreateInstance(RMSBroker.FindType("CstConsultaStatusBoletoForm"));
            wizard.ProcessName = "CstConsultaStatusBoletoServer";
            wizard.Show();
            ((Button)wizard.Controls.Find("btnExecutar", true).Single()).PerformClick();
            string result = wizard.Controls.Find("txtResult", true).Single().Text;
            wizard.Close();
            Assert.Contains("O processo foi concluído com sucesso.", result);
            Assert.Contains("O boleto 1-1 foi atualizado com sucesso. Novo status: 'Baixado'.", result);
            // The paid boleto gets status 1, today as write-off date, the full 150.75 and the
            // parameters' caixa CX01, since USACXABOLETO is 0.
            Assert.Equal(string.Format("1 {0:yyyy-MM-dd} 150.75 CX01", DateTime.Today), Boleto(1));
            // The canceled boleto gets status 2 with no date, value or caixa.
            Assert.Equal("2   ", Boleto(2));
        }

        [Fact]
        public void ContaCaixaDosParametrosOuDoConvenioEMeioDePagamento()
        {
            ConvenioSincronizadoEDoisBoletos();
            Run("CstRemessaBoletoSimplesServer", "1:1", "1:2");
            Put("bank_billets/" + BilletId(1) + "/pay");
            // With USACXABOLETO 0 the write-off needs the parameters' caixa; without it the boleto
            // fails, stays "0   " and the run ends in Warning.
            db.QueryExec("UPDATE ZPARAMBOLETOSIMPLES SET CODCOLCXA = NULL, CODCXA = NULL");
            RMSProcess process = Run("CstConsultaStatusBoletoServer");
            Assert.Equal(RMSProcessStatus.Warning, process.Status);
            Assert.Contains("Erro na atualização do boleto 1-1: É necessário informar o parâmetro 'Conta Caixa', para integração com Boleto Simples.", process.ServerLog.Text);
            Assert.Equal("0   ", Boleto(1));

            // USACXABOLETO 1 makes the convênio's caixa apply, so the missing parameter caixa no
            // longer matters, but the missing payment method now fails.
            db.QueryExec("UPDATE ZPARAMBOLETOSIMPLES SET USACXABOLETO = 1, IDFORMAPAGTO = NULL");
            Assert.Contains("Erro na atualização do boleto 1-1: É necessário informar o parâmetro 'Meio de Pagamento', para integração com Boleto Simples.", Run("CstConsultaStatusBoletoServer").ServerLog.Text);
            Assert.Equal("0   ", Boleto(1));

            // With the payment method back, the write-off goes through and uses the convênio's
            // caixa CXCONV.
            db.QueryExec("UPDATE ZPARAMBOLETOSIMPLES SET IDFORMAPAGTO = 3");
            Assert.Equal(RMSProcessStatus.Success, Run("CstConsultaStatusBoletoServer").Status);
            Assert.Equal(string.Format("1 {0:yyyy-MM-dd} 150.75 CXCONV", DateTime.Today), Boleto(1));
        }
    }
}
