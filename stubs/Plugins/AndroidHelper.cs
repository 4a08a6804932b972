// Stand-in for the Android bridge AndroidHelper (reached only when the platform is Android): the platform code is a setting here.
using UnityEngine;

public class AndroidHelper
{
    // What the Android side reports as "platformCode": 32 is Google Play, anything else Amazon.
    public static int PlatformCode = 32;

    public static AndroidJavaObject getIapManagerAndroidObject()
    {
        AndroidJavaObject iapManager = new AndroidJavaObject("IapManager");
        iapManager.SetStatic<int>("platformCode", PlatformCode);
        return iapManager;
    }
}
