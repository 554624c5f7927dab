/*
 * Lists the craft recipes of the selected category and tracks which recipe is chosen. It reacts to
 * configuration loads by opening the first category, and to CraftCategorySelectSignal by opening
 * the chosen one. ShowCategory returns old buttons to the pool and spawns one CraftButton per
 * definition in that category. It then selects the first button and broadcasts
 * CraftItemSelectedSignal. The recipe detail panels listen for that signal, so they always
 * describe _currentSelectedButton.
 */
using System.Collections.Generic;
using Game.Managers.CraftManager;
using Game.Managers.CraftManager.Signals;
using Game.UI.Windows.CraftWindow.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftList : MonoBehaviour, IInitializable
    {
        private readonly List<CraftButton> _currentButtons = new List<CraftButton>();
        private CraftButton.Pool _buttonFactory;
        private CraftConfiguration _configuration;
        /// <summary>
        /// Remembers the category on display so repeated requests for the same category do not
        /// rebuild the list.
        /// </summary>
        private string _currentCategory;
        /// <summary>
        /// The button whose definition was last broadcast. The selection logic uses it to deselect
        /// the old button and to skip repeat clicks.
        /// </summary>
        private CraftButton _currentSelectedButton;
        private SignalBus _signalBus;

        public void Initialize()
        {
            _signalBus.Subscribe<CraftCategorySelectSignal>(OnCategorySelected);
            _signalBus.Subscribe<CraftConfigurationLoadedSignal>(OnCraftConfigurationLoaded);
        }

        private void OnCraftConfigurationLoaded()
        {
            // Opens the first category, the same one CraftCategoryList highlights. If that
            // category is already on display, the guard in ShowCategory leaves the list unchanged.
            ShowCategory(_configuration.GetCategories()[0]);
        }

        [Inject]
        public void Construct(CraftButton.Pool buttonFactory, CraftConfiguration configuration, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _configuration = configuration;
            _buttonFactory = buttonFactory;
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<CraftCategorySelectSignal>(OnCategorySelected);
            _signalBus?.TryUnsubscribe<CraftConfigurationLoadedSignal>(OnCraftConfigurationLoaded);
        }

        private void OnCategorySelected(CraftCategorySelectSignal signal)
        {
            ShowCategory(signal.Category);
        }

        private void ShowCategory(string category)
        {
            // Acts only on a different category. Selecting the open category again keeps the
            // current selection and fires no signal.
            if (_currentCategory != category)
            {
                _currentCategory = category;

                Clear();

                // create new buttons
                foreach (var craftDef in _configuration.GetByCategory(category))
                {
                    var button = _buttonFactory.Spawn(craftDef);
                    // Moving each spawned button to the end keeps the on-screen order equal to the
                    // order from GetByCategory, even for reused pooled objects.
                    button.transform.SetAsLastSibling();
                    button.OnButtonClick += OnButtonSelected;
                    // Every new button starts deselected, so only the one chosen below shows as
                    // selected.
                    button.Deselect();
                    _currentButtons.Add(button);
                }

                _currentButtons[0].Select();
                _currentSelectedButton = _currentButtons[0];
                // Broadcasts the first recipe so the name, icon, price, slider, lock and craft
                // button all switch to it.
                _signalBus.Fire<CraftItemSelectedSignal>(new CraftItemSelectedSignal
                {
                    CraftDef = _currentSelectedButton.GetCraftDef()
                });
            }
        }

        public string GetCurrentCategory()
        {
            return _currentCategory;
        }

        private void OnButtonSelected(CraftButton obj)
        {
            
            // Clicking the already selected button does nothing, which avoids resending the same
            // definition.
            if (_currentSelectedButton != obj)
            {
                // The null check covers the case where no button has been selected yet.
                if (_currentSelectedButton != null) _currentSelectedButton.Deselect();

                _currentSelectedButton = obj;
                _currentSelectedButton.Select();

                _signalBus.Fire<CraftItemSelectedSignal>(new CraftItemSelectedSignal
                {
                    CraftDef = obj.GetCraftDef()
                });
            }


            
        }

        private void Clear()
        {
            foreach (var currentButton in _currentButtons)
            {
                // Spawned buttons go back to the pool instead of being destroyed.
                _buttonFactory.Despawn(currentButton);
            }

            _currentButtons.Clear();
        }
    }
}
