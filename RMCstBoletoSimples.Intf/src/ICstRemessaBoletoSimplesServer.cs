/*
 * Declares a WCF service contract whose one operation takes rows as untyped object arrays plus a
 * user code.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using RM.Lib;

namespace RM.Cst.BoletoSimples
{
    [ServiceContract(Namespace = "http://www.valrelin.com.br/RM/")]
    public interface ICstRemessaBoletoSimplesServer : IRMSServer, IDisposable
    {
        /// <summary>
        /// The contract fixes no layout for each object array, so caller and implementation must
        /// agree on the order of positions.
        /// </summary>
        [OperationContract]
        void SincronizarBoleto(List<object[]> listaBoletos, string codUsuario);
    }
}
