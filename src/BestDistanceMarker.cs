/*
 * Shows the best-distance stat as whole metres followed by "M", or dashes when there is none. It
 * refreshes on every stats change while the object is enabled.
 */
using Foot;
using Constants = Foot.Constants;
using Snow.Core;
using Snow.Game;
using TMPro;
using UnityEngine;

public class BestDistanceMarker : Snow.Core.Object
{
    [SerializeField]
    private TextMeshPro _text;

    void OnEnable()
    {
        app.stats.onUpdate += UpdateView;
        UpdateView();
    }

    void OnDisable()
    {
        app.stats.onUpdate -= UpdateView;
    }

    private void UpdateView()
    {
        var dictance = app.stats.get(Constants.Stats.BestDistance, 0);

        // A stored value of 0, or no value at all, counts as no record. A value of 152.6 is
        // rounded and shown as 153M.
        if(dictance > 0)
        {
            _text.text = string.Format("{0:0.}M", app.stats.get(Constants.Stats.BestDistance, 0));
        }
        else
        {
            _text.text = "----";
        }
    }
}
