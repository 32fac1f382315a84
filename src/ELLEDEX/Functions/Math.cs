/*
 * Linear range mapping and normalization helpers, plus a clamp for angles given in 0..360 degrees.
 */
using UnityEngine;
using System;

namespace ELLEDEX.Functions
{
public static class Math {

    public static float TransformValueInNewRange(float old_value, float old_min, float old_max,float new_min, float new_max){
        // Maps linearly without clamping, e.g. 5 in 0..10 mapped to 100..200 gives 150; equal
        // old_min and old_max divide by zero.
        return (((old_value - old_min) / (old_max - old_min)) * (new_max - new_min)) + new_min;
    }

    public static float NormalizeRange(float valueInrange, float minValue, float maxValue, bool clampValues=false){
        var value = (valueInrange - minValue) / (maxValue - minValue);

        if (clampValues)
        {
            return Mathf.Clamp(value, 0, 1);
        }
        return value;
    }

    public static float ClampAngle(float angle, float min, float max)
    {
        // Example: angle 80, min 300, max 30. Min becomes -60, and 80 clamps to 30.
        if(angle < 90 || angle > 270){       // if angle in the critic region...
            if (angle > 180) angle -= 360;  // convert all angles to -180..+180
            if (max > 180) max -= 360;
            if (min > 180) min -= 360;
        }    
        angle = Mathf.Clamp(angle, min, max);
        if(angle < 0) angle += 360;  // if angle negative, convert to 0..360
        return angle;
    }
}
}
