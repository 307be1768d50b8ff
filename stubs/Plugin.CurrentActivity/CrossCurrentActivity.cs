// Stands in for Plugin.CurrentActivity (CrossCurrentActivity): the application the plugin is set up
// with. The app asks the plugin for nothing after Init.
using Android.App;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    public interface ICurrentActivity
    {
        Application Application { get; }

        void Init(Application application);
    }

    sealed class CurrentActivityImplementation : ICurrentActivity
    {
        public Application Application { get; private set; }

        public void Init(Application application)
        {
            Application = application;
        }
    }
}
