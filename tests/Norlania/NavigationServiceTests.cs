using NORLANIA.GUI.Services;
using NORLANIA.GUI.ViewModels;
using NORLANIA.Stores;
using Xunit;

namespace Tests.Norlania
{
    // App opens and closes its modal views through these services. The layout services build a
    // LayoutViewModel, which reads App.ServiceManager and so cannot run without WPF.
    public class NavigationServiceTests
    {
        private class PageViewModel : ViewModelBase
        {
            public bool Disposed { get; private set; }

            public override void Dispose()
            {
                Disposed = true;
                base.Dispose();
            }
        }

        [Fact]
        public void ModalOpensAFreshViewModelOnEachNavigationAndClosesAgain()
        {
            ModalNavigationStore store = new ModalNavigationStore();
            int created = 0;
            ModalNavigationService<PageViewModel> open = new ModalNavigationService<PageViewModel>(store, () => { created++; return new PageViewModel(); });
            // App's services build each other; a factory run before Navigate would recurse.
            Assert.Equal(0, created);

            open.Navigate();
            PageViewModel first = Assert.IsType<PageViewModel>(store.CurrentViewModel);
            Assert.True(store.IsOpen);
            open.Navigate();
            Assert.NotSame(first, store.CurrentViewModel);
            Assert.True(first.Disposed);

            PageViewModel second = (PageViewModel)store.CurrentViewModel;
            new CloseModalNavigationService(store).Navigate();
            Assert.Null(store.CurrentViewModel);
            Assert.False(store.IsOpen);
            Assert.True(second.Disposed);
        }
    }
}
