// Stand-in for UnityEngine's Camera: the projection maths over Screen's fixed size, nothing drawn (see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public class Camera : Behaviour
  {
    static readonly List<Camera> Cameras = new List<Camera>();
    float? _aspect;

    static Camera() { EngineLoop.Resetting += Cameras.Clear; }

    public Camera() { Cameras.Add(this); }

    public static Camera main
    {
      get
      {
        Cameras.RemoveAll(c => c == null);
        Camera first = null;
        foreach (Camera c in Cameras)
        {
          if ((object)c.gameObject == null) continue;
          if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
          if (first == null) first = c;
        }
        // When no enabled, active camera is tagged MainCamera, this falls back to the first camera
        // left in the list, even a disabled or untagged one; in Unity, Camera.main is then null.
        return first;
      }
    }

    public bool orthographic { get; set; }
    public float orthographicSize { get; set; } = 5f;
    public float fieldOfView { get; set; } = 60f;
    public float nearClipPlane { get; set; } = 0.3f;
    public float farClipPlane { get; set; } = 1000f;
    public int cullingMask { get; set; } = -1;
    public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

    public Rect pixelRect
    {
      get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
    }

    public float aspect
    {
      get { return _aspect ?? (pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f); }
      set { _aspect = value; }
    }

    Vector2 HalfExtents(float depth)
    {
      float halfHeight = orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
      return new Vector2(halfHeight * aspect, halfHeight);
    }

    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
      Rect p = pixelRect;
      float nx = (position.x - p.x) / p.width * 2f - 1f, ny = (position.y - p.y) / p.height * 2f - 1f;
      Vector2 half = HalfExtents(position.z);
      return transform.position + transform.rotation * new Vector3(nx * half.x, ny * half.y, position.z);
    }

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
      Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
      Vector2 half = HalfExtents(local.z);
      Rect p = pixelRect;
      return new Vector3(p.x + (local.x / half.x + 1f) / 2f * p.width, p.y + (local.y / half.y + 1f) / 2f * p.height, local.z);
    }

    public Ray ScreenPointToRay(Vector3 position)
    {
      Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
      Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
      return new Ray(origin, direction);
    }
  }
}
