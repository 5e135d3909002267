/*
 * Data server for the integration parameter table ZPARAMBOLETOSIMPLES: it supplies the typed
 * dataset, reads all rows for the view or one company's row by primary key, saves changes back,
 * and can insert a default row for a company.
 */
using System.Data;
using System.ServiceModel;
using RM.Lib;
using RM.Lib.Server;

namespace RM.Cst.BoletoSimples
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true), RMSServerInfo(typeof(Properties.Resources), "SCstCaptionParBoletoSimplesData", "F")]
    public class CstParBoletoSimplesData : RMSDataServer, ICstParmBoletoSimples
    {
        protected override void DoGetDataSet(out DataSet dataSet)
        {
            dataSet = new CstParamBoletoSimples();
        }

        protected override void DoReadView(DataSet dataSet, object[] filter, object ownerData)
        {
            DBS.QueryFill(dataSet, "ZPARAMBOLETOSIMPLES", "SELECT * FROM ZPARAMBOLETOSIMPLES (NOLOCK)");
        }

        protected override void DoReadRecord(DataSet dataSet, object[] primaryKey, object ownerData)
        {
            DBS.QueryFill(dataSet, "ZPARAMBOLETOSIMPLES", "SELECT * FROM ZPARAMBOLETOSIMPLES (NOLOCK) WHERE CODCOLIGADA = :CODCOLIGADA /*AND*/", primaryKey);
        }

        protected override void DoSaveRecord(DataSet dataSet, out int rowsAffected, object ownerData)
        {
            rowsAffected = DBS.QueryUpdate(dataSet, "ZPARAMBOLETOSIMPLES");
        }

        /// <summary>
        /// Inserts a row with STATUSINTEGRACAO 1, AMBIENTE 0 (the sandbox address in CstRest) and
        /// USACXABOLETO 0. Any exception from the insert is swallowed, so a failed insert returns
        /// normally.
        /// </summary>
        public void InsertParamBoletoSimples(int codColigada)
        {
            InitServer();
            try
            {
                DBS.QueryExec("INSERT INTO ZPARAMBOLETOSIMPLES (CODCOLIGADA,STATUSINTEGRACAO,AMBIENTE,USACXABOLETO) VALUES (:1,:2,:3,:4)", codColigada, 1, 0, 0);
            }
            catch { }
        }
    }
}
