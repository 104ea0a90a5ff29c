/*
 * Scales the attached Rigidbody's inertia tensor by scale, component by component, while enabled,
 * and restores Unity's computed tensor when disabled.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ScaleInertia : MonoBehaviour {
   private Rigidbody m_rigidbody;

   public Vector3 scale = Vector3.one;

   private void OnEnable() {
      m_rigidbody = GetComponent<Rigidbody>();
      m_rigidbody.inertiaTensor = Vector3.Scale(scale, m_rigidbody.inertiaTensor);
   }

   private void OnDisable() {
      m_rigidbody.ResetInertiaTensor();
   }
}
