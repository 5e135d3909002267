/*
 * Builds an empty DataSet with a single table, named by CstConst.TABLE_BANK_BILLET_ACCOUNT, whose
 * columns carry the bank_billet_account field names; every column is a string except
 * next_our_number, and no rows or key are set.
 */
using System;
using System.Data;

namespace RM.Cst.BoletoSimples
{
    /// <summary>
    /// Carteira de cobrança enviada ao Boleto Simples: {"bank_billet_account": {...}}.
    /// </summary>
    [Serializable]
    public class BankBilletAccount : DataSet
    {
        public BankBilletAccount()
        {
            DataTable table = Tables.Add(CstConst.TABLE_BANK_BILLET_ACCOUNT);
            foreach (string column in new[] { "bank_contract_slug", "agency_number", "agency_digit", "account_number", "account_digit",
                                              "beneficiary_name", "beneficiary_cnpj_cpf", "beneficiary_address", "extra1", "extra1_digit" })
                table.Columns.Add(column, typeof(string));
            // Typed as object, this column stores whatever value is assigned to it, number or text
            // alike, without converting it.
            table.Columns.Add("next_our_number", typeof(object));
        }
    }
}
