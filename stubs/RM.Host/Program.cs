// Stand-in for TOTVS RM's host: plays RM's part, and no more, to start RMCstBoletoSimples' actions, screens and processes.
//   RM.Host.exe [-c CODCOLIGADA] [-u CODUSUARIO] NAME [ARGS]
//   an action:             opens its screen
//   a process:             runs it on the keys CODCOLIGADA:ID given and prints the result
//   a process's wizard:    opens it on the process named in ARGS
//   a data server:         reads and saves the records of the keys given, running its plug-ins
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RM.Lib;
using RM.Lib.Server;
using RM.Lib.WinForms;

namespace RM.Host
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            List<string> list = args.ToList();
            for (int i; (i = list.FindIndex(a => a == "-c" || a == "-u")) >= 0; list.RemoveRange(i, 2))
            {
                if (list[i] == "-c")
                    RMSSession.Context.CodColigada = int.Parse(list[i + 1]);
                else
                    RMSSession.Context.CodUsuario = list[i + 1];
            }
            if (list.Count == 0)
            {
                Console.Error.WriteLine("Uso: RM.Host.exe [-c CODCOLIGADA] [-u CODUSUARIO] NOME [CHAVES CODCOLIGADA:ID | PROCESSO]");
                return 2;
            }
            List<object[]> keys = list.Skip(1).Where(a => a.Contains(':')).Select(a => a.Split(':').Select(k => (object)int.Parse(k)).ToArray()).ToList();
            try
            {
                Type type = RMSBroker.FindType(list[0]);
                if (typeof(RMSActionMasterView).IsAssignableFrom(type))
                {
                    RMSActionMasterView action = (RMSActionMasterView)Activator.CreateInstance(type);
                    action.Execute();
                    Application.Run(action.Form);
                }
                else if (typeof(RMSFormParamsProc).IsAssignableFrom(type))
                {
                    RMSFormParamsProc wizard = (RMSFormParamsProc)Activator.CreateInstance(type);
                    wizard.ProcessName = list[1];
                    Application.Run(wizard);
                }
                else if (typeof(RMSProcess).IsAssignableFrom(type))
                {
                    RMSProcess process = RMSBroker.CreateServer<RMSProcess>(list[0]);
                    process.Execute(keys);
                    Console.WriteLine(process.Report());
                    return process.Status == RMSProcessStatus.Error ? 1 : 0;
                }
                else
                {
                    RMSDataServer server = RMSBroker.CreateServer<RMSDataServer>(list[0]);
                    foreach (object[] key in keys)
                    {
                        var dataSet = server.GetDataSet();
                        server.ReadRecord(dataSet, key);
                        server.SaveRecord(dataSet);
                        Console.WriteLine("{0}: registro {1} salvo.", server.Caption, string.Join(":", key));
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.GetBaseException().Message);
                return 1;
            }
        }
    }
}
