/*
 * Scales a 2D point light's inner and outer radii by the target's x scale every physics step. At
 * scale 2 the outer radius is 3.065679 × 2 = 6.131358.
 */
using UnityEngine;

public class LightRadiusScaler : MonoBehaviour
{
    [SerializeField] private UnityEngine.Rendering.Universal.Light2D _light2D;
    [SerializeField] private Transform _target;

    [Header("Base Settings at Scale = 1")]
    [SerializeField] private float _baseOuterRadius = 3.065679f;
    [SerializeField] private float _baseInnerRadius = 1.710618f;

    private void FixedUpdate()
    {
        if (_light2D == null || _target == null)
            return;

        // Only x is read, and the y and z scales have no effect.
        float scale = _target.localScale.x;

        _light2D.pointLightOuterRadius = _baseOuterRadius * scale;
        _light2D.pointLightInnerRadius = _baseInnerRadius * scale;
    }
}
