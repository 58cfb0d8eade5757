using UnityEngine;

// PLACEHOLDER: being written.
public class CardSelector : MonoBehaviour
{
    public static System.Action onEndSelect;
    public static int pickCount;
}
