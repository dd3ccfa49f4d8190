using System.Windows;
using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// Base of the function test views that several step view models share. Each DataTemplate
    /// sets the step's own texts; the view model itself holds none.
    /// </summary>
    public class TestStepViewBase : UserControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(TestStepViewBase));
        public static readonly DependencyProperty InstructionProperty =
            DependencyProperty.Register(nameof(Instruction), typeof(string), typeof(TestStepViewBase));
        public static readonly DependencyProperty QuestionProperty =
            DependencyProperty.Register(nameof(Question), typeof(string), typeof(TestStepViewBase));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Instruction
        {
            get { return (string)GetValue(InstructionProperty); }
            set { SetValue(InstructionProperty, value); }
        }

        public string Question
        {
            get { return (string)GetValue(QuestionProperty); }
            set { SetValue(QuestionProperty, value); }
        }
    }
}
