// The host's part (what Unity would load from the scene file): builds the scene in code and wires the scripts'
// public fields. No game logic lives here.
using System.Collections.Generic;
using RuntimeGizmos;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Creates the object tree the game scripts expect and assigns their public fields to the objects
/// built here. Player calls Build once before any frame. ui is the root that Player searches for
/// controls and leaves out of the 3D list.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Root of all UI objects; null until Build runs.
    /// </summary>
    public static Transform ui;

    private static GameObject Obj(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays set to false, the parent's transform does not change the child's
        // local values.
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    private static T Add<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    private static Text Label(string name, string text, Transform parent)
    {
        Text t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>
    /// The label goes on a child named "Text", the place LabelOf reads it from. A button with an
    /// empty label, such as LibraryButton, can be clicked only by name.
    /// </summary>
    private static Button Btn(string name, string label, Transform parent)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Image>();
        Label("Text", label, go.transform);
        return go.AddComponent<Button>();
    }

    private static Slider Sld(string name, Transform parent, float min, float max, bool whole, float value)
    {
        // min, max and wholeNumbers are set before value. Any clamping or rounding the slider
        // applies then uses the final bounds, for example 60 on the 0 to 100 whole-number height
        // slider.
        Slider s = Add<Slider>(name, parent);
        s.minValue = min;
        s.maxValue = max;
        s.wholeNumbers = whole;
        s.value = value;
        return s;
    }

    private static Toggle Tgl(string name, string label, Transform parent)
    {
        Toggle t = Add<Toggle>(name, parent);
        // The label child is named "Label" and is found by LabelOf like a button's "Text".
        Label("Label", label, t.transform);
        return t;
    }

    private static Transform Panel(string name, Transform parent, bool active = true)
    {
        return Obj(name, parent, active).transform;
    }

    public static void Build()
    {
        ui = Obj("Playground_UI", null).transform;
        // The holder is inactive, so prefabs are not activeInHierarchy. Screen and Visible skip
        // them, and only clones placed elsewhere show up.
        Transform prefabs = Obj("Prefabs", null, false).transform;

        // Of these roots, only Playground_Objects is passed to a script here, as
        // uic.playgroundObjectsHolder. The others are created by name only.
        GameObject library = Obj("Library", null);
        Obj("Normal", library.transform);
        Obj("Archiv", library.transform);
        GameObject playgroundObjects = Obj("Playground_Objects", null);
        Obj("Playground_Area", null);

        // Prefabs (assets in Unity): active objects under an inactive holder.
        GameObject freeInterface = GameObject.CreatePrimitive(PrimitiveType.Cube);
        freeInterface.name = "FreeInterface";
        freeInterface.transform.SetParent(prefabs, false);
        // The cube is scaled into a thin slab, 0.1 along x, 1.4 high and 2.2 deep. Screen shows
        // clones with their renderer colour.
        freeInterface.transform.localScale = new Vector3(0.1f, 1.4f, 2.2f);
        freeInterface.tag = "Interface";
        FreeInterfaceScript fis = freeInterface.AddComponent<FreeInterfaceScript>();
        fis.selectedInterfaceColor = Color.green;
        fis.unselectedInterfaceColor = Color.blue;
        // The library button prefab has no label, so its clones are reached by name or by name
        // with a pick number.
        Button libraryButtonPrefab = Btn("LibraryButton", string.Empty, prefabs);

        // The animation ball; no collision response here, so it flies straight without gravity.
        GameObject ball = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        ball.name = "Ball";
        ball.tag = "Ball";
        // The ball starts inactive at (3, 52, 5), and AnimationController receives it below.
        ball.transform.position = new Vector3(3, 52, 5);
        Rigidbody body = ball.AddComponent<Rigidbody>();
        body.useGravity = false;
        // VelocityChange matches ac.startForceMode set below.
        ball.AddComponent<BallCollider>().forceMode = ForceMode.VelocityChange;
        ball.SetActive(false);

        // Cameras round the playground (start interface at x 10, y 50.6, z 5; runs go towards +x).
        Vector3 lookAt = new Vector3(25, 50.6f, 5);
        string[] names = { "cameraCornerOne", "cameraCornerTwo", "cameraCornerThree", "cameraCornerFour", "cameraTop", "cameraFree", "cameraBall" };
        Vector3[] places = { new Vector3(-15, 60, -20), new Vector3(-15, 60, 30), new Vector3(65, 60, 30), new Vector3(65, 60, -20), new Vector3(25, 111.85f, 5.01f), new Vector3(25, 70, -30), new Vector3(-5, 60, 5) };
        Dictionary<string, Camera> cameras = new Dictionary<string, Camera>();
        for (int i = 0; i < names.Length; i++)
        {
            GameObject go = Obj(names[i], null);
            go.transform.position = places[i];
            go.transform.LookAt(lookAt);
            Camera cam = go.AddComponent<Camera>();
            // Only cameraCornerFour starts enabled; the other cameras are created disabled.
            cam.enabled = names[i] == "cameraCornerFour";
            // The ball camera gets BallCamera pointed at the ball, and every other camera gets a
            // TransformGizmo.
            if (names[i] == "cameraBall") go.AddComponent<BallCamera>().ball = ball;
            else go.AddComponent<TransformGizmo>();
            // The cameras are kept by name so the CameraController fields can be filled below.
            cameras[names[i]] = cam;
        }

        // UI
        Transform menu = Panel("menuPanel", ui);
        Transform save = Panel("savePanel", ui);
        Transform load = Panel("loadPanel", ui);
        Transform positioning = Panel("positioningPanel", ui);
        Transform confirm = Panel("confirmDialogPanel", ui);
        Transform help = Panel("helpPanel", ui);
        Transform component = Panel("componentPanel", ui);
        Transform archiv = Panel("archivPanel", ui);
        Transform fileBrowser = Panel("fileBrowser", ui);
        Transform settings = Panel("settingsPanel", ui);
        Transform connector = Panel("connectorPanel", ui);
        Transform collision = Panel("collisionPanel", ui);
        Transform cameraPosition = Panel("cameraPosition", ui);
        Transform horizontal = Panel("horizontalLibraryPanel", ui);
        // The vertical library panel starts inactive. The horizontal panel is the one visible at
        // first.
        Transform vertical = Panel("verticalLiabraryPanel", ui, false);
        Transform hud = Panel("HUD", ui);
        // The error panel and its OK button start inactive. ErrorText is empty, and Screen skips
        // empty texts, so nothing shows until a script fills it.
        Transform errorPanel = Panel("ErrorPanel", ui, false);
        Label("ErrorText", string.Empty, errorPanel);
        Btn("ErrorOkButton", "OK", Panel("ButtonPanel", errorPanel));
        // MessageField sits directly under ui, and Screen prints it with the prefix "message:".
        Label("MessageField", string.Empty, ui);
        Label("collisionText", "Kollision!", collision);
        Button collisionDelete = Btn("collisionDeleteButton", "Letztes Teil löschen", collision);
        Slider heightSlider = Sld("cameraHeightSlider", ui, 0, 100, true, 60);
        // The text matches the slider's starting value of 60.
        Text hightText = Label("cameraHeightText", "Kamerahöhe: 60cm", ui);

        GameObject controller = new GameObject("GameObjectController");
        // In Unity, Awake and OnEnable wait until an inactive object is activated. Keeping the
        // controller inactive until the end of Build lets every script find all the fields set
        // below.
        controller.SetActive(false);

        // These three components have no fields to set here.
        controller.AddComponent<Dbg>();
        controller.AddComponent<Helper>();
        controller.AddComponent<ColliderController>();

        UIController uic = controller.AddComponent<UIController>();
        uic.playgroundObjectsHolder = playgroundObjects;
        uic.menuPanel = menu.gameObject;
        uic.collisionPanel = collision.gameObject;
        uic.cameraPosition = cameraPosition.gameObject;
        uic.savePanel = save.gameObject;
        uic.loadPanel = load.gameObject;
        uic.positioningPanel = positioning.gameObject;
        uic.confirmDialogPanel = confirm.gameObject;
        uic.helpPanel = help.gameObject;
        uic.errorPanel = errorPanel.gameObject;
        uic.componentPanel = component.gameObject;
        uic.archivPanel = archiv.gameObject;
        uic.fileBrowser = fileBrowser.gameObject;
        uic.settingsPanel = settings.gameObject;
        uic.connectorPanel = connector.gameObject;
        uic.cameraHeightSlider = heightSlider.gameObject;
        uic.cameraHeightText = hightText.gameObject;
        // The HUD buttons are named as their fields, so Player can click them by name or by label,
        // for example "Start".
        uic.buttonOpenMenu = Btn("buttonOpenMenu", "Menü", hud);
        uic.startAnimation = Btn("startAnimation", "Start", hud);
        uic.stopAnimation = Btn("stopAnimation", "Stop", hud);
        uic.helpButton = Btn("helpButton", "Hilfe", hud);

        MenuController mc = controller.AddComponent<MenuController>();
        mc.buttonNew = Btn("buttonNew", "Neue Bahn", menu);
        mc.buttonResume = Btn("buttonResume", "Fortsetzen", menu);
        mc.buttonSave = Btn("buttonSave", "Speichern", menu);
        mc.buttonLoad = Btn("buttonLoad", "Laden", menu);
        mc.buttonSettings = Btn("buttonSettings", "Einstellungen", menu);
        mc.buttonHelp = Btn("buttonHelp", "Hilfe", menu);
        mc.buttonExit = Btn("buttonExit", "Beenden", menu);

        ConfirmDialogController cdc = controller.AddComponent<ConfirmDialogController>();
        cdc.confirmDialog = confirm.gameObject;
        cdc.textPanel = Label("textPanel", string.Empty, confirm);
        cdc.buttonConfirm = Btn("buttonConfirm", "Ja", confirm);
        cdc.buttonAbort = Btn("buttonAbort", "Nein", confirm);
        cdc.abortButton = Btn("abortButton", "Abbrechen", confirm);
        // The third dialog button starts hidden. Control's lookup under Scene.ui may then not
        // match it until a script shows it.
        cdc.abortButton.gameObject.SetActive(false);

        CameraController cc = controller.AddComponent<CameraController>();
        // The overview image has no sprite at first, so Screen prints it as "image
        // cameraPositionOverview color (…)" until a preview is set.
        cc.cameraPositionOverview = Obj("cameraPositionOverview", cameraPosition);
        cc.cameraPositionOverview.AddComponent<Image>();
        cc.cameraCornerOne = cameras["cameraCornerOne"];
        cc.cameraCornerTwo = cameras["cameraCornerTwo"];
        cc.cameraCornerThree = cameras["cameraCornerThree"];
        cc.cameraCornerFour = cameras["cameraCornerFour"];
        cc.cameraTop = cameras["cameraTop"];
        cc.cameraFree = cameras["cameraFree"];
        cc.cameraBall = cameras["cameraBall"];
        cc.heightSlider = heightSlider;
        cc.hightText = hightText;
        cc.CameraOneButton = Btn("CameraOneButton", "1", cameraPosition);
        cc.CameraTwoButton = Btn("CameraTwoButton", "2", cameraPosition);
        cc.CameraThreeButton = Btn("CameraThreeButton", "3", cameraPosition);
        cc.CameraFourButton = Btn("CameraFourButton", "4", cameraPosition);
        cc.CameraFiveButton = Btn("CameraFiveButton", "5", cameraPosition);
        // The preview sprites are art: blank placeholders, told apart by name.
        Sprite[] previews = new Sprite[6];
        for (int i = 0; i < 6; i++)
        {
            // Each preview is a 1x1 texture at 100 pixels per unit, with no image content.
            previews[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0, 0), 100);
            previews[i].name = "cameraPosition" + (i + 1);
        }
        cc.cameraPosition1 = previews[0];
        cc.cameraPosition2 = previews[1];
        cc.cameraPosition3 = previews[2];
        cc.cameraPosition4 = previews[3];
        cc.cameraPosition5 = previews[4];
        cc.cameraPosition6 = previews[5];

        controller.AddComponent<GizmoController>();

        InterfaceController ic = controller.AddComponent<InterfaceController>();
        // The same FreeInterface prefab goes to InterfaceController here and to
        // PositioningController below.
        ic.freeInterfacePrefab = freeInterface;

        PositioningController pc = controller.AddComponent<PositioningController>();
        pc.freeInterfacePrefab = freeInterface;
        pc.positioningButton = Btn("positioningButton", "Positionieren", positioning).gameObject;
        // Other buttons named "abortButton" exist in the confirm and connector panels. Reaching
        // this one by name may need a pick number such as "abortButton 2", or the label
        // "Schliessen", which other panels use too.
        pc.abortButton = Btn("abortButton", "Schliessen", positioning).gameObject;
        pc.translateButton = Btn("translateButton", "Verschieben", positioning).gameObject;
        pc.rotateButton = Btn("rotateButton", "Drehen", positioning).gameObject;
        pc.changeSwitchButton = Btn("changeSwitchButton", "Weiche umstellen", positioning).gameObject;
        pc.deleteButton = Btn("deleteButton", "Löschen", positioning).gameObject;
        // The speed panel starts inactive inside the active positioning panel, so its slider and
        // button stay hidden until a script shows the panel.
        Transform speedPanel = Panel("speedSliderPanel", positioning, false);
        pc.speedSliderPanel = speedPanel.gameObject;
        // The boost range is -2 to 2 and not whole numbers, the same range as the default boost in
        // the settings panel.
        pc.boostSlider = Sld("boostSlider", speedPanel, -2, 2, false, 0);
        pc.setSpeedButton = Btn("setSpeedButton", "Stärke setzen", speedPanel).gameObject;
        pc.boostText = Label("boostText", string.Empty, positioning);
        pc.angleValue = Label("angleValue", string.Empty, positioning);
        // The material is found by shader name and set to white at alpha 0.3.
        pc.transparentMaterial = new Material(Shader.Find("Transparent/Diffuse"));
        pc.transparentMaterial.color = new Color(1, 1, 1, 0.3f);

        ConnectorController con = controller.AddComponent<ConnectorController>();
        // The angle runs from -90 to 90 in whole steps, and the pieces count from 0 to 10, both
        // starting at 0.
        con.angleSlider = Sld("angleSlider", connector, -90, 90, true, 0);
        con.angleValueOld = Label("angleValueOld", string.Empty, connector);
        con.picesSlider = Sld("picesSlider", connector, 0, 10, true, 0);
        con.picesValue = Label("picesValue", string.Empty, connector);
        con.finishButton = Btn("finishButton", "Fertig", connector);
        con.abortButton = Btn("abortButton", "Abbrechen", connector);
        con.angleInput = Add<InputField>("angleInput", connector);
        con.create = Btn("create", "Erstellen", connector);

        AnimationController ac = controller.AddComponent<AnimationController>();
        ac.animationBall = ball;
        ac.startForceMode = ForceMode.VelocityChange;
        // The start force (5, 0, 0) with VelocityChange pushes the ball towards +x, the direction
        // runs go in relative to the camera layout.
        ac.startForce = new Vector3(5, 0, 0);

        SaveLoadController slc = controller.AddComponent<SaveLoadController>();
        // The load panel is passed both to UIController and to this script under the name
        // LoadPanel.
        slc.LoadPanel = load.gameObject;
        // Dropdowns and input fields are bare components with no options or text. Whatever Screen
        // lists for them is filled in by the scripts.
        slc.saveDropdown = Add<Dropdown>("saveDropdown", save);
        slc.saveInput = Add<InputField>("saveInput", save);
        slc.save = Btn("save", "Speichern", save);
        slc.closeSave = Btn("closeSave", "Schliessen", save);
        slc.loadDropdown = Add<Dropdown>("loadDropdown", load);
        slc.load = Btn("load", "Laden", load);
        slc.deleteSaveGameButton = Btn("deleteSaveGameButton", "Löschen", load);
        slc.closeLoad = Btn("closeLoad", "Schliessen", load);

        ComponentPanelController cpc = controller.AddComponent<ComponentPanelController>();
        // The component and archive dropdowns each sit in their own panel, with buttons for
        // adding, archiving, reimporting and deleting.
        cpc.componentDropdown = Add<Dropdown>("componentDropdown", component);
        cpc.addButton = Btn("addButton", "Hinzufügen", component);
        cpc.addArchivButton = Btn("addArchivButton", "Archivieren", component);
        cpc.closeButton = Btn("closeButton", "Schliessen", component);
        cpc.archivDropdown = Add<Dropdown>("archivDropdown", archiv);
        cpc.reimportArchivButton = Btn("reimportArchivButton", "Wieder aufnehmen", archiv);
        cpc.deleteArchivButton = Btn("deleteArchivButton", "Löschen", archiv);
        cpc.closeArchivButton = Btn("closeArchivButton", "Schliessen", archiv);

        HelpController hc = controller.AddComponent<HelpController>();
        hc.fullHelpButton = Btn("fullHelpButton", "Weiterentwicklungshandbuch", help);
        hc.ownElementsButton = Btn("ownElementsButton", "Bahnkomponentenentwicklung", help);
        // A toggle named "startHelp" with the same label exists in both the help and settings
        // panels. Choosing between them by name or label needs a pick number.
        hc.startHelp = Tgl("startHelp", "Hilfe beim Start anzeigen", help);
        hc.closeButton = Btn("closeButton", "Schliessen", help);

        SettingsController sc = controller.AddComponent<SettingsController>();
        // standartBoost allows -2 to 2 without rounding, and boosterBufferWidth 0 to 5. Both start
        // at 0.
        sc.standartBoost = Sld("standartBoost", settings, -2, 2, false, 0);
        sc.boosterValue = Label("boosterValue", string.Empty, settings);
        sc.boosterBufferWidth = Sld("boosterBufferWidth", settings, 0, 5, false, 0);
        sc.bufferValue = Label("bufferValue", string.Empty, settings);
        sc.allowMove = Tgl("allowMove", "Verschieben erlauben", settings);
        sc.allowRotation = Tgl("allowRotation", "Drehen erlauben", settings);
        sc.startHelp = Tgl("startHelp", "Hilfe beim Start anzeigen", settings);
        sc.animationCamera = Tgl("animationCamera", "Kamera folgt der Kugel", settings);
        sc.showBuffer = Tgl("showBuffer", "Puffer anzeigen", settings);
        sc.logErrors = Tgl("logErrors", "Fehler protokollieren", settings);
        // These colour images have no sprite, so Screen prints them as "image … color (r, g, b,
        // a)" with their current colour.
        sc.colorStandard = Add<Image>("colorStandard", settings);
        sc.btnColorStandard = Btn("btnColorStandard", "Farbe Standardteile", settings);
        sc.colorSpeedChanger = Add<Image>("colorSpeedChanger", settings);
        sc.btnColorSpeedChanger = Btn("btnColorSpeedChanger", "Farbe V-Wandler", settings);
        sc.libraryBtn = Btn("libraryBtn", "Bibliothek", settings);
        sc.archiveBtn = Btn("archiveBtn", "Archiv", settings);
        sc.exportBtn = Btn("exportBtn", "Exportieren", settings);
        sc.saveBtn = Btn("saveBtn", "Speichern", settings);
        sc.closeBtn = Btn("closeBtn", "Schliessen", settings);

        ColorPickerController cp = controller.AddComponent<ColorPickerController>();
        // The colour picker is a hidden panel inside settings with four 0 to 1 sliders, one per
        // channel, and a preview image.
        Transform picker = Panel("colorPickerPanel", settings, false);
        cp.panel = picker.gameObject;
        cp.sliderR = Sld("sliderR", picker, 0, 1, false, 0);
        cp.valueR = Label("valueR", string.Empty, picker);
        cp.sliderG = Sld("sliderG", picker, 0, 1, false, 0);
        cp.valueG = Label("valueG", string.Empty, picker);
        cp.sliderB = Sld("sliderB", picker, 0, 1, false, 0);
        cp.valueB = Label("valueB", string.Empty, picker);
        cp.sliderA = Sld("sliderA", picker, 0, 1, false, 0);
        cp.valueA = Label("valueA", string.Empty, picker);
        cp.imageValue = Add<Image>("imageValue", picker);
        cp.btnUse = Btn("btnUse", "Übernehmen", picker);
        cp.btnAbort = Btn("btnAbort", "Abbrechen", picker);

        controller.AddComponent<ExportController>();

        // This script sits on the fileBrowser panel, not on the inactive controller. In Unity it
        // therefore does not wait for the activation at the end of Build.
        fileBrowser.gameObject.AddComponent<FileBrowserController>();

        LibraryController lc = controller.AddComponent<LibraryController>();
        lc.libraryButtonPrefab = libraryButtonPrefab.gameObject;
        lc.horizontalLibraryPanel = horizontal.gameObject;
        // The field name verticalLiabraryPanel matches the panel's GameObject name, and Player can
        // click it by that name.
        lc.verticalLiabraryPanel = vertical.gameObject;
        lc.standardButton = Btn("standardButton", "Standartteile", horizontal);
        lc.specialButton = Btn("specialButton", "Spezialteile", horizontal);
        lc.changeVerticalButton = Btn("changeVerticalButton", "Vertikal", horizontal);
        // The content panels are plain objects where the library places its button clones.
        lc.libraryHorizontalContentPanel = Obj("libraryHorizontalContentPanel", horizontal);
        lc.verticalDropdown = Add<Dropdown>("verticalDropdown", vertical);
        lc.changeHorizontalButton = Btn("changeHorizontalButton", "Horizontal", vertical);
        lc.libraryVerticalContentPanel = Obj("libraryVerticalContentPanel", vertical);
        lc.selectedSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0, 0), 100);
        // Only selectedSprite is given a name. Screen's "[selected]" suffix therefore marks which
        // library button is selected.
        lc.selectedSprite.name = "selected";
        lc.nonSelectedSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0, 0), 100);

        // Activating the controller last starts every script on it with all its fields already
        // assigned.
        controller.SetActive(true);
    }
}
