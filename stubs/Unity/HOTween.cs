// Stand-in for the HOTween tween library: each property moves to its end value over engine time with the named ease.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween {

public enum EaseType { EaseOutQuad, EaseInOutQuad, EaseOutQuint }

public class TweenParms {
    internal readonly List<(string property, Vector3 endValue)> props = new();
    internal EaseType ease;
    /// <summary>
    /// Every end value is cast to Vector3 here, so any other type throws. HOTween itself also
    /// tweens floats, colors and more.
    /// </summary>
    public TweenParms Prop(string property, object endValue) { props.Add((property, (Vector3)endValue)); return this; }
    public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
}

public static class HOTween {
    public static void To(object target, float duration, TweenParms parms) {
        foreach (var (name, to) in parms.props) {
            var property = target.GetType().GetProperty(name);
            var from = (Vector3)property.GetValue(target);
            float elapsed = 0;
            Engine.Every(() => {
                elapsed += Time.deltaTime;
                var t = Math.Min(1, elapsed / duration);
                property.SetValue(target, t >= 1 ? to : from + (to - from) * Eased(parms.ease, t));
                return t < 1;
            });
        }
    }

    static float Eased(EaseType ease, float t) => ease switch {
        EaseType.EaseOutQuad => 1 - (1 - t) * (1 - t),
        EaseType.EaseOutQuint => 1 - MathF.Pow(1 - t, 5),
        _ => t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t),
    };
}
}
