/*
 * Reports only whether the platform sees any network route. It doesn't test that the internet is
 * actually reachable.
 */
using UnityEngine;

public class NetworkChecker
{
    public static readonly NetworkChecker Instance = new NetworkChecker();

    public bool p_isConnectedToInternet
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }
}
