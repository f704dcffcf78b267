using System;
using System.Data;

namespace LibDBAzure
{
    public class clsRequestResponse
    {

        public clsRequestResponse()
        {
        }
    }
    
    /// <summary>
    /// Body posted to the gateways. With no attributes, Newtonsoft uses the property names as
    /// written, lowercase, as the JSON keys.
    /// </summary>
    public class clsRequest
    {
        public string server { get; set; }
        public string dbname { get; set; }
        public string passwd { get; set; }
        public string sql { get; set; }
        public string format { get; set; }
        public bool isRS { get; set; }
        public string token { get; set; }

        /// <summary>
        /// Validity depends only on the token; the other fields are not checked.
        /// </summary>
        public bool ValidarRequest()
        {
            return WelvoRix.clsEncriptarAes.ValToken(this.token);

        }

    }
    /// <summary>
    /// Filled by deserializing the gateway reply. A non-empty error1 means the call failed, and
    /// data may then be null.
    /// </summary>
    public class clsResponse
    {


        public DataTable data { get; set; }
        public string format { get; set; }
        public string error1 { get; set; }
        /// <summary>
        /// clsDBMySQL callers return this as the affected row count.
        /// </summary>
        public int count { get; set; }
        public string csv { get; set; }
        public string url { get; set; }

    }
    public class clsCosmosResponse{
        

        /// <summary>
        /// Puede devolver una variable de tipo JSON
        /// o un array de objetos JSON conviriténdolos previamente a String
        /// </summary>
        public String data { get; set; }

        /// <summary>
        /// Un error que se haya podido generar desde el API en la llamada de 
        /// de la función.
        /// </summary>
        public String error1 { get; set; }
        
        /// <summary>
        /// tiempo en milisegundos que tomó el proceso
        /// </summary>
        public double tiempo { get; set; }
        
        /// <summary>
        /// Cuenta las iteraciones que usó la consulta de Cosmos DB
        /// </summary>
        public int iteraciones { get; set; }
        
        
        public double totalcost { get; set; }


        public override string ToString()
        {
            return String.Format("Tiempo {0}, Iteraciones: {1}, Costo {2}, Error: {3}",tiempo, iteraciones, totalcost, error1);
        }
        
        /// <summary>
        /// Crea el objeto vacío.
        /// </summary>
        public clsCosmosResponse()
        {
        }



    }
}
