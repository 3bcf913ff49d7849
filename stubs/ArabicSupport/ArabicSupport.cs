// Stand-in for the ArabicSupport plugin: nothing is drawn here, so Fix returns its text unchanged.
namespace ArabicSupport
{
    public enum TextAlignment { Left, Center, Right }

    public class ArabicFixer
    {
        public static string Fix(string str) { return str; }
    }
}
