/*
 * Shows or hides a confirmation panel by toggling its active state.
 */
using UnityEngine;

public class QuitConfirmation: MonoBehaviour
{
    public GameObject panel;

    void Show()
    {
        panel.SetActive(true);
    }

    void Hide()
    {
        panel.SetActive(false);
    }
  
}
