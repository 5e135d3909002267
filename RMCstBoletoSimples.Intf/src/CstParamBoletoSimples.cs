using System;
using System.Data;

namespace RM.Cst.BoletoSimples
{
    /// <summary>
    /// DataSet dos parâmetros da integração com o Boleto Simples (tabela ZPARAMBOLETOSIMPLES, um registro por coligada).
    /// </summary>
    [Serializable]
    public class CstParamBoletoSimples : DataSet
    {
        /// <summary>
        /// Holds one row per company: the primary key on CODCOLIGADA rejects a second row for the
        /// same CODCOLIGADA. Flags and ids are int columns; URL, TOKEN and CODCXA are text.
        /// </summary>
        public CstParamBoletoSimples()
        {
            DataSetName = "CstParamBoletoSimples";
            DataTable table = Tables.Add("ZPARAMBOLETOSIMPLES");
            foreach (string column in new[] { "CODCOLIGADA", "STATUSINTEGRACAO", "AMBIENTE", "USACXABOLETO", "CODCOLCXA", "IDFORMAPAGTO" })
                table.Columns.Add(column, typeof(int));
            foreach (string column in new[] { "URL", "TOKEN", "CODCXA" })
                table.Columns.Add(column, typeof(string));
            table.PrimaryKey = new[] { table.Columns["CODCOLIGADA"] };
        }
    }
}
