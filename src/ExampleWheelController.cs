/*
 * Spins a wheel's rigidbody about its local x axis from the arrow keys. Each frame it feeds the
 * resulting spin, scaled and clamped, into a shader property on a separate renderer, so that
 * renderer can draw motion without depending on frame timing.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;
    
    Rigidbody m_Rigidbody;
    
    /// <summary>
    /// Caches the property ID once so SetFloat avoids a string lookup every frame.
    /// </summary>
    static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raised above the engine default so sustained torque can reach high spin rates.
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        else if (Input.GetKey(KeyCode.DownArrow))
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.Acceleration);

        // Example: an x spin of -50 rad/s gives 0.5, which the clamp below cuts to 0.25.
        float motion = -m_Rigidbody.angularVelocity.x / 100f;

        // Update the wheel motion amount used to generate proper motion vector without introducing Time scale issues 
        // This uniform is added for example purpose only, it allows to fake proper wheel motion vectors
        // i.e. do not use for a real game (use the current / previous frame matrices as explained in the doc to
        // generate proper motion vectors).
        if (motionVectorRenderer)
        {
            // Reading .material gives this renderer its own material instance, so the value
            // doesn't reach other renderers sharing the asset.
            motionVectorRenderer.material.SetFloat(
                Uniforms._MotionAmount,
                Mathf.Clamp(motion, -.25f, .25f)
            );
        }
    }
}
