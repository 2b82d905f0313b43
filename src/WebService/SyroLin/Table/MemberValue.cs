/*
 * Carries one member record (CenterCd, UserID, UserPW, Authority, UserNm, UserImage) plus SUCCESS
 * and MSG, all as string elements under a MemberValue root for XmlSerializer. Every field starts
 * non-null, so an unset value is written as an empty element and not left out.
 */
using System.Xml.Serialization;
namespace SyroLin.table
{
    [XmlRoot]
    public class MemberValue  
    {
        /// <summary>
        /// SUCCESS starts as "0" and the others as ""; on deserialization, elements missing from
        /// the XML leave these defaults in place.
        /// </summary>
        private string _isSuccess = "0";
        private string _msg = "";
        private string _CenterCd = "";
        private string _UserID = "";
        private string _UserPW = "";
        private string _Authority = "";
        private string _UserNm = "";
        private string _UserImage = "";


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
        public string CenterCd
        {
            get { return _CenterCd; }
            set { _CenterCd = value; }
        }
        [XmlElement]
        public string UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }
        [XmlElement]
        public string UserPW
        {
            get { return _UserPW; }
            set { _UserPW = value; }
        }
        [XmlElement]
        public string Authority
        {
            get { return _Authority; }
            set { _Authority = value; }
        }
        [XmlElement]
        public string UserNm
        {
            get { return _UserNm; }
            set { _UserNm = value; }
        }
        [XmlElement]
        public string UserImage
        {
            get { return _UserImage; }
            set { _UserImage = value; }
        }

    }

}
