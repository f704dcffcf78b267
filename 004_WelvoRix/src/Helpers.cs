/*
 * Static helpers that share no state, grouped by task: HTTP lookups of the machine's public
 * address and calling code, which swallow failures and return "" or 0; conversion of a JSON array
 * of objects to CSV text or an HTML table, and of comma-separated text to a DataTable with guessed
 * column types; detection of a file's text encoding; day and month names in the es-HN culture;
 * email and base64 checks and conversions; environment variable access; and random locator
 * strings. Each call builds its own culture, Random or character table. The locator builders take
 * their random parts from GetRecordLocator, and GetComputerPaisFromIPStack calls GetWANIPAddess
 * first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;

namespace WelvoRix
{
    public class Helpers
    {
        /// <summary>
        /// Resolves this machine's host name through DNS and returns the text of the first IPv4
        /// address in the list. IPv6 entries are skipped, and "" is returned when there is no IPv4
        /// address or resolution throws.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            try
            {
                IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return ip.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Fetches "/api/getip" under the base URL from IPLOOKUP_URL, or the built-in default when
        /// that variable is unset, and returns the response body unparsed. Any failure yields ""
        /// rather than an exception, so callers must treat "" as unknown.
        /// </summary>
        public static string GetWANIPAddess()
        {
            string resp="";

            try
            {
                using (WebClient wc = new WebClient())
                {
                    string url = (Environment.GetEnvironmentVariable("IPLOOKUP_URL") ?? "https://iplookup.example") + "/api/getip";
                    resp = wc.DownloadString(url);
                }
            }
            catch (Exception )
            {
            }

            return resp;
        }

        /// <summary>
        /// Sends the same request as GetWANIPAddess but awaits it through RAMWebClient, and also
        /// returns "" on any exception.
        /// </summary>
        public static async Task <string> GetWANIPAddessLite()
        {
            string resp = "";

            try
            {
                RAMWebClient wc = new RAMWebClient();
                string url = (Environment.GetEnvironmentVariable("IPLOOKUP_URL") ?? "https://iplookup.example") + "/api/getip";
                resp = await wc.DownloadStringAsync(url);
            }
            catch (Exception)
            {
            }

            return resp;
        }

        /// <summary>
        /// Turns a JSON array of objects into CSV: one header line, then one line per element with
        /// values in header order. Example: [{"a":1,"b":"x"},{"a":2}] with Campos empty gives
        /// "a,b\n1,x\n2,\n".
        /// </summary>
        public static string JsonToCSV(string json, string Campos)
        {
            JArray array = JArray.Parse(json);

            List<string> headers = new List<string>();

            // Columns are taken only from the first element's keys, and an empty array throws
            // here. Campos is a comma-separated list of whole key names, matched ignoring case.
            foreach (var item in JsonConvert.DeserializeObject<Dictionary<string, object>>(array[0].ToString()))
            {
                if (String.IsNullOrEmpty(Campos))
                {
                    headers.Add(item.Key);
                }else if (Campos.ToLower().Split(',').Select(c => c.Trim()).Contains(item.Key.ToLower()))
                {
                    headers.Add(item.Key);
                }
            }

            StringBuilder csv = new StringBuilder();

            // When the field list matches no key, headers is empty and both loops append nothing,
            // so the result is "".
            for (var i = 0; i < headers.Count; i++)
            {
                csv.Append(headers[i]);
                csv.Append(i == headers.Count - 1 ? "\n" : ",");
            }


            foreach (var item in array)
            {
                for (var i = 0; i < headers.Count; i++)
                {
                    // A key absent from this element gives null through ?., which appends nothing
                    // and leaves an empty cell.
                    csv.Append(item[headers[i]]?.ToString());

                    csv.Append(i == headers.Count - 1 ? "\n" : ",");
                }
            }

            return csv.ToString();
        }

        /// <summary>
        /// Builds a single table string with a thead holding one th per selected key and a tbody
        /// holding one tr per array element, in array order. Like JsonToCSV, it throws on an empty
        /// array because array[0] is read before anything else.
        /// </summary>
        public static string JsonToHTML(string json, string Campos)
        {
            JArray array = JArray.Parse(json);
            string first = array[0].ToString();

            List<string> headers = new List<string>();

            // Headers come from the first element only, using the same field-list filter as
            // JsonToCSV.
            foreach (var item in JsonConvert.DeserializeObject<Dictionary<string, object>>(first))
            {
                if (String.IsNullOrEmpty(Campos))
                {
                    headers.Add(item.Key);
                }else if (Campos.ToLower().Split(',').Select(c => c.Trim()).Contains(item.Key.ToLower()))
                {
                    headers.Add(item.Key);
                }
            }

            StringBuilder html = new StringBuilder();

            html.Append("<table>");

            html.Append("<thead>");
            //write column headers
            html.Append("<tr>");
            foreach (string header in headers)
            {
                html.Append("<th>" + header + "</th>");

            }
            html.Append("</tr>");
            html.Append("</thead>");

            html.Append("<tbody>");
            // write in all rows
            foreach (var item in array)
            {
                html.Append("<tr>");
                foreach (string header in headers)
                {
                    // Cells follow the same header order as the th row, so columns line up. A
                    // missing key gives an empty td.
                    html.Append("<td>" + item[header]?.ToString() + "</td>");
                }
                html.Append("</tr>");
            }

            html.Append("</tbody>");

            html.Append("</table>");


            return html.ToString();
        }

        public static DataTable CSVToDataTable(string strCSV)
        {
            DataTable tbl = new DataTable();

            try
            {
                //First we will split the CSV with the help of Enter key  
                string[] Lines = strCSV.Split('\n');

                string[] fieldsheader = Lines[0].Split(',');

                string[] fields = Lines[1].Split(',');


                //First read the all headers
                int counter = 0;
                foreach (string ss in fieldsheader)
                {

                    double myDoubleVal;

                    DataColumn dc = new DataColumn(ss.Replace("\"", ""));

                    // Each column's type is guessed from its first-row value: a number takes
                    // precedence over a date, and anything else becomes a string. Both parses use
                    // the current culture. Example: header "id,name" with first row "7,Ann" gives
                    // a double column and a string column.
                    if (double.TryParse(fields[counter].Replace("\"", ""), out myDoubleVal))
                    {
                        dc.DataType = typeof(double);
                    }else if (DateTime.TryParse(fields[counter].Replace("\"", ""), out DateTime _))
                    {
                        dc.DataType = typeof(DateTime);
                    }
                    else
                    {
                        dc.DataType = typeof(string);
                    }

                    tbl.Columns.Add(dc);

                    counter++;
                }

                //Now read all colmns data 

                for (int r = 1; r < Lines.Length; r++)
                {
                    // The loop starts at 1, so the header line is not stored, while the row used
                    // for type guessing is added as data. Empty lines are skipped, including the
                    // one left by a trailing newline.
                    if (string.IsNullOrEmpty(Lines[r]))
                    {
                        continue;
                    }

                    string[] Row = Lines[r].Split(',');

                    DataRow dr = tbl.NewRow();

                    // Only as many fields as the header has are copied, so extra fields on a row
                    // are ignored.
                    for (int j = 0; j < fieldsheader.Length; j++)
                    {
                        dr[j] = Row[j].Replace("\"", "");
                    }
                    tbl.Rows.Add(dr);

                }

            }
            catch (Exception)
            {
                return new DataTable();
            }

            return tbl;
        }

        /// <summary>
        /// Returns the file's encoding and, through text, the whole file decoded with it. Detection
        /// runs in this order: byte order mark, a UTF-8 validity scan, a zero-byte count for UTF-16
        /// without a mark, a search for charset= or encoding= in the bytes, and finally the default
        /// encoding. Only the first taster bytes are examined after the mark check, but the whole
        /// file is decoded.
        /// </summary>
        public static Encoding GetFileEncoding(string filename, out string text, int taster = 1000)
        {
            // Read the file and check the BOM
            var bom = File.ReadAllBytes(filename);
            // The four-byte checks come before the two-byte ones because the little-endian UTF-32
            // mark begins with the same two bytes as the little-endian UTF-16 mark. In the other
            // order, a UTF-32 file would be read as UTF-16. Each branch skips the mark's bytes
            // before decoding.
            if (bom.Length >= 4 && bom[0] == 0x00 && bom[1] == 0x00 && bom[2] == 0xFE && bom[3] == 0xFF)
            {
                text = Encoding.GetEncoding("utf-32BE").GetString(bom, 4, bom.Length - 4);
                return Encoding.GetEncoding("utf-32BE");
            }
            if (bom.Length >= 4 && bom[0] == 0xFF && bom[1] == 0xFE && bom[2] == 0x00 && bom[3] == 0x00)
            {
                text = Encoding.UTF32.GetString(bom, 4, bom.Length - 4);
                return Encoding.UTF32;
            }
            if (bom.Length >= 2 && bom[0] == 0xFE && bom[1] == 0xFF)
            {
                text = Encoding.BigEndianUnicode.GetString(bom, 2, bom.Length - 2);
                return Encoding.BigEndianUnicode;
            }
            if (bom.Length >= 2 && bom[0] == 0xFF && bom[1] == 0xFE)
            {
                text = Encoding.Unicode.GetString(bom, 2, bom.Length - 2);
                return Encoding.Unicode;
            }
            if (bom.Length >= 3 && bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF)
            {
                text = Encoding.UTF8.GetString(bom, 3, bom.Length - 3);
                return Encoding.UTF8;
            }
            if (bom.Length >= 3 && bom[0] == 0x2B && bom[1] == 0x2F && bom[2] == 0x76)
            {
                text = Encoding.UTF7.GetString(bom, 3, bom.Length - 3);
                return Encoding.UTF7;
            }

            // If the caller has specified 0 for taster, then read the whole file.
            if (taster == 0 || taster > bom.Length)
            {
                // A taster larger than the file is also clamped to the file length, so the scans
                // below stay within the buffer on that account.
                taster = bom.Length;
            }

            // Detect encoding based on whether the taster section is valid UTF8
            int i = 0;
            bool utf8 = false;
            // The loop stops four bytes short of taster so bom[i + 3] stays inside the sample.
            // utf8 ends true only if at least one well-formed multibyte sequence was seen and no
            // invalid byte came before the loop ended; pure ASCII leaves it false. Example: 41 C3
            // A9 42 advances by 1, then by 2 with utf8 set, then by 1.
            while (i < taster - 4)
            {
                if (bom[i] <= 0x7F) { i += 1; continue; }     // If all characters are below 0x80, then it is valid UTF8, but UTF8 is not 'required' (and therefore the text is more desirable to be treated as the default codepage of the computer). Hence, there is no 'utf8 = true;' code unlike the other checks below.
                if (bom[i] >= 0xC2 && bom[i] <= 0xDF && bom[i + 1] >= 0x80 && bom[i + 1] < 0xC0) { i += 2; utf8 = true; continue; }
                if (bom[i] >= 0xE0 && bom[i] <= 0xEF && bom[i + 1] >= 0x80 && bom[i + 1] < 0xC0 && bom[i + 2] >= 0x80 && bom[i + 2] < 0xC0) { i += 3; utf8 = true; continue; }
                if (bom[i] >= 0xF0 && bom[i] <= 0xF4 && bom[i + 1] >= 0x80 && bom[i + 1] < 0xC0 && bom[i + 2] >= 0x80 && bom[i + 2] < 0xC0 && bom[i + 3] >= 0x80 && bom[i + 3] < 0xC0) { i += 4; utf8 = true; continue; }
                // A byte that starts no valid sequence clears the flag, so a single stray byte
                // rules UTF-8 out even after earlier valid sequences.
                utf8 = false; break;
            }
            if (utf8 == true)
            {
                text = Encoding.UTF8.GetString(bom);
                return Encoding.UTF8;
            }


            // The next check is a heuristic attempt to detect UTF-16 without a BOM.
            // We simply look for zeroes in odd or even byte places, and if a certain
            // threshold is reached, the code is 'probably' UF-16.          
            var threshold = 0.1; // proportion of chars step 2 which must be zeroed to be diagnosed as utf-16. 0.1 = 10%
            int count = 0;
            // Zeros are counted at even offsets, where big-endian UTF-16 stores the high byte of
            // an ASCII character. The count is divided by taster, not by the number of positions
            // checked. Example: taster 1000 with 101 zero bytes at even offsets gives 0.101, which
            // is above 0.1, so the file is read as big-endian UTF-16.
            for (int n = 0; n < taster; n += 2) if (bom[n] == 0) count++;
            if (((double)count) / taster > threshold)
            {
                text = Encoding.BigEndianUnicode.GetString(bom);
                return Encoding.BigEndianUnicode;
            }
            count = 0;
            // The same count is taken at odd offsets, where little-endian UTF-16 puts the zero
            // high byte. The big-endian test runs first, so a sample with enough zeros in both
            // places is taken as big-endian.
            for (int n = 1; n < taster; n += 2) if (bom[n] == 0) count++;
            if (((double)count) / taster > threshold)
            {
                text = Encoding.Unicode.GetString(bom);
                return Encoding.Unicode;
            }

            // Finally, a long shot - let's see if we can find "charset=xyz" or "encoding=xyz" to identify the encoding:
            for (int n = 0; n < taster - 9; n++)
            {
                // The loop stops nine bytes short of taster so bom[n + 8] is in range. Only the
                // keyword letters are matched without regard to case, and the byte after the
                // keyword must be '='.
                if (((bom[n + 0] == 'c' || bom[n + 0] == 'C') && (bom[n + 1] == 'h' || bom[n + 1] == 'H') && (bom[n + 2] == 'a' || bom[n + 2] == 'A') && (bom[n + 3] == 'r' || bom[n + 3] == 'R') && (bom[n + 4] == 's' || bom[n + 4] == 'S') && (bom[n + 5] == 'e' || bom[n + 5] == 'E') && (bom[n + 6] == 't' || bom[n + 6] == 'T') && (bom[n + 7] == '=')) ||
                    ((bom[n + 0] == 'e' || bom[n + 0] == 'E') && (bom[n + 1] == 'n' || bom[n + 1] == 'N') && (bom[n + 2] == 'c' || bom[n + 2] == 'C') && (bom[n + 3] == 'o' || bom[n + 3] == 'O') && (bom[n + 4] == 'd' || bom[n + 4] == 'D') && (bom[n + 5] == 'i' || bom[n + 5] == 'I') && (bom[n + 6] == 'n' || bom[n + 6] == 'N') && (bom[n + 7] == 'g' || bom[n + 7] == 'G') && (bom[n + 8] == '=')))
                {
                    // Moves n just past the '=', 8 bytes for charset= and 9 for encoding=, then
                    // past one optional quote. The name is then collected from letters, digits,
                    // '_' and '-', so charset="utf-8" yields utf-8.
                    if (bom[n + 0] == 'c' || bom[n + 0] == 'C') n += 8; else n += 9;
                    if (bom[n] == '"' || bom[n] == '\'') n++;
                    int oldn = n;
                    while (n < taster && (bom[n] == '_' || bom[n] == '-' || (bom[n] >= '0' && bom[n] <= '9') || (bom[n] >= 'a' && bom[n] <= 'z') || (bom[n] >= 'A' && bom[n] <= 'Z')))
                    {
                        n++;
                    }
                    byte[] nb = new byte[n - oldn];
                    Array.Copy(bom, oldn, nb, 0, n - oldn);
                    try
                    {
                        string internalEnc = Encoding.ASCII.GetString(nb);
                        // An unknown name makes GetEncoding throw. The break then ends the search
                        // at the first such keyword, and the default encoding is used.
                        text = Encoding.GetEncoding(internalEnc).GetString(bom);
                        return Encoding.GetEncoding(internalEnc);
                    }
                    catch { break; }    // If C# doesn't recognize the name of the encoding, break.
                }
            }

            // If all else fails, fall back to the computer's default codepage.

            text = Encoding.Default.GetString(bom);
            return Encoding.Default;
        }
        
        /// <summary>
        /// Downloads a JSON array from "/helpers/getpais" under COUNTRYLOOKUP_URL or the default
        /// base, reads "CodigoArea" from the first element and returns it as an int. A missing key
        /// leaves 0. Any failure is swallowed and also returns 0, including a network error, an
        /// empty array or a non-numeric value.
        /// </summary>
        public static int GetComputerCodigoPais()
        {
            int codigo = 0;

            try
            {
                using (WebClient wc = new WebClient())
                {
                    string url = (Environment.GetEnvironmentVariable("COUNTRYLOOKUP_URL") ?? "https://countrylookup.example") + "/helpers/getpais";
                    JObject jsonpais = JObject.FromObject(JArray.Parse(wc.DownloadString(url))[0]);

                    if (jsonpais.ContainsKey("CodigoArea"))
                    {
                        codigo = Convert.ToInt32(jsonpais["CodigoArea"].ToString());
                    }

                }
            }
            catch (Exception){}

            return codigo;
        }

        /// <summary>
        /// Marked Obsolete; it returns 0 without any lookup.
        /// </summary>
        [Obsolete]
        public static int GetComputerCodigoPaisOld()
        {
            return 0;
        }
        
        /// <summary>
        /// Gets the public address from GetWANIPAddess, appends it to the geolocation query path
        /// and reads location.calling_code from the JSON reply. When GetWANIPAddess returns "", the
        /// query is sent without an address. Any exception, including a reply with no location
        /// object, leaves the result at 0.
        /// </summary>
        static int GetComputerPaisFromIPStack()
        {
            int countrycode = 0;
            string wanip = "";

            try
            {
                string ip = GetWANIPAddess();

                using (WebClient wc = new WebClient())
                {
                    
                    wanip = wc.DownloadString("http://api.ipstack.com/" + ip + "?access_key=YOUR_IPSTACK_ACCESS_KEY&format=1");
                }

                countrycode = Convert.ToInt32(JObject.Parse(wanip)["location"]["calling_code"]);

            }
            catch (Exception) {}

           

            return countrycode;
        }

        /// <summary>
        /// Queries a JSON geolocation endpoint and parses country_calling_code after removing '+',
        /// so "+504" becomes 504. A value that does not parse gives 0, and an exception is printed
        /// to the console before 0 is returned.
        /// </summary>
        [Obsolete]
        public static int GetComputerPaisFromIpapi()
        {
            int countrycode = 0;
            string wanip = "";

            try
            {
                using (WebClient wc = new WebClient())
                {
                    wanip = wc.DownloadString("https://ipapi.co/json/");
                }

                countrycode = int.TryParse(JObject.Parse(wanip)["country_calling_code"].ToString().Replace("+", ""), out countrycode) ? countrycode : 0;

            }
            
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }

            return countrycode;
        }

        public static string NombreDia(int Dia)
        {
            // DayNames[0] is Sunday in .NET, so Dia runs from Sunday = 1 to Saturday = 7.
            if (Dia > 7)
            {
                return "";
            }

            if (Dia < 1)
            {
                return "";
            }

            // DayNames starts at index 0, so Dia 1 gives the first name in the culture's list.
            // Inputs outside 1..7 return "".
            return new CultureInfo("es-HN").DateTimeFormat.DayNames[Dia-1];
        }

        /// <summary>
        /// Returns the abbreviated month name for Mes 1 to 12 in the es-HN culture. The range check
        /// runs first, so 0, negatives and 13 all give "" instead of reaching
        /// GetAbbreviatedMonthName.
        /// </summary>
        public static string NombreMesSmall(int Mes)
        {
            if (Mes < 1 || Mes > 12)
            {
                return "";
            }

            return new CultureInfo("es-HN").DateTimeFormat.GetAbbreviatedMonthName(Mes);
        }

        /// <summary>
        /// Full-name counterpart of NombreMesSmall, with the same 1 to 12 range and "" outside it.
        /// </summary>
        public static string NombreMes(int Mes)
        {
            if (Mes < 1 || Mes > 12)
            {
                return "";
            }

            return new CultureInfo("es-HN").DateTimeFormat.GetMonthName(Mes);
        }

        /// <summary>
        /// Checks in two steps. The text after the first '@' is converted to its ASCII IDN form,
        /// then the whole string must hold exactly one '@', with non-space text on both sides and a
        /// dot inside the domain part. Null, empty or blank input, an invalid international domain
        /// and a regex timeout all return false instead of throwing.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            // Local function passed to Regex.Replace. Group 1 is the '@' and group 2 is the rest
            // of the string, so it returns '@' plus the ASCII form of the domain, and a domain
            // containing ü comes back in its xn-- form.
            static string DomainMapper(Match match)
            {
                // Use IdnMapping class to convert Unicode domain names.
                var idn = new IdnMapping();

                // Pull out and process domain name (throws ArgumentException on invalid)
                string domainName = idn.GetAscii(match.Groups[2].Value);

                return match.Groups[1].Value + domainName;
            }

            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            // The 200 ms timeout bounds the replacement. An ArgumentException thrown by GetAscii
            // inside DomainMapper surfaces here and is caught below.
            try
            {
                // Normalize the domain
                email = Regex.Replace(email, @"(@)(.+)$", DomainMapper, RegexOptions.None,TimeSpan.FromMilliseconds(200.00));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }

            try
            {
                // Matching runs on the normalized string, so a non-ASCII domain is checked in its
                // ASCII form.
                return Regex.IsMatch(email,@"^[^@\s]+@[^@\s]+\.[^@\s]+$",RegexOptions.IgnoreCase,TimeSpan.FromMilliseconds(250.00));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        /// <summary>
        /// Looks the name up in the process, then the user, then the machine scope, and returns the
        /// first non-empty value; an empty value counts as absent. When all three are empty an
        /// Exception is thrown, so callers that can work without the variable must catch it.
        /// </summary>
        public static string GetEnvironmentVariable(string variableName)

        {
            try
            {
                string variable = Environment.GetEnvironmentVariable(variableName, EnvironmentVariableTarget.Process);

                if (String.IsNullOrEmpty(variable))
                {
                    variable = Environment.GetEnvironmentVariable(variableName, EnvironmentVariableTarget.User);
                }
                if (String.IsNullOrEmpty(variable))
                {
                    variable = Environment.GetEnvironmentVariable(variableName, EnvironmentVariableTarget.Machine);
                }
                if (String.IsNullOrEmpty(variable))
                {
                    throw new Exception("La variable no existe");
                }

                return variable;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sets the variable in the given scope. A SecurityException is rethrown as a plain
        /// Exception whose message includes the original text, and other exceptions propagate.
        /// </summary>
        public static void SetEnvironmentVariable(string variableName, string value,EnvironmentVariableTarget target)
        {
            try
            {
                Environment.SetEnvironmentVariable(variableName,value,target);
            }
            catch (System.Security.SecurityException ex)
            {
                throw new Exception("No tiene permisos: "+ex.Message);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds a four-part locator: the hex of the year offset joined with the day of year, the
        /// seconds since midnight, then two separate six-character parts from GetRecordLocator.
        /// </summary>
        public static string GetRecordLocatorFecha()
        {
            Dictionary<int, string> letrasPNR = new Dictionary<int, string>();
            letrasPNR.Add(0, "2");
            letrasPNR.Add(1, "3");
            letrasPNR.Add(2, "4");
            letrasPNR.Add(3, "5");
            letrasPNR.Add(4, "G");
            letrasPNR.Add(5, "7");
            letrasPNR.Add(6, "8");
            letrasPNR.Add(7, "9");
            letrasPNR.Add(8, "A");
            letrasPNR.Add(9, "C");
            letrasPNR.Add(10, "D");
            letrasPNR.Add(11, "E");
            letrasPNR.Add(12, "F");
            letrasPNR.Add(13, "G");
            letrasPNR.Add(14, "H");
            letrasPNR.Add(15, "I");
            letrasPNR.Add(16, "J");
            letrasPNR.Add(17, "K");
            letrasPNR.Add(18, "L");
            letrasPNR.Add(19, "M");
            letrasPNR.Add(20, "N");
            letrasPNR.Add(21, "P");
            letrasPNR.Add(22, "Q");
            letrasPNR.Add(23, "R");
            letrasPNR.Add(24, "T");
            letrasPNR.Add(25, "U");
            letrasPNR.Add(26, "W");
            letrasPNR.Add(27, "X");
            letrasPNR.Add(28, "Y");
            letrasPNR.Add(29, "Z");

            int indice1 = new Random(Guid.NewGuid().GetHashCode()).Next(0, 29);

            var anhio = DateTime.Now;

            string year = (anhio.Year - 2000).ToString();

            // The day of year is padded to three digits so the join with the year offset has a
            // fixed layout. For example, offset 30 and day 100 join to "30100", which is 7594 in
            // hex.
            string dayOfYear = DateTime.Now.DayOfYear.ToString("000");

            // Seconds elapsed since midnight, padded to five digits, so 3600 becomes "03600".
            string time = Convert.ToInt32((System.DateTime.Now - System.DateTime.Now.Date).TotalSeconds).ToString("00000");


            dayOfYear = $"{year}{dayOfYear}";

            int intdayofyear = Convert.ToInt32(dayOfYear);

            string hexdayofyear = intdayofyear.ToString("X");
            //End:PNR Solo el 50% es generado con DAYOFYEAR+YEAR

            return string.Format("{0}-{1}-{2}-{3}", new object[]{hexdayofyear,time,
                GetRecordLocator(6),GetRecordLocator(6)});
        }

        /// <summary>
        /// Two-part form of GetRecordLocatorFecha: the same hex year-and-day prefix followed by one
        /// six-character part, with no seconds field.
        /// </summary>
        public static string GetRecordLocatorFechaSmall()
        {
            Dictionary<int, string> letrasPNR = new Dictionary<int, string>();
            letrasPNR.Add(0, "2");
            letrasPNR.Add(1, "3");
            letrasPNR.Add(2, "4");
            letrasPNR.Add(3, "5");
            letrasPNR.Add(4, "G");
            letrasPNR.Add(5, "7");
            letrasPNR.Add(6, "8");
            letrasPNR.Add(7, "9");
            letrasPNR.Add(8, "A");
            letrasPNR.Add(9, "C");
            letrasPNR.Add(10, "D");
            letrasPNR.Add(11, "E");
            letrasPNR.Add(12, "F");
            letrasPNR.Add(13, "G");
            letrasPNR.Add(14, "H");
            letrasPNR.Add(15, "I");
            letrasPNR.Add(16, "J");
            letrasPNR.Add(17, "K");
            letrasPNR.Add(18, "L");
            letrasPNR.Add(19, "M");
            letrasPNR.Add(20, "N");
            letrasPNR.Add(21, "P");
            letrasPNR.Add(22, "Q");
            letrasPNR.Add(23, "R");
            letrasPNR.Add(24, "T");
            letrasPNR.Add(25, "U");
            letrasPNR.Add(26, "W");
            letrasPNR.Add(27, "X");
            letrasPNR.Add(28, "Y");
            letrasPNR.Add(29, "Z");

            int indice1 = new Random(Guid.NewGuid().GetHashCode()).Next(0, 29);

            var anhio = DateTime.Now;
            

            string year = (anhio.Year - 2000).ToString();

            string dayOfYear = DateTime.Now.DayOfYear.ToString("000");


            dayOfYear = $"{year}{dayOfYear}";
            
           
            int intdayofyear = Convert.ToInt32(dayOfYear);

            string hexdayofyear = intdayofyear.ToString("X");
            //End:PNR Solo el 50% es generado con DAYOFYEAR+YEAR

            return string.Format("{0}-{1}", hexdayofyear,
                GetRecordLocator(6));
        }

        /// <summary>
        /// Returns size characters, each drawn on its own from the 30-entry table, so a size of 0
        /// or less gives "". Seeding Random from a new Guid's hash gives each call a separate seed,
        /// so back-to-back calls such as the two in GetRecordLocatorFecha are unlikely to produce
        /// the same string.
        /// </summary>
        public static string GetRecordLocator(int size=6)
        {
            Dictionary<int, string> letrasPNR = new Dictionary<int, string>();
            letrasPNR.Add(0, "2");
            letrasPNR.Add(1, "3");
            letrasPNR.Add(2, "4");
            letrasPNR.Add(3, "5");
            letrasPNR.Add(4, "G");
            letrasPNR.Add(5, "7");
            letrasPNR.Add(6, "8");
            letrasPNR.Add(7, "9");
            letrasPNR.Add(8, "A");
            letrasPNR.Add(9, "C");
            letrasPNR.Add(10, "D");
            letrasPNR.Add(11, "E");
            letrasPNR.Add(12, "F");
            letrasPNR.Add(13, "G");
            letrasPNR.Add(14, "H");
            letrasPNR.Add(15, "I");
            letrasPNR.Add(16, "J");
            letrasPNR.Add(17, "K");
            letrasPNR.Add(18, "L");
            letrasPNR.Add(19, "M");
            letrasPNR.Add(20, "N");
            letrasPNR.Add(21, "P");
            letrasPNR.Add(22, "Q");
            letrasPNR.Add(23, "R");
            letrasPNR.Add(24, "T");
            letrasPNR.Add(25, "U");
            letrasPNR.Add(26, "W");
            letrasPNR.Add(27, "X");
            letrasPNR.Add(28, "Y");
            letrasPNR.Add(29, "Z");

            string PNR = "";
            Random rnd = new Random(Guid.NewGuid().GetHashCode());

            for (int i = 1; i <= size; i++)
            {
                // The upper bound of Next is exclusive, so indices 0 to 29 are drawn.
                int indice1 = rnd.Next(0, 30);
                PNR += letrasPNR[indice1];

            }

            return PNR;

           
        }
        
        /// <summary>
        /// Encodes the string's UTF-8 bytes as base64, so "hi" gives "aGk=". Null input throws.
        /// </summary>
        public static string ConvertToBase64(string valor)
        {
            var encodedBytes = System.Text.Encoding.UTF8.GetBytes(valor);
            return Convert.ToBase64String(encodedBytes);
        }

        /// <summary>
        /// Inverse of ConvertToBase64. Input that is not valid base64 throws FormatException, and
        /// bytes that are not valid UTF-8 decode with replacement characters.
        /// </summary>
        public static string ConvertFromBase64(string valor)
        {
            var ramEncodedBytes = Convert.FromBase64String(valor);
            return System.Text.Encoding.UTF8.GetString(ramEncodedBytes);
        }

        /// <summary>
        /// Checks only the shape of the text. After trimming, the length must be a multiple of 4,
        /// and the text may hold only base64 letters, digits, '+' and '/', with at most two '=' at
        /// the end. "aGk=" passes, "aGk" fails on length, and null or empty input returns false.
        /// </summary>
        public static bool IsBase64String(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                return false;
            }

            s = s.Trim();
            return (s.Length % 4 == 0) && Regex.IsMatch(s, @"^[a-zA-Z0-9\+/]*={0,2}$", RegexOptions.None);

        }
       
    }
}
