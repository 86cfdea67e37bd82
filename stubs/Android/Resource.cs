// Stand-in for Android.Resource (Xamarin.Android): the framework resource ids the app names.
namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
            public const int Text1 = 16908308;
        }

        public static class Layout
        {
            public const int SimpleListItem1 = 17367043;
        }

        public static class Style
        {
            public const int Theme = 16973829;
            public const int ThemeDeviceDefaultLightNoActionBar = 16974123;
        }
    }
}
