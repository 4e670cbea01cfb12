// Stand-ins for the two ad services (MIBEVO_Show and GMHZ_Show): no ad network. Showing an ad only logs;
// a rewarded ad is always available and, when shown, completes at once.
using System;
using UnityEngine;

public class MIBEVO_Show
{
    static MIBEVO_Show instance;

    public static event Action IncentivizedComplited;

    public static MIBEVO_Show Instance
    {
        get { return instance ?? (instance = new MIBEVO_Show()); }
    }

    public static bool IncentivizedAvailable
    {
        get { return true; }
    }

    public void ShowNow()
    {
        Debug.Log("Ad shown");
    }

    public void ShowIncentivized()
    {
        Debug.Log("Rewarded ad shown");
        if (IncentivizedComplited != null)
            IncentivizedComplited();
    }
}

public class GMHZ_Show
{
    static GMHZ_Show instance;

    public static GMHZ_Show Instance
    {
        get { return instance ?? (instance = new GMHZ_Show()); }
    }

    public void ShowNow()
    {
        Debug.Log("Ad shown");
    }
}
