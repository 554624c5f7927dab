/*
 * Holds the UI elements of one catalog entry together with the item's SKU. The market page fills
 * these in when it builds widgets, and later uses the SKU to find the widgets that belong to a
 * purchased item.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.PremiumMarket
{
    public class PremiumItemWidget : MonoBehaviour
    {
        public TextMeshProUGUI NameText;
        public TextMeshProUGUI DescriptionText;
        public TextMeshProUGUI PriceText;
        public Image IconImage;
        public Button BuyButton;
        public GameObject Discount;
        public TextMeshProUGUI DiscountText;
        public GameObject WithoutDiscount;
        public TextMeshProUGUI WithoutDiscountText;
        
        public string Sku;
    }
}
