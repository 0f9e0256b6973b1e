// Engine stand-in: scene loading by name (built by the player's scene table) and SocialPlatforms.Range.
namespace UnityEngine.SceneManagement
{
    /// <summary>Loads scenes by name at the end of the frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>A run of integers: from, and how many.</summary>
    public struct Range
    {
        public int from;
        public int count;

        public Range(int fromValue, int valueCount)
        {
            from = fromValue;
            count = valueCount;
        }
    }
}
