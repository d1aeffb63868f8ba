// Stand-in for the ad service's call (cls_public): no ad and no network; it only says that the
// full-screen ad was asked for.
public static class cls_public
{
    public static void ShowAdmodFull() => UnityEngine.Debug.Log("ad: the full-screen ad was asked for");
}
