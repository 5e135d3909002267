/*
 * Builds an empty DataSet with a single table, named by CstConst.TABLE_BANK_BILLET, whose columns
 * carry the bank_billet field names, so that one row can hold one billet; no rows are added and no
 * primary key is set.
 */
using System;
using System.Data;

namespace RM.Cst.BoletoSimples
{
    /// <summary>
    /// Boleto enviado ao Boleto Simples: {"bank_billet": {...}}.
    /// </summary>
    [Serializable]
    public class BankBillet : DataSet
    {
        public BankBillet()
        {
            DataTable table = Tables.Add(CstConst.TABLE_BANK_BILLET);
            table.Columns.Add("bank_billet_account_id", typeof(int));
            table.Columns.Add("amount", typeof(decimal));
            table.Columns.Add("expire_at", typeof(DateTime));
            // Every other field, including each part of the customer's address, is a string
            // column; only the account id, amount and expiry date keep typed columns.
            foreach (string column in new[] { "description", "customer_person_name", "customer_cnpj_cpf", "customer_zipcode", "customer_email",
                                              "customer_address", "customer_city_name", "customer_state", "customer_neighborhood" })
                table.Columns.Add(column, typeof(string));
        }
    }
}
