/*
 * When the object starts, fades the image to transparent over _duration seconds and then destroys
 * the whole game object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FadeDestroy : MonoBehaviour {

    [SerializeField]
    Image _image;

    [SerializeField]
    float _duration = 2f;

    void Start()
    {
        _image.DOFade(0f, _duration).onComplete = Destroy;
    }

    void Destroy()
    {
        Object.Destroy(gameObject);
    }
}
