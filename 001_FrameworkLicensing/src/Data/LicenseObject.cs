/*
 * Base of the payload types; the constructor stamps ResolvedType with the runtime class name,
 * which XmlUtil reads back.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Framework.Licensing.Data;

public class LicenseObject {
    public string? ResolvedType { get; init; }

    public LicenseObject() {
        ResolvedType = this.GetType().Name;
    }
}
