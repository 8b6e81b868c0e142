// Stand-in for Plugin.Media: the app only initializes it.
namespace Plugin.Media
{
    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        public void Initialize() { }
    }
}
