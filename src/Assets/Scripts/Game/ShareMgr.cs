using UnityEngine;

/// <summary>
/// Share state: "login" when the player is logged in to Facebook, else "logout".
/// </summary>
public class ShareMgr : MonoBehaviour
{
    public string sharestatus
    {
        get
        {
            return TechMgr.User.isLoginFB ? "login" : "logout";
        }
    }
}
