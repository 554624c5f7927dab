/*
 * Lets the player pick a Spine skin plus a primary and a secondary color, shows the result on a
 * SkeletonGraphic, and saves each choice to PlayerPrefs as it is set. Construct builds both
 * palettes from child buttons, restores saved indices or picks random ones, and then hides the
 * window. Skins come from SkinManager, either at once or later through
 * SkinConfigurationLoadedSignal. Each index property's setter does the work: it saves the value,
 * stores it and reapplies the display, so assigning a property to itself just runs that work
 * again.
 */
using System.Collections.Generic;
using Game.Classes.EquipSystem;
using Game.Managers.SkinManager;
using Game.Systems.GameSettingsSystem;
using Game.UI.Windows.Interfaces;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.SkinSelector
{
    public class SkinSelectorWindow : MonoBehaviour, IWindow
    {
        /// <summary>
        /// PlayerPrefs keys for the two palette indices; the skin index uses the literal "skinidx"
        /// key.
        /// </summary>
        private const string PrimaryPlayerPrefsKey = "primarycoloridx";
        private const string SecondaryPlayerPrefsKey = "secondarycoloridx";

        public SkeletonGraphic SkinDisplay;
        public UISkeletonColorComponent SkinColor;

        public Button BackwardButton;

        public Button ForwardButton;

        /// <summary>
        /// The palette buttons' image colors are the source of each selected color, so Construct
        /// must fill them before these properties are read.
        /// </summary>
        public Color CurrentPrimaryColor => _primaryButtons[CurrentPrimaryColorIdx].image.color;

        public Color CurrentSecondaryColor => _secondaryButtons[CurrentSecondaryColorIdx].image.color;
        private int _currentPrimaryColorIdx;
        private int _currentSecondaryColorIdx;
        private int _currentSkinIdx;
        private Button[] _primaryButtons;


        private Button[] _secondaryButtons;

        private SignalBus _signalBus;
        /// <summary>
        /// Stays null until OnSkinsUpdated runs.
        /// </summary>
        private SkinConfiguration.SkinDef[] _skinDefinitions = null;
        private SkinManager _skinManager;

        public int CurrentSkinIdx
        {
            get => _currentSkinIdx;
            set
            {
                // The value is saved before the range check, so an index outside the current
                // definitions is still stored; only SetSkin is skipped for it.
                PlayerPrefs.SetInt("skinidx", value);
                PlayerPrefs.Save();

                _currentSkinIdx = value;

                if (_skinDefinitions.Length > _currentSkinIdx && _currentSkinIdx > -1)
                {
                    SkinDisplay.Skeleton?.SetSkin(_skinDefinitions[_currentSkinIdx].SpineName);
                }

                SkinColor.SetPrimaryColor(CurrentPrimaryColor);
                SkinColor.SetSecondaryColor(CurrentSecondaryColor);
            }
        }

        public int CurrentPrimaryColorIdx
        {
            get => _currentPrimaryColorIdx;
            set
            {
                PlayerPrefs.SetInt(PrimaryPlayerPrefsKey, value);
                PlayerPrefs.Save();

                _currentPrimaryColorIdx = value;

                SkinColor.SetPrimaryColor(CurrentPrimaryColor);
            }
        }

        public int CurrentSecondaryColorIdx
        {
            get => _currentSecondaryColorIdx;
            set
            {
                PlayerPrefs.SetInt(SecondaryPlayerPrefsKey, value);
                PlayerPrefs.Save();

                _currentSecondaryColorIdx = value;
                SkinColor.SetSecondaryColor(CurrentSecondaryColor);
            }
        }

        private void OnDestroy()
        {
            _signalBus.Unsubscribe<SkinConfigurationLoadedSignal>(OnSkinsUpdated);
            ForwardButton?.onClick.RemoveListener(OnForwardButtonClick);
            BackwardButton?.onClick.RemoveListener(OnBackwardButtonClick);

            // The palette lambdas have no stored reference, so RemoveAllListeners is the way to
            // drop them.
            if (_primaryButtons != null)
            {
                foreach (Button button in _primaryButtons)
                {
                    button.onClick.RemoveAllListeners();
                }
            }

            if (_secondaryButtons != null)
            {
                foreach (Button button in _secondaryButtons)
                {
                    button.onClick.RemoveAllListeners();
                }
            }
        }

        /// <summary>
        /// Arguments are ignored; showing only activates the GameObject.
        /// </summary>
        public void Show(params object[] args)
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool IsShowing()
        {
            // activeSelf reflects this object's own flag, not whether its parents are active.
            return gameObject.activeSelf;
        }

        public void Show()
        {
            Show(null);
        }

        [Inject]
        public void Construct(WindowManager windowManager, GameSettingsSystem gameSettingsSystem,
            SkinManager skinManager,
            SignalBus signalBus)
        {
            SkinDisplay.Initialize(false);
            _signalBus = signalBus;
            _skinManager = skinManager;

            windowManager.RegisterWindow(this);

            ForwardButton.onClick.AddListener(OnForwardButtonClick);
            BackwardButton.onClick.AddListener(OnBackwardButtonClick);

            List<Button> buttons = new List<Button>();
            // Every child of Content/PrimaryPalette is taken as a palette button in sibling order,
            // and button i gets SkinColors[i].
            Transform container = transform.Find("Content/PrimaryPalette");
            for (int i = 0; i < container.childCount; i++)
            {
                buttons.Add(container.GetChild(i).GetComponent<Button>());
            }

            _primaryButtons = buttons.ToArray();
            for (int i = 0; i < _primaryButtons.Length; i++)
            {
                // Copying i gives each lambda its own index; capturing i itself would leave every
                // button setting the final loop value.
                int idx = i;
                _primaryButtons[i].image.color = gameSettingsSystem.SkinColors[i];
                _primaryButtons[i].onClick.AddListener(() => { CurrentPrimaryColorIdx = idx; });
            }

            buttons = new List<Button>();
            container = transform.Find("Content/SecondaryPalette");
            for (int i = 0; i < container.childCount; i++)
            {
                buttons.Add(container.GetChild(i).GetComponent<Button>());
            }

            _secondaryButtons = buttons.ToArray();
            for (int i = 0; i < _secondaryButtons.Length; i++)
            {
                int idx = i;
                _secondaryButtons[i].image.color = gameSettingsSystem.SkinColors[i];
                _secondaryButtons[i].onClick.AddListener(() => { CurrentSecondaryColorIdx = idx; });
            }

            // Random.Range with ints excludes the upper bound, so the fallback index falls in
            // 0..Length-1; it is used only when no key is saved.
            CurrentPrimaryColorIdx =
                PlayerPrefs.GetInt(PrimaryPlayerPrefsKey, Random.Range(0, _primaryButtons.Length));
            CurrentSecondaryColorIdx =
                PlayerPrefs.GetInt(SecondaryPlayerPrefsKey, Random.Range(0, _secondaryButtons.Length));

            _signalBus.Subscribe<SkinConfigurationLoadedSignal>(OnSkinsUpdated);

            // If definitions are already loaded, they are applied now instead of waiting for the
            // signal.
            if (_skinManager.HasDefinitions())
            {
                OnSkinsUpdated();
            }

            Hide();
        }

        private void OnSkinsUpdated()
        {
            _skinDefinitions = _skinManager.GetAvailableDefinitions();
            // With no definitions the skin index is left as it was; a saved index beyond the new
            // list is kept but changes no skin.
            if (_skinDefinitions.Length > 0)
            {
                CurrentSkinIdx = PlayerPrefs.GetInt("skinidx", Random.Range(0, _skinDefinitions.Length));
            }
        }

        private void OnBackwardButtonClick()
        {
            if (CurrentSkinIdx > 0)
            {
                CurrentSkinIdx--;
            }
            else
            {
                // With 4 skins, going back from 0 wraps to 3.
                CurrentSkinIdx = _skinDefinitions.Length - 1;
            }

            // Self-assignment runs the color setters again, saving both indices and reapplying
            // both colors.
            CurrentPrimaryColorIdx = CurrentPrimaryColorIdx;
            CurrentSecondaryColorIdx = CurrentSecondaryColorIdx;
        }

        private void OnForwardButtonClick()
        {
            if (CurrentSkinIdx < _skinDefinitions.Length - 1)
            {
                CurrentSkinIdx++;
            }
            else
            {
                // Going forward from the last index, 3 of 4, wraps to 0.
                CurrentSkinIdx = 0;
            }

            CurrentPrimaryColorIdx = CurrentPrimaryColorIdx;
            CurrentSecondaryColorIdx = CurrentSecondaryColorIdx;
        }
    }
}
