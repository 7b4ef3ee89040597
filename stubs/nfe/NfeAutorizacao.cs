// Stand-in for the tax authority's NF-e authorization web service (NfeAutorizacao, SOAP 1.2), which webservices
// geraNFe posts to at the address of appSetting urlnfe. It answers as that service does on homologation (tpAmb 2):
// a lot (enviNFe with idLote and NFe) is received (cStat 103) with a receipt number; anything else is rejected.
using System;
using System.IO;
using System.Web;
using System.Xml;

namespace Zaltator.nfe
{
    public class NfeAutorizacao : IHttpHandler
    {
        static int recibo;

        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            string cStat = "103", xMotivo = "Lote recebido com sucesso";
            var doc = new XmlDocument();
            try
            {
                doc.LoadXml(new StreamReader(context.Request.InputStream).ReadToEnd());
                var ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("n", "http://www.portalfiscal.inf.br/nfe");
                if (doc.SelectSingleNode("//n:enviNFe/n:idLote", ns) == null || doc.SelectSingleNode("//n:enviNFe/n:NFe", ns) == null)
                    (cStat, xMotivo) = ("225", "Rejeição: Falha no Schema XML do lote de NFe");
            }
            catch (XmlException)
            {
                (cStat, xMotivo) = ("243", "Rejeição: XML Mal Formado");
            }
            string infRec = cStat == "103" ? "<infRec><nRec>35" + (System.Threading.Interlocked.Increment(ref recibo)).ToString("0000000000000") + "</nRec><tMed>1</tMed></infRec>" : "";
            context.Response.ContentType = "application/soap+xml; charset=utf-8";
            context.Response.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"><soap:Body>" +
                "<nfeAutorizacaoLoteResult xmlns=\"http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao\"><retEnviNFe versao=\"3.10\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">" +
                "<tpAmb>2</tpAmb><verAplic>SP_NFE_PL_008i2</verAplic><cStat>" + cStat + "</cStat><xMotivo>" + xMotivo + "</xMotivo><cUF>35</cUF><dhRecbto>" +
                DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "-03:00</dhRecbto>" + infRec + "</retEnviNFe></nfeAutorizacaoLoteResult></soap:Body></soap:Envelope>");
        }
    }
}
