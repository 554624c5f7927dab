/*
 * Lists the items of one shop category as pooled buttons and keeps one of them selected. Each
 * selection is announced through ShopItemSelectedSignal so the icon, name, description, price,
 * slider and buy button update. A configuration load shows the first category, and a category
 * selection signal shows the chosen one. ShopCategoryList marks its first tab selected on the same
 * load, so both agree on the starting category.
 */
using System.Collections.Generic;
using Game.Managers.ShopManager;
using Game.Managers.ShopManager.Signals;
using Game.UI.Windows.ShopWindow.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopList : MonoBehaviour, IInitializable
    {
        private readonly List<ShopButton> _currentButtons = new List<ShopButton>();
        private ShopButton.Pool _buttonFactory;
        private ShopConfiguration _configuration;
        private string _currentCategory;
        private ShopButton _currentSelectedButton;

        private SignalBus _signalBus;

        public void Initialize()
        {
            _signalBus.Subscribe<ShopCategorySelectSignal>(OnCategorySelected);
            _signalBus.Subscribe<ShopConfigurationLoadedSignal>(OnShopConfigurationLoaded);
        }

        private void OnShopConfigurationLoaded()
        {
            ShowCategory(_configuration.GetCategories()[0]);
        }


        [Inject]
        public void Construct(ShopButton.Pool buttonFactory, ShopConfiguration configuration, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _configuration = configuration;
            _buttonFactory = buttonFactory;
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<ShopCategorySelectSignal>(OnCategorySelected);
            _signalBus?.TryUnsubscribe<ShopConfigurationLoadedSignal>(OnShopConfigurationLoaded);
        }

        private void OnCategorySelected(ShopCategorySelectSignal signal)
        {
            ShowCategory(signal.Category);
        }

        private void ShowCategory(string category)
        {
            // Reselecting the category already shown is ignored, which keeps the current item
            // selection. A reload whose first category is unchanged also leaves the list as it is.
            if (_currentCategory != category)
            {
                _currentCategory = category;
                Clear();
                foreach (var recipeDef in _configuration.GetByCategory(category))
                {
                    var inst = _buttonFactory.Spawn(recipeDef);
                    // Moving each spawned button to the end makes the on-screen order follow the
                    // configuration's order, whatever sibling position the pooled object had
                    // before.
                    inst.transform.SetAsLastSibling();
                    inst.OnButtonClick += OnButtonSelected;
                    inst.Deselect();
                    _currentButtons.Add(inst);
                }

                // The first item of the new category becomes the selection and is announced, so
                // the detail widgets stop showing an item from the previous category.
                _currentButtons[0].Select();
                _currentSelectedButton = _currentButtons[0];
                _signalBus.Fire(new ShopItemSelectedSignal {ShopDef = _currentSelectedButton.GetShopDef()});
            }
        }

        public string GetCurrentCategory()
        {
            return _currentCategory;
        }

        private void OnButtonSelected(ShopButton obj)
        {
            // Clicking the button that is already selected does nothing, so no duplicate signal is
            // fired.
            if (_currentSelectedButton != obj)
            {
                if (_currentSelectedButton != null) _currentSelectedButton.Deselect();
                _currentSelectedButton = obj;
                _currentSelectedButton.Select();
                _signalBus.Fire(new ShopItemSelectedSignal {ShopDef = obj.GetShopDef()});
            }
        }

        private void Clear()
        {
            foreach (var shopButton in _currentButtons) _buttonFactory.Despawn(shopButton);

            _currentButtons.Clear();
        }
    }
}
