/*
 * Steps through a set of tutorial panels, one per Return press, and reports when all are done.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class StoryTutorial : MonoBehaviour
{
    [SerializeField]
    private SeEffect seEffectPrefab;
    [SerializeField]
    private GameObject[] panels;
    [SerializeField]
    private UnityEvent<int> tutorialEvent;
    /// <summary>
    /// True while a tutorial is running; any code can read it through the class.
    /// </summary>
    public static bool isShowTutorial;
    public void OnStartTutorial(System.Action onEndTutorial)
    {
        StartCoroutine(IETutorial(onEndTutorial));
    }
    /// <summary>
    /// Each step shows only panel i and raises tutorialEvent with i. It ignores Return for 0.8
    /// seconds on the first panel and 0.3 on the rest, then waits for Return and spawns a sound
    /// effect. With no panels the callback fires at once. The callback runs before the object is
    /// hidden.
    /// </summary>
    private IEnumerator IETutorial(System.Action onEndTutorial)
    {
        isShowTutorial = true;
        for (int i = 0; i < panels.Length; i++)
        {
            for (int j = 0; j < panels.Length; j++)
            {
                panels[j].SetActive(i == j);
            }
            tutorialEvent?.Invoke(i);
            yield return new WaitForSeconds(i == 0 ? 0.8f : 0.3f);
            while (true)
            {
                if (Input.GetKeyDown(KeyCode.Return))
                {
                    break;
                }
                yield return null;
            }
            Instantiate(seEffectPrefab);
        }
        onEndTutorial?.Invoke();
        gameObject.SetActive(false);
        isShowTutorial = false;
    }
}
