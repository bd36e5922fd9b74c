/*
 * Shows a status text in the scene's MessageField label, red for errors and black otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public static class MessageController{

    public static void SetMessage(string message, bool error = false)
    {
        messageField.text = message;
        if(error)
        {
            messageField.color = Color.red;
        }
        else
        {
            messageField.color = Color.black;
        }
    }

    /// <summary>
    /// Found once, when the class is first used, so MessageField must exist in the scene by then.
    /// </summary>
    static Text messageField = GameObject.Find("MessageField").GetComponent<Text>();

}
