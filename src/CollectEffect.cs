/*
 * Shows a burst of coin images flying out from this object's center and then hides the object.
 * Awake calls transform.Add with _coinPrefab _coinsCount times and keeps each result's Image. The
 * count is a float compared with an int index, so 2.5 would give three coins. Each enable starts
 * CollectCo. It resets every coin, tweens it to a random offset, Y rotation, scale and alpha, and
 * then narrows it to zero width while lifting it 45 units. When both phases are over, the
 * coroutine deactivates the object, so enabling it again replays the burst.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Snow.Core;
using DG.Tweening;

public class CollectEffect : Snow.Core.Object
{
    [SerializeField]
    private GameObject _coinPrefab;

    [SerializeField]
    private float _coinsCount =30f;

    [SerializeField]
    bool _useRandomColor;

    [SerializeField]
    float _minAlpha = 0.7f;

    [SerializeField]
    private Color[] _colors;

    [SerializeField]
    private float _xOffset = 200f;

    [SerializeField]
    private float _yOffset = 400f;

    [SerializeField]
    private float _angleOffset = 50f;

    [SerializeField]
    private float _scaleOffset = .5f;

    [SerializeField]
    private float _duration = 1f;

    [SerializeField]
    private float _duration2 = 0.5f;



    List<Image> _coins;


    void Awake()
    {
        _coins = new List<Image>();

        for (int i = 0; i < _coinsCount; i++)
        {
            _coins.Add(transform.Add(_coinPrefab).GetComponent<Image>());
        }

    }

    void OnEnable()
    {
        StartCoroutine(CollectCo());
    }

    IEnumerator CollectCo()
    {
        foreach (Image coin in _coins)
        {
            Transform coinTransform = coin.transform;

            // These resets undo the previous run, which left each coin moved, turned and squashed
            // to zero width.
            coinTransform.localPosition = Vector3.zero;
            coinTransform.localScale = Vector3.one;
            coinTransform.localEulerAngles = Vector3.zero;

            // The scale range is 0.75 to 1 + _scaleOffset.
            float scaleValue = Rand.Float(0.75f, 1f + _scaleOffset);
            float angle = Rand.Float(-1 * _angleOffset, _angleOffset);
            float offsetX = Rand.Float(-1f * _xOffset, _xOffset);
            float offsetY = Rand.Float(-1f * _yOffset, _yOffset);
            float alpha = Rand.Float(_minAlpha, 1f);



            if (_useRandomColor)
            {
                // Random.Range with ints excludes the upper bound, so any index of a non-empty
                // _colors can be picked.
                Color color = _colors[Random.Range(0, _colors.Length)];
                coin.color = new Color(color.r, color.g, color.b, alpha);
            }
            else
            {
                coin.color = new Color(255, 255, 255, alpha);
            }

            coinTransform.DOLocalMove(new Vector3(offsetX, offsetY), _duration);
            // The rotation is about the Y axis, by up to _angleOffset degrees either way.
            coinTransform.DOLocalRotate(new Vector3(0f, angle, 0f), _duration);
            // The second phase starts only when the scale tween ends: with the defaults, 1 second
            // outward, then 0.5 seconds shrinking and rising.
            coinTransform.DOScale(scaleValue, _duration).onComplete = delegate
            {

                coinTransform.DOScaleX(0f, _duration2);
                coinTransform.DOLocalMoveY(offsetY + 45f, _duration2);
            };
        }

        // With the defaults this waits 1 + 0.5 seconds plus one frame's delta, which covers both
        // phases before the object hides.
        yield return new WaitForSeconds(_duration + _duration2 + Time.deltaTime);
        gameObject.SetActive(false);
    }
}
