/*
 * Builds the row of category tabs each time a craft configuration is loaded. It subscribes to
 * CraftConfigurationLoadedSignal in Initialize, which Zenject calls after injection. On each load
 * it destroys the existing tabs and creates one per category from CraftConfiguration through the
 * factory. It marks the first tab selected, to match the category that CraftList opens on the same
 * signal.
 */
using System.Collections.Generic;
using Game.Managers.CraftManager;
using Game.Managers.CraftManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftCategoryList : MonoBehaviour, IInitializable
    {
        /// <summary>
        /// The tab buttons currently on screen, kept so a later configuration load can remove them.
        /// </summary>
        private readonly List<CraftCategoryButton> _categoryButtons = new List<CraftCategoryButton>();
        private CraftCategoryButton.Factory _categoryButtonFactory;
        private CraftConfiguration _configuration;
        private SignalBus _signalBus;

        public void Initialize()
        {
            _signalBus.Subscribe<CraftConfigurationLoadedSignal>(OnConfigurationLoaded);
        }

        private void OnConfigurationLoaded()
        {
            //destroy old categories
            foreach (var categoryButton in _categoryButtons)
            {
                // Old tabs are destroyed outright instead of pooled, since a reload can change the
                // set of categories.
                Destroy(categoryButton.gameObject);
            }

            _categoryButtons.Clear();

            var categories = _configuration.GetCategories();
            for (var i = 0; i < categories.Length; i++)
            {
                var b = _categoryButtonFactory.Create(categories[i]);
                // Only index 0 starts selected. Later clicks change the highlight through
                // CraftCategorySelectSignal.
                b.SetSelected(i == 0);
                _categoryButtons.Add(b);
            }
        }

        [Inject]
        public void Construct(CraftCategoryButton.Factory categoryButtonFactory, CraftConfiguration configuration,
            SignalBus signalBus)
        {
            _signalBus = signalBus;
            _configuration = configuration;
            _categoryButtonFactory = categoryButtonFactory;
        }

        private void OnDestroy()
        {
            // The null-conditional call and TryUnsubscribe tolerate destruction before injection
            // or before Initialize subscribed.
            _signalBus?.TryUnsubscribe<CraftConfigurationLoadedSignal>(OnConfigurationLoaded);
        }
    }
}
