/*
 * Rebuilds the row of category tabs each time the shop configuration finishes loading. Initialize
 * subscribes to the load signal. On each load, tabs from any earlier load are destroyed, and the
 * factory creates one tab per category in the configuration's order, with only the first marked
 * selected.
 */
using System.Collections.Generic;
using Game.Managers.ShopManager;
using Game.Managers.ShopManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopCategoryList : MonoBehaviour, IInitializable
    {
        private readonly List<ShopCategoryButton> _categoryButtons = new List<ShopCategoryButton>();
        private ShopCategoryButton.Factory _categoryButtonFactory;
        private ShopConfiguration _configuration;

        private SignalBus _signalBus;

        public void Initialize()
        {
            _signalBus.Subscribe<ShopConfigurationLoadedSignal>(OnConfigurationLoaded);
        }

        private void OnConfigurationLoaded()
        {
            // Destroying before clearing stops a second load from leaving duplicates: three
            // categories loaded twice still give three tabs, not six.
            foreach (var categoryButton in _categoryButtons) Destroy(categoryButton.gameObject);
            _categoryButtons.Clear();
            var categories = _configuration.GetCategories();
            for (var i = 0; i < categories.Length; i++)
            {
                var category = categories[i];
                var bt = _categoryButtonFactory.Create(category);
                bt.SetSelected(i == 0);
                _categoryButtons.Add(bt);
            }
        }


        [Inject]
        public void Construct(ShopCategoryButton.Factory categoryButtonFactory, ShopConfiguration configuration,
            SignalBus signalBus)
        {
            _signalBus = signalBus;
            _configuration = configuration;
            _categoryButtonFactory = categoryButtonFactory;
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<ShopConfigurationLoadedSignal>(OnConfigurationLoaded);
        }
    }
}
