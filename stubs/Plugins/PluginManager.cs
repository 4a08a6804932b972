// Stand-in for the SDK bridge PluginManager (with its internal SDK and share plug-in) and AdType: ads and billing answer unpaid.
using System;
using System.IO;
using UnityEngine;

// The game names no member: it only casts (AdType)(-1).
public enum AdType
{
}

// A component on a DontDestroyOnLoad object, so that an engine reset also resets it.
public class PluginManager : MonoBehaviour
{
    private static PluginManager s_Instance;

    public static PluginManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject("PluginManager");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<PluginManager>();
            }
            return s_Instance;
        }
    }

    // There is no network here.
    public static bool netAvailable
    {
        get { return false; }
    }

    private InternalSDK m_InternalSDK = new InternalSDK();
    private SharePlugin m_SharePlugin = new SharePlugin();

    public bool IsAdRemovedByIAP { get; set; }
    public Action<bool, string> OnPermissionAction;

    // Some of these are never raised here (no ad is shown, sharing fails), hence CS0067.
#pragma warning disable 0067
    public event Action<string> OnPurchaseSuccessEvent;
    public event Action<string[]> OnRestoreQuerySuccessEvent;
    public event Action OnStartIapEvent;
    public event Action OnEndIapEvent;
    public event Action OnImageSaveFailed;
    public event Action OnImageSaveSuccessed;
    public event Action OnShareDidFailed;
    public event Action OnShareDidSuccessed;
    public event Action<string, int, bool> OnAdsRewardHandler;
    public event Action<AdType> OnAdsRemoveHandler;
    public event Action<AdType> OnAdsFailedHandler;
    public event Action<AdType> OnAdsShowHandler;
#pragma warning restore 0067

    public InternalSDK internalSDk
    {
        get { return m_InternalSDK; }
    }

    public SharePlugin sharePlugin
    {
        get { return m_SharePlugin; }
    }

    public void AddNetworkCheckCallBack(Action<string> callback)
    {
        EngineHost.NextFrame(delegate() { callback("false"); });
    }

    // The store answers unpaid: the request starts and ends, nothing is bought.
    public void PurchaseById(string iapId)
    {
        Raise(OnStartIapEvent);
        EngineHost.Print("[store] purchase " + iapId + ": no store here, nothing bought");
        Raise(OnEndIapEvent);
    }

    public void RestoreAllPurchases()
    {
        Raise(OnStartIapEvent);
        EngineHost.Print("[store] restore purchases: no store here, nothing restored");
        Raise(OnEndIapEvent);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void RequestPermission()
    {
        if (OnPermissionAction != null)
        {
            OnPermissionAction(true, string.Empty);
        }
    }

    public bool ShowRewardAdOrShowCrossIfRewardNotReady()
    {
        EngineHost.Print("[ads] no rewarded ad here");
        return false;
    }

    // For tests only: nothing in the game or in the stand-ins calls these.
    public void RaisePurchaseSuccess(string iapId)
    {
        if (OnPurchaseSuccessEvent != null)
        {
            OnPurchaseSuccessEvent(iapId);
        }
    }

    public void RaiseAdReward(string itemName, int amount, bool isSkipped)
    {
        if (OnAdsRewardHandler != null)
        {
            OnAdsRewardHandler(itemName, amount, isSkipped);
        }
    }

    internal void ShareFailed()
    {
        Raise(OnShareDidFailed);
    }

    internal void ImageSaved()
    {
        Raise(OnImageSaveSuccessed);
    }

    private static void Raise(Action action)
    {
        if (action != null)
        {
            action();
        }
    }
}

// The type of PluginManager.internalSDk (its real name is not in the game).
public class InternalSDK
{
    public void popAlertDialog(string message)
    {
        EngineHost.Print("[alert] " + message);
    }

    public void rateUs()
    {
        EngineHost.Print("[rate] rate us");
    }
}

// The type of PluginManager.sharePlugin (its real name is not in the game). Sharing needs a network: it fails.
public class SharePlugin
{
    public void ShareToFacebook(string text, string imagePath)
    {
        EngineHost.Print("[share] facebook \"" + text + "\" " + imagePath + ": failed, no network");
        PluginManager.Instance.ShareFailed();
    }

    public void ShareToTwitter(string text, string imagePath)
    {
        EngineHost.Print("[share] twitter \"" + text + "\" " + imagePath + ": failed, no network");
        PluginManager.Instance.ShareFailed();
    }

    public void ShareToEmail(string subject, string body, string imagePath)
    {
        EngineHost.Print("[share] email \"" + subject + "\" \"" + body + "\" " + imagePath + ": failed, no network");
        PluginManager.Instance.ShareFailed();
    }

    // The album is a folder under persistentDataPath; a name already there gets a number.
    public void SaveImage(string name, byte[] bytes, int length)
    {
        string folder = Path.Combine(Application.persistentDataPath, "Album");
        Directory.CreateDirectory(folder);
        string file = name + ".jpg";
        for (int i = 1; File.Exists(Path.Combine(folder, file)); i++)
        {
            file = name + "_" + i + ".jpg";
        }
        using (FileStream stream = File.Create(Path.Combine(folder, file)))
        {
            stream.Write(bytes, 0, length);
        }
        EngineHost.Print("[share] saved Album/" + file);
        PluginManager.Instance.ImageSaved();
    }
}
