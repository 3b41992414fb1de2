/*
 * OGCrossSellDb holds the cross-sell app records, a stored version number and a full-ad switch,
 * laid out for XmlSerializer.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

public class OGCrossSellDb
{
    /// <summary>
    /// XmlIgnore keeps this out of the XML, so after loading it still holds 3 while
    /// dbCrossSellDsVersion holds the saved value.
    /// </summary>
    [XmlIgnore]
    public int AppCrossSellDsVersion = 3;
    public int dbCrossSellDsVersion;
    public bool isDisableFullAd;

    public List<CsAppData> appData = new List<CsAppData>();

    public string clickedYesStrings = string.Empty;
}

public class CsAppData
{
    public string sku;
    public int impressionCount;
    public int currentRotationLimit;
    public int clickCount;
    public CsAppStatus status;
    public string fullAdHash;
    public string fullAdFilename;
}
