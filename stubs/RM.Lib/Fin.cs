// Stand-in for TOTVS RM (RM.Fin.Lib, RM.Fin.Lan, RM.Fin.Lan.Boleto, RM.Fin.Banco): the finance members that RMCstBoletoSimples calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using RM.Fin.Lan.Boleto;
using RM.Fin.Lan.Boleto.Cancelamento;
using RM.Lib;
using RM.Lib.Server;

namespace RM.Fin.Lib
{
    public class FinProcessLog
    {
        private readonly StringBuilder log = new StringBuilder();

        public int WarningCount { get; private set; }

        public void AddInformation(string message)
        {
            log.AppendLine(message);
        }

        public void AddWarning(string message)
        {
            WarningCount++;
            log.AppendLine("Aviso: " + message);
        }

        public string LogToMemo()
        {
            return log.ToString();
        }
    }
}

namespace RM.Fin.Lan
{
    public class FinLanBaixaFormaPagtoPar
    {
        public int CodColigada { get; set; }
        public int IdPagto { get; set; }
        public decimal Valor { get; set; }
        public int CodColCxa { get; set; }
        public string CodCxa { get; set; }
        public int IdFormaPagto { get; set; }
    }

    /// <summary>Baixa manual e cancelamento de boletos em aberto (STATUS 0 ou 4) da FBOLETO.</summary>
    public class FinLanMod : RMSModule
    {
        private List<FinBoletoBaixaManualPar> baixas = new List<FinBoletoBaixaManualPar>();
        private List<FinBoletoCancelamentoPar> cancelamentos = new List<FinBoletoCancelamentoPar>();

        public void Inclusao_Lan_BoletoBaixaManual_Prepare(ObjectList<FinBoletoBaixaManualPar> list)
        {
            baixas = list;
        }

        public void Inclusao_Lan_BoletoBaixaManual_Save()
        {
            foreach (FinBoletoBaixaManualPar baixa in baixas)
            {
                FinLanBaixaFormaPagtoPar pagto = baixa.ListFormasPagamento.First();
                AtualizaBoleto(baixa.CodColigada, baixa.IdBoleto, baixa.CodUsuario,
                    "STATUS = 1, DATABAIXA = :DATABAIXA, VALORBAIXADO = :VALOR, CODCOLCXA = :CODCOLCXA, CODCXA = :CODCXA, IDFORMAPAGTO = :IDFORMAPAGTO",
                    baixa.DataBaixa, baixa.ListFormasPagamento.Sum(p => p.Valor), pagto.CodColCxa, pagto.CodCxa, pagto.IdFormaPagto);
            }
            baixas = new List<FinBoletoBaixaManualPar>();
        }

        public void Cancelamento_Boleto_Prepare(ObjectList<FinBoletoCancelamentoPar> list, FinBoletoCancelamentoOwnerData ownerData, DateTime dataSistema)
        {
            cancelamentos = list;
        }

        public void Cancelamento_Boleto_Save()
        {
            foreach (FinBoletoCancelamentoPar cancelamento in cancelamentos)
                foreach (FinAgrupamentoCancelamentoPar agrupamento in cancelamento.ListaAgrupamento)
                    AtualizaBoleto(agrupamento.CodColigada, agrupamento.IdBoleto, cancelamento.CodUsuario, "STATUS = 2");
            cancelamentos = new List<FinBoletoCancelamentoPar>();
        }

        private void AtualizaBoleto(int codColigada, int idBoleto, string codUsuario, string set, params object[] values)
        {
            string sql = string.Format(@"UPDATE FBOLETO SET {0}, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE
                                         WHERE CODCOLIGADA = :CODCOLIGADA AND IDBOLETO = :IDBOLETO AND STATUS IN (0, 4)", set);
            if (DBS.QueryExec(sql, values.Concat(new object[] { codUsuario, codColigada, idBoleto }).ToArray()) == 0)
                RMSException.Throw(string.Format("O boleto {0}-{1} não está em aberto.", codColigada, idBoleto));
        }
    }
}

namespace RM.Fin.Lan.Boleto
{
    public class FinBoletoBaixaManualPar
    {
        public int CodColigada { get; set; }
        public int IdBoleto { get; set; }
        public string CodUsuario { get; set; }
        public DateTime DataBaixa { get; set; }
        public DateTime DataSistema { get; set; }
        public string CodMoeda { get; set; }
        public List<Lan.FinLanBaixaFormaPagtoPar> ListFormasPagamento { get; } = new List<Lan.FinLanBaixaFormaPagtoPar>();
    }

    public class FinBoletoCancelamentoPar
    {
        public int CodColigada { get; set; }
        public string CodUsuario { get; set; }
        public DateTime DataSistema { get; set; }
        public bool BloquearCancelamentoBoletoEducacional { get; set; }
        public List<FinAgrupamentoCancelamentoPar> ListaAgrupamento { get; } = new List<FinAgrupamentoCancelamentoPar>();
    }

    public class FinAgrupamentoCancelamentoPar
    {
        public int CodColigada { get; set; }
        public int IdBoleto { get; set; }
    }
}

namespace RM.Fin.Lan.Boleto.Cancelamento
{
    public class FinBoletoCancelamentoOwnerData { }
}

namespace RM.Fin.Banco
{
    /// <summary>Servidor de dados dos convênios (FCONVENIO), pela chave CODCOLIGADA, IDCONVENIO.</summary>
    public class FinConvenioData : RMSDataServer
    {
        protected override void DoGetDataSet(out DataSet dataSet)
        {
            dataSet = new DataSet("FinConvenio");
        }

        protected override void DoReadRecord(DataSet dataSet, object[] primaryKey, object ownerData)
        {
            DBS.QueryFill(dataSet, "FCONVENIO", "SELECT * FROM FCONVENIO WHERE CODCOLIGADA = :CODCOLIGADA AND IDCONVENIO = :IDCONVENIO", primaryKey);
            DataTable table = dataSet.Tables["FCONVENIO"];
            table.PrimaryKey = new[] { table.Columns["CODCOLIGADA"], table.Columns["IDCONVENIO"] };
        }

        protected override void DoSaveRecord(DataSet dataSet, out int rowsAffected, object ownerData)
        {
            rowsAffected = DBS.QueryUpdate(dataSet, "FCONVENIO");
        }
    }
}
