/*
 * Runs the help screen. It copies the stored start-help preference into a toggle. Closing returns
 * the UI to positioning and writes the toggle back to the config. Two other buttons open URLs held
 * in Config. Escape in the help state invokes the close button's handler, so closing by key and by
 * click both save the preference.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpController : MonoBehaviour {

    public Button closeButton;
    public Button fullHelpButton;
    public Button ownElementsButton;
    public Toggle startHelp;

    private UIController uiController;

    // Use this for initialization
    void Start () {

        uiController = gameObject.GetComponent<UIController>();
        startHelp.isOn = Config.GetConfig().startHelp;


        closeButton.onClick.AddListener(() =>
        {
            
            uiController.SetUIState(UIController.UI_State.Positioning);
            var cfg = Config.GetConfig();
            cfg.startHelp = startHelp.isOn;
            Config.WriteConfig(cfg);
        });

        fullHelpButton.onClick.AddListener(() =>
        {
            Application.OpenURL(Config.FULL_HELP_PDF);
        });

        ownElementsButton.onClick.AddListener(() => 
        {
            Application.OpenURL(Config.OWN_ELEMENTS_PDF);
        });
    }
	void Update () {

        if(uiController.GetUIState() == UIController.UI_State.Help && Input.GetKeyDown(KeyCode.Escape))
        {
            closeButton.onClick.Invoke();
        }
	}

    internal void UpdateCheck()
    {
        // Re-reads the config so the toggle matches the stored value after it changed elsewhere.
        startHelp.isOn = Config.GetConfig().startHelp;
    }
}
