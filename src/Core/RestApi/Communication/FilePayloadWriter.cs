/*
 * Appends a text record of an HTTP request to a local file instead of sending it: the URL, then
 * the header, then the body, each broken into lines where it can be parsed. WriteToFile holds a
 * named system-wide mutex around the append, so writers in other processes that use the same name
 * take turns. BreakHeaderIntoStrings splits the header into key and value lines, and GetBodyList
 * unwraps the body with RemoveNonJsonItems and flattens it with ParseJObject. When either cannot
 * be parsed, the raw string is written instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Communication
{
    public class FilePayloadWriter
    {

        /// <summary>
        /// The Global prefix puts the mutex in the machine-wide namespace, so every process that
        /// opens this name shares one lock around the payload file appends.
        /// </summary>
        private static readonly Mutex PayloadFileMutex = new Mutex(false, "Global\\FilePayLoaderMutex");
        private static readonly LogHelper Log = new LogHelper(typeof(FilePayloadWriter).FullName);
        /// <summary>
        /// How long WriteToFile waits for the mutex before giving up and dropping the record.
        /// </summary>
        private const int WriteTimeoutMsec = 1000;
        private readonly string _fileName;

        public FilePayloadWriter(Uri baseUrl)
        {
            _fileName = Path.GetFileName(baseUrl.LocalPath);
        }

        public void WriteToFile(Uri url, string header, string body)
        {
            var fileName = GetPayloadFile();
            // A null name, or a mutex wait longer than WriteTimeoutMsec, returns without writing
            // or logging anything.
            if (fileName == null || !PayloadFileMutex.WaitOne(WriteTimeoutMsec))
            {
                return;
            }
            try
            {
                // Parsing happens inside the lock and the try block, so a parse failure is logged
                // and the mutex is still released in finally.
                var headerList = BreakHeaderIntoStrings(header);
                var bodyList = GetBodyList(body);
                // Records are appended, so repeated calls build up one file; the writer is
                // disposed, flushing the text, before the mutex is released.
                using (var sw = File.AppendText(fileName))
                {
                    sw.Write(url + Environment.NewLine);
                    // Parsed header pairs come out as alternating key and value lines.
                    if (headerList != null)
                    {
                        foreach (var s in headerList)
                        {
                            sw.Write(s + Environment.NewLine);
                        }
                    }
                    else
                    {
                        sw.Write(header + Environment.NewLine);
                    }
                    if (bodyList != null)
                    {
                        foreach (var s in bodyList)
                        {
                            sw.Write(s + Environment.NewLine);
                        }
                    }else
                    {
                        sw.Write(body + Environment.NewLine);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception in FilePayloadWriter when writing to payload file");
                Log.Error(ex);
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }
            finally
            {
                // This is only reached after a successful WaitOne, because the early return sits
                // outside the try.
                PayloadFileMutex.ReleaseMutex();
            }
        }

        private string GetPayloadFile()
        {
            return _fileName;
        }

        private static List<string> GetBodyList(string body)
        {
            try
            {
                // The body must be a JSON object with exactly one property whose value is an
                // array; any other shape returns null and the caller writes the raw body.
                var bodyObject = JsonConvert.DeserializeObject<Dictionary<string, JArray>>(body);
                if (bodyObject != null && bodyObject.Count == 1)
                {
                    var keys = bodyObject.Keys;
                    JArray messageArray = null;
                    List<string> list = new List<string>();
                    // With exactly one key, this loop just fetches that key's array.
                    foreach (var key in keys)
                    {
                        messageArray = bodyObject[key];
                    }
                    // Only object elements of the array are visited, and each of their property
                    // values is read as a string holding JSON wrapped in other text.
                    foreach (JObject item in messageArray.Children<JObject>())
                    {
                        foreach (JProperty property in item.Properties())
                        {
                            JObject bodyJObj = JObject.Parse(RemoveNonJsonItems((string)property.Value));
                            if (bodyJObj != null)
                            {
                                ParseJObject(bodyJObj, list);
                            }
                        }

                    }
                    return list;
                }

                return null;
            }
            catch (Exception ex)
            {
                // Any failure, including bad JSON or a wrapper with too few braces, is logged and
                // turned into null, so the record is still written with the raw body.
                Log.Error("Exception in FilePayloadWriter.GetBodyList");
                Log.Error(ex);
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                return null;
            }
        }

        private static List<string> BreakHeaderIntoStrings(string header)
        {
            List<String> headerList = new List<string>();
            // For " {Accept=application/json} {User-Agent=x}", splitting on '{' gives " ",
            // "Accept=application/json} " and "User-Agent=x}"; the first has no '}' and is
            // skipped, and the others yield Accept, application/json, User-Agent and x.
            foreach (String token in header.Split('{'))
            {
                int lastIndexofCloseBracket = token.LastIndexOf('}');
                if (lastIndexofCloseBracket != -1)
                {
                    String[] tokens = token.Remove(lastIndexofCloseBracket).Split('=');
                    // A value that itself contains '=' splits into more than two parts, and the
                    // whole pair is dropped.
                    if (tokens.Length == 2)
                    {
                        String key = tokens[0];
                        String value = tokens[1];
                        headerList.Add(key);
                        headerList.Add(value);
                    }
                }
            }

            return headerList;
        }

        /// <summary>
        /// Flattens a JSON object into key=value lines, depth first. Nested objects and object
        /// elements of arrays add their own keys with no parent prefix, while numbers, booleans and
        /// non-object array items are skipped. E.g. {"a":"1","b":{"c":null},"n":5} yields a=1 and
        /// c= null.
        /// </summary>
        private static void ParseJObject(JObject myObject, List<string> list)
        {
            foreach (var pair in myObject)
            {
                var myValue = pair.Value;
                if (myValue.Type.Equals(JTokenType.String))
                {
                    list.Add(pair.Key + "=" + (string) pair.Value);
                }
                else if (myValue.Type.Equals(JTokenType.Null))
                {
                    list.Add(pair.Key + "= null");
                }
                else if (myValue.Type.Equals(JTokenType.Object))
                {
                    ParseJObject((JObject)myValue, list);
                }
                else if (myValue.Type.Equals(JTokenType.Array))
                {
                    var myArray = (JArray) myValue;
                    foreach (JObject subObj in myArray.Children<JObject>())
                    {
                        ParseJObject(subObj, list);
                    }
                }

            }
        }

        /// <summary>
        /// Strips the outer brace pair and any text around the inner object. Tracing
        /// x{a{'k':'v'}b}y: removing through the first '{' leaves a{'k':'v'}b}y; removing up to the
        /// next '{' leaves {'k':'v'}b}y; cutting at the last '}' leaves {'k':'v'}b; cutting after
        /// the new last '}' leaves {'k':'v'}.
        /// </summary>
        private static string RemoveNonJsonItems(string val)
        {
            int index = val.IndexOf('{');
            val = val.Remove(0, (index+1));
            // With fewer than two '{' in the input, IndexOf returns -1 here and Remove throws
            // ArgumentOutOfRangeException, which GetBodyList catches.
            index = val.IndexOf('{');
            val = val.Remove(0, index);
            index = val.LastIndexOf('}');
            val = val.Remove(index);
            index = val.LastIndexOf('}');
            val = val.Remove(index+1);
            return val;
        }
    }
}
