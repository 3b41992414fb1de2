// Alerts / keyboard / app store (OGNativeHelper, Alert)
public delegate void OnAlertDismissedDelegate(int buttonIndex);
public delegate void OnKeyboardDoneEvent(string text);
public delegate void OnAppStoreCloseDelegate();

// OGGeoip
public delegate void OnCountryDetect(bool isDetectSuccess, string iso_code, string geoname_id, GeoipData.Names names);

// OGDatastore
public delegate void OGDatastoreDelegate();

// OGStats
public delegate void OnEverySecondDelegate(int accumAppTimeInSeconds);
/// <summary>
/// Receives the accumulated app time in whole minutes, where the delegate above receives seconds.
/// </summary>
public delegate void OnEveryMinuteDelegate(int accumAppTimeInMinutes);

// OGBackdoor
public delegate void OGBackdoorDelegate();

// OGTuner
public delegate void OGTunerDelegate();

// OGBilling
public delegate void OGBillingPurchaseSucceedDelegate(string productId);
public delegate void OGBillingPurchaseFailedDelegate(string error);
/// <summary>
/// isSucceed is false when restoring purchases did not complete.
/// </summary>
public delegate void OGBillingRestoreCompletedDelegate(bool isSucceed);

// OGPromotion
public delegate void OGPromotionDel(string promotion_code, bool isSuceess, bool isUsed = false, bool isDifferentSku = false, bool isDisableCode = false, bool isExceed = false, int code_redemption_quantity = 0, bool isExpired = false, string promotion_expiry_date = "", int reward_quantity = 1, string reward_currency = "coin");

/// <summary>
/// An unset field of this enum reads BottomLeft, the member with value 0.
/// </summary>
public enum BackdoorKnobPosition
{
    BottomLeft,
    BottomMiddle,
    BottomRight,
    TopLeft,
    TopMiddle,
    TopRight
}

/// <summary>
/// Members take the values 0 to 4 in the order listed, so a new field starts at NoFile, and
/// reordering the members changes their numbers.
/// </summary>
public enum CsAppStatus
{
    NoFile,
    PreparingAd,
    ReadyToServe,
    LimitReached,
    Installed
}

/// <summary>
/// NotDownloaded has value 0, so a new field of this type starts there.
/// </summary>
public enum PictureStatus
{
    NotDownloaded,
    Downloading,
    Downloaded
}
