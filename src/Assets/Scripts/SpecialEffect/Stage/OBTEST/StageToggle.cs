/*
 * Shows enable and hides disable when isOn is true, and the reverse when false, so after each call
 * only one of the two is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageToggle : MonoBehaviour
{
    [SerializeField] private GameObject disable;
    [SerializeField] private GameObject enable;

    public void SwitchToggle(bool isOn)
    {
        disable.SetActive(!isOn);
        enable.SetActive(isOn);
    }
}
