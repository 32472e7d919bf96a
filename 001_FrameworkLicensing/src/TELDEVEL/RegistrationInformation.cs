/*
 * Keeps registration tickets in a static list. Each ticket lists licenses tied to container
 * serials. The list is loaded from a JSON file in the common application data folder when the type
 * is first used, and the whole file is rewritten on every sync. Lookups use the list to map a
 * container to ticket IDs, and a ticket to its licenses on one container.
 */
using System.Text.Json;
using Framework.Licensing.TELDEVEL.LicensingApi;

namespace Framework.Licensing.TELDEVEL;

internal static class RegistrationInformation
{
    private static readonly object _lock = new();

    private static List<TicketData> m_tickets = [];

    public static IReadOnlyList<TicketData> Tickets => m_tickets;

    static RegistrationInformation()
    {
        // A missing or unreadable file leaves the list empty instead of making the type's
        // initialization fail.
        try
        {
            Load();
        }
        catch
        {
            // ignored
        }
    }

    public static bool TryGetTicketIdsForContainer(Container container, out List<string> ticketIds)
    {
        ticketIds = Tickets
            .Where(x => x.Licenses.Any(y => y.CmContainer == container.ContainerSerial))
            .Select(x => x.Id)
            .ToList();

        return ticketIds.Any();
    }

    public static bool TryGetLicenseIdsForContainerAndTicket(string containerSerial, string tickeId,
        out List<LicenseData> licenseData)
    {
        licenseData = new List<LicenseData>();

        // Both the ticket ID and the container serial are compared ignoring case. The method
        // returns false with an empty list when the ticket is absent or has no licenses on that
        // container.
        var ticket = Tickets.Where(x => x.Id.Equals(tickeId, StringComparison.OrdinalIgnoreCase)).ToList().FirstOrDefault();
        if (ticket == null)
        {
            return false;
        }

        licenseData = ticket.Licenses.Where(x => x.CmContainer.Equals(containerSerial, StringComparison.OrdinalIgnoreCase))
            .ToList();
        return licenseData.Any();
    }

    internal static void SyncTicket(TicketResult ticketResult)
    {
        try
        {
            foreach (var ticket in ticketResult.Tickets)
            {
                // Replaces a stored ticket that has the same Id instead of adding a duplicate. If
                // two stored tickets already share that Id, SingleOrDefault throws and the catch
                // swallows it. Save is then skipped, although earlier tickets in the loop were
                // already swapped in memory.
                var t = m_tickets.SingleOrDefault(x => x.Id == ticket.Id);
                if (t != null)
                {
                    m_tickets.Remove(t);
                }

                m_tickets.Add(ticket);
            }

            Save();
        }
        catch
        {
            // ignored
        }
    }

    private static string GetFilePath()
    {
        var common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        var path = Path.Combine(common, @"selroto");
        if (!Directory.Exists(path))
        {
            // Creates the folder so that the write in Save works on a machine where it does not
            // exist yet.
            Directory.CreateDirectory(path);
        }

        return Path.Combine(common, @"selroto\\reg.dat");
    }

    private static void Save()
    {
        lock (_lock)
        {
            var file = GetFilePath();
            var json = JsonSerializer.Serialize(m_tickets);
            // Overwrites the whole file with the serialized list.
            File.WriteAllText(file, json);
        }
    }

    private static void Load()
    {
        lock (_lock)
        {
            m_tickets = JsonSerializer.Deserialize<List<TicketData>>(File.ReadAllText(GetFilePath()))!;
        }
    }
}
