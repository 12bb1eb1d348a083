namespace BlockCode
{
    public class Plugin
    {
#if UNITY_EDITOR_WIN
        public const string Name = "blockcode.win";
#elif UNITY_EDITOR_OSX
        public const string Name = "blockcode.osx";
#elif UNITY_IPHONE
        public const string Name = "__Internal";
#else
        public const string Name = "blockcode";
#endif
    }
}
