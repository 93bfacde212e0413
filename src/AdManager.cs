using UnityEngine;

#if UNITY_ANDROID
using UnityEngine.Advertisements;
#endif

public class AdManager : MonoBehaviour {

    public static AdManager instance;
    bool banner_state;

    void Awake(){
        if(instance){
            DestroyImmediate(this);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        instance  = this;
    }

    public void AdInit(){

        if(SessionManager.GetPuser() == 1){
            return;
        }

        SessionManager.ads_interestialLastTime = -999f;
    }

    public void AdsCache(int _id, bool initialise){
        if(SessionManager.GetPuser() == 1){
            return;
        }

        if(_id == 1){
            if(SessionManager.ads_fs1_cache_admob){
                RequestInterstitial();
            }
            if(initialise){
                if(SessionManager.ads_banner_enabled==1){
                }
            }
        }

        if(_id == 2){
            if(SessionManager.ads_fs2_cache_admob){
                instance.RequestInterstitial();
            }
            RequestBanner();
        }


    }

    public bool AdShowFullscreen(int placement_id){
        if(SessionManager.GetPuser() == 1){
            return false;
        }
        SessionManager.SetLogScreen("ShowFullscreen_start_"+placement_id);


        bool result = false;

        //check interval
        if(Time.time - SessionManager.ads_interestialLastTime > SessionManager.ads_fs_interval*60f){

            //fs1 placement
            if(placement_id == 1){
                if(SessionManager.GetGameMode() == SessionManager.GameMode.Online){
                    if (SessionManager.ads_fs1_online_enabled && SessionManager.opponent_gamever > 2){
                        if (SessionManager.ads_fs1_enabled != 0)
                        {
                            result = AdsShowSelector(placement_id);
                            
                            SessionManager.SetLogScreen("ShowFullscreen_result_"+placement_id+"="+result); 
                        }
                        else
                        {
                            SessionManager.SetLogScreen("ShowFullscreen_result_"+placement_id+"=ONLINE_DISABLED_FAIL");
                        }
                    }
                    else {
                        SessionManager.SetLogScreen("ShowFullscreen_result_"+placement_id+"=ONLINE_GAMEVER_FAIL");
                    }
                }
                else {
                    if (SessionManager.ads_fs1_enabled != 0)
                    {
                        result = AdsShowSelector(placement_id);
                        SessionManager.SetLogScreen("ShowFullscreen_result_"+placement_id+"="+result);
                    }
                }
            }

            //fs2 placement
            if(placement_id == 2){
                //check prerate
                if(!SessionManager.GetRateNotificationState() || SessionManager.notificationRate_skipAds == false){
                    if (SessionManager.ads_fs2_enabled != 0)
                    {
                        result = AdsShowSelector(placement_id);
                        SessionManager.SetLogScreen("ShowFullscreen_result_"+placement_id+"="+result);
                    }
                }
                else {
                    SessionManager.SetLogScreen("ShowFullscreen_result_"+placement_id+"=NOTIFICATION_FAIL");
                }
            }
        }
        else {
            SessionManager.SetLogScreen("ShowFullscreen_result_"+placement_id+"=INTERVAL_FAIL");
        }

        return result;
    }

    bool AdsShowSelector(int placement_id){
        int target = 0;
        if(placement_id == 1){
            target = SessionManager.ads_fs1_type;
        }
        if(placement_id == 2){
            target = SessionManager.ads_fs2_type;
        }

        bool result=false;
        if(target == 1){
            //admob
            result = ShowAdsFullAdmob(placement_id);
            //fallback to unityAds
            if(!result){
                result = ShowAdsFullUnityAds(placement_id);
            }
        }

        if(target == 3){
            //unityads
            result = ShowAdsFullUnityAds(placement_id);
            //fallback to admob
            if(!result){
                result = ShowAdsFullAdmob(placement_id);
            }
        }
        return result; 
    }

    bool ShowAdsFullAdmob(int id){
        if(id == 1){
            if(SessionManager.ads_fs1_cache_admob){
                SessionManager.SetLogScreen("ShowFullscreen_progress_"+id+"=adm_failed");
            }
        }
        else {
            if(SessionManager.ads_fs2_cache_admob){
                SessionManager.SetLogScreen("ShowFullscreen_progress_"+id+"=adm_failed");
            }
        }
        return false;
    }

    static bool ShowAdsFullUnityAds(int id)
    {
        if (id == 1){
            if (SessionManager.ads_fs1_cache_unityAds){
                SessionManager.SetLogScreen("ShowFullscreen_progress_"+id+"=uni_failed");
            }
        }
        else {
            if (SessionManager.ads_fs2_cache_unityAds){
                SessionManager.SetLogScreen("ShowFullscreen_progress_"+id+"=uni_failed");
            }
        }

        return false;
    }

    public bool AdsBannerShow(bool force_disabled){
        if(SessionManager.ads_banner_enabled != 1){
            return false;
        }
        bool show = false;
        if(SessionManager.GetPuser() == 1){
            return false;
        }

        if (!force_disabled){
            if (SessionManager.ads_banner_enabled == 1){
                if (SessionManager.GetGameMode() != SessionManager.GameMode.PGN_replay){
                    if (SessionManager.pref_cam_3dMode == 1){
                        show = true;
                    }
                    else {
                        float aspect = ((float)Screen.width / (float)Screen.height);
                        if (Screen.height > Screen.width){
                            aspect = ((float)Screen.height / (float)Screen.width);
                        }
                        if (aspect >= 1.68f){
                            show = true;
                        }

                        //force disable ads, if 3d and portrait are both false
                        if (SessionManager.pref_cam_3dMode != 1 && SessionManager.pref_cam_portraitMode != 1){
                            show = false;
                        }
                    }
                }
            }


        }
        banner_state = show;
        return show;
    }

    public void RequestBanner()
    {
        if (SessionManager.ads_banner_enabled != 1){
            
            return;
        }
    }

    void RequestInterstitial()
    {
    }
}
