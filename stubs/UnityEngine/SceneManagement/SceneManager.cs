// Stand-in for UnityEngine.SceneManagement.SceneManager: scenes are built by the host's builders.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			Player.LoadScene(sceneName);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return Player.LoadSceneAsync(sceneName);
		}
	}
}
