/*
 * Pulls parts out of SOAP messages given as raw XML bytes and returns them as UTF-8 bytes, or null
 * whenever anything fails. GetPrefix finds the prefix bound to the envelope namespace. GetBody,
 * GetHeader and GetEnvelope call it first, then cut out the inner markup of the prefixed element
 * named by BodyTag by searching the document's serialized text. The Async methods only run the
 * matching synchronous method on a worker thread through Task.Run.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;

namespace com.galnotia.sw.core.system.net
{
    public class Soap : BaseClass
    {
        public static async Task<byte[]> GetPrefixAsync(byte[] SoapData, string NameSpace = "http://schemas.xmlsoap.org/soap/envelope/")
        {
            return await Task.Run(() =>
            {
                return GetPrefix(SoapData, NameSpace);
            });
        }
        public static async Task<byte[]> GetBodyAsync(byte[] SoapData, string BodyTag = "body", string NameSpace = "http://schemas.xmlsoap.org/soap/envelope/")
        {
            return await Task.Run(() =>
            {
                return GetBody(SoapData, BodyTag, NameSpace);
            });
        }
        /// <summary>
        /// As in the other extractors, the element name to cut is passed as BodyTag, here
        /// defaulting to header.
        /// </summary>
        public static async Task<byte[]> GetHeaderAsync(byte[] SoapData, string BodyTag = "header", string NameSpace = "http://schemas.xmlsoap.org/soap/envelope/")
        {
            return await Task.Run(() =>
            {
                return GetHeader(SoapData, BodyTag, NameSpace);
            });
        }
        public static async Task<byte[]> GetEnvelopeAsync(byte[] SoapData, string BodyTag = "envelope", string NameSpace = "http://schemas.xmlsoap.org/soap/envelope/")
        {
            return await Task.Run(() =>
            {
                return GetEnvelope(SoapData, BodyTag, NameSpace);
            });
        }


        public static byte[] GetPrefix(byte[] SoapData, string NameSpace = "http://schemas.xmlsoap.org/soap/envelope/")
        {
            try
            {
                string pf = string.Empty;

                using (MemoryStream ms = new MemoryStream(SoapData))
                {
                    XmlDocument doc = new XmlDocument();
                    // A null resolver keeps Load from fetching external DTDs or entities.
                    doc.XmlResolver = null;
                    doc.Load(ms);

                    for (int i = 0; i < doc.ChildNodes.Count; i++)
                    {
                        XmlNode node = doc.ChildNodes[i];

                        pf = node.GetPrefixOfNamespace(new Uri(NameSpace).AbsoluteUri);
                        if (pf != null && pf.Length > 0)
                            return System.Text.Encoding.UTF8.GetBytes(pf);
                    }

                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
            }
        }

        public static byte[] GetBody(byte[] SoapData, string BodyTag = "body", string NameSpace = "http://schemas.xmlsoap.org/soap/envelope/")
        {
            try
            {
                // When GetPrefix returns null, GetString throws, so a message without a prefixed
                // envelope namespace yields null here.
                var prefix = System.Text.Encoding.UTF8.GetString(GetPrefix(SoapData, NameSpace));

                if (string.IsNullOrWhiteSpace(prefix))
                    throw new Exception("Could not load soap prefix");

                using (MemoryStream ms = new MemoryStream(SoapData))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(ms);

                    // Take OuterXml "<soap:Envelope
                    // ...><soap:Body><m:Get/></soap:Body></soap:Envelope>": the search finds
                    // "<SOAP:BODY", start is the character after its ">", end is the one before
                    // "</SOAP:BODY>", and the slice is "<m:Get/>". Uppercasing both sides makes
                    // the tag match case-insensitive.
                    var bIndexOf = doc.OuterXml.ToUpper().IndexOf("<" + prefix.ToUpper() + ":" + BodyTag.ToUpper());
                    var eIndexOf = doc.OuterXml.ToUpper().IndexOf(">", bIndexOf);

                    var start = eIndexOf + 1;
                    // A missing opening tag makes the ">" search throw, and a missing closing tag,
                    // as with a self-closing <soap:Body/>, gives a negative length; both end in
                    // null.
                    var end = doc.OuterXml.ToUpper().IndexOf("</" + prefix.ToUpper() + ":" + BodyTag.ToUpper() + ">") - 1;

                    var data = doc.OuterXml.Substring(start, end - start + 1);

                    return System.Text.Encoding.UTF8.GetBytes(data);

                }
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
            }
        }

        public static byte[] GetHeader(byte[] SoapData, string BodyTag = "header", string NameSpace = "http://schemas.xmlsoap.org/soap/envelope/")
        {
            try
            {
                var prefix = System.Text.Encoding.UTF8.GetString(GetPrefix(SoapData, NameSpace));

                if (string.IsNullOrWhiteSpace(prefix))
                    throw new Exception("Could not load soap prefix");

                using (MemoryStream ms = new MemoryStream(SoapData))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(ms);

                    // Same slicing as GetBody, applied to the header element.
                    var bIndexOf = doc.OuterXml.ToUpper().IndexOf("<" + prefix.ToUpper() + ":" + BodyTag.ToUpper());
                    var eIndexOf = doc.OuterXml.ToUpper().IndexOf(">", bIndexOf);

                    var start = eIndexOf + 1;
                    var end = doc.OuterXml.ToUpper().IndexOf("</" + prefix.ToUpper() + ":" + BodyTag.ToUpper() + ">") - 1;

                    var data = doc.OuterXml.Substring(start, end - start + 1);

                    return System.Text.Encoding.UTF8.GetBytes(data);

                }
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
            }
        }

        public static byte[] GetEnvelope(byte[] SoapData, string BodyTag = "envelope", string NameSpace = "http://schemas.xmlsoap.org/soap/envelope/")
        {
            try
            {
                var prefix = System.Text.Encoding.UTF8.GetString(GetPrefix(SoapData, NameSpace));

                if (string.IsNullOrWhiteSpace(prefix))
                    throw new Exception("Could not load soap prefix");

                using (MemoryStream ms = new MemoryStream(SoapData))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(ms);

                    // With the default tag, the slice is everything inside the envelope, such as
                    // its header and body elements.
                    var bIndexOf = doc.OuterXml.ToUpper().IndexOf("<" + prefix.ToUpper() + ":" + BodyTag.ToUpper());
                    var eIndexOf = doc.OuterXml.ToUpper().IndexOf(">", bIndexOf);

                    var start = eIndexOf + 1;
                    var end = doc.OuterXml.ToUpper().IndexOf("</" + prefix.ToUpper() + ":" + BodyTag.ToUpper() + ">") - 1;

                    var data = doc.OuterXml.Substring(start, end - start + 1);

                    return System.Text.Encoding.UTF8.GetBytes(data);

                }
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
            }
        }
    }
}
