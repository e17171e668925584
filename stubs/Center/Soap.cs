// Stand-in for the center's SOAP web services: reading a SOAP 1.1 request and writing the reply
// (document/literal, the way the WCF clients in lib/ALROREN.Center send and read it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace CenterStandIn
{
    /// <summary>One operation call: its name, its argument elements and the SOAP headers.</summary>
    public class SoapCall
    {
        public string Operation;
        public XNamespace Namespace;
        public List<XElement> Arguments = new List<XElement>();
        public Dictionary<string, string> Headers = new Dictionary<string, string>();

        public XElement Argument(string name)
        {
            return Arguments.FirstOrDefault(a => a.Name.LocalName == name);
        }

        public string Text(string name)
        {
            XElement e = Argument(name);
            return e == null || IsNil(e) ? null : e.Value;
        }

        public static bool IsNil(XElement e)
        {
            XAttribute nil = e.Attribute(Soap.Xsi + "nil");
            return nil != null && nil.Value == "true";
        }
    }

    public static class Soap
    {
        public static readonly XNamespace Envelope = "http://schemas.xmlsoap.org/soap/envelope/";
        public static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        public static readonly XNamespace Service = "http://tempuri.org/";

        public static SoapCall Parse(string body)
        {
            XDocument doc = XDocument.Parse(body);
            XElement soapBody = doc.Root.Element(Envelope + "Body");
            if (soapBody == null || !soapBody.Elements().Any())
            {
                throw new FormatException("no SOAP body");
            }
            XElement op = soapBody.Elements().First();
            var call = new SoapCall { Operation = op.Name.LocalName, Namespace = op.Name.Namespace };
            call.Arguments.AddRange(op.Elements());
            XElement header = doc.Root.Element(Envelope + "Header");
            if (header != null)
            {
                foreach (XElement h in header.Elements())
                {
                    call.Headers[h.Name.LocalName] = h.Value;
                }
            }
            return call;
        }

        /// <summary>The reply envelope: &lt;{op}Response&gt; holding the given elements (already named).</summary>
        public static string Response(string operation, IEnumerable<XElement> content)
        {
            var response = new XElement(Service + (operation + "Response"), content);
            return Wrap(response);
        }

        public static string Fault(string message)
        {
            var fault = new XElement(Envelope + "Fault",
                new XElement("faultcode", "s:Server"),
                new XElement("faultstring", message));
            return Wrap(fault);
        }

        private static string Wrap(XElement content)
        {
            var doc = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement(Envelope + "Envelope",
                    new XAttribute(XNamespace.Xmlns + "s", Envelope.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "xsi", Xsi.NamespaceName),
                    new XElement(Envelope + "Body", content)));
            return doc.Declaration + doc.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>An element in the service namespace.</summary>
        public static XElement E(string name, object content)
        {
            return new XElement(Service + name, content);
        }

        /// <summary>An argument element as JSON (text, or an object of its children; repeated children become an array).</summary>
        public static JsonNode ToJson(XElement e)
        {
            if (SoapCall.IsNil(e))
            {
                return null;
            }
            if (!e.HasElements)
            {
                return JsonValue.Create(e.Value);
            }
            var obj = new JsonObject();
            foreach (var group in e.Elements().GroupBy(c => c.Name.LocalName))
            {
                if (group.Count() == 1)
                {
                    obj[group.Key] = ToJson(group.First());
                }
                else
                {
                    var arr = new JsonArray();
                    foreach (XElement c in group)
                    {
                        arr.Add(ToJson(c));
                    }
                    obj[group.Key] = arr;
                }
            }
            return obj;
        }
    }
}
