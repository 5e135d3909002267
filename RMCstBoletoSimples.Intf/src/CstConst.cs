/*
 * Holds the shared string constants: API resource paths, table names and the status values used
 * for paid and canceled billets.
 */
namespace RM.Cst.BoletoSimples
{
    public static class CstConst
    {
        public const string API_BANK_BILLET = "bank_billets";
        /// <summary>
        /// The {0} placeholder means this path must go through string.Format before use; used
        /// as-is, the braces stay in the path.
        /// </summary>
        public const string API_BANK_BILLET_ACCOUNT = "bank_billet_accounts{0}";

        public const string TABLE_BANK_BILLET = "bank_billet";
        public const string TABLE_BANK_BILLET_ACCOUNT = "bank_billet_account";

        public const string API_EVENTS = "events";

        public const string status_boleto_pago = "paid";
        public const string status_boleto_cancelado = "canceled";
    }
}
