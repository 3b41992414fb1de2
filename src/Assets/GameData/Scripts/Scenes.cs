/*
 * Manages the scene views (BaseScene subclasses), the full-screen lock and flash overlays, and two
 * static colour tables. Awake stores the component in the static instance field, and the static
 * ScreenLock and ScreenFlash methods go through that field, so they work only after Awake has run.
 * GoToScene destroys every open view and then shows one, PopupScene shows a view without removing
 * the others, and CloseScene removes one. ShowScene reuses an existing view of the requested type
 * or instantiates its prefab under this object.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Scenes : MonoBehaviour
{
    public static Scenes instance;
    public GameObject HomeScenePrefab;
    public Image screenLockImg;
    public GameObject screenFlashObj;
    public RectTransform screenFlashRectTransform;
    public Image screenFlashImg;

    void Awake()
    {
        instance = this;
        // Each Awake of this component adds one to appOpenCount.
        TechMgr.Datastore.GameDb.appOpenCount++;
    }

    public static void ScreenLock(bool isLock)
    {
        // Locking also disables the Android back button, and unlocking enables it again.
        GameStatus.canUseAndroidBack = !isLock;
        // With raycastTarget on, the lock image receives pointer raycasts, so UI behind it gets no
        // presses.
        instance.screenLockImg.raycastTarget = isLock;
    }

    public static void ScreenFlash()
    {
        instance.screenFlashObj.SetActive(true);
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.PhotoShot);
        // The colour is reset to opaque white first, so each flash starts at full alpha even if an
        // earlier fade left it at 0.
        instance.screenFlashImg.color = Color.white;
        LeanTween.alpha(instance.screenFlashRectTransform, 0, 0.6f).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
        {
            instance.screenFlashObj.SetActive(false);
        });
    }

    public static void ScreenFlash(float time, bool enableSfx, bool isFull = false)
    {
        instance.screenFlashObj.SetActive(true);
        if (enableSfx)
        {
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.PhotoShot);
        }
        // Full mode fades in and then out: with time 1, alpha goes from 0 to 0.75 over 0.5 s and
        // back to 0 over 0.5 s, so both modes last time seconds.
        if (isFull)
        {
            instance.screenFlashImg.color = new Color(1f, 1f, 1f, 0);
            LeanTween.alpha(instance.screenFlashRectTransform, 0.75f, time / 2).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
            {
                LeanTween.alpha(instance.screenFlashRectTransform, 0, time / 2).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
                {
                    instance.screenFlashObj.SetActive(false);
                });
            });
        }
        else
        {
            instance.screenFlashImg.color = Color.white;
            LeanTween.alpha(instance.screenFlashRectTransform, 0, time).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
            {
                instance.screenFlashObj.SetActive(false);
            });
        }
    }

    public void Init()
    {
        // Init and GoToScene start from the same teardown, which destroys every BaseScene present.
        DisableAllScenesExceptGameScene();
    }

    public void GoToScene<T>() where T : BaseScene
    {
        StartCoroutine(DisableAndGoToScene<T>());
    }

    IEnumerator DisableAndGoToScene<T>() where T : BaseScene
    {
        // Unity defers Destroy to the end of the frame, so the wait lets the old views go before
        // ShowScene searches; without it FindObjectOfType could find a view being destroyed and
        // only re-enable it.
        DisableAllScenesExceptGameScene();
        yield return WaitFor.EndOfFrame;
        ShowScene<T>();
    }

    public void PopupScene<T>() where T : BaseScene
    {
        // Unlike GoToScene, existing views are left in place.
        ShowScene<T>();
    }

    public void CloseScene<T>() where T : BaseScene
    {
        // Only the first view of type T found is closed, and if none exists nothing happens.
        var comp = FindObjectOfType<T>();
        if (comp != null)
        {
            // The view's OnViewDisable hook runs before Destroy.
            comp.SetViewActive(false);
            Destroy(comp.gameObject);
        }
    }

    private void DisableAllScenes()
    {
        var scenes = FindObjectsOfType<BaseScene>();
        foreach (var scene in scenes)
        {
            Destroy(scene.gameObject);
        }
    }

    private void DisableAllScenesExceptGameScene()
    {
        // Every BaseScene found, of any type, gets SetViewActive(false) and is then destroyed.
        var scenes = FindObjectsOfType<BaseScene>();
        foreach (var scene in scenes)
        {
            scene.SetViewActive(false);
            Destroy(scene.gameObject);
        }
    }

    private void ShowScene<T>() where T : BaseScene
    {
        // An existing view of type T is re-enabled rather than duplicated.
        var scene = FindObjectOfType<T>();
        if (scene == null)
        {
            GameObject prefab;

            // The type is matched by name only. HomeScene uses the prefab assigned in the
            // inspector, and any other type is loaded from Resources, so a type named X needs a
            // prefab at Prefabs/Scenes/X.
            if (typeof(T).Name.Equals("HomeScene"))
            {
                // The false argument parents the instance under this object without keeping its
                // world position.
                prefab = Instantiate(HomeScenePrefab, transform, false);
            }
            else
            {
                prefab = Instantiate(Resources.Load("Prefabs/Scenes/" + typeof(T).Name), transform, false) as GameObject;
            }
            prefab.name = typeof(T).Name;
            // The prefab must contain a BaseScene and a Canvas among its children; otherwise
            // GetComponentInChildren returns null and these lines throw.
            prefab.GetComponentInChildren<BaseScene>().SetViewActive(true);
            prefab.GetComponentInChildren<Canvas>().worldCamera = Camera.main;
        }
        else
        {
            scene.SetViewActive(true);
        }
    }

    /// <summary>
    /// Fixed colours given as RGB fractions, plus the Bg list parsed from hex strings by
    /// OGGameUtil.HexToColor.
    /// </summary>
    public static class NewColor
    {
        public static Color white = new Color(1, 1, 1);
        public static Color whiteAlpha = new Color(1, 1, 1, 0);
        public static Color black = new Color(0.11764706f, 0.11764706f, 0.11764706f);
        public static Color yellow = new Color(1f, 0.9372549f, 0.47058824f);
        public static Color green = new Color(0.2784314f, 0.76862746f, 0.54509807f);
        public static Color greenLight = new Color(0.9019608f, 1f, 0.9490196f);
        public static Color shadow = new Color(0.15686275f, 0.16078432f, 0.16862746f, 0.24705882f);
        public static Color red = new Color(0.7921569f, 0.19607843f, 0.19607843f, 1f);
        /// <summary>
        /// Bg holds the same eight hex values as BgColor in a different order, so a colour can be
        /// picked by index.
        /// </summary>
        public static List<Color> Bg = new List<Color>()
                                    {
                                        OGGameUtil.HexToColor("47C48BFF"),
                                        OGGameUtil.HexToColor("F96E3EFF"),
                                        OGGameUtil.HexToColor("955FB7FF"),
                                        OGGameUtil.HexToColor("2399ADFF"),
                                        OGGameUtil.HexToColor("F4B400FF"),
                                        OGGameUtil.HexToColor("FF6B83FF"),
                                        OGGameUtil.HexToColor("B0C91CFF"),
                                        OGGameUtil.HexToColor("4273C1FF")
                                    };
    }
    /// <summary>
    /// Named access to the background colours, each parsed from hex once, when the class's static
    /// fields are initialized.
    /// </summary>
    public static class BgColor
    {
        public static Color green = OGGameUtil.HexToColor("47C48BFF");
        public static Color orange = OGGameUtil.HexToColor("F96E3EFF");
        public static Color yellow = OGGameUtil.HexToColor("F4B400FF");
        public static Color pink = OGGameUtil.HexToColor("FF6B83FF");
        public static Color blue = OGGameUtil.HexToColor("2399ADFF");
        public static Color purple = OGGameUtil.HexToColor("955FB7FF");
        public static Color greenGrass = OGGameUtil.HexToColor("B0C91CFF");
        public static Color blueDeep = OGGameUtil.HexToColor("4273C1FF");
    }
}
