// Stand-in for UnityEngine's script attributes, and placeholders for namespaces that src names in usings (the engine is not rebuilt; see README).
using System;

namespace UnityEngine {
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class SerializeField : Attribute { }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class HideInInspector : Attribute { }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class ExecuteInEditMode : Attribute { }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class RequireComponent : Attribute {
    public Type m_Type0;
    public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
  }

  [AttributeUsage(AttributeTargets.Field, Inherited = true)]
  public abstract class PropertyAttribute : Attribute { }
}

namespace UnityEngine.Serialization {
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
  public class FormerlySerializedAsAttribute : Attribute {
    public FormerlySerializedAsAttribute(string oldName) { }
  }
}

namespace UnityEngine.Playables { internal static class Placeholder { } }
namespace UnityEngine.SocialPlatforms { internal static class Placeholder { } }
namespace Unity { internal static class Placeholder { } }
