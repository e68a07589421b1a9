/*
 * Maps a difficulty level onto a value. It places the level between minLevel and maxLevel, shapes
 * that fraction with the curve, then interpolates from minValue to maxValue.
 */
using UnityEngine;

[System.Serializable]
public class ScalingValue {
    [Space( 5f)]
    [Tooltip( "The value for the bottom of the curve")]
    public float minValue;

    [Tooltip( "The difficuly level for the LHS of the curve")]
    public float minLevel = 1f;
    [Tooltip( "The difficuly level for the RHS of the curve")]
    public float maxLevel = 20f;

    [Tooltip( "The value for the top of the curve")]
    public float maxValue = 1f;
    public AnimationCurve curve = AnimationCurve.Linear( 0f, 0f, 1f, 1f);

    public float ScaledValue( float Level) {
        float nv = Mathf.Max( Level - minLevel, 0f);
        // The span is floored at 1 so equal levels can't divide by zero. Level 10.5 with levels 1
        // to 20 gives 9.5/19 = 0.5, the midpoint on the default curve.
        float dv = Mathf.Max( maxLevel - minLevel, 1f);
        float nd = Mathf.Clamp( nv/dv, 0f, 1f);
        float d = curve.Evaluate( nd);
        return( (d * (maxValue-minValue)) + minValue);
    }
}
