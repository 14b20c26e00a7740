// The engine stand-in (UnityEngine): a font asset (a placeholder: no glyphs are drawn here).
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }
}
