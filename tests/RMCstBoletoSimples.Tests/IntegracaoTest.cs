/*
 * Base fixture for the integration tests: it runs a local Boleto Simples API replacement, points
 * the stored parameters at it, and offers helpers that seed the RM tables, run processes and call
 * the API. The constructor picks a free loopback port, starts the Api there, empties the tables
 * and inserts the parameter row whose URL is that Api. Tests then add banks, convênios and boletos
 * with Convenio and Boleto, run processes with Run, and check results through Value, the database
 * and Get. xUnit creates a new instance for each test and calls Dispose afterwards, which stops
 * the Api and empties the tables.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using BoletoSimplesApi;
using Newtonsoft.Json.Linq;
using RM.Lib;
using RM.Lib.Data;
using RM.Lib.Server;

namespace RM.Cst.BoletoSimples.Tests
{
    /// <summary>Each test: empty tables, the parameters of coligada 1 active on a new API replacement; the tables are emptied again at the end.</summary>
    public abstract class IntegracaoTest : IDisposable
    {
        protected readonly RMSDBS db = new RMSDBS();
        protected readonly string apiUrl;
        private readonly Api api;

        protected IntegracaoTest()
        {
            // Port 0 lets the operating system choose a free port; the listener is stopped at once
            // so that the Api can bind the same number.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            api = new Api(port);
            api.Start();
            apiUrl = string.Format("http://127.0.0.1:{0}/api/v1", port);
            // Cleaning first removes rows left by a run that ended before its Dispose, so the
            // inserts below start from empty tables.
            Clean();
            // USACXABOLETO 0 makes the parameters' caixa CX01 the one used for write-offs, and
            // IDFORMAPAGTO 3 is the payment method;
            // ContaCaixaDosParametrosOuDoConvenioEMeioDePagamento changes both.
            db.QueryExec(@"INSERT INTO ZPARAMBOLETOSIMPLES (CODCOLIGADA, STATUSINTEGRACAO, AMBIENTE, URL, TOKEN, USACXABOLETO, CODCOLCXA, CODCXA, IDFORMAPAGTO)
                           VALUES (1, 1, 2, :URL, 'token', 0, 1, 'CX01', 3)", apiUrl);
        }

        private void Clean()
        {
            foreach (string table in new[] { "ZBOLETOSIMPLES", "ZCARTEIRABOLETOSIMPLES", "ZPARAMBOLETOSIMPLES", "FBOLETO", "FCFO", "FCONVENIO", "FCONTA", "GAGENCIA", "GBANCO" })
                db.QueryExec("DELETE FROM " + table);
        }

        public void Dispose()
        {
            api.Stop();
            Clean();
        }

        /// <summary>A convênio of coligada 1 on its bank, agency and account (NROCONTA = its id).</summary>
        protected void Convenio(int id, string banco, string carteira, string tipo = null, int tipoCob = 1, string cedente = "Empresa Teste")
        {
            // Rows that conflict are skipped, so several convênios can share a bank and agency, as
            // the three "001" cases in SlugDaCarteiraPorBanco do.
            db.QueryExec("INSERT INTO GBANCO VALUES (:B, :B) ON CONFLICT DO NOTHING", banco);
            db.QueryExec("INSERT INTO GAGENCIA VALUES (:B, '1234', '5') ON CONFLICT DO NOTHING", banco);
            // Each call adds its own account numbered by id, so API accounts can later be ordered
            // by convênio id.
            db.QueryExec("INSERT INTO FCONTA VALUES (1, :B, '1234', :N, '9')", banco, id);
            // CODCXA 'CXCONV' is the convênio's own caixa, the one expected once USACXABOLETO is
            // 1.
            db.QueryExec(@"INSERT INTO FCONVENIO (CODCOLIGADA, IDCONVENIO, CONVENIO, DIGCONVENIO, NUMBANCO, NUMAGENCIA, CODCOLCONTA, NROCONTA, CEDENTE, CGCCEDENTE,
                           CARTEIRA, TIPOCARTEIRA, TIPOCOB, TIPONOSSONUMERO, SEQNOSSONUMERO, CODCOLCXA, CODCXA)
                           VALUES (1, :ID, '1234567', '0', :B, '1234', 1, :NROCONTA, :CEDENTE, '12345678000199', :C, :T, :COB, 1, 100, 1, 'CXCONV')",
                id, banco, id, cedente, carteira, tipo, tipoCob);
        }

        protected void Boleto(int id, int idConvenio, string nome, string cpf, int cnabStatus = 0)
        {
            // One customer per boleto, with CODCFO equal to the boleto id; a null cpf leaves
            // CGCCFO empty, which the API rejects in RemessaEnviaOsBoletosEmAberto.
            db.QueryExec("INSERT INTO FCFO (CODCOLIGADA, CODCFO, NOME, CGCCFO, RUA, BAIRRO, CEP, CIDADE, CODETD) VALUES (1, :ID, :NOME, :CPF, 'Rua A, 10', 'Centro', '29000-000', 'Vitória', 'ES')",
                id, nome, cpf);
            // The id is passed twice, once as IDBOLETO and once as SACADO, the customer just
            // inserted; cnabStatus 0 is the only value the remessa sends.
            db.QueryExec(@"INSERT INTO FBOLETO (CODCOLIGADA, IDBOLETO, IDCONVENIO, CODCOLSACADO, SACADO, VALOR, VENCIMENTO, STATUS, CNABSTATUS)
                           VALUES (1, :ID, :CONV, 1, :SACADO, 150.75, '2026-12-31', 0, :CNAB)", id, idConvenio, id, cnabStatus);
        }

        /// <summary>Runs a process on CODCOLIGADA:ID keys, as RM.Host does.</summary>
        protected RMSProcess Run(string process, params string[] keys)
        {
            RMSProcess server = RMSBroker.CreateServer<RMSProcess>(process);
            // A key "1:3" becomes new object[] { 1, 3 }, coligada then id; no keys give an empty
            // list, and a non-numeric part makes int.Parse throw.
            server.Execute(keys.Select(k => k.Split(':').Select(v => (object)int.Parse(v)).ToArray()));
            return server;
        }

        protected object Value(string sql, params object[] args)
        {
            return db.QueryValue(null, sql, args);
        }

        protected JArray Get(string resource)
        {
            // UTF8 is set so accented names such as "Nova Razão" read back unchanged; the body
            // must be a JSON array or JArray.Parse throws.
            return JArray.Parse(new WebClient { Encoding = Encoding.UTF8 }.DownloadString(apiUrl + "/" + resource));
        }

        protected void Put(string resource)
        {
            // An empty PUT such as "bank_billets/5/pay" changes a billet's status in the Api;
            // WebClient throws WebException on an error status.
            new WebClient().UploadString(apiUrl + "/" + resource, "PUT", "");
        }
    }
}
