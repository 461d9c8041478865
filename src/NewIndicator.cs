/*
 * While enabled, loops a one-second pulse on _parent: shrink to 0.8 while tilting to 15 degrees,
 * overshoot to 1.2 and -5 degrees, then settle at 1 and upright.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class NewIndicator : MonoBehaviour {

    [SerializeField]
    RectTransform _parent;


    void OnEnable()
    {
        StartCoroutine(AnimCo());
    }

    IEnumerator AnimCo()
    {
        // Kills tweens left from an earlier enable so they don't compete with this loop.
        _parent.DOKill();

        Vector3 rot = new Vector3(0f, 0f, 15f);
        Vector3 rot2 = new Vector3(0f, 0f, -5f);

        while (gameObject.activeSelf)
        {
            _parent.DOScale(0.8f, 0.5f);
            _parent.DORotate(rot, 0.5f);
            yield return new WaitForSeconds(0.5f);
            _parent.DOScale(1.2f, 0.25f);
            _parent.DORotate(rot2, 0.25f);
            yield return new WaitForSeconds(0.25f);
            _parent.DOScale(1f, 0.25f);
            _parent.DORotate(Vector3.zero, 0.25f);
            yield return new WaitForSeconds(0.25f);
        }
    }
}
