/*
 * Sends JSON requests to the billing API and returns each response as a DataSet. The base address
 * comes from the environment stored in the parameter table, and the access token goes in a Basic
 * Authorization header. The JSON reply is turned into XML and then into DataSet tables, whose
 * names let callers tell a success (TRANSACAO) from an HTTP error body (ERRO).
 */
using System;
using System.Data;
using RM.Lib;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Newtonsoft.Json;

namespace RM.Cst.BoletoSimples
{
    public class CstRest
    {
        private CstParametros param = new CstParametros();

        /// <summary>
        /// Ambiente 0 selects the sandbox address, 1 the production address, and any other value
        /// the URL stored in the parameters.
        /// </summary>
        private string Url
        {
            get
            {
                if (param.Ambiente == 0)
                    return "https://sandbox.boletosimples.com.br/api/v1";
                else if (param.Ambiente == 1)
                    return "https://boletosimples.com.br/api/v1";
                else
                    return param.Url;
            }
        }

        public DataSet RequestJson(DataSet dataSet, string method, string endPoint)
        {
            string jsonString = string.Empty;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}", Url, endPoint));
            request.ContentType = "application/json";
            request.UserAgent = "VALRELIN Linha RM (suporte@integracao.example)";
            // The token is sent as the user name with the fixed password X, Base64 encoded.
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(string.Format("{0}:X", param.TokenAcesso)));
            request.Method = method;

            if (dataSet != null)
            {
                // Removing the brackets turns each table's row array into a single object, e.g.
                // {"t":[{"a":1}]} becomes {"t":{"a":1}}, matching the one-row DataSet that
                // GetDataSet builds.
                jsonString = JsonConvert.SerializeObject(dataSet).Replace("[", "").Replace("]", "");

                byte[] data = Encoding.UTF8.GetBytes(jsonString);
                // ContentLength is set before the request stream is opened.
                request.ContentLength = data.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(data, 0, data.Length);
            }

            try
            {
                WebResponse response = request.GetResponse();
                string responseText = null;

                using (Stream responseStream = response.GetResponseStream())
                {
                    responseText = ReadResponseText(responseStream);
                }

                // ReadResponseText decodes the whole memory buffer, which ends in zero bytes past
                // the data, so trailing '\0' characters are trimmed before testing for an empty
                // body.
                if (responseText.TrimEnd('\0') != string.Empty)
                {
                    // The events reply is wrapped in an evento property so the converted DataSet
                    // has a table named evento, which ConsultarStatusBoleto looks for.
                    if (endPoint == CstConst.API_EVENTS)
                        responseText = "{\"evento\":" + responseText + "}";

                    return ConvertToDataSet(responseText, "TRANSACAO");
                }

                return new DataSet();
            }
            catch (WebException ex)
            {
                // An HTTP error that carries a body is returned as a DataSet under the ERRO root
                // instead of thrown, so callers inspect tables such as errors; a failure with no
                // response, such as a connection error, is rethrown.
                WebResponse responseWithException = ex.Response;

                if (responseWithException == null)
                {
                    throw ex;
                }

                string responseText;
                using (Stream responseStream = responseWithException.GetResponseStream())
                {
                    responseText = ReadResponseText(responseStream);
                }
                return ConvertToDataSet(responseText, "ERRO");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// DeserializeXmlNode wraps the JSON in a root element named tableName, and ReadXml infers
        /// tables from the elements; for example {"id":7} under TRANSACAO yields a TRANSACAO table
        /// with one row whose id column is 7.
        /// </summary>
        private static DataSet ConvertToDataSet(string responseJson, string tableName)
        {
            XmlDocument xmlDoc = JsonConvert.DeserializeXmlNode(responseJson, tableName);
            XmlReader xmlReader = new XmlNodeReader(xmlDoc);

            DataSet ds = new DataSet();
            ds.ReadXml(xmlReader);

            return ds;
        }

        /// <summary>
        /// Copies the stream in 4 KB chunks into a memory stream with 64 KB initial capacity and
        /// decodes it as UTF-8. GetBuffer returns the whole internal buffer, so a 100-byte reply
        /// decodes 65,536 bytes, the last 65,436 of them zeros.
        /// </summary>
        private static string ReadResponseText(Stream stream)
        {
            string responseText = null;

            using (MemoryStream memoryStream = new MemoryStream(1024 * 64))
            {
                byte[] buffer = new byte[1024 * 4];
                int bytesRead;

                while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                    memoryStream.Write(buffer, 0, bytesRead);

                byte[] dataStream = memoryStream.GetBuffer();
                responseText = Encoding.UTF8.GetString(dataStream);
            }

            return responseText;
        }
    }
}
