/*
 * Holds two XML-serialized firmware settings: a name and an S19 application address string, which
 * keeps 0x780000 when its element is absent.
 */
namespace GarraNia
{
    using System;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    #region DAFLASH
    //================================================================
    [Serializable]
    public class DAFLASH
    {
        [XmlElement("FirmwareName")]
        public string FirmwareName;

        [XmlElement("S19AppSwAddress")]
        public string S19AppSwAddress = "0x780000";
    }
    //================================================================
    #endregion
}
