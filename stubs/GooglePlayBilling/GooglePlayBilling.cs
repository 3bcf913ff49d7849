// Stand-in for the Google Play Billing plugin: the game only names its namespace in a using line. A
// namespace exists in a built library only when it holds a type, hence the marker.
namespace com.google.play.billing
{
    internal static class Marker { }
}
