/*
 * Lets the user edit an RGBA colour with four sliders and apply it to an Image. OpenColorPicker
 * stores the target, shows the panel and sets each slider to its channel scaled to 0–1. The
 * listeners set up in Start turn each slider move back into one byte of the shared activeColor and
 * refresh the preview. Use copies activeColor onto the target, and Abort only hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorPickerController : MonoBehaviour
{

    public GameObject panel;

    public Button btnAbort;
    public Button btnUse;

    public Slider sliderR, sliderG, sliderB, sliderA;

    public Text valueR, valueG, valueB, valueA;

    public Image imageValue;

    private Color32 activeColor;
    private Image target;

    // Use this for initialization
    void Start()
    {
        sliderR.onValueChanged.AddListener((value)=> {

            // Truncates rather than rounds: a slider value of 0.5 gives 127.5, which is stored as
            // 127.
            activeColor.r = (byte)(value * 255f);
            valueR.text = "" + value;
            imageValue.color = activeColor;

        });
        sliderG.onValueChanged.AddListener((value) => {

            activeColor.g = (byte)(value * 255f);
            valueG.text = "" + value;
            imageValue.color = activeColor;

        });
        sliderB.onValueChanged.AddListener((value) => {

            activeColor.b = (byte)(value * 255f);
            valueB.text = "" + value;
            imageValue.color = activeColor;

        });
        sliderA.onValueChanged.AddListener((value) => {

            activeColor.a = (byte)(value * 255f);
            valueA.text = "" + value;
            imageValue.color = activeColor;

        });

        imageValue.color = activeColor;

        btnAbort.onClick.AddListener(() => {
            panel.SetActive(false);
        });

        btnUse.onClick.AddListener(() => {
            target.color = activeColor;
            panel.SetActive(false);
        });
    }

    public void OpenColorPicker(Color32 c, Image target)
    {
        this.target = target;
        panel.SetActive(true);

        sliderR.value = c.r / 255f;
        Debug.Log(c.r);
        sliderG.value = c.g / 255f;
        Debug.Log(c.g);
        sliderB.value = c.b / 255f;
        Debug.Log(c.b);
        sliderA.value = c.a / 255f;
        Debug.Log(c.a);

        // Assigns the exact channels last, replacing any truncated values the slider listeners
        // wrote while the sliders were being moved.
        activeColor = c;
        Debug.Log(c);
    }
}
