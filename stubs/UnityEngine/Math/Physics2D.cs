// Stand-in for UnityEngine's 2D physics: Rigidbody2D integrates velocity, forces and drag (no gravity, no collisions; see README).
using System.Collections.Generic;

namespace UnityEngine
{
  public enum ForceMode2D { Force, Impulse }

  public class PhysicsMaterial2D : Object
  {
    public PhysicsMaterial2D() { }
  }

  public class Collider2D : Behaviour
  {
    public PhysicsMaterial2D sharedMaterial { get; set; }
  }

  public class CircleCollider2D : Collider2D
  {
  }

  public class Collision2D
  {
    public GameObject gameObject
    {
      get { return rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null; }
    }
    public Collider2D collider { get; set; }
    public Rigidbody2D rigidbody { get; set; }
  }

  public class Rigidbody2D : Component
  {
    static readonly List<Rigidbody2D> Bodies = new List<Rigidbody2D>();
    Vector2 _force;

    static Rigidbody2D()
    {
      EngineLoop.PhysicsTick += StepAll;
      EngineLoop.Resetting += Bodies.Clear;
    }

    public Rigidbody2D() { Bodies.Add(this); }

    public Vector2 velocity { get; set; }
    public float angularVelocity { get; set; }
    public float mass { get; set; } = 1f;
    public float drag { get; set; }
    public float angularDrag { get; set; } = 0.05f;
    public bool isKinematic { get; set; }

    public Vector2 position
    {
      get { return transform.position; }
      set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
    }

    public float rotation
    {
      get { return transform.eulerAngles.z; }
      set
      {
        Vector3 e = transform.eulerAngles;
        transform.rotation = Quaternion.Euler(e.x, e.y, value);
      }
    }

    public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
    {
      if (isKinematic) return;
      if (mode == ForceMode2D.Impulse) velocity += force / mass;
      else _force += force;
    }

    static void StepAll()
    {
      // Bodies are stepped once per frame by Time.deltaTime here; Unity simulates 2D physics in
      // fixed steps of Time.fixedDeltaTime.
      float dt = Time.deltaTime;
      foreach (Rigidbody2D body in Bodies.ToArray())
      {
        if (body == null) { Bodies.Remove(body); continue; }
        if ((object)body.gameObject != null && body.gameObject.activeInHierarchy && dt > 0f) body.Step(dt);
      }
    }

    void Step(float dt)
    {
      if (!isKinematic)
      {
        velocity = (velocity + _force * (dt / mass)) * (1f / (1f + dt * drag));
        angularVelocity *= 1f / (1f + dt * angularDrag);
      }
      _force = Vector2.zero;
      if (velocity.x != 0f || velocity.y != 0f) position += velocity * dt;
      if (angularVelocity != 0f) rotation += angularVelocity * dt;
    }
  }
}
