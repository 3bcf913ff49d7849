// Stand-in for the AdinCube ads SDK: there is no ad network on this machine, so no ad is ever loaded
// or shown.
public static class AdinCube
{
    public static void SetAndroidAppKey(string appKey) { }

    public static void SetIOSAppKey(string appKey) { }

    public static class Interstitial
    {
        public static void Init() { }

        public static void Show() { }
    }

    public static class Rewarded
    {
        public static void Fetch() { }
    }
}
