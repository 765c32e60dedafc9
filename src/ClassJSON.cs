/*
 * Calls a JSON web API and parses its replies with a hand-written string scanner. A caller sets
 * method, which is appended to the base URL, plus an optional token and input pairs, then calls
 * Send. Send posts input as a flat JSON object, or issues a GET when input is empty, and fills
 * output, outputList, status and statusTxt from the reply. Chyba turns these fields into an error
 * text. The fields carry state between calls; Clear resets method, input and both outputs, but
 * token, status and statusTxt survive it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using System;

namespace JaldeRo
{
    public class ClassJSON
    {
        /// <summary>
        /// Send appends method to this base address without adding a separator.
        /// </summary>
        private string url = Environment.GetEnvironmentVariable("JALDERO_API_URL") ?? "https://api.bar-stock.example";

        public string method;
        public string token;

        public Dictionary<string, string> input = new Dictionary<string, string>();
        public Dictionary<string, string> output = new Dictionary<string, string>();
        public List<Dictionary<string, string>> outputList = new List<Dictionary<string, string>>();
        public HttpStatusCode status;
        public string statusTxt;

        public ClassJSON()
        {
            // Sets TLS 1.2 for the whole process, so it affects every later request, not just this
            // instance.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        public override string ToString()
        {
            string list = string.Empty;
            // Lists output when it has entries, otherwise input.
            foreach (KeyValuePair<string, string> rec in (output.Count > 0 ? output : input))
            {
                list += "[" + rec.Key + ": " + rec.Value + "] ";
            }
            return "method: " + method + " => " + list;
        }

        public void Clear()
        {
            method = string.Empty;
            input = new Dictionary<string, string>();
            output = new Dictionary<string, string>();
            outputList = new List<Dictionary<string, string>>();
        }

        /// <summary>
        /// Cuts line at the first znak. It returns the trimmed text before znak and leaves the rest
        /// in line. Without znak, it returns the whole line untrimmed and empties line. For
        /// example, "a , b" with ',' returns "a" and leaves " b".
        /// </summary>
        public string SplitChar(ref string line,char znak)
        {
            string klic = string.Empty;

            int z = line.IndexOf(znak);
            if (z >= 0)
            {
                klic = line.Substring(0, z).Trim();
                line = line.Substring(z + 1, line.Length - z - 1);
            }
            else
            {
                klic = line;
                line = string.Empty;
            }
            return klic;
        }

        public string Serialize()
        {
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, string> rec in input)
            {
                // Every value is sent as an escaped JSON string. Keys are inserted as they are.
                list.Add("\"" + rec.Key + "\":\"" + HttpUtility.JavaScriptStringEncode(rec.Value) + "\"");
            }
            return "{" + string.Join(",", list) + "}";
        }

        public Dictionary<string, string> Deserialize(string line)
        {
            // Resetting here means a failed parse returns empty results, not the results of an
            // earlier call.
            output = new Dictionary<string, string>();
            outputList = new List<Dictionary<string, string>>();

            try
            {
                // line=-> method:{klic:hodnota,klic1:OK,klic2:ZLY}
                //       -> method:[{vrch:1,NPK:2},{vrch:3,NPK:4}]
                //       -> {ok:1}

                // odstran zatvorky {} na zaciatku a konci linie
                line = line.Trim(new[] { '{', '}', ' ' });

                // vyjmi method
                int d = line.IndexOf(':');
                if (d > 0)
                {
                    // Only a first value that is an object or an array makes its key the method;
                    // any other value is an ordinary "key":value pair, so no prefix is stripped.
                    if (line.Substring(d + 1).TrimStart().IndexOfAny(new[] { '{', '[' }) == 0)
                    {
                        // The reply's leading key overwrites method, so a later Send without
                        // resetting it uses this key as the path.
                        method = line.Substring(0, d).Trim(new[] { '\"' });

                        line = line.Substring(d + 1, line.Length - d - 1).Trim(new[] { '{', '}', ' ' });
                    }
                }

                // Only the text from the first '[' to the first ']' is read as a list. The lazy
                // match ends each item at its first '}', and each {...} becomes one dictionary.
                d = line.IndexOf('[');
                if (d >= 0)
                {
                    int s = line.IndexOf(']');
                    foreach (string list in from Match m in Regex.Matches(line.Substring(d + 1, s - d - 1), @"\{.*?\}") select m.Value)
                    {
                        // DeserializeBlok replaces output each time, so each list item keeps its
                        // own dictionary. The final call below starts output afresh for the
                        // top-level pairs.
                        outputList.Add(DeserializeBlok(list.Trim()));
                    }
                    
                    // Skips the closing bracket and the comma after it; a response ending right at
                    // ']' leaves no top-level pairs.
                    line = line.Substring(Math.Min(s + 2, line.Length));
                }

                // Deserialize returns output from this call. For example, {"status":"ok","n":5}
                // yields status=ok and n=5, because a first value that is not an object or array
                // sets no method.
                DeserializeBlok(line);
            }
            catch { }

            return output;
        }



        /// <summary>
        /// Scans flat "key":value pairs. A quoted value ends at the next quote and is unescaped; an
        /// unquoted value ends at the next comma and is trimmed. An exception, such as indexing
        /// line[0] on an empty line, stops the scan and keeps the pairs read so far.
        /// </summary>
        public Dictionary<string, string> DeserializeBlok(string line)
        {
            output = new Dictionary<string, string>();
            try
            {
                while (line.Length > 0)
                {
                    //"key":"val" ... pred dvojbodkou zatvorky ""
                    SplitChar(ref line, '\"');
                    string klic = SplitChar(ref line, '\"');
                    SplitChar(ref line, ':');
                    if (line[0] == '\"')
                    {
                        SplitChar(ref line, '\"');

                        string hodnota = SplitChar(ref line, '\"');
                        output[klic] = Regex.Unescape(hodnota);

                        SplitChar(ref line, ',');
                    }
                    else
                    {
                        output[klic] = SplitChar(ref line, ','); // hodnota nie je v zatvorkach ""
                    }
                }
            }
            catch { }

            return output;
        }

        public HttpStatusCode Send()
        {
            // A request goes out as GET; having any input switches it to POST below.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + method);
            //set http header
            req.Method = "GET";
            req.Accept = "application/json";
            req.ContentType = "application/json";

            if (!string.IsNullOrEmpty(token))
            {
                req.Headers.Add("Authorization", "Bearer " + token);
            }

            try
            {
                if (input.Count > 0)
                {
                    req.Method = "POST";
                    using (StreamWriter streamWriter = new StreamWriter(req.GetRequestStream()))
                    {
                        streamWriter.Write(Serialize());
                    }
                }

                HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                using (StreamReader sr = new StreamReader(res.GetResponseStream()))
                {
                    Deserialize(sr.ReadToEnd());
                }
                status = res.StatusCode;
                statusTxt = "";
            }
            catch (Exception e)
            {
                // Any failure, including an HTTP error status that GetResponse throws as
                // WebException, is recorded as GatewayTimeout with the exception message, not as
                // the server's code.
                status = HttpStatusCode.GatewayTimeout;
                statusTxt = e.Message;
            }
            return status;
        }

        // nevyhodi vynimku, ak neexistuje polozka
        public string SafeOutput(string key)
        {
            if (output.ContainsKey(key))
            {
                return output[key];
            }
            return string.Empty;
        }

        public string Chyba()
        {
            // ak je chyba, hodi ju aby bolo o com informovat
            if (SafeOutput("status") == "error")
            {
                // Error checks run in a fixed order: a server-reported "status":"error" comes
                // first, then a transport error, then a non-OK status. An empty result means
                // success.
                return SafeOutput("message");
            }
            if (!string.IsNullOrEmpty(statusTxt))
            {
                return status.ToString() + ": " + statusTxt;
            }
            if (status != HttpStatusCode.OK)
            {
                return status.ToString();
            }
            return "";
        }

    }
}
