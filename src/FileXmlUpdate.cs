/*
 * Holds the title, new version and download URL strings that Update.parseXml reads from the update
 * XML; each stays null until it is set.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace LiveUpdate
{
    public class FileXmlUpdate
    {
        private String _newversion = null;
        private String _title = null;
        private String _url = null;

        public String Newversion
        {
            get { return _newversion; }
            set { _newversion = value; }
        }

        public String Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public String Url
        {
            get { return _url; }
            set { _url = value; }
        }        
    }
}
