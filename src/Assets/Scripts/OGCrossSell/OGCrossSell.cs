/*
 * Shows a full-screen cross-promotion ad for other apps listed in a downloaded XML config, and
 * tracks impressions, clicks, installs and cached ad images for each app in a persisted datastore
 * model. Init loads the stored db and any config file already on disk, then merges them into
 * crossableCsApps, an ordered list that pairs each priority sku's config entry with its tracking
 * record. OnAppResumeCoroutine refreshes the config when it is stale, merges again, detects
 * installed apps and downloads changed images. It starts from Init, on app resume, on a new remote
 * config version and after a failed show. ShowFullAd picks the first ReadyToServe app whose image
 * loads, counts the impression and shows it on the instantiated prefab. The cross and tick button
 * handlers then act on that same selectedCsApp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Refresh work runs as coroutines started with StartCoroutine, which Unity steps between frames,
/// so shared fields can change across each yield; AppResumeCoroutineLock keeps two refresh passes
/// from interleaving.
/// </summary>
public class OGCrossSell : BasePlugin, IOGCrossSell
{
    #region DATA

    public const string   EnvironmentStaging                    = "staging";
    public const string   EnvironmentLive                       = "live";
    public const string   OGCrossSellShowTimingIdentifier       = "OGCrossSellShowTimingId";

    public delegate void OnAdPopupDelegate(string sku);
    public delegate void OnCrossButtonClickedDelegate(string sku);
    public delegate void OnTickButtonClickedDelegate(string sku);
    public delegate void OnAppInstalledDelegate(List<CsApp> newInstalledCsApps);

    /// <summary>
    /// Sku of the running app; it is dropped from the priority list so the app never advertises
    /// itself.
    /// </summary>
    private string                  ourSku;
    /// <summary>
    /// Selects which named priority list in the config applies to this app; when no list matches
    /// it, the wildcard list under DefaultPriorityKeyword is used instead.
    /// </summary>
    private string                  priorityKey;
    /// <summary>
    /// Sent as the "key" form field when requesting the config.
    /// </summary>
    private string                  CrossSellConfigKey                      = "cross_sell";
    private string                  DefaultPriorityKeyword                  = "*";

    private OGCrossSellConfig       config;
    private OGCrossSellDb           db;
    /// <summary>
    /// Stays null until a merge finds both a config and a usable priority list. Its order is the
    /// priority order, and LoadCachedImageFromDisk serves the first ReadyToServe entry in that
    /// order.
    /// </summary>
    public List<CsApp>              crossableCsApps;
    /// <summary>
    /// Set by each ShowFullAd call, possibly to null when nothing can be served, and read
    /// afterwards by CrossButtonClicked and TickButtonClicked.
    /// </summary>
    private CsApp                   selectedCsApp;
    /// <summary>
    /// Gates ShowFullAd, OnAppResumeCoroutine and _OnApplicationPause until Init has loaded the db
    /// and config and merged them.
    /// </summary>
    private bool                    initCompleted;

    /// <summary>
    /// The last decoded ad image, which is reused while cachedSpriteHash (sku plus image hash)
    /// still matches the selected app.
    /// </summary>
    private Sprite                  cachedSprite;
    private String                  cachedSpriteHash;

    /// <summary>
    /// Either "live" or "staging"; staging makes every resume pass download the config, whatever
    /// its age.
    /// </summary>
    private string                  environment = EnvironmentLive;
    private string                  serverApiPath;
    /// <summary>
    /// Minimum age in hours of the config file before a resume pass downloads it again; Init
    /// overwrites this value and sets 0 in dev mode.
    /// </summary>
    private int                     downloadConfigOnlyAfterXHours           = 4;

    private GameObject              prefab;
    public OGCrossSellPrefabScript  prefabController;
    private List<CsApp>             newInstallCsApps;

    /// <summary>
    /// Set for the whole of a resume pass, so a second pass started meanwhile does nothing.
    /// </summary>
    private bool                    AppResumeCoroutineLock = false;

    /// <summary>
    /// Location of the raw config XML; its last write time is what IsConfigTooOld measures.
    /// </summary>
    private string ConfigFilePath
    {
        get { return CrossSellFolderPath + "/OGCrossSellConfig.xml"; }
    }

    /// <summary>
    /// Folder that holds the config file and the downloaded ad images, under the app's persistent
    /// data path.
    /// </summary>
    private string CrossSellFolderPath
    {
        get { return Application.persistentDataPath + "/CrossSell"; }
    }

    #endregion

    #region CALLBACK EVENTS

    /// <summary>
    /// Each of these callbacks receives the sku of the app involved; each one may be null and is
    /// checked before it is invoked.
    /// </summary>
    public OnAdPopupDelegate      onAdPopupDelegate         { get; set; }
    public OnCrossButtonClickedDelegate onCrossButtonClickedDelegate  { get; set; }
    public OnTickButtonClickedDelegate onTickButtonClickedDelegate  { get; set; }
    public OnAppInstalledDelegate onAppInstalledDelegate  { get; set; }

    #endregion

    #region BASEPLUGIN IMPLEMENTATIONS

    /// <summary>
    /// Can run more than once, because _ClearData calls it again, so each step either replaces or
    /// clears what an earlier run left behind.
    /// </summary>
    public override void Init()
    {
        // Clears the config, db, list, selection and cached sprite first, so that a second Init
        // cannot serve stale data.
        Reset();

        ourSku                           = OGKey.Sku;
        priorityKey                      = OGKey.OGCrossSellPriorityKey;
        serverApiPath                    = OGKey.OGServerApiPath;
        environment                      = EnvironmentLive;
        // A value of 0 in dev mode makes IsConfigTooOld true on every pass, so each resume
        // downloads the config.
        downloadConfigOnlyAfterXHours    = OGKey.IsDevMode ? 0 : TechMgr.Remote.Config.OGCrossSellDownloadConfigOnlyAfterXHours;

        initCompleted = false;

        // 1. Initialize

        if (prefab != null) Destroy(prefab);
        // Any prefab from an earlier Init is destroyed just above this line, so only one ad prefab
        // exists.
        prefab = Instantiate(Resources.Load<GameObject>("OGCrossSellAdPrefab"));
        // Passing false keeps the prefab's local transform relative to this object.
        prefab.transform.SetParent(transform, false);
        prefab.SetActive(true);
        prefabController = prefab.gameObject.GetComponentInChildren<OGCrossSellPrefabScript>();

        // The folder must exist before config or image files are written into it; it is excluded
        // from iCloud backup only when it is first created here.
        if (!System.IO.Directory.Exists(CrossSellFolderPath))
        {
            System.IO.Directory.CreateDirectory(CrossSellFolderPath);
            TechMgr.NativeHelper.ExcludeFilePathFromICloudBackup(CrossSellFolderPath);
        }

        // The order matters: MergeDbAndConfig returns early unless both db and config are loaded.
        // With no config file yet, crossableCsApps stays null until the first download.
        LoadDb();
        LoadConfig();
        MergeDbAndConfig();

        // Must be set before the coroutine below starts, because OnAppResumeCoroutine does nothing
        // while initCompleted is false.
        initCompleted = true;

        if (m_logEnabled)
            Debug.Log("[OGCrossSell] Init Successful!." + "\nisPortrait = " + OGKey.IsPortrait);

        StartCoroutine(OnAppResumeCoroutine());

        if (OGKey.IsDevMode)
            _TestThisAppCrossSellDetection();


        // Removing the handler before adding it keeps a repeated Init from subscribing it twice.
        TechMgr.Remote.onRemoteConfigRefreshedDelegate -= OGCrossSell_OnRemoteConfigRefreshed;
        TechMgr.Remote.onRemoteConfigRefreshedDelegate += OGCrossSell_OnRemoteConfigRefreshed;
    }

    #endregion

    #region PUBLIC INTERFACE

    /// <summary>
    /// Returns whether an ad was available. The checks run in a fixed order: the tech flags, then
    /// init, then the persistent disable flag, then config, priority list and a servable app, and
    /// finally the sprite.
    /// </summary>
    public bool ShowFullAd()
    {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGCrossSell) {
            Debug.Log("[OGCrossSell] ShowFullAdIfConditionsAndTimingOk :: EnableAllTech or EnableOGCrossSell false");
            return false;
        }

        bool adAvailable = true;

        try
        {
            if (!initCompleted)
            {
                if (m_logEnabled)
                    Debug.Log("[OGCrossSell] :: FullAdShow() :: FAILED :: Please call InitializeCrossSell() with your SKU first.");
                return false;
            }

            if (db.isDisableFullAd)
            {
                if (m_logEnabled)
                    Debug.Log("[OGCrossSell] :: FullAdShow() :: FAILED :: Aleardy buy remove ad.");
                return false;
            }

            // Selection happens before the availability checks. Its side effect is that any
            // ReadyToServe app whose image file is gone is reset to PreparingAd.
            selectedCsApp = LoadCachedImageFromDisk();

            // Reasons accumulate across all three checks, so the dev log lists every cause at once
            // rather than only the first.
            string reasons = string.Empty;

            // check if config is not loaded yet (still downloading)
            if (config == null)
            {
                reasons += "Cross Sell Config not loaded, probably not downloaded yet.";
                adAvailable = false;
            }

            // check if priority list is empty (OGServer haven't set it)
            if (crossableCsApps == null)
            {
                reasons += "No available ad to display. Priority list is empty for [ " + priorityKey + " ].";
                adAvailable = false;
            }

            // check if ad to display is found or ogServer doesn't have an ad available (all impressions used)
            if (selectedCsApp == null)
            {
                reasons += "No available ad to display. Check Priority List in log.";
                adAvailable = false;
            }

            if (!adAvailable)
            {
                if (OGKey.IsDevMode && m_logEnabled)
                    Debug.Log("[OGCrossSell] :: FullAdShow() :: Failed to display ads, reasons:\n"
                        + reasons
                        + "\n[ Priority List ]=\n" + GetAppStatusSummary());
                    
                // A failed show starts a refresh pass so that a later call may find an ad; if a
                // pass is already running, the lock makes this one end at once.
                StartCoroutine(OnAppResumeCoroutine());
                return false;
            }

            // LoadCachedImageFromDisk only returns an app after it has set cachedSprite, so this
            // check is the last guard before display.
            if (cachedSprite == null)
            {
                if (m_logEnabled)
                    Debug.LogError("[OGCrossSell] :: FullAdShow() :: FAILED :: Error = this.cachedSprite is null, probably a bug, check code.");
                return false;
            }

            // Put on Ad prefab, then display it
            selectedCsApp.appData.impressionCount++;

            // For example, with a currentRotationLimit of 5 the fifth impression brings
            // impressionCount to 5 and marks the app LimitReached, so it is skipped by later
            // selections.
            if (selectedCsApp.appData.impressionCount >= selectedCsApp.appData.currentRotationLimit)
                selectedCsApp.appData.status = CsAppStatus.LimitReached;

            // If that impression used up the last remaining one across all apps, this call extends
            // the limits at once. A sole app at 5/5 becomes ReadyToServe with a limit of 10.
            PerformAdRotationCheck();

            prefabController.SetAdImageSprite(cachedSprite);
            prefabController.ShowAd();
            if (onAdPopupDelegate != null) {
                if (m_logEnabled)
                    Debug.Log("<<<<< [CALLBACK OGCrossSell] OnCrossSellAdPopup() :: This is the CallBack when ad is open.");
                // Invoked after ShowAd, so the listener runs with the ad already on screen.
                onAdPopupDelegate(selectedCsApp.appData.sku);
            }

            if (m_logEnabled)
                Debug.Log("[OGCrossSell] :: FullAdShow() :: Ad Available. Displaying App [ " + selectedCsApp.appConfig.sku + " ]");
            }
        catch (Exception e) {
            if (m_logEnabled)
                Debug.LogError("[OGCrossSell] Exception caught: " + e);
        }

        // On success the method returns the true value set at the top; each failure branch above
        // returns false directly.
        return adAvailable;
    }

    /// <summary>
    /// Sets a persistent flag that makes every later ShowFullAd return false. Nothing in this class
    /// sets it back to false; _ClearData deletes the whole stored model instead.
    /// </summary>
    public void DisableFullAd() {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGCrossSell) {
            Debug.Log("[OGCrossSell] ShowFullAdIfConditionsAndTimingOk :: EnableAllTech or EnableOGCrossSell false");
            return;
        }

        db.isDisableFullAd = true;
        TechMgr.Datastore.SaveModelToDisk<OGCrossSellDb>();
    }

    // ==============================================================
    //                              CallBacks
    // ==============================================================

    public void CrossButtonClicked()
    {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGCrossSell) {
            Debug.Log("[OGCrossSell] ShowFullAdIfConditionsAndTimingOk :: EnableAllTech or EnableOGCrossSell false");
            return;
        }

        try {
            if (onCrossButtonClickedDelegate != null) {
                if (m_logEnabled)
                    Debug.Log("<<<<< [CALLBACK OGCrossSell] OnCrossSellCrossButtonClicked() :: This is the CallBack when user clicked the cross button.");
                // Reports the app chosen by the last ShowFullAd, then clears the selection, so a
                // later tick click does nothing until another ad is shown.
                onCrossButtonClickedDelegate(selectedCsApp.appData.sku);
            }

            selectedCsApp = null;
        }
        catch (Exception e) {
            if (m_logEnabled)
                Debug.LogError("[OGCrossSell] Exception caught: " + e);
        }
    }

    /// <summary>
    /// Acts on the app from the last ShowFullAd: it counts the click, opens the store page using
    /// both the iTunes id and the Android package, notifies the listener and records the sku as
    /// clicked. The selection is kept.
    /// </summary>
    public void TickButtonClicked()
    {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGCrossSell) {
            Debug.Log("[OGCrossSell] ShowFullAdIfConditionsAndTimingOk :: EnableAllTech or EnableOGCrossSell false");
            return;
        }

        try {
            if (selectedCsApp != null) {
                selectedCsApp.appData.clickCount++;
                // Execute cross-app download
                TechMgr.NativeHelper.OpenDeviceAppStore(selectedCsApp.appConfig.itunesAppId, selectedCsApp.appConfig.androidPackage);

                if (onTickButtonClickedDelegate != null) {
                    if (m_logEnabled)
                        Debug.Log("<<<<< [CALLBACK OGCrossSell] OnCrossSellTickButtonClicked() :: This is the CallBack when ad is clicked.\n");
                    onTickButtonClickedDelegate(selectedCsApp.appData.sku);
                }

                SaveIsClickedYes(selectedCsApp.appData.sku);
            }
        }
        catch (Exception e) {
            if (m_logEnabled)
                Debug.LogError("[OGCrossSell] Exception caught: " + e);
        }
    }

    /// <summary>
    /// Exact, case-sensitive match against the comma-separated list. With "a,b" stored, "b" gives
    /// true and "B" gives false.
    /// </summary>
    private bool IsClickedYes(string sku)
    {
        string[] yesStrings = db.clickedYesStrings.Split(',');

        foreach(string yesSku in yesStrings) {
            if (yesSku == sku)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Appends each sku only once and saves only when the list changes. For example, "" becomes
    /// "a", then "a" becomes "a,b"; a repeated "a" returns early.
    /// </summary>
    private void SaveIsClickedYes(string sku)
    {
        if (IsClickedYes(sku))
            return;

        if (string.IsNullOrEmpty(db.clickedYesStrings))
            db.clickedYesStrings = sku;
        else
            db.clickedYesStrings = string.Format("{0},{1}", db.clickedYesStrings, sku);

        TechMgr.Datastore.SaveModelToDisk<OGCrossSellDb>();
    }

    #endregion

    #region UTILITIES

    /// <summary>
    /// Only a new remote config version starts a refresh; a refresh of the same version is ignored.
    /// </summary>
    private void OGCrossSell_OnRemoteConfigRefreshed(bool isNewVersion)
    {
        if (!OGKey.EnableAllTech)
            return;
        if (isNewVersion)
            StartCoroutine(OnAppResumeCoroutine());
    }

    /// <summary>
    /// Runs migration steps until the stored data version reaches the app's version, saving after
    /// each step. For example, stored 0 and app 3 walk 0→1→2→3, and the step at version 2 imports
    /// the clicked list from PlayerPrefs.
    /// </summary>
    private void LoadDb()
    {
        db = TechMgr.Datastore.GetModel<OGCrossSellDb>();

        while (db.dbCrossSellDsVersion < db.AppCrossSellDsVersion)
        {
            switch(db.dbCrossSellDsVersion)
            {
                case 2:
                    db.clickedYesStrings = PlayerPrefs.GetString("OGCrossSell_isClickedYes", "");
                    break;
                case 0:
                    break;
                case 1:
                    break;
                // Any version without its own case jumps to the app version; the increment below
                // then pushes it past that version, which ends the loop.
                default:
                    db.dbCrossSellDsVersion = db.AppCrossSellDsVersion;
                    break;
            }

            db.dbCrossSellDsVersion++;
            TechMgr.Datastore.SaveModelToDisk<OGCrossSellDb>();
        }
    }

    /// <summary>
    /// Leaves config null when the file is missing or fails to parse; DeserializeXmlToConfig
    /// already catches XML errors and returns null.
    /// </summary>
    private void LoadConfig()
    {
        if (System.IO.File.Exists(ConfigFilePath))
        {
            try {
                string xmlData = System.IO.File.ReadAllText(ConfigFilePath);
                config = DeserializeXmlToConfig(xmlData);
            }
            catch (Exception e) {
                Debug.LogError("[OGCrossSell] LoadConfig() :: Unable to serialize model [ " + ConfigFilePath + " ], error=" + e.Message);
            }
        }

        if (config != null) {
            if (m_logEnabled)
                Debug.LogFormat("[OGCrossSell] Config, Version: [ {0}-v{1} ] read from disk successfully!\n\n", config.configSource, config.configVersion);
        }
        else if (m_logEnabled) {
            Debug.Log("[OGCrossSell] LoadConfig :: Config file not downloaded yet. Waiting for downloading to complete before re-loading.");
        }
    }

    /// <summary>
    /// Rebuilds crossableCsApps in priority order and creates or updates the tracking record for
    /// each sku. Persisted counters are kept across merges; only new skus and raised limits change
    /// the db here.
    /// </summary>
    private void MergeDbAndConfig()
    {
        if (config == null || db == null) {
            return;
        }

        // Merging config and db
        crossableCsApps = null;

        // Null here means the config has no matching or wildcard priority list; crossableCsApps
        // then stays null and ShowFullAd reports an empty priority list.
        List<string> priorityIds = DetermineSkuPriorityFromConfig();

        if (priorityIds != null) {
            crossableCsApps = new List<CsApp>();

            // Skus equal to ourSku and skus without an appConfig entry are skipped, so each entry
            // in the list has both parts.
            foreach (string sku in priorityIds) {
                // If its our own sku, ditch it
                if (sku == ourSku)
                    continue;

                var csAppConfig = GetAppConfigFromConfig(sku);
                if (csAppConfig == null) {
                    if (m_logEnabled)
                        Debug.LogWarning("[OGCrossSell] There's a sku [ " + sku + " ] in our priority list but without an AppConfig defined in xml, let's skip this sku.");
                    continue;
                }

                // An existing record only ever raises its limit to the config's value. For
                // example, a stored 5 with config 8 becomes 8, while a stored 5 with config 3
                // stays 5.
                var csAppData = GetAppDataFromDb(sku);

                // We found one of those skus that wasn't in our db ... meaning it is new !
                // Let's add a new AppInstall object to db, to start tracking NOW !
                if (csAppData == null) {
                    // A new sku starts with zero counts and the config's rotation limit as its
                    // first limit.
                    csAppData = new CsAppData();
                    csAppData.sku = sku;
                    csAppData.currentRotationLimit = csAppConfig.rotationLimit;
                    db.appData.Add(csAppData);
                }

                // We found one of those skus that was in our db
                else {
                    // Have limit been increased?
                    if (csAppData.currentRotationLimit < csAppConfig.rotationLimit)
                        csAppData.currentRotationLimit = csAppConfig.rotationLimit;
                }

                var csApp = new CsApp(csAppData, csAppConfig);
                crossableCsApps.Add(csApp);
            }

            // The check runs before the save, so any limit extension it makes is persisted
            // together with the new records.
            PerformAdRotationCheck();
            TechMgr.Datastore.SaveModelToDisk<OGCrossSellDb>();
        }

        if (crossableCsApps != null && crossableCsApps.Count > 0) {
            if (m_logEnabled) Debug.Log("[OGCrossSell] Config Loaded. \n[ " + crossableCsApps.Count + " ] crossable apps available!\n\n");
        }
        else {
            if (m_logEnabled) Debug.Log("[OGCrossSell] Config Loaded. \nNo available apps for crossing under [ " + ourSku + " ].\n");
            return;
        }
    }

    /// <summary>
    /// Marks each crossable app found on the device as Installed, deletes its cached image and
    /// reports the newly found apps in one callback. Apps that are already Installed are not
    /// checked again.
    /// </summary>
    private void CheckDeviceInstalledApps()
    {
        try {
            // Reset on every pass, so the callback only ever receives apps detected during this
            // pass.
            newInstallCsApps = null;

            if (crossableCsApps != null)
            {
                // Detection tries the regular deep link scheme, then the iOS 9 index scheme; both
                // calls pass the same Android package.
                foreach (CsApp csApp in crossableCsApps)
                {
                    // Skip already Installed
                    if (csApp.appData.status == CsAppStatus.Installed)
                        continue;

                    // This will only be from the list of Remote.Config.OGServer.List[]
                    if (IsAppInstalled(csApp.appConfig.deepLinkScheme, csApp.appConfig.androidPackage) ||
                        IsAppInstalledIndex(csApp.appConfig.deepLinkSchemeIOS9Index, csApp.appConfig.androidPackage))
                    {
                        // Update db for new install
                        csApp.appData.status = CsAppStatus.Installed;

                        // Delete Image if it exists
                        if (csApp.appData.fullAdFilename != null) {
                            // Removes the installed app's image from disk; clearing the filename
                            // and hash then keeps later passes from pointing at the deleted file.
                            String installedAdPath = System.IO.Path.Combine(CrossSellFolderPath, csApp.appData.fullAdFilename);
                            if (System.IO.File.Exists(installedAdPath)) {
                                System.IO.File.Delete(installedAdPath);
                            }
                        }

                        csApp.appData.fullAdFilename = null;
                        csApp.appData.fullAdHash = null;

                        // Flags whether the user had earlier tapped the tick button for this app,
                        // so the listener can tell installs that followed a click.
                        csApp.IsClickedYes = IsClickedYes(csApp.appConfig.sku);

                        if (newInstallCsApps == null)
                            newInstallCsApps = new List<CsApp>();
                        newInstallCsApps.Add(csApp);
                    }
                }

                // Installed apps no longer add to the remaining impressions, so an install can
                // trigger a limit extension for the other apps.
                PerformAdRotationCheck();
            }

            if (newInstallCsApps != null && newInstallCsApps.Count > 0) {
                if (onAppInstalledDelegate != null) {
                    if (m_logEnabled)
                        Debug.Log("<<<<< [CALLBACK OGCrossSell] OnCrossSellAppInstalled() :: Number of Apps Installed = " + newInstallCsApps.Count);
                    onAppInstalledDelegate(newInstallCsApps);
                }

                foreach(CsApp installedApp in newInstallCsApps) {
                    if (m_logEnabled) {
                        Debug.LogFormat("CrossSell App installed: [ {0} ({1}) ]\n", installedApp.appConfig.appTitle, installedApp.appConfig.sku);
                    }
                }
            }
        }
        catch (Exception e) {
            if (m_logEnabled)
                Debug.LogError("[OGCrossSell] Exception caught: " + e);
        }
    }

    /// <summary>
    /// Returns the first ReadyToServe app in priority order whose image is cached or loads from
    /// disk, and null when none qualifies. A missing file or a failed decode moves the search on to
    /// the next app.
    /// </summary>
    private CsApp LoadCachedImageFromDisk()
    {
        try {
            if (crossableCsApps != null)
            {
                foreach (CsApp csApp in crossableCsApps)
                {
                    // Next if(csapp) is not available or not imagefilename
                    if (csApp.appData.status != CsAppStatus.ReadyToServe)
                        continue;

                    // Ready to serve ! Let's prepare ImageForDisplay
                    // Check if we already have a texture loaded for this, if yes then return same
                    if (cachedSpriteHash != null && cachedSpriteHash.Equals(csApp.appData.sku + csApp.appData.fullAdHash) && cachedSprite != null) {
                        // A cache hit needs the same sku and the same image hash, so a
                        // re-downloaded image with a new hash is decoded again.
                        if (m_logEnabled)
                            Debug.Log("[OGCrossSell] LoadAdImageFromDisk :: Image [ " + csApp.appData.fullAdFilename + " ] texture loaded previously. Returning previous texture.");
                        return csApp;
                    }

                    // Proceed to load texture
                    String adPath = null;
                    if (csApp.appData.fullAdFilename != null) {
                        adPath = System.IO.Path.Combine(CrossSellFolderPath, csApp.appData.fullAdFilename);
                    }

                    // Check if file exist
                    if (adPath == null || !System.IO.File.Exists(adPath)) {
                        // Resetting the status to PreparingAd together with the hash makes
                        // DownloadAdImagesIfNeeded fetch the image again, because its stored hash
                        // no longer matches the config.
                        if (m_logEnabled)
                            Debug.LogWarningFormat("[OGCrossSell] PrepareFullAd :: [ {0} ] App Status = readyToServe but cannot find file in [ {1} ]. Resetting status to PreparingAd.", csApp.appData.sku, adPath);
                        csApp.appData.status = CsAppStatus.PreparingAd;
                        csApp.appData.fullAdHash = null;
                        csApp.appData.fullAdFilename = null;
                        continue;
                    }

                    // image file exist! load image
                    try {
                        byte[] imageBytes = System.IO.File.ReadAllBytes(adPath);

                        // The previous texture and sprite are destroyed explicitly, because Unity
                        // does not reclaim them on its own.
                        if (cachedSprite != null) { Destroy(cachedSprite.texture); Destroy(cachedSprite); }
                        // The 2x2 size is only a placeholder; LoadImage resizes the texture to the
                        // decoded image's dimensions.
                        Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
                        texture.LoadImage(imageBytes);
                        // The sprite covers the whole texture, with its pivot at the centre.
                        cachedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                        cachedSpriteHash = csApp.appData.sku + csApp.appData.fullAdHash;

                        if (m_logEnabled)
                            Debug.Log("[OGCrossSell] ProcessCsAppForFullPageAd :: Image [ " + csApp.appData.fullAdFilename + " ] texture loaded successfully!");

                        return csApp;
                    }
                    catch (Exception e) {
                            // A decode failure leaves the app's status unchanged, so it is tried
                            // again on the next selection.
                            if (m_logEnabled)
                            Debug.LogError("[OGCrossSell] Error during loading of texture [ " + csApp.appData.fullAdFilename + " ] : " + e);
                    }
                }
            }

        }
        catch (Exception e) {
            if (m_logEnabled)
                Debug.LogError("[OGCrossSell] Exception caught: " + e);
        }

        return null;
    }

    /// <summary>
    /// Does nothing unless Init has completed and no other pass holds the lock. A stale config, or
    /// the staging environment, takes the full download path; otherwise only installs and images
    /// are checked.
    /// </summary>
    IEnumerator OnAppResumeCoroutine()
    {
        // Prevent double coroutine execution
        if (initCompleted == true && AppResumeCoroutineLock == false) {
            AppResumeCoroutineLock = true;

            if (IsConfigTooOld() || environment == EnvironmentStaging)
                yield return StartCoroutine(DownloadConfig_MergeConfigAndDb_CheckInstall_DownloadImages());
            else
                yield return StartCoroutine(CheckInstall_DownloadImages());

            // The lock is released only after the nested coroutine finishes, which keeps it held
            // across all of that coroutine's downloads.
            AppResumeCoroutineLock = false;
        }

        yield return null;
    }

    /// <summary>
    /// Backdoor actions: each switches the environment and then runs a full refresh; staging then
    /// stays in effect for later resume passes.
    /// </summary>
    private void _DownloadLiveConfig()
    {
        environment = EnvironmentLive;
        StartCoroutine(_DownloadConfigCoroutine());
    }

    private void _DownloadStagingConfig()
    {
        environment = EnvironmentStaging;
        StartCoroutine(_DownloadConfigCoroutine());
    }

    private IEnumerator _DownloadConfigCoroutine()
    {
        yield return StartCoroutine(DownloadConfig_MergeConfigAndDb_CheckInstall_DownloadImages());
        TechMgr.Backdoor.SetStatus("Cross Sell Config Downloaded");
    }

    /// <summary>
    /// The merge runs even when the download fails, in which case it re-merges the config already
    /// in memory.
    /// </summary>
    IEnumerator DownloadConfig_MergeConfigAndDb_CheckInstall_DownloadImages()
    {
        yield return StartCoroutine(DownloadAndLoadConfig());
        MergeDbAndConfig();
        CheckDeviceInstalledApps();
        yield return StartCoroutine(DownloadAdImagesIfNeeded());
        yield return null;
    }

    /// <summary>
    /// Replaces config and the file on disk only after a response parses. On a missing server path,
    /// a network error or invalid XML, it keeps the previous config.
    /// </summary>
    IEnumerator DownloadAndLoadConfig()
    {
        if (m_logEnabled) Debug.Log("[OGCrossSell] :: DownloadAndLoadConfig () :: Downloading Config ... [ START ]");

        if (serverApiPath == null)
        {
            if (m_logEnabled) Debug.LogError("[OGCrossSell] :: DownloadAndLoadConfig () :: Downloading Config ... FAILED. ServerHost is null.");
            yield break;
        }

        // The request is a form POST to the server's config endpoint, carrying the config key and
        // the current environment.
        string url = serverApiPath + "/config";

        WWWForm form = new WWWForm();
        form.AddField("key", CrossSellConfigKey);
        form.AddField("environment", environment);

        // The form's own headers are copied before api_key is added, so the post keeps its form
        // content type.
        Dictionary<string, string> headers = new Dictionary<string, string>(form.headers);
        headers.Add("api_key", OGKey.OGServerApiKey);

        if (m_logEnabled) Debug.Log("[OGCrossSell] Downloading config.\nURL=[ " + url + " ]\n\n");

        using (WWW www = new WWW(url, form.data, headers))
        {
            yield return www;

            if (!String.IsNullOrEmpty(www.error)) {
                if (m_logEnabled) Debug.LogWarning("[OGCrossSell] :: DownloadAndLoadConfig - www.error = " + www.error);
                yield break;
            }

            OGCrossSellConfig ogConfig = DeserializeXmlToConfig(www.text);
            if (ogConfig == null) {
                if (m_logEnabled) Debug.LogWarning("[OGCrossSell] :: DownloadAndLoadConfig() - Unable to deserialize cross sell config: \n\n" + www.text);
                yield break;
            }

            config = ogConfig;

            // The raw text is written only after it has parsed, and this write time becomes the
            // new baseline for IsConfigTooOld.
            System.IO.File.WriteAllText(ConfigFilePath, www.text);
        }

        if (config != null && m_logEnabled) {
            if (m_logEnabled) Debug.Log("[OGCrossSell] :: Download Config from OGServer successful.\n");
        }

        yield return null;
    }

    IEnumerator CheckInstall_DownloadImages()
    {
        CheckDeviceInstalledApps();
        yield return StartCoroutine(DownloadAdImagesIfNeeded());
        yield return null;
    }

    /// <summary>
    /// Downloads, one at a time, the orientation-specific image of each non-installed app whose
    /// config hash differs from the stored one, then marks that app ReadyToServe.
    /// </summary>
    IEnumerator DownloadAdImagesIfNeeded()
    {
        if (crossableCsApps == null || crossableCsApps.Count == 0)
        {
            if (m_logEnabled) Debug.Log("[OGCrossSell] No priority found in config or Config is not downloaded yet.\nSkip Download Image routine.");
            yield break;
        }

        if (!System.IO.Directory.Exists(CrossSellFolderPath))
        {
            System.IO.Directory.CreateDirectory(CrossSellFolderPath);
        }

        int imageDownloadCount = 0;

        foreach (CsApp csApp in crossableCsApps)
        {
            String imageUrl;
            // Portrait apps use the portrait URL and hash, and all other apps use the landscape
            // ones; the URL and hash are chosen together so they stay paired.
            if (OGKey.IsPortrait)
                imageUrl = csApp.appConfig.fullAdPortraitUrl;
            else
                imageUrl = csApp.appConfig.fullAdLandscapeUrl;

            String imageHash;
            if (OGKey.IsPortrait)
                imageHash = csApp.appConfig.fullAdPortraitHash;
            else
                imageHash = csApp.appConfig.fullAdLandscapeHash;

            if (imageUrl == null || imageUrl.Length == 0) {
                if (m_logEnabled) Debug.LogWarningFormat("[OGCrossSell] :: DownloadAdImagesIfNeeded() - imageUrl of [ {0} ] is empty in config.\nVerify OGServer cross sell config.", csApp.appConfig.sku);
                continue;
            }

            if (imageHash == null || imageHash.Length == 0) {
                if (m_logEnabled) Debug.LogWarningFormat("[OGCrossSell] :: DownloadAdImagesIfNeeded() - imageHash of [ {0} ] is empty in config.\nVerify OGServer cross sell config.", csApp.appConfig.sku);
                continue;
            }

            // Image hash unchanged or app already installed
            if ((csApp.appData.fullAdHash != null && csApp.appData.fullAdHash.Equals(imageHash)) || csApp.appData.status == CsAppStatus.Installed)
            {
                continue; // Skip request
            }

            // Only reached when the stored hash differs from the config hash; for example, stored
            // "h1" against config "h2", or a null stored hash, both lead to a download.
            if (m_logEnabled) Debug.Log("[OGCrossSell] :: DownloadAdImagesIfNeeded () :: Downloading [ " + imageUrl + " ]...");

            using (WWW www = new WWW(imageUrl))
            {
                yield return www;

                try
                {
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        if (m_logEnabled)
                            Debug.LogWarning("[OGCrossSell] :: DownloadAdImagesIfNeeded() - www.error = " + www.error);
                    }
                    else
                    {
                        // The file name is the last segment of the URL. A new download sets
                        // ReadyToServe whatever the earlier status was, including LimitReached.
                        String imageFilename = System.IO.Path.GetFileName(imageUrl);

                        // First save image to disk.
                        System.IO.File.WriteAllBytes(System.IO.Path.Combine(CrossSellFolderPath, imageFilename), www.bytes);

                        // update fullPageAdHash
                        csApp.appData.fullAdHash = imageHash;
                        // update fullPageAdImageBytes, use FileUrl as image identifier
                        csApp.appData.fullAdFilename = imageFilename;
                        // update fullPageAdStatus
                        csApp.appData.status = CsAppStatus.ReadyToServe;

                        imageDownloadCount++;

                        if (m_logEnabled) {
                            Debug.Log("[OGCrossSell] Image [ " + imageUrl + " ] downloaded successfully. File size = " + Mathf.RoundToInt(www.bytesDownloaded / 1024f) + " kb");
                        }
                    }
                }
                catch (Exception e) {
                    if (m_logEnabled)
                        Debug.LogError("[OGCrossSell] Exception caught: " + e);
                }
            }
        }

        // The count covers successful saves only; skipped apps and failed downloads are not
        // counted.
        if (m_logEnabled) Debug.Log("[OGCrossSell] :: Download Images rountine completed! Downloaded [ " + imageDownloadCount + " ] images.\n");

        yield return null;
    }
    #endregion

    #region DEBUGGING / BACKDOOR
    // ==================================================
    //              OG BACKDOOR IMPLEMENTATIONS

    void Reset()
    {
        // Clears the loaded data and selection but leaves the prefab, lock, environment, delegates
        // and files on disk untouched.
        config = null;
        db = null;
        crossableCsApps = null;
        selectedCsApp = null;
        cachedSprite = null;
        cachedSpriteHash = null;
        initCompleted = false;
    }

    /// <summary>
    /// Checks whether this app itself is detectable through its own deep link scheme and Android
    /// package, and shows the result on the backdoor. It is skipped in the editor.
    /// </summary>
    void _TestThisAppCrossSellDetection()
    {
        if (Application.isEditor) return;

        if (TechMgr.NativeHelper.DetectApp(OGKey.DeepLinkScheme, OGKey.AndroidPackageName))
        {
            if (LogEnabled)
                Debug.Log("========= > PackageName Found [ " + OGKey.AndroidPackageName + " ].\n");

            TechMgr.Backdoor.SetStatus("Android PackageName FOUND: " + OGKey.AndroidPackageName);
        }
        else
        {
            Debug.LogError("========= > Deeplink Install Test :: Deeplink setup [ " + OGKey.DeepLinkScheme + " ] FAILED. Please verify settings.");
            TechMgr.Backdoor.SetStatus("Deeplink FAILED. Scheme " + OGKey.DeepLinkScheme + " not found in app.");
        }
    }

    /// <summary>
    /// Same check as above, but using the iOS 9 index scheme instead.
    /// </summary>
    void _TestThisAppCrossSellDetectionIndex()
    {
        if (Application.isEditor) return;

        if (TechMgr.NativeHelper.DetectApp(OGKey.DeepLinkSchemeIOS9Index, OGKey.AndroidPackageName))
        {
            if (LogEnabled)
                Debug.Log("========= > PackageName Found [ " + OGKey.AndroidPackageName + " ].\n");

            TechMgr.Backdoor.SetStatus("Android PackageName FOUND: " + OGKey.AndroidPackageName);
        }
        else
        {
            Debug.LogError("========= > Deeplink Install Test :: Deeplink setup [ " + OGKey.DeepLinkSchemeIOS9Index + " ] FAILED. Please verify settings.");
            TechMgr.Backdoor.SetStatus("Deeplink FAILED. Scheme " + OGKey.DeepLinkSchemeIOS9Index + " not found in app.");
        }
    }

    /// <summary>
    /// Opens a test web page in the browser and passes this app's deep link scheme as a query
    /// parameter.
    /// </summary>
    void _OpenThisAppDeepLink()
    {
        Application.OpenURL("http://www.demo-studio.example/testdeeplink.html?deeplink=" + OGKey.DeepLinkScheme);
    }

    /// <summary>
    /// Rebuilds the priority order the same way as MergeDbAndConfig, but lists only skus that have
    /// both a db record and a config entry, and counts how many are ReadyToServe.
    /// </summary>
    string GetAppStatusSummary()
    {
        if (config == null)
        {
            return string.Format("[OGCrossSell] 0 available app, config not found!");
        }

        List<string> priority = DetermineSkuPriorityFromConfig();

        if (priority == null)
        {
            return string.Format("[OGCrossSell] 0 available app, Priority not found or not available for this sku {0}!", ourSku);
        }

        int count = 0;
        int readyCount = 0;
        string summary = string.Empty;

        foreach (string sku in priority)
        {
            if (sku == ourSku)
                continue;

            var csAppData   = GetAppDataFromDb(sku);
            var csAppConfig = GetAppConfigFromConfig(sku);

            if (csAppData != null && csAppConfig != null)
            {
                // Each line reads like "[1]: skuA [ReadyToServe, impression=2/5]", numbered in
                // priority order.
                summary += string.Format("[{0}]: {1} \t[{2}, impression={3}/{4}]",
                    ++count, sku, csAppData.status, csAppData.impressionCount, csAppData.currentRotationLimit);

                if (csAppData.status == CsAppStatus.ReadyToServe)
                    readyCount++;

                if (selectedCsApp != null && csAppData.sku == selectedCsApp.appConfig.sku)
                    summary += " <- CURRENTLY SHOWING THIS AD";

                summary += "\n";
            }
        }

        summary = string.Format("[OGCrossSell] Ads Summary: {0} of {1} available apps. Priority:\n{2}\n\n",
            readyCount, count, summary);
        return summary;
    }
    #endregion

    #region OGMETHODS

    /// <summary>
    /// Returns null both for null input and for XML that fails to deserialize, logging the stack
    /// trace and the XML in the latter case.
    /// </summary>
    private OGCrossSellConfig DeserializeXmlToConfig(string xmlStr)
    {
        OGCrossSellConfig config = null;

        if (xmlStr != null) {
            try {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(OGCrossSellConfig));
                XmlReader reader = XmlReader.Create(new System.IO.StringReader(xmlStr));
                config = (OGCrossSellConfig)xmlSerializer.Deserialize(reader);
            }
            catch (Exception e) {
                Debug.LogError("[OGCrossSell] :: DeserializeXmlToObject() - exception: " + e.StackTrace + "\n\nFailed to serialize this xml:\n" + xmlStr);
            }
        }

        return config;
    }

    /// <summary>
    /// A missing file leaves the date at DateTime.MinValue, so the config counts as too old and
    /// gets downloaded.
    /// </summary>
    private bool IsConfigTooOld()
    {
        DateTime lastCheckedDate = DateTime.MinValue;

        if (System.IO.File.Exists(ConfigFilePath)) {
            lastCheckedDate = System.IO.File.GetLastWriteTime(ConfigFilePath);
        }

        // With 4 hours and a file written at 10:00, the result is false at 13:59 and true from
        // 14:00 on; the comparison uses local time.
        return (DateTime.Now >= lastCheckedDate.AddHours(downloadConfigOnlyAfterXHours));
    }

    /// <summary>
    /// Matches skus case-insensitively, unlike the exact match in IsClickedYes.
    /// </summary>
    private CsAppData GetAppDataFromDb(string sku)
    {
        if (db == null || db.appData == null)
            return null;

        foreach (CsAppData csAppData in db.appData) {
            if (String.Equals(sku, csAppData.sku, StringComparison.OrdinalIgnoreCase))
                return csAppData;
        }

        return null;
    }

    private CsAppConfig GetAppConfigFromConfig(string sku)
    {
        if (config == null || config.appConfigs == null)
            return null;

        foreach (CsAppConfig csAppConfig in config.appConfigs) {
            if (String.Equals(sku, csAppConfig.sku, StringComparison.OrdinalIgnoreCase))
                return csAppConfig;
        }

        return null;
    }
        
    /// <summary>
    /// Each config entry has the form "key:sku1,sku2". The list for priorityKey wins over the "*"
    /// wildcard, and null means neither was found.
    /// </summary>
    private List<String> DetermineSkuPriorityFromConfig()
    {
        List<String> skuList = null;

        try {
            if (config == null || config.crossPriorities == null) {
                return null;
            }

            // It is possible for the list to not have our value like priority_b, resulting in skuWildcard not being null, but skuPriority will be null
            String skuWildcard = null;
            String skuPriority = null;

            foreach (String list in config.crossPriorities) {
                // All spaces are removed before splitting. For example, "pk : a, b" becomes
                // "pk:a,b", which splits into key "pk" and values "a,b".
                String[] raw = list.Replace(" ", string.Empty).Split(':');

                // Entries without exactly one colon are ignored.
                if (raw != null && raw.Length == 2) {
                    String key = raw[0].Trim();
                    String values = raw[1].Trim();

                    if (String.Equals(key, DefaultPriorityKeyword, StringComparison.OrdinalIgnoreCase)) {
                        skuWildcard = values;
                    }
                    else if (String.Equals(key, priorityKey, StringComparison.OrdinalIgnoreCase)) {
                        skuPriority = values;
                    }
                }
            }

            // Now NULL check and decide;
            String valueOfPriorityToUse = skuWildcard;

            // With "*:a,b" and "pk:c,d", a priorityKey of "pk" gives [c,d], and any other key
            // gives [a,b].
            if (skuPriority != null)
                valueOfPriorityToUse = skuPriority;

            // Now check if still NULL, it does sound stupid, but it is not!
            if (valueOfPriorityToUse == null) {
                if (m_logEnabled) Debug.LogError("[OGCrossSell] :: GetPriorityList() :: ERROR - Config file doesn't contain any priority list including wildcard *. Kindly check config file.");
                return null;
            }

            // Divide the value into list by using ',' delimiter
            skuList = new List<String>();
            foreach (String s in valueOfPriorityToUse.Split(',')) {
                skuList.Add(s.Trim());
            }
        }
        catch (Exception e) {
            if (m_logEnabled)
                Debug.LogError("[OGCrossSell] Exception caught: " + e);
        }

        return skuList;
    }

    /// <summary>
    /// Both of these methods hand the arguments straight to the native detector; they differ only
    /// in which iOS scheme the caller passes.
    /// </summary>
    public bool IsAppInstalled(string iOSDeepLink, string androidPackage)
    {
        return TechMgr.NativeHelper.DetectApp(iOSDeepLink, androidPackage);
    }

    public bool IsAppInstalledIndex(string iOSDeepLinkDetect, string androidPackage)
    {
        return TechMgr.NativeHelper.DetectApp(iOSDeepLinkDetect, androidPackage);
    }

    /// <summary>
    /// When no impressions remain across the non-installed apps, every NoFile, ReadyToServe or
    /// LimitReached app gets another rotation's worth of impressions, and LimitReached apps become
    /// servable again.
    /// </summary>
    private void PerformAdRotationCheck()
    {
        try {
            if (crossableCsApps != null)
            {
                // First, get sum of remaining impression count to be served from all available apps
                int remainingImpressions = 0;
                foreach (CsApp csApp in crossableCsApps)
                {
                    if (csApp.appData.status == CsAppStatus.Installed)
                        continue;

                    // The difference is clamped at 0 so an app over its limit cannot cancel
                    // another's remaining impressions. For example, A at 5/5 and B at 4/3 give 0
                    // and 0, which triggers the extension.
                    int delta = (csApp.appData.currentRotationLimit - csApp.appData.impressionCount);
                    if (delta < 0) delta = 0;

                    remainingImpressions += delta;
                }

                // Second, if nothing remains to be served, extend the rotation limits and serve limit-reached apps again
                if (remainingImpressions <= 0)
                {
                    // A, whose config limit is 5, moves to 10; B, whose config limit is 3, moves
                    // to 6. Apps in PreparingAd or Installed keep their limits.
                    foreach (CsApp csApp in crossableCsApps)
                    {
                        if (csApp.appData.status == CsAppStatus.NoFile
                            || csApp.appData.status == CsAppStatus.ReadyToServe
                            || csApp.appData.status == CsAppStatus.LimitReached) {
                            csApp.appData.currentRotationLimit += csApp.appConfig.rotationLimit;

                            if (csApp.appData.status == CsAppStatus.LimitReached)
                                csApp.appData.status = CsAppStatus.ReadyToServe;
                        }
                    }
                }
            }
        }
        catch (Exception e) {
            if (m_logEnabled)
                Debug.LogError("[OGCrossSell] Exception caught: " + e);
        }
    }

    /// <summary>
    /// Backdoor wrapper; it reports "popped up" even when ShowFullAd returned false.
    /// </summary>
    private void _ShowFullAd()
    {
        ShowFullAd();
        TechMgr.Backdoor.SetStatus("[OGCrossSell] Ad Popped up");
    }

    /// <summary>
    /// Logs an XML appConfig block filled from this app's keys, ready to paste into the server-side
    /// config; the limits and image fields are fixed template values.
    /// </summary>
    private void _PrintMyCsConfig()
    {
        Debug.LogFormat(@"[OGCrossSell] Copy and Paste the following to OGServer Cross Sell Config
===================================================

  <csAppConfig>
    <sku>" + OGKey.Sku + @"</sku>
    <appTitle>" + OGKey.AppStoreTitle + @"</appTitle>
    <shortAppTitle>" + OGKey.AppShortNameOnDevice + @"</shortAppTitle>
    <itunesAppId>" + OGKey.IOSAppID + @"</itunesAppId>
    <androidPackage>" + OGKey.AndroidPackageName + @"</androidPackage>
    <deepLinkScheme>" + OGKey.DeepLinkScheme + @"</deepLinkScheme>
    <deepLinkSchemeIOS9Index>" + OGKey.DeepLinkSchemeIOS9Index + @"</deepLinkSchemeIOS9Index>
    <impressionLimit>10000</impressionLimit>
    <rotationLimit>5</rotationLimit>
    <fullAdPortraitUrl></fullAdPortraitUrl>
    <fullAdPortraitHash></fullAdPortraitHash>
  </csAppConfig>

");
    }

    private void _PrintPriority()
    {
        Debug.LogFormat("[ OGCrossSell Priority List ]\n{0}\n", GetAppStatusSummary());
    }

    private void _PrintPriorityConfig()
    {
    }

    private void _PrintCrossSellConfig()
    {
    }

    /// <summary>
    /// Deletes the image and config folder and the stored db model, then runs Init again, so the
    /// app starts as on a first install.
    /// </summary>
    private void _ClearData()
    {
        if (System.IO.Directory.Exists(CrossSellFolderPath))
            System.IO.Directory.Delete(CrossSellFolderPath, true);
        TechMgr.Datastore.__DeleteModelFromDisk<OGCrossSellDb>();
        Reset();
        TechMgr.Backdoor.SetStatus("[OGCrossSell] Data Reset.");
        Init();
    }

    /// <summary>
    /// Adds no buttons when the cross-sell tech is disabled.
    /// </summary>
    public override void _RegisterBackdoor()
    {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGCrossSell)
            return;

        TechMgr.Backdoor.AddTitle("[ OGCrossSell ]");

        // Toggles logging at runtime for every log line guarded by m_logEnabled.
        TechMgr.Backdoor.AddButton("Enable/Disable Logs", delegate()
        {
            m_logEnabled = !m_logEnabled;
            TechMgr.Backdoor.SetStatus("CrossSell Log Enabled = " + m_logEnabled);
        });

        TechMgr.Backdoor.AddButton("Show CrossSell Ad", _ShowFullAd);

        TechMgr.Backdoor.AddSpacing();

        // Config
        TechMgr.Backdoor.AddButton("Download Staging Config", _DownloadStagingConfig);
        TechMgr.Backdoor.AddButton("Download Live Config", _DownloadLiveConfig);

        TechMgr.Backdoor.AddSpacing();

        // Print Stuff
        TechMgr.Backdoor.AddButton("Copy CrossSell Config for Upload", _PrintMyCsConfig);

        TechMgr.Backdoor.AddSpacing();

        TechMgr.Backdoor.AddButton("Print Priority Summary", _PrintPriority);
        TechMgr.Backdoor.AddButton("Print Priority Config", _PrintPriorityConfig);
        TechMgr.Backdoor.AddButton("Print Current CrossSell Config", _PrintCrossSellConfig);

        TechMgr.Backdoor.AddSpacing();

        // Deeplink Detection Testing
        TechMgr.Backdoor.AddButton("Test CrossSell App Installed Detection", _TestThisAppCrossSellDetection);
        TechMgr.Backdoor.AddButton("Test URL Schemes Dectect Index in ios", _TestThisAppCrossSellDetectionIndex);
        TechMgr.Backdoor.AddButton("Open Deeplink in Browser", _OpenThisAppDeepLink);

        TechMgr.Backdoor.AddSpacing();
        TechMgr.Backdoor.AddSpacing();

        // Data Reset and reinit
        TechMgr.Backdoor.AddButton("Re-Initialize Data", _ClearData);
    }

    /// <summary>
    /// Only a resume, where pauseStatus is false, starts a refresh pass; nothing runs in the editor
    /// or before Init completes.
    /// </summary>
    public override void _OnApplicationPause(bool pauseStatus)
    {
        if (Application.isEditor || !OGKey.EnableAllTech || !OGKey.EnableOGCrossSell)
            return;

        if (!initCompleted)
            return;

        // OnApplicationFocus True then start the process
        if (!pauseStatus)
            StartCoroutine(OnAppResumeCoroutine());
    }
    #endregion
}
