/*
 * Pushes bank agreement rows from the FCONVENIO table to a remote bank billet account REST API and
 * keeps ZCARTEIRABOLETOSIMPLES, which maps each company and agreement pair to the remote account
 * ID. Sincroniza handles the whole dataset inside one database transaction: a deleted row only
 * drops its mapping, a row with no mapping is POSTed, and a row with a mapping is PUT to its ID.
 * GetDataSet builds the request body from the row plus lookups of the account digit, agency digit
 * and contract slug. ValidaRetorno then stores a returned ID or throws on reported errors.
 */
using RM.Lib;
using RM.Lib.Server;
using System;
using System.Data;
using System.Text;

namespace RM.Cst.BoletoSimples.Plugin
{
    public class CstSincronizaConvenioPlugin : RMSServer
    {
        private string _codUsuario;
        /// <summary>
        /// One REST client, reused for every request made while syncing a dataset.
        /// </summary>
        private CstRest rest = new CstRest();

        public void Sincroniza(DataSet dataSet, string codUsuario)
        {
            InitServer();
            this._codUsuario = codUsuario;
            // Rollback in the catch undoes only database writes; REST requests already sent for
            // earlier rows are not reversed.
            DBS.BeginTransaction();
            try
            {
                foreach (DataRow row in dataSet.Tables["FCONVENIO"].Rows)
                {
                    if (row.RowState == DataRowState.Deleted)
                        DeleteConvenio(row);
                    else
                    {
                        int ID = GetID(row);
                        // -1 means no mapping row exists yet, so the account is created remotely;
                        // otherwise the stored remote ID is updated.
                        if (ID == -1)
                            InsereConvenio(row);
                        else
                            AtualizaConvenio(row, ID);
                    }
                }
                DBS.Commit();
            }
            catch (Exception ex)
            {
                DBS.Rollback();
                // The original message is appended so the caller gets a single error after the
                // rollback.
                RMSException.Throw($"Ocorreu erro na sincronização com a Carteira de Cobrança do Boleto Simples.{Environment.NewLine}{ex.Message}");
            }
        }

        private void AtualizaConvenio(DataRow row, int ID)
        {
            // The ID becomes a path segment, e.g. ID 42 fills the format with "/42", while
            // InsereConvenio fills it with an empty string.
            string URLRest = string.Format(CstConst.API_BANK_BILLET_ACCOUNT, $"/{ID}");
            DataSet dsRetorno = rest.RequestJson(GetDataSet(row), "PUT", URLRest);
            ValidaRetorno(row, dsRetorno);
        }

        private void DeleteConvenio(DataRow row)
        {
            // A deleted DataRow's current values cannot be read, so the key is taken from its
            // Original version.
            DBS.QueryExec("DELETE FROM ZCARTEIRABOLETOSIMPLES WHERE CODCOLIGADA = :P1 AND IDCONVENIO = :P2",
                new object[] { row["CODCOLIGADA", DataRowVersion.Original], row["IDCONVENIO", DataRowVersion.Original] });
        }

        private int GetID(DataRow row)
        {
            // -1 is passed as the fallback value for when no mapping row matches.
            return RMSConvert.ToInt32(
                        DBS.QueryValue(-1, "SELECT ID FROM ZCARTEIRABOLETOSIMPLES (NOLOCK) WHERE CODCOLIGADA = :P1 AND IDCONVENIO = :P2",
                            new object[] { row["CODCOLIGADA"], row["IDCONVENIO"] })
                    );
        }

        private void InsereConvenio(DataRow row)
        {
            string URLRest = string.Format(CstConst.API_BANK_BILLET_ACCOUNT, string.Empty);
            DataSet dsRetorno = rest.RequestJson(GetDataSet(row), "POST", URLRest);
            ValidaRetorno(row, dsRetorno);
        }

        private DataSet GetDataSet(DataRow row)
        {
            BankBilletAccount conta = new BankBilletAccount();
            DataRow rowConta = conta.Tables[0].NewRow();
            rowConta["bank_contract_slug"] = GetSlug(row);
            // The next sequence number is sent only when TIPONOSSONUMERO is 1, with 1 passed as
            // the conversion default for SEQNOSSONUMERO; any other type sends null.
            rowConta["next_our_number"] = (RMSConvert.ToInt16(row["TIPONOSSONUMERO"]) == 1 ? RMSConvert.ToInt32(row["SEQNOSSONUMERO"], 1) : (int?)null);
            rowConta["agency_number"] = row["NUMAGENCIA"];
            rowConta["agency_digit"] = GetDigAgencia(row);
            rowConta["account_number"] = row["NROCONTA"];
            rowConta["account_digit"] = GetDigConta(row);
            rowConta["beneficiary_name"] = row["CEDENTE"];
            rowConta["beneficiary_cnpj_cpf"] = row["CGCCEDENTE"];
            rowConta["beneficiary_address"] = "X";
            rowConta["extra1"] = row["CONVENIO"];
            rowConta["extra1_digit"] = row["DIGCONVENIO"];
            conta.Tables[0].Rows.Add(rowConta);
            return conta;
        }

        private void ValidaRetorno(DataRow row, DataSet dsRetorno)
        {
            // A TRANSACAO table carries the remote account ID in its first row, which is stored
            // with the user as both creator and modifier.
            if (dsRetorno.Tables.Contains("TRANSACAO"))
            {
                string query = @"INSERT INTO ZCARTEIRABOLETOSIMPLES (CODCOLIGADA,IDCONVENIO,ID,RECCREATEDBY,RECCREATEDON,RECMODIFIEDBY,RECMODIFIEDON)
                       VALUES (:P1,:P2,:P3,:CODUSUARIO,$DATE,:CODUSUARIO,$DATE)";

                DBS.QueryExec(query, new object[] { row["CODCOLIGADA"], row["IDCONVENIO"], dsRetorno.Tables["TRANSACAO"].Rows[0]["ID"], _codUsuario });
            }

            // Each column of the first errors row becomes one "name: value" line; throwing here
            // reaches the catch in Sincroniza, which rolls the transaction back.
            if (dsRetorno.Tables.Contains("errors"))
            {
                StringBuilder error = new StringBuilder();
                foreach (DataColumn col in dsRetorno.Tables["errors"].Columns)
                    error.AppendLine($"{col.ColumnName}: {dsRetorno.Tables["errors"].Rows[0][col]}");
                if (error.Length > 0)
                    RMSException.Throw(error.ToString());
            }
        }

        private object GetDigConta(DataRow row)
        {
            return DBS.QueryValue(string.Empty, "SELECT DIGCONTA FROM FCONTA (NOLOCK) WHERE NUMBANCO = :P1 AND NUMAGENCIA = :P2 AND NROCONTA = :P3",
                new object[] { row["NUMBANCO"], row["NUMAGENCIA"], row["NROCONTA"] });
        }

        private object GetDigAgencia(DataRow row)
        {
            return DBS.QueryValue(string.Empty, "SELECT DIGAG FROM GAGENCIA (NOLOCK) WHERE NUMBANCO = :NUMBANCO AND NUMAGENCIA = :NUMAGENCIA",
                new object[] { row["NUMBANCO"], row["NUMAGENCIA"] });
        }

        private string GetSlug(DataRow row)
        {
            string retorno = string.Empty;
            // The bank's official number picks the slug family: only 001 yields a slug, and every
            // other bank gets an empty string.
            string banco = DBS.QueryValue(string.Empty, "SELECT NUMEROOFICIAL FROM GBANCO (NOLOCK) WHERE NUMBANCO = :NUMBANCO", new object[] { row["NUMBANCO"] }).ToString();
            string carteira = RMSConvert.ToString(row["CARTEIRA"]);
            string tipo = RMSConvert.ToString(row["TIPOCARTEIRA"]);
            // Length of the agreement code, e.g. "1234567" gives 7.
            int tamanho = RMSConvert.ToString(row["CONVENIO"]).Length;

            // Example: carteira 18 with tipo 19 and a 7-digit agreement gives bb-bs-18-19-7, and
            // carteira 18 with tipo 27 gives bb-bs-18-27. Carteira 11 uses the length, carteira 17
            // uses the type, and any other carteira stays empty.
            if(banco == "001")
            {
                if (carteira == "11")
                    retorno = $"bb-bs-{carteira}-{tamanho}";
                else if (carteira == "17")
                    retorno = $"bb-bs-{carteira}-{tipo}";
                else if (carteira == "18")
                    retorno = (tipo == "19" ? $"bb-bs-{carteira}-{tipo}-{tamanho}" : $"bb-bs-{carteira}-{tipo}");
            }

            return retorno;
        }
    }
}
