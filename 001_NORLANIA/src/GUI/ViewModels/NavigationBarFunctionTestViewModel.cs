/*
 * Hands the TestStepStore's step list to the view as an ObservableCollection, so additions and
 * removals in the store reach bound lists through the collection's own change events.
 */
using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using System.Collections.ObjectModel;

namespace NORLANIA.GUI.ViewModels
{
    public class NavigationBarFunctionTestViewModel : ViewModelBase
    {
        #region fields       
        private TestStepStore _testStepStore;
        #endregion
        #region properties
        public ObservableCollection<TestStep> TestSteps => _testStepStore.List;
        #endregion

        public NavigationBarFunctionTestViewModel(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;                     
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
