/*
 * Removes this component from its GameObject duration seconds after StartEffect is called.
 */
using UnityEngine;
using System.Collections;

public class CustomModifierBehavior: MonoBehaviour
{
    public float duration;

    private IEnumerator Terminate()
    {
        yield return new WaitForSeconds(duration);
        Destroy(this);
    }

    public void StartEffect()
    {
        StartCoroutine(Terminate());
    }
}
