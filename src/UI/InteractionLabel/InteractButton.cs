/*
 * Sends an InputInteract network message through ConnectionManager when clicked. SetIcon swaps the
 * button's image for the atlas sprite that matches an interact label type. The button is hidden as
 * soon as it is injected, and Show and Hide only toggle its GameObject.
 */
using ServerDefinitions;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using Game.Managers.SpriteAtlasManager;
using Game.Managers.ConnectionManager;

namespace Game.UI.InteractionLabel
{
	public class InteractButton : MonoBehaviour
	{
		private ConnectionManager _connectionManager;
		private Button _button;
        private Image _image;
        private SpriteLoader _loader;

        [Inject]
        public void Construct(ConnectionManager connectionManager, SpriteLoader loader)
        {
            _connectionManager = connectionManager;
            _loader = loader;
			
			_button = GetComponent<Button>();
			_image = GetComponent<Image>();
			
			Hide();

            _button?.onClick.AddListener(Click);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
        
        public void Click()
        {
            _connectionManager.SendMessage(new NetworkMessage
            {
                MessageType = MessageType.InputInteract,
                Content = new InputInteract()
            });
        }

        public void SetIcon(InteractLabelType type)
        {
            // The sprite name is the enum name in lower case, looked up in the "Interact" atlas.
            _image.sprite = _loader.GetSpriteFromAtlas("Interact", type.ToString().ToLower());
        }
    }
}
