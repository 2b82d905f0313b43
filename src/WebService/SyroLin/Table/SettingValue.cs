/*
 * Result envelope holding only a success flag and a message, written by XmlSerializer as a
 * SettingValue root with SUCCESS and MSG elements.
 */
using System.Xml.Serialization;
namespace SyroLin.table
{
    [XmlRoot]
    public class SettingValue  
    {
        private string _isSuccess = "0";
        private string _msg = "";


        [XmlElement]
        public string SUCCESS
        {
            get { return _isSuccess; }
            set { _isSuccess = value; }
        }
        [XmlElement]
        public string MSG
        {
            get { return _msg; }
            set { _msg = value; }
        }

    }

}
