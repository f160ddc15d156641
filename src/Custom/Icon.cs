using Xamarin.Forms;

namespace BasicApp.Custom
{
    // A label that shows one FontAwesome glyph.
    public class Icon : Label
    {
    }

    public static class FontAwesomeIcons
    {
        public const string FAUsd = "\uf155";
        public const string FATicket = "\uf145";
    }
}
