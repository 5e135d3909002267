/*
 * Declares a WCF service contract with one operation, which inserts parameters for a given
 * codColigada, alongside the inherited server contracts.
 */
using RM.Lib;
using System;
using System.ServiceModel;

namespace RM.Cst.BoletoSimples
{
    [ServiceContract(Namespace = "http://www.valrelin.com.br/RM/")]
    public interface ICstParmBoletoSimples : IRMSDataServer, IRMSServer, IDisposable
    {
        #region OperationContract

        [OperationContract]
        void InsertParamBoletoSimples(int codColigada);

        #endregion
    }
}
