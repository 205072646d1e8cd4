// Stand-in for the JWT package's old static JsonWebToken API (HS256 signed with the BCL's HMACSHA256).
using System;
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;

namespace JWT {
  public enum JwtHashAlgorithm { HS256 }

  public interface IJsonSerializer {
    string Serialize(object obj);
    T Deserialize<T>(string json);
  }

  public class SignatureVerificationException : Exception {
    public SignatureVerificationException(string message) : base(message) { }
  }

  public static class JsonWebToken {
    const string Header = "{\"typ\":\"JWT\",\"alg\":\"HS256\"}";

    public static IJsonSerializer JsonSerializer;

    public static string Encode(object payload, string key, JwtHashAlgorithm algorithm) {
      var signed = Base64Url.EncodeToString(Encoding.UTF8.GetBytes(Header)) + "." +
        Base64Url.EncodeToString(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(payload)));
      return signed + "." + Base64Url.EncodeToString(Sign(key, signed));
    }

    // Throws on a token that is not three base64url parts, and (when verifying) on a bad signature.
    public static T DecodeToObject<T>(string token, string key, bool shouldVerify = true) {
      var parts = token.Split('.');
      if (parts.Length != 3) throw new ArgumentException("A token has three parts separated by dots");
      var payload = Encoding.UTF8.GetString(Base64Url.DecodeFromChars(parts[1]));
      if (shouldVerify) {
        var signature = Base64Url.DecodeFromChars(parts[2]);
        if (!CryptographicOperations.FixedTimeEquals(signature, Sign(key, parts[0] + "." + parts[1])))
          throw new SignatureVerificationException("Invalid signature");
      }
      return JsonSerializer.Deserialize<T>(payload);
    }

    static byte[] Sign(string key, string text) {
      using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key))) return hmac.ComputeHash(Encoding.UTF8.GetBytes(text));
    }
  }
}
