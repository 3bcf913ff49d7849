// Stand-in for the SimpleJSON library's SimpleJSON namespace: the game only names it in using lines
// (its JSON types come from SimpleLongJSON). A namespace exists in a built library only when it holds
// a type, hence the marker.
namespace SimpleJSON
{
    internal static class Marker { }
}
