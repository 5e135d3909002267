// Stand-in for the Boleto Simples REST API (/api/v1): a small in-memory HTTP server on 127.0.0.1
// answering the calls that RMCstBoletoSimples makes, plus the API's own pay and cancel calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BoletoSimplesApi
{
    public class Api
    {
        private static readonly string[] AccountRequired = { "bank_contract_slug", "agency_number", "account_number", "beneficiary_name", "beneficiary_cnpj_cpf" };
        private static readonly string[] BilletRequired = { "amount", "expire_at", "customer_person_name", "customer_cnpj_cpf" };

        private readonly HttpListener listener = new HttpListener();
        private readonly List<JObject> accounts = new List<JObject>();
        private readonly List<JObject> billets = new List<JObject>();
        private readonly JArray events = new JArray();
        private int lastId;

        public Api(int port)
        {
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/api/v1/", port));
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    catch (ObjectDisposedException) { return; }
                    lock (this)
                    {
                        try { Answer(context); }
                        catch (Exception ex) { Console.Error.WriteLine(ex.Message); }
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>
        /// This stub answers every request without looking at its Authorization header, unlike the
        /// real Boleto Simples API, which refuses calls that carry no access token.
        /// </summary>
        private void Answer(HttpListenerContext context)
        {
            string[] path = context.Request.Url.AbsolutePath.Substring("/api/v1/".Length).Trim('/').Split('/');
            string route = context.Request.HttpMethod + " " + path[0] + (path.Length > 1 ? " {id}" : "") + (path.Length > 2 ? " " + path[2] : "");
            JObject body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = JsonConvert.DeserializeObject<JObject>(reader.ReadToEnd()) ?? new JObject();
            JObject found = path.Length > 1 ? (path[0] == "bank_billets" ? billets : accounts).FirstOrDefault(o => (string)o["id"] == path[1]) : null;
            if (path.Length > 1 && found == null)
            {
                Reply(context, 404, Errors(new JObject { ["id"] = new JArray("não encontrado") }));
                return;
            }
            switch (route)
            {
                case "GET bank_billet_accounts":
                    Reply(context, 200, new JArray(accounts));
                    break;
                case "POST bank_billet_accounts":
                    Create(context, accounts, (JObject)body["bank_billet_account"], AccountRequired, null);
                    break;
                case "PUT bank_billet_accounts {id}":
                    JObject changes = (JObject)body["bank_billet_account"] ?? new JObject();
                    JObject merged = (JObject)found.DeepClone();
                    merged.Merge(changes);
                    if (!Invalid(context, merged, AccountRequired))
                    {
                        found.Merge(changes);
                        Reply(context, 204, null);
                    }
                    break;
                case "GET bank_billets":
                    Reply(context, 200, new JArray(billets));
                    break;
                case "POST bank_billets":
                    Create(context, billets, (JObject)body["bank_billet"], BilletRequired, "opened");
                    break;
                case "PUT bank_billets {id} pay":
                    found["status"] = "paid";
                    found["paid_at"] = DateTime.Today.ToString("yyyy-MM-dd");
                    found["paid_amount"] = found["amount"];
                    Event(found, "paid");
                    Reply(context, 204, null);
                    break;
                case "PUT bank_billets {id} cancel":
                    found["status"] = "canceled";
                    Event(found, "canceled");
                    Reply(context, 204, null);
                    break;
                case "GET events":
                    Reply(context, 200, events);
                    break;
                default:
                    Reply(context, 404, Errors(new JObject { ["path"] = new JArray("não encontrado") }));
                    break;
            }
        }

        private void Create(HttpListenerContext context, List<JObject> list, JObject item, string[] required, string status)
        {
            item = item ?? new JObject();
            if (Invalid(context, item, required))
                return;
            if (status != null && !accounts.Any(a => (string)a["id"] == (string)item["bank_billet_account_id"]))
            {
                Reply(context, 422, Errors(new JObject { ["bank_billet_account_id"] = new JArray("não encontrada") }));
                return;
            }
            item["id"] = ++lastId;
            if (status != null)
            {
                item["status"] = status;
                item["paid_at"] = null;
                item["paid_amount"] = null;
                Event(item, "created");
            }
            list.Add(item);
            Reply(context, 201, item);
        }

        private static bool Invalid(HttpListenerContext context, JObject item, string[] required)
        {
            JObject errors = new JObject();
            foreach (string field in required.Where(f => string.IsNullOrWhiteSpace((string)item[f])))
                errors[field] = new JArray("não pode ficar em branco");
            if (errors.Count > 0)
                Reply(context, 422, Errors(errors));
            return errors.Count > 0;
        }

        private void Event(JObject billet, string code)
        {
            events.Add(new JObject
            {
                ["id"] = events.Count + 1,
                ["code"] = "bank_billet." + code,
                ["data"] = new JObject { ["object"] = billet.DeepClone() },
                ["occurred_at"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")
            });
        }

        private static JObject Errors(JObject errors)
        {
            return new JObject { ["errors"] = errors };
        }

        private static void Reply(HttpListenerContext context, int status, JToken json)
        {
            context.Response.StatusCode = status;
            if (json != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
            }
            context.Response.Close();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 3000;
            new Api(port).Start();
            Console.WriteLine("Boleto Simples (stand-in) em http://127.0.0.1:{0}/api/v1", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
