// Stand-in for UnityEngine.Handheld: there is no video player, so a movie is only logged.
namespace UnityEngine
{
	public enum FullScreenMovieControlMode
	{
		CancelOnInput = 2
	}

	public enum FullScreenMovieScalingMode
	{
		AspectFit = 1
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie(" + path + ")");
			return true;
		}
	}
}
