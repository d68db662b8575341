/*
 * Builds a popup from a prefab and remembers whom to notify. Create fills the labels, the listener
 * and the two function names; a button tap closes the popup and then sends the chosen name to the
 * listener with SendMessage.
 */
using UnityEngine;

/// <summary>
/// A message popup with OK, and Cancel for MB_OKCancle. OK sends okFuncName to the listener and
/// Cancel sends cancelFuncName; either closes the popup.
/// </summary>
public class PopupDialogController : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel messageLabel;
    public GameObject okButton;
    public GameObject cancelButton;
    public UILabel okButtonLabel;
    public UILabel cancelButtonLabel;

    private PopupType popupType;
    private GameObject listener;
    private string okFuncName;
    private string cancelFuncName;

    public static PopupDialogController Create(string title, string message, PopupType popupType, GameObject listener = null,
        string okFuncName = "", string cancelFuncName = "", string okButtonText = "", bool isSystemPopup = false, string cancelButtonText = "")
    {
        GameObject popupObject = Instantiate(Common.ResourceLoad("Prefabs/UI/PopupDialog", FileType.prefab, true)) as GameObject;
        popupObject.name = "PopupDialog";
        PopupDialogController popup = popupObject.GetComponent<PopupDialogController>();
        popup.popupType = popupType;
        popup.listener = listener;
        popup.okFuncName = okFuncName;
        popup.cancelFuncName = cancelFuncName;
        popup.titleLabel.text = title;
        popup.messageLabel.text = message;
        // An empty button text, which is the default, falls back to the localized UI_OK or
        // UI_Cancel string.
        popup.okButtonLabel.text = string.IsNullOrEmpty(okButtonText) ? StringDatabase.GetString("UI_OK") : okButtonText;
        popup.cancelButtonLabel.text = string.IsNullOrEmpty(cancelButtonText) ? StringDatabase.GetString("UI_Cancel") : cancelButtonText;
        // The OK button is never hidden; only Cancel depends on the popup type.
        popup.cancelButton.SetActive(popupType == PopupType.MB_OKCancle);
        return popup;
    }

    private void Close(string funcName)
    {
        // Destroy takes effect only after the current Update loop, so the popup object still
        // exists while the listener runs, and deactivating it first hides it at once. An empty
        // function name or a null listener sends nothing, and DontRequireReceiver stops a missing
        // method from logging an error.
        gameObject.SetActive(false);
        Destroy(gameObject);
        if (listener != null && !string.IsNullOrEmpty(funcName))
            listener.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
    }

    public void OnClickOK()
    {
        Close(okFuncName);
    }

    public void OnClickCancel()
    {
        Close(cancelFuncName);
    }

    /// <summary>
    /// The back key answers Cancel, or OK where there is only OK.
    /// </summary>
    public void AndroidBackKey()
    {
        if (popupType == PopupType.MB_OK)
            OnClickOK();
        else
            OnClickCancel();
    }
}
