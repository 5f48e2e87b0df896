/*
 * A build-menu icon: hovering fills the shared cost panel with its steel and oil prices, red where
 * stock falls short, and clicking asks the manager to buy its tower type, hiding the menu on
 * success.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class BuildUI : MonoBehaviour, IPointerClickHandler, IPointerExitHandler, IPointerEnterHandler {

    public enum TowerType { Destroy, Oil, Steel, Base, Gun1, Gun2 }

    public TowerType towerType;
    public int steelCosts;
    public int oilCosts;

    private GameManager manager;
    private Transform costsUI;
    private TextMeshProUGUI steelText;
    private TextMeshProUGUI oilText;
    private bool overIcon;
	
	// Use this for initialization
	void Start () {
        manager = FindObjectOfType<GameManager>();
        // The panel is looked up under the parent, so all sibling icons share one panel.
        costsUI = Utils.FindRecursive(transform.parent, "Costs");
        steelText = Utils.FindRecursive(costsUI, "SteelCosts").GetComponent<TextMeshProUGUI>();
        oilText = Utils.FindRecursive(costsUI, "OilCosts").GetComponent<TextMeshProUGUI>();
    }
	
	// Update is called once per frame
	void Update () {
	    // Refreshing while hovered keeps the red and white colors in step with resources that
	    // change during play.
	    if (overIcon) {
            UpdateCosts();
        }
	}

    void UpdateCosts() {
        steelText.text = steelCosts.ToString();
        steelText.color = manager.steel >= steelCosts ? Color.white : Color.red;
        oilText.text = oilCosts.ToString();
        oilText.color = manager.oil >= oilCosts ? Color.white : Color.red;
    }

    public void OnPointerClick(PointerEventData eventData) {
        // Gas cost is always 0 here; a Destroy icon always succeeds.
        if (manager.Purchase(towerType, steelCosts, oilCosts, 0)) {
            manager.GetBuildMenu().SetActive(false);
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        overIcon = true;
        UpdateCosts();
        costsUI.gameObject.SetActive(true);
    }
    
    public void OnPointerExit(PointerEventData eventData) {
        overIcon = false;
        costsUI.gameObject.SetActive(false);
    }
}
