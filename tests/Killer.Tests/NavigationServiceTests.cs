/*
 * Drives NavigationService with a factory that records each view model it builds. Every NavigateTo
 * call is expected to create a new view model, even for the same title. The call disposes the one
 * before it, raises PropertyChanged for Title and hands an optional tab index to ITabbedViewModel
 * instances.
 */
using System;
using System.Collections.Generic;
using Killer.Core;
using Killer.Services;
using Xunit;

namespace Killer.Tests
{
    public class NavigationServiceTests
    {
        /// <summary>
        /// Stores the Dispose call and the tab index so tests can read them.
        /// </summary>
        private class PageViewModel : ViewModel, ITabbedViewModel
        {
            public bool Disposed;
            public int Tab = -1;
            public override void Dispose() => Disposed = true;
            public void SetSelectedTabIndex(int tabIndex) => Tab = tabIndex;
        }

        /// <summary>
        /// xUnit makes a new class instance for each test, so this list starts empty in every test.
        /// </summary>
        private readonly List<PageViewModel> _created = new List<PageViewModel>();

        private NavigationService Create() => new NavigationService(type =>
        {
            // The cast works only because these tests request PageViewModel alone.
            var viewModel = (PageViewModel)Activator.CreateInstance(type);
            _created.Add(viewModel);
            return viewModel;
        });

        [Fact]
        public void EachVisitGetsALiveViewModelAndTheOneLeftIsDisposed()
        {
            var navigation = Create();
            var changed = new List<string>();
            navigation.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            navigation.NavigateTo<PageViewModel>("Dashboard");
            // Navigating to the same title again still builds a new instance.
            navigation.NavigateTo<PageViewModel>("Dashboard");

            Assert.Equal(2, _created.Count);
            Assert.True(_created[0].Disposed);
            Assert.False(_created[1].Disposed);
            Assert.Same(_created[1], navigation.CurrentView);
            Assert.Equal("Dashboard", navigation.Title);
            Assert.Contains(nameof(NavigationService.Title), changed);
        }

        [Fact]
        public void TabIsHandedToTheNewViewModel()
        {
            var navigation = Create();

            navigation.NavigateTo<PageViewModel>("GameFast", 1);

            Assert.Equal(1, _created[0].Tab);
        }
    }
}
