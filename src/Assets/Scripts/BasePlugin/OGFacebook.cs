/*
 * Holds plain data for a Facebook session (permission flags, the signed-in user, friends, app
 * requests) and a plugin that starts the Facebook Unity SDK and offers login. Init reads config
 * keys and calls FB.Init only when both enable flags are on and an app ID is set. The two login
 * methods are reached only through the debug buttons that _RegisterBackdoor adds.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

#region Data Models

public class FacebookDb {
    //================================================================================
    // Variables
    //================================================================================

    // Data Schema Version
    public int dbSchemaVersion = 0;

    //vars
	//控制是否手動登入
    public bool isAppLoggedIn = false;
    public bool isGetPublishPermission = false;
    public bool isGetReadPermission = false;

	//當前登入的user
    public FacebookUser me;

	//好友列表
    public List<FacebookUser> friends;

	//通知列表
    public List<FacebookAppRequest> appRequests;

    public bool isVirginDb = true;
    /// <summary>
    /// Starts at DateTime.MinValue, earlier than any real time.
    /// </summary>
    public DateTime lastRequestMeDt = DateTime.MinValue;

}

public class FacebookAppRequest {
    public string id = null;
    public string data;
    public string fromUserId;
    public string fromUserName;
    public string actionType;
    public string objectTitle;
    public string objectId;
    public bool isWaitForDelete = false;
}

public class FacebookUser {
    public string id = null;
    public string name;
    public string firstName;
    public string lastName;
    public string gender;
    public string pictureUrl;
    public string pictureFilename;
    public int pictureWidthInPixel;
    public PictureStatus pictureStatus;
    public int score;
    public string scoreXml;

    public bool pictureIsSilhouette = true;
};
#endregion

//~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-
//					OGFacebook
//~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-
public class OGFacebook : BasePlugin, IOGFacebook {

    private string m_facebookAppID = null;

    /// <summary>
    /// Reads the SDK's login state directly and does not use the stored isAppLoggedIn flag.
    /// </summary>
    public bool isLoginFB {
        get { return FB.IsLoggedIn; }
    }

    public override void Init() {

        // Returning here comes before the app ID is read, so m_facebookAppID stays null and
        // FB.Init is never called.
        if(OGKey.EnableAllTech == false || OGKey.EnableOGFacebook == false)
            return;

        // A null or empty ID skips FB.Init, and OnInitComplete, the empty callback passed to it,
        // then never runs.
        m_facebookAppID = OGKey.FacebookAppID;

        //Init FB
        if (string.IsNullOrEmpty(m_facebookAppID) == false)
            FB.Init(m_facebookAppID,null,true,m_logEnabled,true,false,true,null,"en_US",null,OnInitComplete);
    }

    private void OnInitComplete()
    {
    }

    #region Login
  
    private void LoginWithReadPermission() {
        // Called with no arguments, so no permission list is passed to the SDK.
        FB.LogInWithReadPermissions();
    }

    private void LoginWithPublishPermission() {
        FB.LogInWithPublishPermissions();
    }

    #endregion

    public override void _RegisterBackdoor() {
        TechMgr.Backdoor.AddTitle("[ OGFacebook ]");
        TechMgr.Backdoor.AddButton("Read Login", () => { LoginWithReadPermission(); });
        TechMgr.Backdoor.AddButton("Publish Login", () => { LoginWithPublishPermission(); });
    }
}
