/*
 * Mutable request passed to WebHookUtility.Send; the constructor creates empty Headers and Data
 * dictionaries so callers can add entries directly.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.WebHooks
{
    public class WebHookRequest
    {
        public WebHookRequest()
        {
            Headers = new Dictionary<string, string>();
            Data = new Dictionary<string, object>();
        }
        public string Url { get; set; }
        public RequestType Type { get; set; }
        public Dictionary<string, object> Data { get; set; }
        public Dictionary<string, string> Headers { get; set; }
    }
}
