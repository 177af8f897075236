/*
 * Rebuilds a purchase page each time it is enabled, using buyItem and itemType. It selects and
 * highlights the buy-all button, then shows either the map offer, with its price sprite and the
 * matching map child, or the car offer. OnItemSelect moves the highlight onto whichever control is
 * selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BuyPage : MonoBehaviour {
    public string buyItem;
    public string itemType;
    public Image highlight;
    public GameObject buyAll;
    public GameObject buyMap;
    public GameObject buyCar;
    public Sprite unlock_map_6RMB;
    public Sprite unlock_map_12RMB;

    void OnEnable () {
        // Both strings must be set before enabling; otherwise the page is left as it was.
        if (string.IsNullOrEmpty(buyItem) || string.IsNullOrEmpty(itemType)) {
            Debug.Log("Error");
            return;
        }
        
        EventSystem.current.SetSelectedGameObject(buyAll.gameObject);
        highlight.rectTransform.anchoredPosition = buyAll.GetComponent<RectTransform>().anchoredPosition;
        if(itemType == "MAP") {
            buyCar.gameObject.SetActive(false);
            buyMap.gameObject.SetActive(true);
            if(buyItem == "ISLAND") {
                buyMap.GetComponent<Image>().sprite = unlock_map_6RMB;
            }
            else if(buyItem == "ICELAND" || buyItem == "SCIFI") {
                buyMap.GetComponent<Image>().sprite = unlock_map_12RMB;
            }
            for (int i = 0; i < buyMap.transform.childCount; i++) {
                Transform map = buyMap.transform.GetChild(i);
                // Matching ignores case, so a child named Island is shown for ISLAND and every
                // other child is hidden.
                if (map.gameObject.name.ToUpperInvariant() == buyItem.ToUpperInvariant()) {
                    map.gameObject.SetActive(true);
                } else {
                    map.gameObject.SetActive(false);
                }
            }
        } else if(itemType == "CARS") {
            buyCar.gameObject.SetActive(true);
            buyMap.gameObject.SetActive(false);
        }
	}

    public void OnItemSelect(UIBehaviour control) {
        highlight.rectTransform.anchoredPosition = control.GetComponent<RectTransform>().anchoredPosition;
    }
}
