/*
 * Loads tuning at start-up: fresh global parameters and a stage list read from a JSON text asset,
 * then calls OnTunerLoadedDelegate one frame later. Both static fields are reassigned on every
 * Init, so code that kept the old list or object keeps the old values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class OGTuner : BasePlugin, IOGTuner
{
    public enum GameStatus
    {
        Play
    }

    public static GlobalParameters globalParam = new GlobalParameters();
    public static List<StageParameters> stageParam = new List<StageParameters>();

    public OGTunerDelegate OnTunerLoadedDelegate { get; set; }

    // The stage table shipped with the game (Assets/Resources/StageParameters.json).
    const string StageParametersResource = "StageParameters";

    public override void Init()
    {
        globalParam = new GlobalParameters();
        stageParam = LoadStageParameters();

        if (m_logEnabled)
            Debug.LogFormat("[OGTuner] :: Tuner loaded. stageParam=[ {0} stages ], stageMaxNum=[ {1} ]", stageParam.Count, globalParam.stageMaxNum);

        // Listeners register during the same start-up (GameMgr.Init), so they are told on the next frame.
        StartCoroutine(RaiseTunerLoaded());
    }

    List<StageParameters> LoadStageParameters()
    {
        try
        {
            // A missing resource makes Resources.Load return null, so reading .text throws and the
            // catch logs it; malformed JSON lands in the same catch.
            List<StageParameters> list = JsonMapper.ToObject<List<StageParameters>>(Resources.Load<TextAsset>(StageParametersResource).text);
            if (list != null)
                return list;
        }
        catch (Exception e)
        {
            Debug.LogError("[OGTuner] :: Unable to load stage parameters from Resources [ " + StageParametersResource + " ], error=" + e.Message);
        }

        // On any failure or a null result the game gets an empty stage list, never null.
        return new List<StageParameters>();
    }

    IEnumerator RaiseTunerLoaded()
    {
        yield return null;

        if (OnTunerLoadedDelegate != null)
            OnTunerLoadedDelegate();
    }
}
