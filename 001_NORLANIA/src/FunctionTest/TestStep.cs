/*
 * A test step shown in a WPF view, holding a display name, an icon name, two brushes and a
 * TestState. Each property setter raises PropertyChanged only when the new value differs from the
 * old one, so bound controls refresh only on real changes. Activate switches the step to black
 * active visuals and ACTIVE_BUSY. Deactivate greys the name and chooses the icon from the current
 * State, so State must be set before it is called. The virtual hooks let subclasses run their own
 * step flow, while the base button handlers just set a final state.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Newtonsoft.Json;
using NORLANIA.FileHandling;

namespace NORLANIA.FunctionTest
{
    /// <summary>
    /// Json.NET reads and writes every TestStep through TestStepJSONSerializer instead of default
    /// member serialization.
    /// </summary>
    [JsonConverter(typeof(TestStepJSONSerializer))]
    public class TestStep : INotifyPropertyChanged
    {
        private SolidColorBrush _nameColor;
        private string _name;
        private SolidColorBrush _iconColor;
        private string _icon;
        private TestState _state;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public SolidColorBrush NameColor
        {
            get { return _nameColor; }
            set
            {
                // Brushes are compared by reference, so assigning a new brush of the same colour
                // still raises the event.
                if (_nameColor != value)
                {
                    _nameColor = value;
                    OnPropertyChanged("NameColor");
                }
            }
        }
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }

        }
        public SolidColorBrush IconColor
        {

            get { return _iconColor; }
            set
            {
                if (_iconColor != value)
                {
                    _iconColor = value;
                    OnPropertyChanged("IconColor");
                }
            }
        }
        public string Icon
        {
            get { return _icon; }
            set
            {
                if (_icon != value)
                {
                    _icon = value;
                    OnPropertyChanged("Icon");
                }
            }
        }
        public TestState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// All fields stay null, and State keeps the enum's default value.
        /// </summary>
        public TestStep() 
        {

        }

        /// <summary>
        /// A new named step starts grey, with an unchecked icon, in the QUEUED state.
        /// </summary>
        public TestStep(string name)
        {
            this._iconColor = new SolidColorBrush(Colors.Gray);
            this._icon = "radio_button_unchecked";
            this._nameColor = new SolidColorBrush(Colors.Gray);
            this._name = name;
            this._state = TestState.QUEUED;
        }

        /// <summary>
        /// Fields are assigned directly, so no PropertyChanged is raised. The copy shares the
        /// source's brush objects rather than new ones.
        /// </summary>
        public TestStep(TestStep step)
        {
            this._iconColor = step.IconColor;
            this._icon = step.Icon;
            this._nameColor = step._nameColor;
            this._name = step._name;
            this._state = step._state;
        }

        public virtual void Activate()
        {
            SetActiveVisuals();
            // Visuals are set before the state, so handlers reacting to State already see the
            // active look.
            State = TestState.ACTIVE_BUSY;
        }

        public virtual void Deactivate()
        {
            NameColor = new SolidColorBrush(Colors.Gray);
            // Any state other than PASSED, including ABORTED and FAILED, gets the failure icon.
            if (State == TestState.PASSED)
            {
                Icon = "check_circle";
                // The brush is looked up in application resources. The as cast gives null if the
                // key is missing or holds another type.
                IconColor = Application.Current.Resources["FlatNephritis"] as SolidColorBrush;

            }
            else
            {
                Icon = "disabled_by_default";
                IconColor = Application.Current.Resources["FlatAlizarin"] as SolidColorBrush;

            }
        }

        public void SetActiveVisuals()
        {
            Icon = "circle";
            IconColor = new SolidColorBrush(Colors.Black);
            NameColor = new SolidColorBrush(Colors.Black);

        }

        /// <summary>
        /// The base version does nothing and is meant for subclasses to override.
        /// </summary>
        public virtual void UpdateStateMachine()
        {
        }

        public virtual void ButtonStop()
        {
            State = TestState.ABORTED;
        }

        public virtual void ButtonNext()
        {
            // In the base class, pressing Next on an active step counts as a failure.
            State = TestState.FAILED;
        }
    }
}
