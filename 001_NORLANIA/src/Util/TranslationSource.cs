using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Threading;

namespace NORLANIA.Util
{
    /// <summary>
    /// The texts of the program in the current language, looked up by their resource key.
    /// Bound texts follow a language change through PropertyChanged.
    /// </summary>
    public class TranslationSource : INotifyPropertyChanged
    {
        public static TranslationSource Instance { get; } = new TranslationSource();

        private readonly ResourceManager resManager = GUI.Resources.Resources.ResourceManager;
        private CultureInfo currentCulture;

        public string this[string key] => resManager.GetString(key, CurrentCulture);

        /// <summary>
        /// Follows the thread's culture (which App sets at start-up) until a language is chosen here.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get => currentCulture ?? Thread.CurrentThread.CurrentCulture;
            set
            {
                if (Equals(currentCulture, value))
                    return;
                currentCulture = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
