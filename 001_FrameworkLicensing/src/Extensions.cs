/*
 * Converts a MemoryStream's whole contents to UTF-8 text or Base64 and rewinds it afterwards, and
 * fills deactivation request parameters from a container's identity fields, its Base64 context and
 * one ticket and license id.
 */
using Framework.Licensing.TELDEVEL;
using Framework.Licensing.TELDEVEL.LicensingApi;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Framework.Licensing
{
    public static class Extensions
    {
        public static string AsString(this MemoryStream stream)
        {
            // ToArray copies the whole buffer regardless of Position, and rewinding lets callers
            // read the stream again from its start.
            string text = Encoding.UTF8.GetString(stream.ToArray());
            stream.Position = 0;

            return text;
        }

        public static string ToBase64(this MemoryStream stream)
        {
            string text = Convert.ToBase64String(stream.ToArray());
            stream.Position = 0;

            return text;
        }
        /// <summary>
        /// Gets a DeactivationFileRequestParameters.
        /// Ticket Id, License ID, and Container Serial
        /// </summary>
        public static DeactivationFileRequestParameters GetDeactivationFileRequestParameters(this Container container, string ticketId, uint licenseId)
        {
            string ctx = container.GetContextStream().ToBase64();
            // The license id goes in as decimal text, so 42 becomes "42".
            var result = new DeactivationFileRequestParameters()
            {
                Id = ticketId,
                Context = ctx,
                Firmcode = container.Firmcode,
                CodeMeterActId = container.CmActId,
                TicketLicenseIds = licenseId.ToString(),
                ContainerSerial = container.ContainerSerial
            };

            return result;
        }
    }
}
