/*
 * Drives the craft action for the selected recipe. It tracks the chosen definition from
 * CraftItemSelectedSignal and enables itself from CraftManager.IsCanCraft or from
 * CraftAviabilityChangedSignal. A click asks CraftManager to craft the amount set on
 * CraftRecipeSlider. On success it runs a short fill animation that keeps the button disabled
 * until it ends. After every click attempt the slider is refreshed, because crafting changes the
 * inventory the slider's limits depend on.
 */
using DG.Tweening;
using Game.Managers.CraftManager;
using Game.Managers.CraftManager.Signals;
using Game.UI.Windows.CraftWindow.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftRecipeButton : MonoBehaviour
    {
        private Button _button;
        private CraftManager _craftManager;
        private CraftRecipeSlider _craftRecipeSlider;
        private CraftConfiguration.CraftDef _currentDef;

        [SerializeField] private Image _fill;
        private SignalBus _signalBus;

        [Inject]
        public void Construct(CraftManager craftManager, CraftRecipeSlider craftSlider, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _craftRecipeSlider = craftSlider;
            _craftManager = craftManager;
            _signalBus.Subscribe<CraftItemSelectedSignal>(OnCraftItemSelected);
            _signalBus.Subscribe<CraftAviabilityChangedSignal>(OnCraftAviabilityChanged);
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnCraftButtonClick);
        }

        private void OnCraftButtonClick()
        {
            // Guards against clicks handled while the button is not interactable, such as during
            // the fill animation.
            if (_button.interactable)
            {
                // The amount comes from the slider, rounded to an int. The animation plays only
                // when RequestCraft reports success.
                if (_craftManager.RequestCraft(_currentDef, _craftRecipeSlider.GetCount()))
                {
                    ShowFillAnimation();
                }

                // Runs whether or not the craft succeeded, so the slider maximum reflects the
                // current inventory.
                _craftRecipeSlider.UpdateData();
            }
        }

        private void ShowFillAnimation()
        {
            _button.interactable = false;
            // Tweens the fill from its current amount to 1 over 0.2 seconds. On completion it
            // resets the fill to 0 and re-enables the button only if crafting is still possible.
            DOTween.To(() => _fill.fillAmount, x => _fill.fillAmount = x, 1, 0.2f)
                .OnComplete(() =>
                {
                    _fill.fillAmount = 0;
                    CheckAviability();
                });
        }

        private void OnCraftAviabilityChanged(CraftAviabilityChangedSignal signal)
        {
            if (_currentDef != null)
            {
                // Only signals for the selected recipe's item type change the button, and the
                // signal's flag is applied directly.
                if (signal.ItemType == _currentDef.ItemType) _button.interactable = signal.Aviable;
            }
            else
            {
                // With no recipe selected yet, any availability signal leaves the button disabled.
                _button.interactable = false;
            }
        }

        private void OnCraftItemSelected(CraftItemSelectedSignal signal)
        {
            _currentDef = signal.CraftDef;
            CheckAviability();
        }

        /// <summary>
        /// Recomputes the state from CraftManager, used on selection and after the fill animation.
        /// </summary>
        private void CheckAviability()
        {
            _button.interactable = _craftManager.IsCanCraft(_currentDef);
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<CraftItemSelectedSignal>(OnCraftItemSelected);
            _signalBus?.TryUnsubscribe<CraftAviabilityChangedSignal>(OnCraftAviabilityChanged);
        }
    }
}
