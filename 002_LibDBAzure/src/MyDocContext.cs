using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace LibDBAzure
{
    /// <summary>
    /// Esta clase envuelve la lógica de manejo de datos de MySQL para esta 
    /// aplicación en especial. 
    /// </summary>
    public  class MyDocContext
    {

        /// <summary>
        /// Table names are fixed in the constructor: tbl_general holds the current document per id
        /// and tbl_general_versiones keeps every saved copy.
        /// </summary>
        private string dbName;
        private string server;
        private string tableName, tableVersiones;
        public MyDocContext(string _server, string _dbName)
        {
            this.dbName = _dbName;
            this.server = _server;
            this.tableName = "tbl_general";
            this.tableVersiones = "tbl_general_versiones";
        }
        /// <summary>
        /// Descarga un documento individual de la base de datos buscándolo por
        /// su id y tomando la versión más reciente según el Stamp.
        /// Si el documento no existe, devuelve una cadena vacía.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>string json del objeto devuelto</returns>
        public string GetDocumentJson(string id)
        {
            try
            {
                // If several rows share the id, ordering by Stamp descending with Limit 1 makes
                // the newest one win.
                string sql = "Select CONVERT(doc USING utf8) as doc from " + this.tableName + " Where id='" + EscapeSql(id) + "' Order By Stamp DESC Limit 1";
                clsResponse resp = clsDBMySQL.GetData(this.server, this.dbName, sql);
                if (!string.IsNullOrEmpty(resp.error1))
                {
                    throw new Exception(resp.error1);
                }
                // An unknown id gives an empty string, not an exception.
                if (resp.data.Rows.Count == 0) { return string.Empty; }
                return resp.data.Rows[0]["doc"].ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Retorna una cadena json con la lista de documentos.
        /// El query está en función del tipo de base de datos
        /// </summary>
        /// <param name="sql">El query para traer los documentos con la forma de Select CONVERT(doc USING utf8) as doc ...</param>
        /// <returns></returns>
        public string GetListDocumentsJson(String sql)
        {
            clsResponse resp = clsDBMySQL.GetData(this.server, this.dbName, sql);
            if (!string.IsNullOrEmpty(resp.error1))
            {
                throw new Exception(resp.error1);
            }
            List<string> resultado = new List<string>();
            foreach (DataRow row in resp.data.Rows)
            {
                resultado.Add(row["doc"].ToString());
            }
            // Each doc is already JSON text, so joining with commas and wrapping in brackets
            // builds an array without reparsing. For docs {"a":1} and {"b":2} the result is
            // [{"a":1},{"b":2}]; zero rows gives [].
            string s = string.Join(",", resultado);
            s = "[" + s + "]";

            return s;
        }

        /// <summary>
        /// Retorna la lista de documentos como String json de un query
        /// Aquí ya retorna la lista de los datos y arma el json en forma como 
        /// un data table.
        /// </summary>
        /// <param name="sql">El query</param>
        /// <returns></returns>
        public string GetListDocumentsJsonOld(String sql)
        {
            clsResponse resp = clsDBMySQL.GetData(this.server, this.dbName, sql);
            if (!string.IsNullOrEmpty(resp.error1))
            {
                throw new Exception(resp.error1);
            }
            // The DataTable is serialized as an array of row objects, one property per column.
            return Newtonsoft.Json.JsonConvert.SerializeObject(resp.data);
        }

        /// <summary>
        /// Descarga un documento de la base de datos, y lo convierte a un tipo - como una clase de objeto.
        /// Se utiliza Newtonsoft.Json.JsonConvert.DeserializeObject
        /// </summary>
        /// <typeparam name="T">Tipo de la salida: la clase del objeto</typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
        public T GetDocument<T>(string id)
        {
            try
            {
                string sql = "Select CONVERT(doc USING utf8) as doc from " +
                  this.tableName + " Where id='" + EscapeSql(id) + "' Order By Stamp DESC Limit 1";

                clsResponse resp = clsDBMySQL.GetData(this.server, this.dbName, sql);
                if (!string.IsNullOrEmpty(resp.error1))
                {
                    throw new Exception(resp.error1);
                }
                // For reference types default(T) is null, so callers must test for null when the
                // id is missing.
                if (resp.data.Rows.Count == 0) { return default(T); }

                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(resp.data.Rows[0]["doc"].ToString());

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Retorna una lista de documentos como un array de tipo T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql">El query para traer los documentos</param>
        /// <returns></returns>
        public List<T> GetListDocuments<T>(String sql)
        {
            try
            {
                clsResponse resp = clsDBMySQL.GetData(this.server, this.dbName, sql);
                if (!string.IsNullOrEmpty(resp.error1))
                {
                    throw new Exception(resp.error1);
                }
                // Never returns null; no rows gives an empty list.
                if (resp.data.Rows.Count == 0) { return new List<T>(); }
                List<T> resultado = new List<T>();
                foreach (DataRow row in resp.data.Rows)
                {
                    try
                    {
                        // A row whose doc fails to deserialize is left out, so the list can be
                        // shorter than the row count.
                        T t = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(row["doc"].ToString());
                        resultado.Add(t);
                    }
                    catch (Exception) { }

                }
                return resultado;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        /// <summary>
        /// Hace el update o la inserción, como un upsert: guarda una copia en la
        /// tabla de versiones, borra el registro actual y lo vuelve a insertar.
        /// Si el documento ya existe, combina el anterior con el nuevo.
        /// Si el json no contiene id o TipoClase, entonces lanza un error
        /// </summary>
        /// <param name="json">El json del objeto a insertar </param>
        /// <returns>Devuelve el número de filas afectadas</returns>
        public int InsertUpdate(string json)
        {
                try {
                JObject obj = JObject.Parse(json);
                // ContainsKey is case-sensitive, so the properties must be named exactly "id" and
                // "TipoClase".
                if (!obj.ContainsKey("id")) { throw new Exception("El json no contiene id"); }
                if (!obj.ContainsKey("TipoClase")) { throw new Exception("El json no contiene el tipo de clase"); }
                // Formatting and parsing again drops fractions of a second: 10:15:30.742 becomes
                // 10:15:30.
                if (!obj.ContainsKey("CreationDate")) { obj.Add("CreationDate", Convert.ToDateTime(DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"))); }
                string id = obj["id"].ToString();
                string tc = obj["TipoClase"].ToString();
                // One UTC stamp is used for both the version row and the current row of this save.
                DateTime stamp = DateTime.Now.ToUniversalTime();
                obj["CreationDate"] = Convert.ToDateTime(DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));

                string jsonold = GetDocumentJson(id);
                string query = "";
                if (string.IsNullOrEmpty(jsonold))
                {
                    // The three statements go to the gateway as one batch, in this order. The copy
                    // goes into the version table first. Then all rows for the id are deleted
                    // before the single insert, which leaves at most one current row per id.
                    query = "Insert into " + this.tableVersiones + " (id, doc, TipoClase, Stamp) Values ('" + EscapeSql(id) + "', '" + EscapeSql(obj.ToString()) + "', '" + EscapeSql(tc) + "', '" + stamp.ToString("yyyy-MM-dd HH:mm:ss") + "');";
                    query = query + "Delete From " + this.tableName + " Where id='" + EscapeSql(id) + "';";
                    query = query + "Insert into " + this.tableName + " (id, doc, TipoClase, Stamp) Values ('" + EscapeSql(id) + "', '" + EscapeSql(obj.ToString()) + "', '" + EscapeSql(tc) + "', '" + stamp.ToString("yyyy-MM-dd HH:mm:ss") + "');";

                    clsResponse resp = clsDBMySQL.GetData(this.server, this.dbName, query);
                    if (!string.IsNullOrEmpty(resp.error1))
                    {
                        throw new Exception(resp.error1);
                    }
                    // The count is whatever the gateway reports for the whole batch.
                    return resp.count;
                }



                // Throws if the stored doc is not a JSON object, before anything is written.
                JObject.Parse(jsonold);
                // The stored doc is the base and the incoming json overrides it. Stored
                // {"a":1,"t":[1,2]} with new {"t":[3]} gives {"a":1,"t":[3]}. TipoClase in tc
                // still comes from the incoming json.
                obj = JObject.Parse(MergeObjects(jsonold, json));

               
                query = "Insert into " + this.tableVersiones + " (id, doc, TipoClase, Stamp) Values ('" + EscapeSql(id) + "', '" + EscapeSql(obj.ToString()) + "', '" + EscapeSql(tc) + "', '" + stamp.ToString("yyyy-MM-dd HH:mm:ss") + "');";
                query = query + "Delete From " + this.tableName + " Where id='" + EscapeSql(id) + "';";
                query = query + "Insert into " + this.tableName + " (id, doc, TipoClase, Stamp) Values ('" + EscapeSql(id) + "', '" + EscapeSql(obj.ToString()) + "', '" + EscapeSql(tc) + "', '" + stamp.ToString("yyyy-MM-dd HH:mm:ss") + "');";

                clsResponse resp2 = clsDBMySQL.GetData(this.server, this.dbName, query);
                if (!string.IsNullOrEmpty(resp2.error1))
                {
                    throw new Exception("Error en la respuesta del server del Insert:"+resp2.error1+". El Json es " + json);
                }
                return resp2.count;
            }
            catch (Exception ex) {
                // Any failure, including a malformed json, comes out as a new exception whose
                // message carries the json.
                throw new Exception("Error en el InsertUpdate:"+ex.Message+". El Json es " + json );
            }

        }

        private int InsertUpdateOld(string json)
        {
            try
            {
                JObject obj = JObject.Parse(json);
                if (!obj.ContainsKey("id")) { throw new Exception("El json no contiene id"); }
                if (!obj.ContainsKey("TipoClase")) { throw new Exception("El json no contiene el tipo de clase"); }
                string id = obj["id"].ToString();
                string tc = obj["TipoClase"].ToString();
                DateTime stamp = DateTime.Now;
                string query = "Insert into " + this.tableVersiones + " (id, doc, TipoClase, Stamp) Values ('" + EscapeSql(id) + "', '" + EscapeSql(obj.ToString()) + "', '" + EscapeSql(tc) + "', '" + stamp.ToString("yyyy-MM-dd HH:mm:ss") + "');";
                query = query + "Delete From " + this.tableName + " Where id='" + EscapeSql(id) + "';";
                query = query + "Insert into " + this.tableName + " (id, doc, TipoClase, Stamp) Values ('" + EscapeSql(id) + "', '" + EscapeSql(obj.ToString()) + "', '" + EscapeSql(tc) + "', '" + stamp.ToString("yyyy-MM-dd HH:mm:ss") + "');";

                clsResponse resp = clsDBMySQL.GetData(this.server, this.dbName, query);
                if (!string.IsNullOrEmpty(resp.error1))
                {
                    throw new Exception(resp.error1);
                }
                return resp.count;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// The object must serialize with properties named "id" and "TipoClase", or the string
        /// overload rejects it.
        /// </summary>
        public void InsertUpdate(object nR)
        {
            string json = "";
            try
            {
                json = JsonConvert.SerializeObject(nR);
                InsertUpdate(json);
            }
            catch (Exception ex) { throw new Exception("Error en el InsertUpdate:"+ex.Message+". El Json es " + json ); }
        }

        /// <summary>
        /// Usa el id d eun json que tenemos para buscar el registro en la 
        /// base de datos y borrarlo.
        /// Tambien guarda una copia en la tabla de versiones.
        /// Si no lo encuentra lanza un error
        /// </summary>
        /// <param name="id"></param>
        /// <returns>Devuelve el número de filas afectadas</returns>
        public int Destroy(string id)
        {
            // An unknown id yields an empty string, which JObject.Parse rejects, so Destroy throws
            // instead of returning 0.
            string jsonold = GetDocumentJson(id);
            return Delete(jsonold);
        }
        /// <summary>
        /// Borra un registro en una bd, tomando el id del json y el nombre de la
        /// tabla que contiene este campo como id.
        /// </summary>
        /// <param name="json">El json del objeto a borrar, de la tabla tbl_general</param>
        /// <returns>Devuelve el número de filas afectadas.</returns>
        public int Delete(string json)
        {
            try
            {
                JObject obj = JObject.Parse(json);
                if (!obj.ContainsKey("id")) { throw new Exception("El json no contiene id"); }
                if (!obj.ContainsKey("TipoClase")) { throw new Exception("El json no contiene el tipo de clase"); }
                string id = obj["id"].ToString();
                //Insertar el registro en el log para hacer una auditoráia del registro borrado.
                InsertUpdate(json);
                string query = "Delete From " + this.tableName + " Where id='" + EscapeSql(id) + "';";

                return clsDBMySQL.GetData(this.server, this.dbName, query).count;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private static string MergeObjects(String json1, String json2)
        {
            JObject obj1 = JObject.Parse(json1);
            JObject obj2 = JObject.Parse(json2);
            // Arrays in json2 replace those in json1 instead of being appended. Null handling is
            // left at its default, so a null in json2 does not clear a value in json1.
            obj1.Merge(obj2, new JsonMergeSettings
            {
                MergeArrayHandling = MergeArrayHandling.Replace
            });
            return obj1.ToString();
        }

        /// <summary>
        /// Quotes are doubled and backslashes doubled, so O'Brien\x becomes O''Brien\\x. Null is
        /// returned as is and concatenates as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null) { return value; }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
