/*
 * Runs the settings screen. UpdateEntries copies the stored config into sliders, toggles and color
 * swatches. After a yes/no confirmation, SaveSettings writes them back and returns to the main
 * menu. Sliders show their value in text labels as they move, and each color button passes its
 * swatch Image to the color picker. Other buttons switch UI state or start an export. Escape in
 * the settings state acts like Close, so edits are left unsaved.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour {

    public Button archiveBtn;
    public Button libraryBtn;
    public Slider standartBoost;
    public Slider boosterBufferWidth;
    public Text bufferValue;
    public Text boosterValue;
    public Button exportBtn;
    public Button closeBtn;
    public Button saveBtn;
    public Toggle allowMove;
    public Toggle allowRotation;
    public Toggle startHelp;
    public Toggle animationCamera;
    public Toggle showBuffer;
    public Toggle logErrors;
    public Image colorStandard;
    public Image colorSpeedChanger;
    public Button btnColorStandard;
    public Button btnColorSpeedChanger;

    private UIController uiController;
    private ExportController exportController;
    private ConfirmDialogController dialogController;
    private ColorPickerController cpc;

    // Use this for initialization
    void Start () {

        uiController = gameObject.GetComponent<UIController>();
        exportController = gameObject.GetComponent<ExportController>();
        cpc = gameObject.GetComponent<ColorPickerController>();
        dialogController = gameObject.GetComponent<ConfirmDialogController>();

        InitializeEvents();
        // UpdateEntries runs after the listeners are registered. Setting a slider to a stored
        // value that differs from its current one fires onValueChanged, which fills the value
        // label right away.
        UpdateEntries();

        //allow rotation is not possible due to gravity problems
        allowRotation.gameObject.SetActive(false);
    }

    private void InitializeEvents() 
    {
        
        archiveBtn.onClick.AddListener(() => 
        {
            uiController.SetUIState(UIController.UI_State.Archiv);
        });

        libraryBtn.onClick.AddListener(() =>
        {
            uiController.SetUIState(UIController.UI_State.Component);
        });

        exportBtn.onClick.AddListener(() =>
        {
            exportController.StartExport();
            uiController.SetUIState(UIController.UI_State.MainMenu);
        });

        // Closing neither saves nor resets the controls; unsaved edits stay in the widgets until
        // UpdateEntries reloads the config.
        closeBtn.onClick.AddListener(() => 
        {
            uiController.SetUIState(UIController.UI_State.MainMenu);
        });

        // Settings are saved only on the yes callback. The no callback is empty, so the screen
        // stays open with the edits in place.
        saveBtn.onClick.AddListener(() => 
        {
            // you wanna save it this setting really?
            dialogController.OpenDialog("Wollen Sie diese Einstellungen wirklich speichern?",
                () =>
                {
                    // YES
                    SaveSettings();
                },
                () =>
                {
                    // NO
                }, false);
            
        });

        standartBoost.onValueChanged.AddListener((value) =>
        {
            // Uses the float's default ToString, so a fractional slider value appears with
            // decimals.
            boosterValue.text = value.ToString();
        });

        boosterBufferWidth.onValueChanged.AddListener((value) =>
        {
            bufferValue.text = value.ToString();
        });

        btnColorStandard.onClick.AddListener(() =>
        {
            // The picker gets both the current color and the swatch Image, and SaveSettings later
            // reads the color to store from that same Image.
            cpc.OpenColorPicker(colorStandard.color, colorStandard);
        });

        btnColorSpeedChanger.onClick.AddListener(() =>
        {
            cpc.OpenColorPicker(colorSpeedChanger.color, colorSpeedChanger);
        });

    }
	
	void Update () {
		
        if(uiController.GetUIState() == UIController.UI_State.Settings && Input.GetKeyDown(KeyCode.Escape))
        {
            closeBtn.onClick.Invoke();
        }
	}


    /// <summary>
    /// Applies the settings via cfg
    /// </summary>
    void SaveSettings()
    {
        // Starts from the current config so fields this screen does not edit are kept.
        var cfg = Config.GetConfig();
        // The widget names differ from the config fields: standartBoost feeds standardBoost and
        // boosterBufferWidth feeds standardBufferSize.
        cfg.standardBoost = standartBoost.value;
        cfg.standardBufferSize = boosterBufferWidth.value;
        cfg.allowMoveObjects = allowMove.isOn;
        cfg.allowRotateObjects = allowRotation.isOn;
        cfg.startHelp = startHelp.isOn;
        cfg.animationCameraOn = animationCamera.isOn;
        cfg.showBuffer = showBuffer.isOn;
        cfg.logErrors = logErrors.isOn;
        cfg.colorNormal = colorStandard.color;
        cfg.colorSpeedChanger = colorSpeedChanger.color;
        Config.WriteConfig(cfg);
        uiController.SetUIState(UIController.UI_State.MainMenu);
    }

    /// <summary>
    /// updates the entries relating to the current cfg
    /// </summary>
    internal void UpdateEntries()
    {
        // Overwrites whatever the user edited but did not save with the values from the config.
        standartBoost.value = Config.GetConfig().standardBoost;
        boosterBufferWidth.value = Config.GetConfig().standardBufferSize;
        allowMove.isOn = Config.GetConfig().allowMoveObjects;
        allowRotation.isOn = Config.GetConfig().allowRotateObjects;
        startHelp.isOn = Config.GetConfig().startHelp;
        logErrors.isOn = Config.GetConfig().logErrors;
        animationCamera.isOn = Config.GetConfig().animationCameraOn;
        showBuffer.isOn = Config.GetConfig().showBuffer;
        colorStandard.color = Config.GetConfig().colorNormal;
        colorSpeedChanger.color = Config.GetConfig().colorSpeedChanger;
    }

}
