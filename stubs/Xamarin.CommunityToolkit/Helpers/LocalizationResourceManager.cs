// Stand-in for Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager (Xamarin.CommunityToolkit 1.x).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>
    /// The app-wide localization state: the resources to look texts up in and the culture to use.
    /// Changing the culture raises PropertyChanged (all properties, so indexer bindings refresh).
    /// </summary>
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        public static LocalizationResourceManager Current { get; } = new LocalizationResourceManager();

        ResourceManager resourceManager;
        CultureInfo currentCulture = CultureInfo.CurrentUICulture;

        // LocalizedStrings to tell about a culture change, held weakly so they can be collected.
        readonly List<WeakReference<LocalizedString>> localizedStrings = new List<WeakReference<LocalizedString>>();
        int pruneAt = 64;

        LocalizationResourceManager()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Init(ResourceManager resource) => resourceManager = resource;

        public CultureInfo CurrentCulture
        {
            get => currentCulture;
            set
            {
                currentCulture = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));

                List<LocalizedString> alive;
                lock (localizedStrings)
                {
                    alive = new List<LocalizedString>();
                    localizedStrings.RemoveAll(w => !w.TryGetTarget(out _));
                    foreach (var w in localizedStrings)
                    {
                        if (w.TryGetTarget(out var ls))
                            alive.Add(ls);
                    }
                }
                foreach (var ls in alive)
                    ls.OnCultureChanged();
            }
        }

        /// <summary>The text of the resource key in the current culture (TranslateExtension binds to it).</summary>
        public string this[string text] => resourceManager.GetString(text, currentCulture);

        internal void Register(LocalizedString localizedString)
        {
            lock (localizedStrings)
            {
                if (localizedStrings.Count >= pruneAt)
                {
                    localizedStrings.RemoveAll(w => !w.TryGetTarget(out _));
                    pruneAt = Math.Max(64, localizedStrings.Count * 2);
                }
                localizedStrings.Add(new WeakReference<LocalizedString>(localizedString));
            }
        }
    }
}
