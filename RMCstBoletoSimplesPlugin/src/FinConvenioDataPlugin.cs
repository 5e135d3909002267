/*
 * Hooks the DoSaveRecordPost event of the FinConvenioData data server, so that after an agreement
 * record is saved, its dataset and user code go to CstSincronizaConvenioPlugin.Sincroniza.
 */
using RM.Lib;
using RM.Lib.Plugin;
using RM.Lib.Server;
using System;

namespace RM.Cst.BoletoSimples.Plugin
{
    [RMSPlgKeyAttr("RM.Fin.Banco.FinConvenioData")]
    public class FinConvenioDataPlugin : RMSPlugin
    {
        protected override void AddEvents()
        {
            base.AddEvent("IRMSCustomDataServer", "DoSaveRecordPost", new DoSaveRecordEventHandle(IRMSCustomDataServer_DoSaveRecordPost));
        }

        private void IRMSCustomDataServer_DoSaveRecordPost(object sender, DoSaveRecordArgs args)
        {
            CstSincronizaConvenioPlugin convenio = new CstSincronizaConvenioPlugin();
            convenio.Sincroniza(args.dataSet, args.CodUsuario);
        }
    }
}
