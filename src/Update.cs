/*
 * Fetches an update description XML over HTTP and reads it into a FileXmlUpdate. One of the two
 * load methods must run first: it builds the address from Folder, keeps the response text in
 * _bufferXml and sets loadXml. parseXml checks that flag before parsing, then reads the title,
 * newversion and url children of the root update element.
 */
using System;
using System.Net;
using System.IO;
using System.Xml;

namespace LiveUpdate
{
    public class Update
    {
        private string _bufferXml = null;
        /// <summary>
        /// This flag is set only after a successful download and cleared on any failure, so
        /// parseXml does not parse after a failed load.
        /// </summary>
        private bool loadXml = false;        

        private String _Folder = "";

        public String Folder
        {
            get { return _Folder; }
            set { _Folder = value; }
        }        

        public string loadXmlFromUrlDebug()
        {
            // Works like loadXmlFromUrl, but reads from the debug subfolder for the same Folder.
            return loadXmlFrom("http://velvanor.example/sistemas/clientes/"+_Folder+"/ActualizacionDebug/versionapp.xml");
        }

        public string loadXmlFromUrl()
        {            
            return loadXmlFrom("http://velvanor.example/sistemas/clientes/"+_Folder+"/Actualizacion/versionapp.xml");                  
        }

        private string loadXmlFrom(string url)
        {
            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                // The request is sent as a POST with a form content type and no body.
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader myStreamReader = new StreamReader(response.GetResponseStream());
                _bufferXml = myStreamReader.ReadToEnd();
                myStreamReader.Close();
                loadXml = true;
                return _bufferXml;
            }
            catch
            {
                this.loadXml = false;
                return null;
            }
        }                         

        public FileXmlUpdate parseXml()
        {            
            if (loadXml)
            {
                FileXmlUpdate fxmlupdate = new FileXmlUpdate();
                XmlDocument doc = new XmlDocument();
                // With no resolver, DTDs and external entities referenced by the document are not
                // fetched.
                doc.XmlResolver = null;
                doc.LoadXml(_bufferXml);
                string root = "/update";
                // Only a root element named update matches. With any other root, the result has
                // all three properties null.
                XmlNodeList nodelist = doc.SelectNodes(root);
                foreach (XmlNode node in nodelist)
                {
                    if (node.HasChildNodes)
                    {
                        foreach (XmlNode node2 in node.ChildNodes)
                        {
                            // Names are compared case-sensitively, and a repeated child overwrites
                            // the earlier value.
                            if (node2.Name.Equals("title"))
                            {
                                fxmlupdate.Title = node2.InnerText;                                
                            }
                            if (node2.Name.Equals("newversion"))
                            {
                                fxmlupdate.Newversion = node2.InnerText;
                            }
                            if (node2.Name.Equals("url"))
                            {
                                fxmlupdate.Url = node2.InnerText;
                            }
                        }
                    }
                }
                return fxmlupdate;
            }
            else
            {
                // Without a prior successful load, this branch returns null.
                new Exception("Previamente debe llamar al metodo loadXmlFromUrl para obtener el xml a parsear");
                return null;
            }
        }

        public String getVersionNewFile()
        {
            return null;
        }

    }
}
