// Stand-in for TOTVS RM (RM.Lib.Server, RM.Lib.Plugin): servers, data servers, processes and plug-ins, run in process.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using RM.Lib.Data;
using RM.Lib.Plugin;

namespace RM.Lib.Server
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RMSServerInfoAttribute : Attribute
    {
        public RMSServerInfoAttribute(Type resources, string captionName, string module)
        {
            Caption = RMSBroker.GetResource(resources, captionName);
        }

        public string Caption { get; }
    }

    public class RMSServer : IRMSServer, IDisposable
    {
        public RMSDBS DBS { get; private set; }

        public void InitServer()
        {
            if (DBS == null)
                DBS = new RMSDBS();
        }

        public string Caption
        {
            get { return GetType().GetCustomAttribute<RMSServerInfoAttribute>()?.Caption ?? GetType().Name; }
        }

        public void Dispose()
        {
            DBS = null;
        }
    }

    /// <summary>Módulo de negócio criado por um processo, sobre o mesmo banco.</summary>
    public class RMSModule
    {
        public RMSDBS DBS { get; internal set; }
    }

    public delegate void DoSaveRecordEventHandle(object sender, DoSaveRecordArgs args);

    public class DoSaveRecordArgs : EventArgs
    {
        public DataSet dataSet;
        public string CodUsuario;
    }

    public abstract class RMSDataServer : RMSServer, IRMSDataServer
    {
        protected abstract void DoGetDataSet(out DataSet dataSet);

        protected virtual void DoReadView(DataSet dataSet, object[] filter, object ownerData)
        {
            RMSException.Throw("Visão não disponível.");
        }

        protected abstract void DoReadRecord(DataSet dataSet, object[] primaryKey, object ownerData);

        protected abstract void DoSaveRecord(DataSet dataSet, out int rowsAffected, object ownerData);

        public DataSet GetDataSet()
        {
            DoGetDataSet(out DataSet dataSet);
            return dataSet;
        }

        public void ReadRecord(DataSet dataSet, object[] primaryKey)
        {
            InitServer();
            dataSet.Clear();
            DoReadRecord(dataSet, primaryKey, null);
        }

        /// <summary>Grava o registro e executa, na mesma transação, os plug-ins "DoSaveRecordPost" deste servidor.</summary>
        public int SaveRecord(DataSet dataSet)
        {
            InitServer();
            DoSaveRecordArgs args = new DoSaveRecordArgs { dataSet = dataSet.Copy(), CodUsuario = RMSSession.Context.CodUsuario };
            DBS.BeginTransaction();
            try
            {
                DoSaveRecord(dataSet, out int rowsAffected, null);
                RMSPlugin.Raise(GetType().FullName, "IRMSCustomDataServer", "DoSaveRecordPost", this, args);
                DBS.Commit();
                return rowsAffected;
            }
            catch
            {
                DBS.Rollback();
                throw;
            }
        }
    }

    public class RMSServerLog
    {
        private readonly StringBuilder text = new StringBuilder();

        public void Open(string logName)
        {
            text.AppendLine(logName);
        }

        public void Write(string logName, string message)
        {
            text.Append(message);
        }

        public void Close(string logName)
        {
            text.AppendLine();
        }

        public string Text
        {
            get { return text.ToString(); }
        }
    }

    public abstract class RMSProcess : RMSServer
    {
        public RMSProcessStatus Status { get; set; }
        public string StatusMessage { get; set; }
        public RMSServerLog ServerLog { get; } = new RMSServerLog();

        protected abstract void DoReadParams(out RMSParamsProc paramsProc, object ownerData);

        protected abstract void DoExecute(RMSParamsProc Params);

        protected T CreateModule<T>() where T : RMSModule, new()
        {
            return new T { DBS = DBS };
        }

        /// <summary>Executa o processo, como o RM, para o usuário do contexto e as chaves selecionadas.</summary>
        public void Execute(IEnumerable<object[]> primaryKeys)
        {
            InitServer();
            DoReadParams(out RMSParamsProc paramsProc, null);
            paramsProc.CodUsuario = RMSSession.Context.CodUsuario;
            paramsProc.PrimaryKeyList = primaryKeys.ToList();
            DoExecute(paramsProc);
        }

        /// <summary>O resultado que o RM mostra: título, status, mensagem e log.</summary>
        public string Report()
        {
            return string.Format("{0}{1}Status: {2}{1}{3}{1}{4}", Caption, Environment.NewLine, Status, StatusMessage, ServerLog.Text).TrimEnd();
        }
    }
}

namespace RM.Lib.Plugin
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RMSPlgKeyAttr : Attribute
    {
        public RMSPlgKeyAttr(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }

    public abstract class RMSPlugin
    {
        private readonly List<Tuple<string, string, Delegate>> events = new List<Tuple<string, string, Delegate>>();

        protected abstract void AddEvents();

        protected void AddEvent(string interfaceName, string eventName, Delegate handler)
        {
            events.Add(Tuple.Create(interfaceName, eventName, handler));
        }

        /// <summary>Executa o evento nos plug-ins cujo RMSPlgKeyAttr é o nome do servidor; a exceção de um plug-in chega a quem chamou.</summary>
        public static void Raise(string serverName, string interfaceName, string eventName, object sender, EventArgs args)
        {
            foreach (Type type in RMSBroker.Types().Where(t => typeof(RMSPlugin).IsAssignableFrom(t) && t.GetCustomAttributes<RMSPlgKeyAttr>().Any(a => a.Key == serverName)))
            {
                RMSPlugin plugin = (RMSPlugin)Activator.CreateInstance(type);
                plugin.AddEvents();
                foreach (Tuple<string, string, Delegate> e in plugin.events.Where(e => e.Item1 == interfaceName && e.Item2 == eventName))
                {
                    try
                    {
                        e.Item3.DynamicInvoke(sender, args);
                    }
                    catch (TargetInvocationException ex)
                    {
                        ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                }
            }
        }
    }
}
