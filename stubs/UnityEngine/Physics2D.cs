// Part of the stand-in for the Unity engine: 2D physics components. Not a physics engine: they
// keep their settings, and forces move nothing (a body stays at rest).
namespace UnityEngine {

	public enum ForceMode2D { Impulse = 1 }

	public sealed class PhysicsMaterial2D : Object {
		public float bounciness { get; set; }
		public float friction { get; set; } = 0.4f;
	}

	public sealed class Rigidbody2D : Component {
		[field: SerializeField] public float mass { get; set; } = 1f;
		[field: SerializeField] public float angularDrag { get; set; } = 0.05f;
		[field: SerializeField] public float gravityScale { get; set; } = 1f;
		[field: SerializeField] public Vector2 velocity { get; set; }

		public void AddForce(Vector2 force, ForceMode2D mode) { }

		public void AddTorque(float torque, ForceMode2D mode) { }
	}

	public abstract class Collider2D : Behaviour {
		[field: SerializeField] public bool isTrigger { get; set; }
		[field: SerializeField] public Vector2 offset { get; set; }
		[field: SerializeField] public PhysicsMaterial2D sharedMaterial { get; set; }
	}

	public sealed class BoxCollider2D : Collider2D {
		[field: SerializeField] public Vector2 size { get; set; } = new Vector2(1f, 1f);
	}
}
