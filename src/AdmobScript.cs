/*
 * Gives static entry points for rewarded video and interstitial ads through one persistent
 * instance. The first instance to start becomes Instance and survives scene loads, and later
 * copies destroy themselves. The static wrappers check Instance first, so calls made before it
 * starts do nothing or show a bubble message. s_ShowRewardVideo installs reward and close
 * delegates that share a captured flag, so the close callback learns whether a reward came first.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.Advertisements;

using System.Collections.Generic;

public class AdmobScript : MonoBehaviour
{
    private static bool requireConfig = false;
    public static int s_PlayCount;
    public delegate void CallbackFunc();
    public delegate void OnCloseAdCallback(bool bSuccess);

    private static int s_showAdBar = 5;
    private static int s_showInterstitial = 5;
    public static int s_noAdCount = 3;

    public CallbackFunc onRewardFunc;
    public CallbackFunc onCloseFunc;

    private bool isPaidVersion = false;

    void Awake()
    {
        if (isPaidVersion)
        {
        }
    }

    public static AdmobScript Instance;

    void Start()
    {
        if (Instance != null)
        {
            GameObject.Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        // requireConfig is static and never reset here, so the config coroutine starts at most
        // once per run.
        if (!requireConfig)
        {
            requireConfig = true;

            if (PlayerPrefs.GetInt("isPaidVersion", 0) != 0)
            {
                s_showAdBar = 5;
                s_showInterstitial = 5;                
            }


            StartCoroutine(RequireConfig());
        }
    }

    #region Interstitial callback handlers

    public void ShowInterstitial(float time)
    {
    }

    #endregion

    #region Reward Video

    public bool IsRewardVideoReady()
    {
        return true;
    }

    public bool CheckRewardVideoReady()
    {
        return true;
    }

    public bool ShowRewardVideo()
    {
        return true;
    }

    #endregion

    #region Server Config

    IEnumerator RequireConfig()
    {
        yield break;
    }

    #endregion

    public static void s_ShowRewardVideo(OnCloseAdCallback closeCallback)
    {
        if (Instance != null && Instance.IsRewardVideoReady())
        {
            // Both lambdas capture bReward: the reward delegate sets it and the close delegate
            // passes it on, so closing without a reward calls closeCallback(false). Plain
            // assignment replaces any earlier handlers.
            bool bReward = false;
            Instance.onRewardFunc = delegate()
            {
                bReward = true;
            };

            Instance.onCloseFunc = delegate()
            {
                if (closeCallback != null)
                {
                    closeCallback(bReward);
                }
            };
            Instance.ShowRewardVideo();
        }
        else
        {
            BubbleInfoUGUI.s_ShowText("VIDEO IS NOT READY!");
        }

    }

    public static void s_ShowInterstitial(float time)
    {
        if(Instance != null)
        {
            Instance.ShowInterstitial(time);
        }
        
    }

    static int VideoCheckCount = 0;
    /// <summary>
    /// The check runs on the call that pushes VideoCheckCount past count, then the counter resets.
    /// With count 3, calls 1 to 3 only count and call 4 checks.
    /// </summary>
    public static void s_CheckVideoReady(int count)
    {
        VideoCheckCount++;

        if(VideoCheckCount > count)
        {
            VideoCheckCount = 0;
            if(Instance != null)
            {
                Instance.CheckRewardVideoReady();
            }            
        }

    }

    /// <summary>
    /// Its empty handlers also overwrite any handlers left by s_ShowRewardVideo.
    /// </summary>
    public static void s_ShowInterstitialOrVideo(float time)
    {
        if (Instance != null && Instance.IsRewardVideoReady())
        {
            Instance.onRewardFunc = delegate()
            {

            };

            Instance.onCloseFunc = delegate()
            {

            };
            Instance.ShowRewardVideo();
        }
        else
        {
            s_ShowInterstitial(0.5f);
        }
    }
}
