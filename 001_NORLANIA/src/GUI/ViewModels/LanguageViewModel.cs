/*
 * Binds a group of language options to the Language setting of the merged Prilano2 settings held
 * by MergedPrilano2Store. Each LanguageX property reads true when the merged value equals its
 * code. Setting it true writes that code and calls OnManualUpdateWhenChanged, while setting it
 * false does nothing. The store's OnChanged event triggers a full PropertyChanged sweep, and a
 * settings change refreshes the description flag. Dispose detaches both handlers.
 */
using System.Windows.Input;
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;

namespace NORLANIA.GUI.ViewModels
{
    public class LanguageViewModel : ViewModelBase
    {
        private readonly MergedPrilano2Store _merged;
        private readonly ContextStore _contextStore;

        public ICommand UndoChangesCommand { get; }

        /// <summary>
        /// Delegates to the store, which checks the status icons of the selected Prilano devices.
        /// </summary>
        public bool AreAllSelectedPrilanoReady => _merged.AreAllPrilanoStatusIconReady();

        /// <summary>
        /// The undo button is visible only while the merged Language reports Changed.
        /// </summary>
        public bool IsClearChangesButtonVisible => _merged.Merged.Language.Changed;

        /// <summary>
        /// Inverts the hide_individual_device_descriptions setting.
        /// </summary>
        public bool IsDeviceDescriptionVisible => !_contextStore.Settings.hide_individual_device_descriptions;

        public bool LanguageGerman
        {
            get
            {
                return _merged.Merged.Language.Value == "de";
            }
            set
            {
                // A false value is ignored, so when one option is deselected in favour of another,
                // only the newly selected option writes a code. For example, switching from German
                // to English stores "en" once and leaves no empty value behind.
                if (value)
                {
                    _merged.Merged.Language.Value = "de";
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool LanguageEnglish
        {
            get
            {
                return _merged.Merged.Language.Value == "en";
            }
            set
            {
                if (value)
                {
                    _merged.Merged.Language.Value = "en";
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool LanguageFrench
        {
            get
            {
                return _merged.Merged.Language.Value == "fr";
            }
            set
            {
                if (value)
                {
                    _merged.Merged.Language.Value = "fr";
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool LanguageItalian
        {
            get
            {
                return _merged.Merged.Language.Value == "it";
            }
            set
            {
                if (value)
                {
                    _merged.Merged.Language.Value = "it";
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool LanguageSpanish
        {
            get
            {
                return _merged.Merged.Language.Value == "es";
            }
            set
            {
                if (value)
                {
                    _merged.Merged.Language.Value = "es";
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool LanguageSwedish
        {
            get
            {
                return _merged.Merged.Language.Value == "sv";
            }
            set
            {
                if (value)
                {
                    _merged.Merged.Language.Value = "sv";
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool LanguageNorwegian
        {
            get
            {
                return _merged.Merged.Language.Value == "nb";
            }
            set
            {
                if (value)
                {
                    _merged.Merged.Language.Value = "nb";
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool LanguageJapanese
        {
            get
            {
                return _merged.Merged.Language.Value == "ja";
            }
            set
            {
                if (value)
                {
                    _merged.Merged.Language.Value = "ja";
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        /// <summary>
        /// Compares against the code "sk", as written.
        /// </summary>
        public bool LanguageSlowenian
        {
            get
            {
                return _merged.Merged.Language.Value == "sk";
            }
            set
            {
                if (value)
                {
                    _merged.Merged.Language.Value = "sk";
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool LanguagePolish
        {
            get
            {
                return _merged.Merged.Language.Value == "pl";
            }
            set
            {
                if (value)
                {
                    _merged.Merged.Language.Value = "pl";
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool LanguageCzech
        {
            get
            {
                return _merged.Merged.Language.Value == "cs";
            }
            set
            {
                if (value)
                {
                    _merged.Merged.Language.Value = "cs";
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool LanguageRussian
        {
            get
            {
                return _merged.Merged.Language.Value == "ru";
            }
            set
            {
                if (value)
                {
                    _merged.Merged.Language.Value = "ru";
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        public bool LanguageChinese
        {
            get
            {
                return _merged.Merged.Language.Value == "cn";
            }
            set
            {
                if (value)
                {
                    _merged.Merged.Language.Value = "cn";
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        /// <summary>
        /// "user select" is stored in the same field as the language codes and follows the same
        /// true-only setter rule.
        /// </summary>
        public bool LanguageUserSelection
        {
            get
            {
                return _merged.Merged.Language.Value == "user select";
            }
            set
            {
                if (value)
                {
                    _merged.Merged.Language.Value = "user select";
                    _merged.OnManualUpdateWhenChanged();
                }
            }
        }

        /// <summary>
        /// Changed takes precedence over Defined. A value that is both defined and changed gives 2,
        /// defined and unchanged gives 1, and neither gives 0.
        /// </summary>
        public int LanguageState
        {
            get
            {
                if(_merged.Merged.Language.Changed)
                {
                    return 2;
                }

                if (_merged.Merged.Language.Defined)
                {
                    return 1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Handlers are attached here and removed again in Dispose.
        /// </summary>
        public LanguageViewModel(MergedPrilano2Store userSettingsPrilanoStore, ContextStore contextStore)
        {
            _merged = userSettingsPrilanoStore;
            _contextStore = contextStore;
            UndoChangesCommand = new ProxyCommand(UndoChangesCommandCallback);
            _merged.OnChanged += _merged_OnChanged;
            _contextStore.CurrentSettingsChanged += _contextStore_CurrentSettingsChanged;
        }

        private void _contextStore_CurrentSettingsChanged()
        {
            OnPropertyChanged(nameof(IsDeviceDescriptionVisible));
        }

        /// <summary>
        /// Reverts the Language value, then notifies the store the same way the option setters do.
        /// </summary>
        private void UndoChangesCommandCallback(object parameter)
        {
            _merged.Merged.Language.Revert();
            _merged.OnManualUpdateWhenChanged();
        }

        private void _merged_OnChanged()
        {
            UpdateAllProperties();
        }

        /// <summary>
        /// Raises every bound property in one pass. That includes IsDeviceDescriptionVisible, which
        /// reads the context store rather than the merged settings.
        /// </summary>
        private void UpdateAllProperties()
        {
            OnPropertyChanged(nameof(AreAllSelectedPrilanoReady));
            OnPropertyChanged(nameof(LanguageGerman));
            OnPropertyChanged(nameof(LanguageEnglish));
            OnPropertyChanged(nameof(LanguageFrench));
            OnPropertyChanged(nameof(LanguageItalian));
            OnPropertyChanged(nameof(LanguageSpanish));
            OnPropertyChanged(nameof(LanguageSwedish));
            OnPropertyChanged(nameof(LanguageNorwegian));
            OnPropertyChanged(nameof(LanguageJapanese));
            OnPropertyChanged(nameof(LanguageSlowenian));
            OnPropertyChanged(nameof(LanguagePolish));
            OnPropertyChanged(nameof(LanguageCzech));
            OnPropertyChanged(nameof(LanguageRussian));
            OnPropertyChanged(nameof(LanguageChinese));
            OnPropertyChanged(nameof(LanguageUserSelection));
            OnPropertyChanged(nameof(LanguageState));
            OnPropertyChanged(nameof(IsClearChangesButtonVisible));
            OnPropertyChanged(nameof(IsDeviceDescriptionVisible));
        }

        public override void Dispose()
        {
            _merged.OnChanged -= _merged_OnChanged;
            _contextStore.CurrentSettingsChanged -= _contextStore_CurrentSettingsChanged;
            base.Dispose();
        }
    }
}
