/*
 * Drives a splash screen: Start sets the frame rate, keeps the OGSplash object alive across scene
 * loads, and after one second sets the animator's "animation" integer to 1. The public methods
 * switch sounds, begin a scene load with activation held back, and later release the scene while
 * the animation is frozen, resuming it once the load is done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OGSplashAnimationEvents : MonoBehaviour
{
    public GameObject OGSplash; 

    public AudioClip SFX_click;
    public AudioClip SFX_explosion;
    public AudioSource audioSource;

    AsyncOperation async;
    public Animator animator; 

    /// <summary>
    /// These yield instructions are created once and reused by every wait below, so no new one is
    /// allocated per wait.
    /// </summary>
    private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
    private WaitForSeconds waitForOneSecond = new WaitForSeconds(1);

    void Start()
    {
        Init();
    }

    public void Init()
    {
        Application.targetFrameRate = OGKey.GameFps;
        DontDestroyOnLoad(OGSplash);
        StartCoroutine(WaitOneSecond());
    }



    public void PlayClickSFX()
    {
        audioSource.clip = SFX_click;
        audioSource.Play();
    }
    public void StopClickSFX()
    {
        audioSource.Stop();
    }

    public void PlayExplosionSFX()
    {
        audioSource.clip = SFX_explosion;
        audioSource.Play();
    }
    public void StopExplosionSFX()
    {
        audioSource.Stop();
    }


    public void LoadScene(int level)
    {
        StartCoroutine(LoadSceneAsync(level));
    }


    public void SetDisable()
    {
        OGSplash.SetActive(false);
        Destroy(OGSplash);
    }


    /// <summary>
    /// LoadScene must have run first, since async is assigned only there. The animation stays
    /// frozen until the loaded scene finishes activating.
    /// </summary>
    public void ActivateScene()
    {
        animator.speed = 0;
        async.allowSceneActivation = true;
        StartCoroutine("WaitingLoading");
    }
    IEnumerator WaitingLoading()
    {
        while (true)
        {
            if (async.isDone)
            {
                animator.speed = 1;
                yield break;
            }
            yield return waitForEndOfFrame;
        }
    }


    IEnumerator WaitOneSecond()
    {

        yield return waitForOneSecond;
        
        animator.SetInteger("animation", 1);
    }

    IEnumerator LoadSceneAsync(int level)
    {
        async = SceneManager.LoadSceneAsync(level);
        // Holding activation stops the new scene from taking over until ActivateScene releases it,
        // and until then async.isDone stays false.
        async.allowSceneActivation = false;
        yield return async;
    }
}
