using UnityEngine;
namespace UnityChan
{
// Spring Collider driven by SpringManager

	public class SpringCollider : MonoBehaviour
	{
		public float	radius     = 0.5f;
		/// <summary>
		/// Gizmo radius is in world units; the transform's scale is not applied.
		/// </summary>
		void  OnDrawGizmosSelected (){
			// Display the collider radius when selected
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere (transform.position, radius);
		}
	}
}
