// Stand-in for TOTVS RM (RM.Lib, RM.Lib.Client): the host's members that RMCstBoletoSimples calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;

namespace RM.Lib
{
    public class RMSException : Exception
    {
        public RMSException(string message) : base(message) { }

        public static void Throw(string message)
        {
            throw new RMSException(message);
        }
    }

    /// <summary>Conversões com a cultura invariante; nulo, DBNull e texto vazio dão o padrão.</summary>
    public static class RMSConvert
    {
        private static bool IsNull(object value)
        {
            return value == null || value == DBNull.Value || value as string == string.Empty;
        }

        public static int ToInt32(object value, int defaultValue = 0)
        {
            return IsNull(value) ? defaultValue : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static short ToInt16(object value)
        {
            return IsNull(value) ? (short)0 : Convert.ToInt16(value, CultureInfo.InvariantCulture);
        }

        public static decimal ToDecimal(object value)
        {
            return IsNull(value) ? 0m : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        public static DateTime ToDateTime(object value)
        {
            return IsNull(value) ? DateTime.MinValue : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        public static bool ToBoolean(object value)
        {
            if (IsNull(value))
                return false;
            return value is string text ? text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        public static string ToString(object value)
        {
            return IsNull(value) ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public static class RMSCulture
    {
        public static string GetSysCurrencySymbol()
        {
            return "R$";
        }
    }

    public class ObjectList<T> : List<T> { }

    public enum RMSProcessStatus { Success, Warning, Error }

    [Serializable, DataContract]
    public class RMSParamsProc
    {
        [DataMember] public string CodUsuario { get; set; }
        [DataMember] public List<object[]> PrimaryKeyList { get; set; } = new List<object[]>();
    }

    public interface IRMSServer { }

    public interface IRMSDataServer : IRMSServer
    {
        DataSet GetDataSet();
        void ReadRecord(DataSet dataSet, object[] primaryKey);
        int SaveRecord(DataSet dataSet);
    }

    public class RMSContext
    {
        public int CodColigada { get; set; } = 1;
        /// <summary>
        /// Coligada 1 and user "mestre" are fixed values in this stub; in RM the session context
        /// comes from the logged-in user and the coligada chosen at login.
        /// </summary>
        public string CodUsuario { get; set; } = "mestre";
    }

    public static class RMSSession
    {
        public static RMSContext Context { get; } = new RMSContext();
    }

    /// <summary>Cria, no próprio processo, a classe de um nome entre os assemblies RM.* ao lado deste.</summary>
    public static class RMSBroker
    {
        private static bool loaded;

        public static T CreateServer<T>(string name)
        {
            object server = Activator.CreateInstance(FindType(name));
            (server as Server.RMSServer)?.InitServer();
            return (T)server;
        }

        public static Type FindType(string name)
        {
            Type type = Types().FirstOrDefault(t => t.Name == name || t.FullName == name);
            if (type == null)
                RMSException.Throw(string.Format("Classe '{0}' não encontrada.", name));
            return type;
        }

        public static IEnumerable<Type> Types()
        {
            if (!loaded)
            {
                foreach (string file in Directory.GetFiles(Path.GetDirectoryName(typeof(RMSBroker).Assembly.Location), "RM.*.dll"))
                    Assembly.LoadFrom(file);
                loaded = true;
            }
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name.StartsWith("RM.")).SelectMany(a => a.GetTypes());
        }

        /// <summary>Texto do recurso de uma classe Properties.Resources.</summary>
        public static string GetResource(Type resources, string name)
        {
            PropertyInfo manager = resources.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return ((ResourceManager)manager.GetValue(null)).GetString(name);
        }
    }
}

namespace RM.Lib.Client
{
    [AttributeUsage(AttributeTargets.Class)]
    public class HostClientEnabledAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActionInfoAttribute : Attribute
    {
        public ActionInfoAttribute(Type resources, string captionName, string module, int index)
        {
            Caption = RMSBroker.GetResource(resources, captionName);
        }

        public string Caption { get; }
    }
}
