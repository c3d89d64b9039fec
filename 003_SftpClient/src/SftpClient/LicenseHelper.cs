// The licence layer every component's key check calls. No key can be made for this build, so the
// check stays in force and refuses every key: the lookups find none, the checks always throw.
using System;
using System.ComponentModel;

namespace SftpClient {
  internal class LicenseHelper {
    protected LicenseHelper() {}

    private const string Refusal = "No valid runtime license key was found.";

    /// <summary>Looks up the key for a product; none can be had, so it returns null.</summary>
    public static string f(int productId, Type type, ref int status) { return null; }
    public static string GetLicenseKey(int productId, Type type, ref int status) { return f(productId, type, ref status); }
    public static string GetDesignTimeLicense(int productId, Type type, ref int status) { return f(productId, type, ref status); }
    public static string GetRuntimeKey(int productId, Type type, ref int status) { return f(productId, type, ref status); }
    public static string GetRuntimeLicense(int productId, Type type, ref int status) { return f(productId, type, ref status); }
    public static string LookupRuntimeLicense(int productId, Type type, ref int status) { return f(productId, type, ref status); }

    /// <summary>Checks a runtime key: every key is refused.</summary>
    public static void y(int productId, Type type, string runtimeKey) {
      throw new LicenseException(type, null, Refusal);
    }
    public static void CheckRuntimeKey(int productId, Type type, string runtimeKey) { y(productId, type, runtimeKey); }
    public static void CheckRuntimeLicense(int productId, Type type, string runtimeKey) { y(productId, type, runtimeKey); }
    public static void ValidateRuntimeKey(int productId, Type type, string runtimeKey) { y(productId, type, runtimeKey); }
    public static void ValidateRuntimeLicense(int productId, Type type, string runtimeKey) { y(productId, type, runtimeKey); }
    public static void VerifyRuntimeLicense(int productId, Type type, string runtimeKey) { y(productId, type, runtimeKey); }

    /// <summary>FIPS mode needs a licensed key, so it is refused too.</summary>
    public static void J(string runtimeKey) {
      throw new LicenseException(null, null, Refusal);
    }
    public static void CheckFipsLicense(string runtimeKey) { J(runtimeKey); }
    public static void EnableFipsMode(string runtimeKey) { J(runtimeKey); }
    public static void ApplyFipsSetting(string runtimeKey) { J(runtimeKey); }

    /// <summary>The "LicenseInfo" setting.</summary>
    public static string Q(int productId, Type type, string runtimeKey, string extra) { return Refusal; }
    public static string GetLicenseInfo(int productId, Type type, string runtimeKey, string extra) { return Q(productId, type, runtimeKey, extra); }

    /// <summary>The "SetEditionAndPlat=" setting; edition and platform do not change the check.</summary>
    public static void a(string editionAndPlatform) {}
    public static void SetEditionAndPlat(string editionAndPlatform) {}
    public static void SetEditionAndPlatform(string editionAndPlatform) {}
  }

  /// <summary>The name some components call the licence layer by.</summary>
  internal sealed class LicenseKeyProvider : LicenseHelper {
    private LicenseKeyProvider() {}
  }
}
