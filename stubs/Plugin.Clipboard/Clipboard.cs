// Stand-in for Plugin.Clipboard: the phone's clipboard, kept in memory.

namespace Plugin.Clipboard
{
    public interface IClipboard
    {
        void SetText(string text);
    }

    public static class CrossClipboard
    {
        public static IClipboard Current { get; } = new Clipboard();

        class Clipboard : IClipboard
        {
            string _text;

            public void SetText(string text) => _text = text;
        }
    }
}
