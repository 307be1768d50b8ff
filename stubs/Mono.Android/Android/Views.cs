// Stands in for Android.Views (Mono.Android): the activity's window, which holds the status bar
// colour, and its decor view, whose flags say whether the status bar icons are dark.
namespace Android.Views
{
    public class Window
    {
        public View DecorView { get; } = new View();

        public Android.Graphics.Color StatusBarColor { get; private set; }

        public void SetStatusBarColor(Android.Graphics.Color color)
        {
            StatusBarColor = color;
        }
    }

    public class View
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }
    }

    public enum StatusBarVisibility
    {
        Visible = 0
    }

    [System.Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LightStatusBar = 0x2000
    }
}
