/*
 * Declares a serializable parameter object for the remittance process that adds no members beyond
 * its RMSParamsProc base.
 */
using RM.Lib;
using System;
using System.Runtime.Serialization;

namespace RM.Cst.BoletoSimples
{
    [Serializable]
	[DataContract(Namespace = "http://www.valrelin.com.br/RM/")]
	public class CstRemessaBoletoSimplesParamsProc : RMSParamsProc
	{
        public CstRemessaBoletoSimplesParamsProc()
        {

        }
	}
}
