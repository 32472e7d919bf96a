/*
 * Message subtype with no members; only its ResolvedType name tells it apart.
 */
using Framework.Licensing.Attributes;

namespace Framework.Licensing.Data;
public class LicenseWarning : LicenseMessage { }
