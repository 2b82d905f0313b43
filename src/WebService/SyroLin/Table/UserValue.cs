/*
 * A generic result row for XmlSerializer: a success flag, a message and sixteen string slots,
 * DATA01 to DATA16, under a UserValue root, with each element named after its property. Nothing
 * here ties a slot to any particular meaning. Every backing field starts as "0" or "", so unused
 * slots still appear as empty elements. The XML therefore carries all eighteen elements unless a
 * property is set to null, which XmlSerializer omits.
 */
using System.Xml.Serialization;
namespace SyroLin.table
{    [XmlRoot]
    public class UserValue  
    {
        /// <summary>
        /// A reader sees "0" if the producer never sets SUCCESS.
        /// </summary>
        private string _isSuccess = "0";
        private string _msg = "";
        /// <summary>
        /// Backing fields for DATA01 to DATA16, numbered to match their properties; a new slot
        /// needs both a field and a public get/set property to be serialized.
        /// </summary>
        private string _Data01 = "";
        private string _Data02 = "";
        private string _Data03 = "";
        private string _Data04 = "";
        private string _Data05 = "";
        private string _Data06 = "";
        private string _Data07 = "";
        private string _Data08 = "";
        private string _Data09 = "";
        private string _Data10 = "";
        private string _Data11 = "";
        private string _Data12 = "";
        private string _Data13 = "";
        private string _Data14 = "";
        private string _Data15 = "";
        private string _Data16 = "";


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
        /// <summary>
        /// Each DATA property passes values straight through with no trimming or checks, so any
        /// string set here, including null, reaches the serializer unchanged.
        /// </summary>
        [XmlElement]
        public string DATA01
        {
            get { return _Data01; }
            set { _Data01 = value; }
        }
        [XmlElement]
        public string DATA02
        {
            get { return _Data02; }
            set { _Data02 = value; }
        }

        [XmlElement]
        public string DATA03
        {
            get { return _Data03; }
            set { _Data03 = value; }
        }

        [XmlElement]
        public string DATA04
        {
            get { return _Data04; }
            set { _Data04 = value; }
        }

        [XmlElement]
        public string DATA05
        {
            get { return _Data05; }
            set { _Data05 = value; }
        }

        [XmlElement]
        public string DATA06
        {
            get { return _Data06; }
            set { _Data06 = value; }
        }

        [XmlElement]
        public string DATA07
        {
            get { return _Data07; }
            set { _Data07 = value; }
        }
        [XmlElement]
        public string DATA08
        {
            get { return _Data08; }
            set { _Data08 = value; }
        }
        [XmlElement]
        public string DATA09
        {
            get { return _Data09; }
            set { _Data09 = value; }
        }

        [XmlElement]
        public string DATA10
        {
            get { return _Data10; }
            set { _Data10 = value; }
        }

        [XmlElement]
        public string DATA11
        {
            get { return _Data11; }
            set { _Data11 = value; }
        }

        [XmlElement]
        public string DATA12
        {
            get { return _Data12; }
            set { _Data12 = value; }
        }

        [XmlElement]
        public string DATA13
        {
            get { return _Data13; }
            set { _Data13 = value; }
        }

        [XmlElement]
        public string DATA14
        {
            get { return _Data14; }
            set { _Data14 = value; }
        }
        [XmlElement]
        public string DATA15
        {
            get { return _Data15; }
            set { _Data15 = value; }
        }
        [XmlElement]
        public string DATA16
        {
            get { return _Data16; }
            set { _Data16 = value; }
        }

    }

}
