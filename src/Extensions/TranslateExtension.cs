using System.ComponentModel;
using System.Globalization;
using IxriRex.Resources.Resx;

namespace IxriRex.Extensions
{
    /// <summary>
    /// In XAML this yields a one-way binding to Translator's indexer rather than a fixed string.
    /// The text can then change when the language changes.
    /// </summary>
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// Translation Key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Binding the Key to the Translated Text
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // The path "[Key]" binds to the string indexer below, so Key is passed through as the
            // resource name.
            return new Binding { Mode = BindingMode.OneWay, Path = $"[{Key}]", Source = Translator.Instance };
        }
    }

    public class Translator : INotifyPropertyChanged
    {
        /// <summary>
        /// Bindings capture this instance as their Source when they are created. Replacing Instance
        /// later does not update bindings that already exist.
        /// </summary>
        public static Translator Instance { get; set; } = new Translator();

        /// <summary>
        /// Gets the value of the key from the resource file.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string this[string key]
        {
            get
            {
                // A null CultureInfo makes ResourceManager fall back to the current UI culture. A
                // key that is not found returns null.
                return AppResources.ResourceManager.GetString(key, CultureInfo);
            }
        }

        /// <summary>
        /// Setting this alone raises no event. Call OnPropertyChanged afterwards so the bound texts
        /// refresh.
        /// </summary>
        public CultureInfo CultureInfo { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;


        public void OnPropertyChanged()
        {
            // A null property name signals that every property changed, so every indexer binding
            // re-reads its key.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }
}
