/*
 * Runs SQL through a remote HTTP gateway rather than a direct MySQL connection. GetData packs the
 * server, database, SQL text, format and a token from CrearToken into a clsRequest. It POSTs that
 * as UTF-8 JSON and deserializes the reply into clsResponse. Errors the gateway reports come back
 * in error1 for the caller to check. Transport or parsing failures are thrown instead.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Data;


namespace LibDBAzure

{
    public class clsDBMySQL
    {
        
        /// <summary>
        /// Read once, when the class is first used. The default applies only if DBGATEWAY_URL is
        /// unset.
        /// </summary>
        private static string urlBase = Environment.GetEnvironmentVariable("DBGATEWAY_URL") ?? "https://dbgateway.example";

        public static string Version = "LighSailConCloudflare2";  //La versión es para poderla identificar en puntos del listado, por ejemplo en  inserts updates y sesions.


        public static clsResponse GetData(string server, string dbname, string sql, string format = "json")
        {
            // Declared outside the try so the catch can append the raw reply. If UploadData itself
            // fails, the reply stays empty.
            string sret = "";
            clsResponse resp = new clsResponse();
            try
            {
                using (var client = new System.Net.WebClient())
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    var url = urlBase + "/mysql/getdata";
                    var body = JsonConvert.SerializeObject(new clsRequest() { server = server, dbname = dbname, sql = sql, format = format, token = WelvoRix.clsEncriptarAes.CrearToken() });

                    byte[] Data = Encoding.UTF8.GetBytes(body);
                    byte[] retorno = client.UploadData(url, "POST", Data);
                    sret = System.Text.Encoding.UTF8.GetString(retorno);
                    resp = JsonConvert.DeserializeObject<clsResponse>(sret);

                }

            }
            catch (Exception ex)
            {
                // Carries the gateway text that could not be deserialized.
                throw new Exception("Error en LibAzureDB Get Data: " + ex.Message + ". " + sret);
            }
            return resp;
        }


    }
}
