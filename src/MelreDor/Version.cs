/*
 * Reports the last History entry as the current version, so Current returns "2.1.0".
 */
namespace MelreDor
{
    public static class Version
    {
        private static readonly System.Version[] History = {
            new System.Version(1, 0, 0),
            new System.Version(2, 0, 1),
            new System.Version(2, 1, 0),
        };

        public static string Current
        {
            get { return History[History.Length - 1].ToString(); }
        }
    }
}
