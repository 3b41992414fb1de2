/*
 * Plain public fields hold the cross-sell settings so XmlSerializer can read and write them. The
 * root object carries a list of per-app entries, each with store ids, deep-link schemes, a
 * rotation limit and full-page ad image URLs with hashes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class OGCrossSellConfig
{
    public string configSource = "local";
    public int configVersion = 1;

    /// <summary>
    /// Each item in this list is written as a csAppConfig element.
    /// </summary>
    [XmlArrayItem("csAppConfig")]
    public List<CsAppConfig> appConfigs = new List<CsAppConfig>();

    public List<string> crossPriorities = new List<string>();

	/// <summary>
	/// XmlSerializer needs a public parameterless constructor to build the root object.
	/// </summary>
	public OGCrossSellConfig ()
	{
	}
}

public class CsAppConfig
{
    public string sku;

    public string appTitle;
    public string shortAppTitle;

    public string itunesAppId;
    public string androidPackage;
    public string deepLinkScheme;
    public string deepLinkSchemeIOS9Index;

    public int rotationLimit;

    public string fullAdPortraitUrl;
    public string fullAdPortraitHash;
    public string fullAdLandscapeUrl;
    public string fullAdLandscapeHash;
}
