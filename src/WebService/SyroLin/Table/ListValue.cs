/*
 * Holds a success flag, a message and one list payload, all strings, for XmlSerializer, which
 * writes a ListValue root with elements named SUCCESS, MSG and listData after their properties.
 */
using System.Xml.Serialization;
namespace SyroLin.table
{
    [XmlRoot]
    public class ListValue  
    {
        private string _isSuccess = "0";
        private string _msg = "";
        private string _listData = "";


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
        [XmlElement]
        public string listData
        {
            get { return _listData; }
            set { _listData = value; }
        }

    }

}
