// Stand-in for Xamarin.CommunityToolkit.Helpers.LocalizedString (Xamarin.CommunityToolkit 1.x).
using System;
using System.ComponentModel;

namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>
    /// A text made by a generator; Localized runs it. When LocalizationResourceManager's culture
    /// changes, PropertyChanged is raised for Localized.
    /// </summary>
    public class LocalizedString : INotifyPropertyChanged
    {
        readonly Func<string> generator;

        public LocalizedString(Func<string> generator)
        {
            this.generator = generator;
            LocalizationResourceManager.Current.Register(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Localized => generator();

        internal void OnCultureChanged() =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Localized)));
    }
}
