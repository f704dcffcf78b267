/*
 * Builds the same kind of clsRequest POST as the MySQL client, but never throws. Any failure is
 * printed to the console and returned in error1, so callers must always test error1 before reading
 * data or count.
 */
using System;
using System.Data;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace LibDBAzure{
    public class clsDBSQLServer{

        private static string urlBase="https://sqlgateway.example";
       
        /// <summary>
        /// Read once at type initialization. The default applies only when DBFUNCTIONS_URL is
        /// unset.
        /// </summary>
        private static string urlGetData=Environment.GetEnvironmentVariable("DBFUNCTIONS_URL") ?? "https://dbfunctions.example/api/SQLServerGetData";

        public static clsResponse GetData(string server, string dbname, string sql, string format="json"){
            clsResponse resp = new clsResponse();
            try{
                using(var client = new System.Net.WebClient())
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    var url = urlBase + "/sqlserver/getdata";
                    
                    // The request is posted to urlGetData, the value from DBFUNCTIONS_URL or its
                    // default.
                    url = urlGetData;
                    
                    var body = JsonConvert.SerializeObject(new clsRequest() { server = server, dbname = dbname, sql = sql, format = format, token = WelvoRix.clsEncriptarAes.CrearToken() });

                    byte[] Data = Encoding.UTF8.GetBytes(body);
                    byte[] retorno = client.UploadData(url, "POST", Data);
                    
                    resp= JsonConvert.DeserializeObject<clsResponse>(Encoding.UTF8.GetString(retorno));

                    
                }
                
            }catch(Exception ex){
                //Si ocurre un error, lo termina y devuelve la respuesta con el error en error1
                Console.WriteLine(ex.Message);
                resp.error1 = ex.Message;
            }
            
            
            
            
            return resp; 

        }
    }

    


}
