// Stand-in for the SDK's ModuleManager: entering a module prints it; no cross-promo ad is shown.
using UnityEngine;

public class ModuleManager
{
    private static ModuleManager s_Instance;

    public static ModuleManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new ModuleManager();
            }
            return s_Instance;
        }
    }

    public void EnterModule(string moduleName, bool showCrossPromo)
    {
        EngineHost.Print("[module] " + moduleName + " " + (showCrossPromo ? "true" : "false"));
    }
}
