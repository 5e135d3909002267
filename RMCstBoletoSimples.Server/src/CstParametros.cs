/*
 * Loads the integration settings once, in the constructor, from the first row of an unfiltered
 * read of ZPARAMBOLETOSIMPLES, into public fields read by the processes and by CstRest.
 */
using System.Data;
using RM.Lib;
using RM.Lib.Server;

namespace RM.Cst.BoletoSimples
{
    public class CstParametros : RMSServer
    {
        public int Ambiente;
        public string TokenAcesso;
        public string Url;
        public int Status;
        public bool UsaContaCxaBoleto;
        public int CodColContaCxa;
        public string ContaCxa;
        public int CodColFormaPagto;
        public int? IdFormaPagto;

        /// <summary>
        /// With no row every field keeps its default, so Status is 0 and the processes treat the
        /// integration as inactive. A null IDFORMAPAGTO stays null rather than becoming 0, which
        /// BaixaBoleto checks.
        /// </summary>
        public CstParametros()
        {
            InitServer();

            DataTable dtParams = DBS.QuerySelect("", "SELECT * FROM ZPARAMBOLETOSIMPLES (NOLOCK)");
            if (dtParams.Rows != null && dtParams.Rows.Count > 0)
            {
                Ambiente = RMSConvert.ToInt32(dtParams.Rows[0]["AMBIENTE"]);
                TokenAcesso = RMSConvert.ToString(dtParams.Rows[0]["TOKEN"]);
                Url = RMSConvert.ToString(dtParams.Rows[0]["URL"]);
                Status = RMSConvert.ToInt32(dtParams.Rows[0]["STATUSINTEGRACAO"]);
                CodColContaCxa = RMSConvert.ToInt32(dtParams.Rows[0]["CODCOLCXA"]);
                ContaCxa = RMSConvert.ToString(dtParams.Rows[0]["CODCXA"]);
                IdFormaPagto = dtParams.Rows[0].IsNull("IDFORMAPAGTO") ? (int?)null : RMSConvert.ToInt32(dtParams.Rows[0]["IDFORMAPAGTO"]);
                UsaContaCxaBoleto = RMSConvert.ToBoolean(dtParams.Rows[0]["USACXABOLETO"]);
            }
        }
    }
}
